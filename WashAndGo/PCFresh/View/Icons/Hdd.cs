/*
 * Implements a WPF user control built from its paired markup and holding two Brush dependency
 * properties, Color and MouseOverColor, whose values live in the dependency property system rather
 * than in fields.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PCFresh.View.Icons
{
    /// <summary>
    ///     Interaktionslogik für Hdd.xaml
    /// </summary>
    public partial class Hdd : UserControl
    {
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(Hdd), new UIPropertyMetadata());
        /// <summary>
        /// Empty UIPropertyMetadata means no default brush, so MouseOverColor is null until set.
        /// </summary>
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(Hdd), new UIPropertyMetadata());

        public Hdd()
        {
            InitializeComponent();
        }

        [Category("Common")]
        [Browsable(true)]
        public Brush Color
        {
            // The cast never fails on an unset value, because the value is null and casting null
            // to Brush is allowed.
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
