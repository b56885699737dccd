/*
 * Builds a WPF user control from its paired markup and exposes Brush dependency properties Color
 * and MouseOverColor, so one icon class can be drawn with different brushes wherever it is placed.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PCFresh.View.Icons
{
    /// <summary>
    ///     Interaktionslogik für Minitoolsicon.xaml
    /// </summary>
    public partial class Minitoolsicon : UserControl
    {
        /// <summary>
        /// Registered with no default value or callback, so Color starts as null and changes have
        /// no effect in this class.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(Minitoolsicon), new UIPropertyMetadata());
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(Minitoolsicon), new UIPropertyMetadata());

        public Minitoolsicon()
        {
            // Loads the content declared in the paired markup, which has to happen before that
            // content can be used.
            InitializeComponent();
        }

        [Category("Common")]
        [Browsable(true)]
        public Brush Color
        {
            get => ((Brush)GetValue(ColorProperty));
            // SetValue rejects any value that is not a Brush, because Brush is the registered
            // property type.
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
