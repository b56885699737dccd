/*
 * Creates a WPF user control from its paired markup and adds two brush dependency properties,
 * Color and MouseOverColor, so each instance can get its own brushes from markup, styles or
 * bindings.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PCFresh.View.Icons
{
    /// <summary>
    ///     Interaktionslogik für Info.xaml
    /// </summary>
    public partial class Info : UserControl
    {
        /// <summary>
        /// Static and shared by all instances, while each instance keeps its own value through
        /// GetValue and SetValue.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(Info), new UIPropertyMetadata());
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(Info), new UIPropertyMetadata());

        public Info()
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
            // Keep this a plain GetValue call, since bound and styled values bypass the wrapper.
            get => ((Brush)GetValue(MouseOverColorProperty));
            set => SetValue(MouseOverColorProperty, value);
        }
    }
}
