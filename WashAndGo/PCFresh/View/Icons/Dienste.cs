/*
 * Defines a WPF user control whose content comes from its paired markup and which exposes two
 * brush-valued dependency properties, Color and MouseOverColor, that markup or code can set, style
 * or bind.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PCFresh.View.Icons
{
    /// <summary>
    ///     Interaktionslogik für Dienste.xaml
    /// </summary>
    public partial class Dienste : UserControl
    {
        /// <summary>
        /// Registered with empty metadata, so Color reads as null until something assigns it, and
        /// no change callback runs when it changes.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(Dienste), new UIPropertyMetadata());
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(Dienste), new UIPropertyMetadata());

        public Dienste()
        {
            InitializeComponent();
        }

        [Category("Common")]
        [Browsable(true)]
        public Brush Color
        {
            // XAML setters and bindings call SetValue directly rather than this wrapper, so any
            // logic added here would be skipped for them.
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
