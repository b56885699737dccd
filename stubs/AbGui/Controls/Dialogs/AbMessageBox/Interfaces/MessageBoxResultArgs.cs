// Stand-in for the maker's AbGui library (not in this tree): the result a message box's content reports.
using System;
using System.Windows;

namespace AbGui.Controls.Dialogs.AbMessageBox.Interfaces
{
    public class MessageBoxResultArgs : EventArgs
    {
        public MessageBoxResultArgs(MessageBoxResult result)
        {
            Result = result;
        }

        public MessageBoxResult Result { get; }
    }
}
