/*
 * Declares a WPF user control loaded from its paired markup that exposes Color and MouseOverColor
 * as Brush dependency properties, letting the hosting view pass in brushes by setting, styling or
 * binding them.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PCFresh.View.Icons
{
    /// <summary>
    ///     Interaktionslogik für Leistung.xaml
    /// </summary>
    public partial class Leistung : UserControl
    {
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(Leistung), new UIPropertyMetadata());
        /// <summary>
        /// The owner type given here ties MouseOverColor to this control only, so other icon
        /// controls register their own separate property.
        /// </summary>
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(Leistung), new UIPropertyMetadata());

        public Leistung()
        {
            InitializeComponent();
        }

        [Category("Common")]
        [Browsable(true)]
        public Brush Color
        {
            // Returns null when no brush has been assigned, because the metadata sets no default.
            get => ((Brush)GetValue(ColorProperty));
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
