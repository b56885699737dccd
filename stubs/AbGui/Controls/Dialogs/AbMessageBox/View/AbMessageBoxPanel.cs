// Stand-in for the maker's AbGui library (not in this tree): a panel inside a view in which a message box can be shown.
using System.Windows.Controls;

namespace AbGui.Controls.Dialogs.AbMessageBox.View
{
    public class AbMessageBoxPanel : ContentControl
    {
    }
}
