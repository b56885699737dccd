/*
 * Pairs a highlighted text with a normal one in a small control. The two-argument constructor
 * chains to the parameterless one, so InitializeComponent creates both text blocks before the
 * properties write into them; each property passes straight through to its block.
 */
namespace WashAndGo.Controls
{
    /// <summary>
    /// Interaktionslogik für StatusItem.xaml
    /// </summary>
    public partial class StatusItem
    {
        public string RedText
        {
            get
            {
                return m_redText.Text;
            }
            set
            {
                m_redText.Text = value;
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

        public StatusItem(string redText, string text) : this()
        {
            RedText = redText;
            Text = text;
        }

        public StatusItem()
        {
            InitializeComponent();
        }
    }
}
