/*
 * Defines a WPF user control, loaded from its paired markup, that exposes the brush dependency
 * properties Color and MouseOverColor for setting, styling or binding by the views that host it.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PCFresh.View.Icons
{
    /// <summary>
    ///     Interaktionslogik für Play.xaml
    /// </summary>
    public partial class Play : UserControl
    {
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(Play), new UIPropertyMetadata());
        /// <summary>
        /// Its owner is Play, so this MouseOverColor is separate from the identically named
        /// property on the other icon controls.
        /// </summary>
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(Play), new UIPropertyMetadata());

        public Play()
        {
            InitializeComponent();
        }

        [Category("Common")]
        [Browsable(true)]
        public Brush Color
        {
            get => ((Brush)GetValue(ColorProperty));
            set => SetValue(ColorProperty, value);
        }

        [Category("Common")]
        [Browsable(true)]
        public Brush MouseOverColor
        {
            // Yields null when unset, since the metadata has no default.
            get => ((Brush)GetValue(MouseOverColorProperty));
            set => SetValue(MouseOverColorProperty, value);
        }
    }
}
