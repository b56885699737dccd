/*
 * A parameterless callback type; scanners raise it from their ShouldExecute setter after notifying
 * the property change.
 */
namespace AbRegistryScanner.Events
{
    public delegate void ShouldExecuteChangedEvent();
}
