namespace ChuckCore.Perform.FileContentPatternProcessors
{
    public interface IFileContentPatternProcessorEx:IFileContentPatternProcessor
	{
		/// <summary>
		/// Settable content lets a processor work on supplied text; NewContent exposes the result.
		/// </summary>
		string OldContent { get; set; }
		string NewContent { get; }

	}
}
