/*
 * A tree item for one result node, bound to itself: it exposes AppName, SizeText, Image and
 * IsChecked. The checkbox is the inverse of the node's IgnoredByCleaner, and each check change is
 * pushed down to every child item. For application nodes, the constructor builds SizeText from the
 * node's clean data size, divided by 1024 up to twice to pick one of three translated formats. A
 * registry-key count is appended when there are any.
 */
namespace WashAndGo.View.UserControls.TreeViewItems
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using WashAndGo.Api.Results.ResultTree;
    using GuiUtils;
    using WashAndGo.Api;
    using WashAndGo.Api.Results;

    public partial class DuplicateResultTreeViewItem : TreeViewItem
    {
        #region Constructors
        public DuplicateResultTreeViewItem(IResultTreeNode node)
        {
            // The node is set before InitializeComponent so that any checkbox handler raised while
            // the XAML loads finds a node.
            this.m_node = node;
            this.InitializeComponent();
            this.AppName = node.GetDisplayName(App.Settings.IsGermanLanguage);
            this.DataContext = this;
            if(node.TreeNodeType == ResultTreeNodeType.APPLICATION)
            {
                // The size is the clean data size in bytes.
                var size = node.CleanDataSize;
                // A size of zero or less leaves SizeText null; the registry suffix below is then
                // appended to null, which produces just the suffix.
                if (size > 0)
                    if (size < 1024)
                        this.SizeText = string.Format(App.Settings.GetTranslatedString("dlg.forms.cleaner.main.sri.1"), node.ChildNodes.Count(), size.ToString(".00"));
                    else
                    {
                        size = size / 1024;
                        if (size < 1024)
                            this.SizeText = string.Format(App.Settings.GetTranslatedString("dlg.forms.cleaner.main.sri.2"), node.ChildNodes.Count(), size.ToString(".00"));
                        else
                        {
                            // For example, 3145728 is divided twice to give 3, which is formatted
                            // with the sri.3 string as "3.00".
                            size = size / 1024;
                            this.SizeText = string.Format(App.Settings.GetTranslatedString("dlg.forms.cleaner.main.sri.3"), node.ChildNodes.Count(), size.ToString(".00"));
                        }
                    }
                // Counts REGISTRY_KEY nodes anywhere under this node, not only its direct
                // children.
                var regs = this.m_node.GetAllSubnodesOfType(ResultTreeNodeType.REGISTRY_KEY).Count();
                if (regs > 0)
                    this.SizeText += string.Format(App.Settings.GetTranslatedString("dlg.forms.cleaner.main.sri.reg"), regs);
            }
        }
        #endregion

        #region Properties
        public string AppName
        {
            get;
            set;
        }

        /// <summary>
        /// The setter acts only when the requested state differs from the current one; changing the
        /// checkbox then raises Checked or Unchecked, which sets the node again and cascades to the
        /// children.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return !this.m_node.IgnoredByCleaner;
            }

            set
            {
                if(this.m_node.IgnoredByCleaner == value)
                {
                    this.m_node.IgnoredByCleaner = !value;
                    this.m_checkBox.IsChecked = value;
                }
            }
        }

        /// <summary>
        /// The flag is stored as the title's font weight, so any weight other than Bold reads as
        /// false.
        /// </summary>
        public bool IsSearchResult
        {
            get
            {
                return this.m_title.FontWeight == FontWeights.Bold;
            }

            set
            {
                if (value)
                {
                    this.m_title.FontWeight = FontWeights.Bold;
                }
                else
                {
                    this.m_title.FontWeight = FontWeights.Regular;
                }
            }
        }

        /// <summary>
        /// A bitmap that loads is cached; a failed load returns null without caching, so the next
        /// get tries again.
        /// </summary>
        public BitmapImage Image
        {
            get
            {
                if (this.m_bitmap == null)
                {
                    try
                    {
                        this.m_bitmap = new BitmapImage(this.m_node.Image);
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }

                return this.m_bitmap;
            }
        }

        public string SizeText
        {
            get;
            private set;
        }
        #endregion

        #region Event-Handling
        private void m_checkBox_Checked(object sender, RoutedEventArgs e)
        {
            m_node.IgnoredByCleaner = false;
            this.updateNodes();
        }

        private void m_checkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            m_node.IgnoredByCleaner = true;
            this.updateNodes();

        }

        /// <summary>
        /// Setting each child's checkbox raises that child's own handler, so the state spreads
        /// recursively through the whole subtree; every item must be a DuplicateResultTreeViewItem,
        /// or the cast throws.
        /// </summary>
        private void updateNodes()
        {
            this.Cursor = System.Windows.Input.Cursors.Wait;
            foreach (DuplicateResultTreeViewItem item in this.Items)
            {
                item.m_checkBox.IsChecked = this.m_checkBox.IsChecked;
            }
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }
        #endregion
        #region Fields
        /// <summary>
        /// Der Knoten, den die Ansicht darstellt.
        /// </summary>
        private IResultTreeNode m_node;

        /// <summary>
        /// Die schon erstellte BitmapImage.
        /// </summary>
        private BitmapImage m_bitmap;
        #endregion
    }
}
