using System;
using System.Windows;
using System.Windows.Controls;
using AbGui.Controls.Dialogs.AbMessageBox.Interfaces;
using WashAndGo.Api.Results.ResultTree;
using WashAndGo.View.UserControls.TreeViewItems;

namespace WashAndGo.Forms.Dialog
{
    /// <summary>
    /// The review of a scan's results: every entry found, with a check box that leaves it out of the
    /// cleaning of that scan (the node's IgnoredByCleaner). It closes itself in the dialog layer when
    /// it is done or cancelled.
    /// </summary>
    public partial class CheckSearchResult : UserControl, IAbMessageBoxResultCommand
    {
        public event EventHandler Done;

        public event EventHandler Canceled;

        public event ButtonClicked ButtonClicked;

        /// <summary>
        /// Shows the child nodes of the given node; with isSearchResult their titles are bold.
        /// </summary>
        public CheckSearchResult(IResultTreeNode node, bool isSearchResult)
        {
            InitializeComponent();
            foreach (var childNode in node.ChildNodes)
            {
                m_tree.Items.Add(CreateItem(childNode, isSearchResult));
            }
        }

        private static DuplicateResultTreeViewItem CreateItem(IResultTreeNode node, bool isSearchResult)
        {
            var item = new DuplicateResultTreeViewItem(node) { IsSearchResult = isSearchResult };
            foreach (var childNode in node.ChildNodes)
            {
                item.Items.Add(CreateItem(childNode, false));
            }
            return item;
        }

        private void Done_Click(object sender, RoutedEventArgs e)
        {
            Done?.Invoke(this, EventArgs.Empty);
            ButtonClicked?.Invoke(this, new MessageBoxResultArgs(MessageBoxResult.OK));
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Canceled?.Invoke(this, EventArgs.Empty);
            ButtonClicked?.Invoke(this, new MessageBoxResultArgs(MessageBoxResult.Cancel));
        }
    }
}
