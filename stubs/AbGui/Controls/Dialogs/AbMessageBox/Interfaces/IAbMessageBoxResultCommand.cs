// Stand-in for the maker's AbGui library (not in this tree): content of a message box that reports the box's result itself.
namespace AbGui.Controls.Dialogs.AbMessageBox.Interfaces
{
    public delegate void ButtonClicked(object sender, MessageBoxResultArgs e);

    public interface IAbMessageBoxResultCommand
    {
        event ButtonClicked ButtonClicked;
    }
}
