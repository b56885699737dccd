using System;

namespace WashAndGo.Interfaces
{
    /// <summary>
    /// An item that can ask its view to bring it into sight.
    /// </summary>
    public interface IRevealable
    {
        event EventHandler RevelationRequested;
    }
}
