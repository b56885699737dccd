/*
 * The contract each scanner implements: Name and ShouldExecute settings, a CanExecute flag, Init,
 * Execute and CleanUp, plus found-entry and progress events.
 */
using AbRegistryScanner.Events;

namespace AbRegistryScanner.Interfaces
{
    public interface IScanner
    {
        event ShouldExecuteChangedEvent OnShouldExecuteChanged;
        bool ShouldExecute { get; set; }
        bool CanExecute { get; }
        string Name { get; set; }
        bool Init();
        void Execute();
        event EntryFoundEvent OnEntryFound;
        event ScanProgressEvent OnScanProgress;
        bool CleanUp();
    }
}
