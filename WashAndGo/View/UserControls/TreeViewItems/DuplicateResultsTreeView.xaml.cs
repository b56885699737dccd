namespace WashAndGo.View.UserControls.TreeViewItems
{
    using Api.Results.ResultTree;
    using System.Windows.Controls;

    public partial class DuplicateResultsTreeView : UserControl
    {
    }
}
