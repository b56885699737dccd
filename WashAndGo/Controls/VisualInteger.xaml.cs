/*
 * Integer spinner built from a scroll bar and a text box, with the scroll bar holding the value.
 * Minimum, Maximum and Value cast its doubles to int, truncating any fraction. A scroll bar change
 * rewrites the text and raises ValueChanged. Typed text is parsed into Value, which moves the
 * scroll bar and fires that same path, so the text ends up showing the accepted value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WashAndGo.Properties;

namespace WashAndGo.Controls
{
    /// <summary>
    /// Interaktionslogik für VisualInteger.xaml
    /// </summary>
    public partial class VisualInteger
    {
        public event EventHandler ValueChanged;

        public int Maximum
        {
            get
            {
                return (int)m_scrollBar.Maximum;
            }
            set
            {
                m_scrollBar.Maximum = value;
            }
        }

        public int Minimum
        {
            get
            {
                return (int)m_scrollBar.Minimum;
            }
            set
            {
                m_scrollBar.Minimum = value;
            }
        }

        public int Value
        {
            get
            {
                return (int)m_scrollBar.Value;
            }
            set
            {
                m_scrollBar.Value = value;
            }
        }

        public VisualInteger()
        {
            InitializeComponent();
        }

        private void display()
        {
            m_textBox.Text = Value.ToString();
        }

        private void m_scrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var change = e.NewValue - e.OldValue;
            // A fractional step becomes a whole one. For example, 5 to 5.3 gives Value 5, which is
            // set to 6. That assignment re-enters this handler with a change of 0.7, so
            // ValueChanged is raised once there and again after it returns.
            if (change is < 0.5 and > -0.5)
            {
                if (e.NewValue < e.OldValue)
                {
                    m_scrollBar.Value = Value - 1;
                }
                else if (e.NewValue > e.OldValue)
                {
                    m_scrollBar.Value = Value + 1;
                }
            }

            display();
            if (ValueChanged != null)
            {
                ValueChanged(this, null);
            }
        }

        /// <summary>
        /// Blank text is ignored. Unparsable text is replaced by the current value. A parsed number
        /// outside the range is clamped by the scroll bar, whose change handler then rewrites the
        /// text.
        /// </summary>
        private void m_textBox_TextChanged(object sender, TextChangedEventArgs e)
        {

            if (!string.IsNullOrWhiteSpace(m_textBox.Text))
            {
                try
                {
                    Value = Int32.Parse(m_textBox.Text);
                }
                catch
                {
                    display();
                }
            }

        }
    }
}
