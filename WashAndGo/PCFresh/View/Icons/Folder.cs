/*
 * Provides a WPF user control, built from its paired markup by InitializeComponent, that carries
 * two brush dependency properties, Color and MouseOverColor, for the surrounding views to supply.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PCFresh.View.Icons
{
    /// <summary>
    ///     Interaktionslogik für Folder.xaml
    /// </summary>
    public partial class Folder : UserControl
    {
        /// <summary>
        /// The registered name "Color" must match the wrapper property name, or XAML that sets
        /// Color will not find this dependency property.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(Folder), new UIPropertyMetadata());
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(Folder), new UIPropertyMetadata());

        public Folder()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Category and Browsable put the property into a designer property grid under the Common
        /// group.
        /// </summary>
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
            get => ((Brush)GetValue(MouseOverColorProperty));
            set => SetValue(MouseOverColorProperty, value);
        }
    }
}
