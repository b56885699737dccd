using System;

namespace WashAndGo.Interfaces
{
    /// <summary>
    /// An item that can ask its view to scroll it to the top.
    /// </summary>
    public interface IScrollToTop
    {
        event EventHandler ScrollToTopRequested;
    }
}
