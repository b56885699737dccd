/*
 * Makes a WPF user control from its paired markup and attaches two brush-typed dependency
 * properties, Color and MouseOverColor, which callers fill in through markup, styles or bindings
 * instead of through fields in this class.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PCFresh.View.Icons
{
    /// <summary>
    ///     Interaktionslogik für Memoryoptimization.xaml
    /// </summary>
    public partial class Memoryoptimization : UserControl
    {
        /// <summary>
        /// Registration runs once, when the type initializes, and a second registration of the name
        /// "Color" on this owner would throw.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(Memoryoptimization), new UIPropertyMetadata());
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(Memoryoptimization), new UIPropertyMetadata());

        public Memoryoptimization()
        {
            // InitializeComponent must run before the markup-defined content exists, so nothing in
            // the constructor should touch that content ahead of this call.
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
            get => ((Brush)GetValue(MouseOverColorProperty));
            set => SetValue(MouseOverColorProperty, value);
        }
    }
}
