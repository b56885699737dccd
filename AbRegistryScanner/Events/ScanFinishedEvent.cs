/*
 * Defines a parameterless, void callback type for an event.
 */
namespace AbRegistryScanner.Events
{
    public delegate void ScanFinishedEvent();
}
