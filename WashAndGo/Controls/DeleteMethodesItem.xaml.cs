/*
 * Shows one delete method as a title and a descriptive text; both properties pass straight through
 * to their text blocks, so setting one updates the display at once and getting it returns the
 * shown text.
 */
using System.Windows.Controls;

namespace WashAndGo.Controls
{
    /// <summary>
    /// Interaktionslogik für DeleteMethodesItem.xaml
    /// </summary>
    public partial class DeleteMethodesItem : UserControl
    {
        public string Title
        {
            get
            {
                return m_title.Text;
            }
            set
            {
                m_title.Text = value;
            }
        }

        public string Text
        {
            get
            {
                return m_text.Text;
            }
            set
            {
                m_text.Text = value;
            }
        }
        public DeleteMethodesItem()
        {
            InitializeComponent();
        }
    }
}
