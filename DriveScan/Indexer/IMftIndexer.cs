/*
 * Declares a disposable indexer that builds a drive's index into a database.
 */
using System;
using DriveScan.DB;

namespace DriveScan.Indexer
{
	public interface IMftIndexer:IDisposable
	{
		bool CreateIndex(String drive, IDatabase database, GetIndexingStatus indexingStatus, int cacheSize, ref bool abort);
	}
}
