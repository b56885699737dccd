/*
 * Provides a WPF user control made from its paired markup, with Brush dependency properties Color
 * and MouseOverColor that the hosting views fill in, so the class itself holds no brush fields.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PCFresh.View.Icons
{
    /// <summary>
    ///     Interaktionslogik für Questionmark.xaml
    /// </summary>
    public partial class Questionmark : UserControl
    {
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(Questionmark), new UIPropertyMetadata());
        /// <summary>
        /// The registered name must match the MouseOverColor wrapper, or markup setting
        /// MouseOverColor will not reach this property.
        /// </summary>
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(Questionmark), new UIPropertyMetadata());

        public Questionmark()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Category and Browsable list Color in a designer property grid under Common.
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
