/*
 * The callback type scanners invoke with one AbScanResultItem for each reported entry.
 */
namespace AbRegistryScanner.Events
{
    public delegate void EntryFoundEvent(AbScanResultItem resultData);
}
