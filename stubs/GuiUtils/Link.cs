// Stand-in for the maker's GuiUtils library (not in this tree): a text that reacts to a click like a link.
using System.Windows.Controls;
using System.Windows.Input;

namespace GuiUtils
{
    public class Link : TextBlock
    {
        public event MouseButtonEventHandler Click;

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            Click?.Invoke(this, e);
        }
    }
}
