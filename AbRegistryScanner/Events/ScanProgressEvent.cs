namespace AbRegistryScanner.Events
{
    /// <summary>
    /// This event is fired every time something worth noting happens.
    /// </summary>
    public delegate void ScanProgressEvent(ScanProgressEventArgs e);
}
