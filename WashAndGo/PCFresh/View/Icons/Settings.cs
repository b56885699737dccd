/*
 * Creates a WPF user control from its paired markup and gives it two dependency properties of type
 * Brush, Color and MouseOverColor, whose per-instance values are set, styled or bound from outside
 * the class.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PCFresh.View.Icons
{
    /// <summary>
    ///     Interaktionslogik für Settings.xaml
    /// </summary>
    public partial class Settings : UserControl
    {
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(Settings), new UIPropertyMetadata());
        /// <summary>
        /// Registered once for the type, with empty metadata, so MouseOverColor reads as null until
        /// set.
        /// </summary>
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(Settings), new UIPropertyMetadata());

        public Settings()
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
            // The cast cannot fail, because a null value casts cleanly and SetValue only accepts
            // Brush values.
            get => ((Brush)GetValue(MouseOverColorProperty));
            set => SetValue(MouseOverColorProperty, value);
        }
    }
}
