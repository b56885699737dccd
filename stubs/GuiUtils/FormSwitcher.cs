// Stand-in for the maker's GuiUtils library (not in this tree): a host that shows one form at a time.
using System.Windows.Controls;

namespace GuiUtils
{
    public class FormSwitcher : ContentControl
    {
        public void ShowForm(object form)
        {
            Content = form;
        }
    }
}
