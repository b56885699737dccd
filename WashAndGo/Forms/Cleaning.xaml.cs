/*
 * A user control that, when constructed, creates a Main form, gives it this control's form
 * switcher and shows it first.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using WashAndGo.Forms.Cleaner;
using GuiUtils;

namespace WashAndGo.Forms
{
    public partial class Cleaning : UserControl
    {
        private Main m_main;

        public Cleaning()
        {
            InitializeComponent();
            m_main = new Main();
            // Assigned before ShowForm, so Main already holds the switcher when it is displayed.
            m_main.FormSwitcher = m_formSwitcher;
            m_formSwitcher.ShowForm(m_main);
        }
    }
    
}
