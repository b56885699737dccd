/*
 * Implements a WPF user control whose content is loaded from its paired markup and which publishes
 * two Brush dependency properties, Color and MouseOverColor, to be assigned per instance from
 * markup, styles or bindings.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PCFresh.View.Icons
{
    /// <summary>
    ///     Interaktionslogik für PowerNowIcon.xaml
    /// </summary>
    public partial class PowerNowIcon : UserControl
    {
        /// <summary>
        /// Metadata carries neither a default brush nor a callback, so Color stays null until
        /// assigned and changes trigger no code here.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(PowerNowIcon), new UIPropertyMetadata());
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(PowerNowIcon), new UIPropertyMetadata());

        public PowerNowIcon()
        {
            InitializeComponent();
        }

        [Category("Common")]
        [Browsable(true)]
        public Brush Color
        {
            get => ((Brush)GetValue(ColorProperty));
            // Bindings and XAML setters skip this setter, so validation placed here would not
            // apply to them.
            set => SetValue(ColorProperty, value);
        }

        [Category("Common")]
        [Browsable(true)]
        public Brush MouseOverColor
        {
            get => ((Brush)GetValue(MouseOverColorProperty));
            set => SetValue(MouseOverColorProperty, value);
        }
    }
}
