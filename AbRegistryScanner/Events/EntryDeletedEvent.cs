/*
 * A callback type that receives an EntryDeletedEventArgs with a message and step counts.
 */
namespace AbRegistryScanner.Events
{
    public delegate void EntryDeletedEvent(EntryDeletedEventArgs e);

}
