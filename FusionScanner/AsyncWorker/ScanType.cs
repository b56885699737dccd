/*
 * Defines two scan kinds, Drive and Folder.
 */
namespace FusionScanner.AsyncWorker
{
    public enum ScanType
    {
        Drive,
        Folder
    }
}
