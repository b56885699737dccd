using System;

namespace ChuckCore.Perform.FileContentPatternProcessors.Helpers
{
	/// <summary>
	/// Values are distinct bits, so entries may combine several types with bitwise OR.
	/// </summary>
	[Flags]
	public enum CacheEntryTypes
	{
		Edited = 8,
		Sparse = 65536,
		Sticky = 4,
		TrackOffline = 16,
		TrackOnline = 32,
		Cookie = 1048576,
		Normal = 1,
		UrlHistory = 2097152,
	}
}
