/*
 * Declares a WPF user control, named Systemicon here, whose content comes from its paired markup
 * and which carries Color and MouseOverColor as Brush dependency properties for callers to set,
 * style or bind.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PCFresh.View.Icons
{
    /// <summary>
    ///     Interaktionslogik für Systemicon.xaml
    /// </summary>
    public partial class Systemicon : UserControl
    {
        /// <summary>
        /// Owner type Systemicon keeps this Color separate from the Color properties registered on
        /// the other icon controls.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(Systemicon), new UIPropertyMetadata());
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(Systemicon), new UIPropertyMetadata());

        public Systemicon()
        {
            InitializeComponent();
        }

        [Category("Common")]
        [Browsable(true)]
        public Brush Color
        {
            get => ((Brush)GetValue(ColorProperty));
            // XAML and bindings call SetValue directly, so this wrapper should stay a single call.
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
