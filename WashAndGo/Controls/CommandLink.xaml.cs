/*
 * Command-link style control whose Title and Info properties read and write two text blocks
 * directly and keep no copy of their own, so each getter returns exactly what the text block
 * currently shows; it also declares a Click event for handlers.
 */
using System;
using System.Windows.Controls;

namespace WashAndGo.Controls
{
    /// <summary>
    /// Interaktionslogik für CommandLink.xaml
    /// </summary>
    public partial class CommandLink
    {
        public CommandLink()
        {
            InitializeComponent();
        }

        public event EventHandler Click;

        public string Info
        {
            set
            {
                m_info.Text = value;
            }
            get
            {
                return m_info.Text;
            }
        }

        public string Title
        {
            set
            {
                m_text.Text = value;
            }
            get
            {
                return m_text.Text;
            }
        }
    }
}
