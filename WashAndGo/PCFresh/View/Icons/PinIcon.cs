/*
 * Supplies a WPF user control built from its paired markup with a single Brush dependency
 * property, Color, and unlike most of the other icon controls it has no MouseOverColor.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PCFresh.View.Icons
{
    /// <summary>
    ///     Interaktionslogik für PinIcon.xaml
    /// </summary>
    public partial class PinIcon : UserControl
    {
        /// <summary>
        /// No default brush is given, so Color is null until set.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(PinIcon), new UIPropertyMetadata());

        public PinIcon()
        {
            InitializeComponent();
        }

        [Category("Common")]
        [Browsable(true)]
        public Brush Color
        {
            // Markup bypasses this wrapper, so keep it a plain GetValue.
            get => ((Brush)GetValue(ColorProperty));
            set => SetValue(ColorProperty, value);
        }
    }
}
