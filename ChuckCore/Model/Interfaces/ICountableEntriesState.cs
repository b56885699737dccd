namespace ChuckCore.Model.Interfaces
{
    /// <summary>
    /// A state that stands for a number of traces: a file, the entries inside a file, a registry
    /// key with its values.
    /// </summary>
    public interface ICountableEntriesState
    {
        long NumberOfCountableEntries { get; }
    }
}
