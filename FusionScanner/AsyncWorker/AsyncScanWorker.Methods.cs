/*
 * Turns the configured sources into per-drive lists of candidate files. Each source is read
 * through the MFT scanner and then narrowed step by step: by size, by blacklist, by reparse-point
 * and system attributes, by hidden attributes when those are excluded, by removing network-file
 * paths, and by file type. The result is sorted by RealSize. ScanComputer fills the configuration
 * with the NTFS drive letters and hands off to ScanDrives, and ScanFolders runs the same steps for
 * folder paths, merging folders on one drive into one list. All of them run on the
 * BackgroundWorker thread and poll _worker.CancellationPending between steps, setting e.Cancel and
 * leaving the source loop when it is set. They report progress as steps done over steps planned,
 * and keep Analytics updated with the current and finished sources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security.Permissions;
using System.Security;
using AbLog.Commons.Interfaces;
using AbMft.FileSystemScanner;
using FusionGlobal.Models;
using FusionGlobal.Filter;
using FusionGlobal.Helper;
using ZetaLongPaths;
using System.ComponentModel;
using AbCommons.Models;
using FusionGlobal;
using FusionScanner.Helper;
using ZetaLongPaths.Native;

namespace FusionScanner.AsyncWorker
{
    partial class AsyncScanWorker
    {
        /// <summary>
        /// Overwrites ScanLocation and Sources on the configuration it is given, which ScanSource
        /// passes as the shared _config, so those values stay set after the scan. Each NTFS drive
        /// becomes its lowercased first letter, e.g. a drive named "C:\" gives "c". If no NTFS
        /// drive is found, Sources is empty and Sources[0] throws; that exception reaches
        /// WorkerFinished as e.Error, which logs it and raises the cancel event.
        /// </summary>
        private Dictionary<DriveInfo, List<FileEntry>> ScanComputer(FusionConfiguration config, DoWorkEventArgs e)
        {
            _log.Info("Scan Computer Process started.");
            List<string> drives = new List<string>();
            foreach(DriveInfo drive in NtfsDriveHelper.GetNtfsDrives(_log))
            {
                drives.Add(drive.Name.Substring(0, 1).ToLower());
            }

            config.ScanLocation = FusionGlobal.Enums.ScanLocation.RegularComputer;
            config.Sources = drives.ToArray();

            Analytics.CurrentScanSource = config.Sources[0];
            // Reports the fixed setup share before ScanDrives starts counting its own filter steps
            // from zero.
            _worker.ReportProgress(_initializationProgress);

            return this.ScanDrives(config, e);
        }

        /// <summary>
        /// Returns one dictionary entry per source that ran through every step, keyed by a new
        /// DriveInfo for that source. A cancel stops the loop before the current source is added,
        /// so the dictionary then holds only the sources finished earlier.
        /// </summary>
        private Dictionary<DriveInfo, List<FileEntry>> ScanDrives(FusionConfiguration config, DoWorkEventArgs e)
        {
            _log.Info("Scan Drive Process started");
            Dictionary<DriveInfo, List<FileEntry>> driveCandidates = new Dictionary<DriveInfo, List<FileEntry>>();

            // Planned steps per source: size, blacklist and reparse/system always run, hidden
            // counts when hidden files are excluded, and file type counts when any filter exists.
            // Example: hidden excluded, filters set and two sources give 5 × 2 = 10 steps, so each
            // finished step adds 10 percent.
            int filterCount = 3;
            if (!config.UserConfig.IncludeHiddenFiles)
            {
                filterCount++;
            }
            if (config.UserConfig.Filters != null && config.UserConfig.Filters.Count > 0)
            {
                filterCount++;
            }

            // complete Work-Count for all. The 3 is the min number of needed Filters. More is a bonus
            double completeIterationCount = filterCount * config.Sources.Count();
            double currentIterationCount = 0;
            double percentageDone = 0;
            // for each drive scan the MFT
            for (int i = 0; i < config.Sources.Count(); i++)
            {
                DriveInfo currentDrive = new DriveInfo(config.Sources[i]);
                List<string> networkFiles = null;

                // The network file list is loaded from the drive before scanning and used near the
                // end of the loop to remove its paths from the results.
                if (currentDrive.DriveType == DriveType.Network)
                {
                    networkFiles = _networkDriveHelper.LoadNetworkFiles(config.Sources[i]);
                }
                // Checked both before and after the MFT read, so a cancel that is already pending
                // skips reading the drive, and one that arrives during the read skips the filters.
                if ((_worker.CancellationPending == true))
                {
                    e.Cancel = true;
                    break;
                }

                Analytics.CurrentScanSource = config.Sources[i];

                _log.Info("Scanning drive: " + (i + 1) + "/" + config.Sources.Count());
                _log.Info("Current Drive: " + config.Sources[i]);
                _log.Info("Current DriveType: " + currentDrive.DriveType);
                List<FileEntry> fileEntries = _mftScanner.ScanDriveFileEntries(config.Sources[i]);
                _log.Info("Total MFT Items: " + fileEntries.Count);

                if ((_worker.CancellationPending == true))
                {
                    e.Cancel = true;
                    break;
                }

                List<FileEntry> result = new List<FileEntry>();
                for (int f = 0; f < fileEntries.Count; f++)
                {
                    // This break leaves only the inner loop; the progress step below is still
                    // reported, and the check after it stops the drive loop.
                    if ((_worker.CancellationPending == true))
                    {
                        e.Cancel = true;
                        break;
                    }
                    // Keeps entries larger than MinSizeThreshold, judging an entry whose RealSize
                    // is 0 by its AllocatedSize instead. Example: with threshold 1024, RealSize 0
                    // and AllocatedSize 4096, the entry passes, its length is then read from disk,
                    // and if that read throws, 4096 is used as RealSize. The entry stays in the
                    // result whatever length the read returns.
                    if (fileEntries[f].RealSize > config.UserConfig.MinSizeThreshold || ((fileEntries[f].RealSize == 0) && (fileEntries[f].AllocatedSize > config.UserConfig.MinSizeThreshold)))
                    {
                        FileInfo fInfo = null;
                        if (fileEntries[f].RealSize == 0)
                        {
                            try
                            {
                                fInfo = new FileInfo(fileEntries[f].FullPath);
                                fileEntries[f].RealSize = fInfo.Length;
                            }
                            catch (Exception)
                            {
                                fileEntries[f].RealSize = fileEntries[f].AllocatedSize;
                            }
                        }
                        result.Add(fileEntries[f]);
                    }
                }
                fileEntries = result;

                // Each finished step adds one to the counter and reports the ratio as a whole
                // percent, truncated by the int cast, e.g. 3 of 10 steps reports 30.
                currentIterationCount += 1;
                percentageDone = (currentIterationCount / completeIterationCount) * 100;
                _worker.ReportProgress((int)percentageDone);

                _log.Info("Total MFT Items after  > " + config.UserConfig.MinSizeThreshold + " filter: " + fileEntries.Count);

                if ((_worker.CancellationPending == true))
                {
                    e.Cancel = true;
                    break;
                }

                fileEntries = ApplyBlacklist(fileEntries);

                currentIterationCount += 1;
                percentageDone = (currentIterationCount / completeIterationCount) * 100;
                _worker.ReportProgress((int)percentageDone);

                _log.Info("Total MFT Items after Blacklist Filter: " + fileEntries.Count);

                if ((_worker.CancellationPending == true))
                {
                    e.Cancel = true;
                    break;
                }
                try
                {
                    // Reads each file's attributes with ZlpFileInfo, once in each Where clause,
                    // and drops reparse points and system files. A single failing read throws out
                    // of the whole query, so the catch block redoes the filter one item at a time.
                    fileEntries = fileEntries.Where(x => !(new ZlpFileInfo(x.FullPath).Attributes.HasFlag(ZetaLongPaths.Native.FileAttributes.ReparsePoint))).Where(x => !(new ZlpFileInfo(x.FullPath).Attributes.HasFlag(ZetaLongPaths.Native.FileAttributes.System))).ToList();
                }
                catch (Exception e1)
                {
                    _log.Error("Something went wrong. Alternative Filter for ReparsePoints and Systemfiles activated");
                    _log.Error(e1.Message);
                    List<FileEntry> fileEntriesNew = new List<FileEntry>();
                    // In this fallback a file whose attributes cannot be read is skipped and so
                    // leaves the list. A cancel keeps only the files checked so far, and the check
                    // after this block then stops the drive loop.
                    foreach (FileEntry item in fileEntries)
                    {
                        if ((_worker.CancellationPending == true))
                        {
                            e.Cancel = true;
                            break;
                        }
                        ZlpFileInfo fInfo = null;
                        try
                        {
                            fInfo = new ZlpFileInfo(item.FullPath);
                            if (!((fInfo.Attributes & ZetaLongPaths.Native.FileAttributes.ReparsePoint) == ZetaLongPaths.Native.FileAttributes.ReparsePoint) && !((fInfo.Attributes & ZetaLongPaths.Native.FileAttributes.System) == ZetaLongPaths.Native.FileAttributes.System))
                            {
                                fileEntriesNew.Add(item);
                            }
                        }
                        catch (Exception e2)
                        {
                            continue;
                        }
                    }
                    fileEntries = fileEntriesNew;
                }

                currentIterationCount += 1;
                percentageDone = (currentIterationCount / completeIterationCount) * 100;

                _worker.ReportProgress((int)percentageDone);

                _log.Info("Total MFT Items after ReparsePoint Filter: " + fileEntries.Count);

                if ((_worker.CancellationPending == true))
                {
                    e.Cancel = true;
                    break;
                }

                // The hidden filter adds a progress step only in this branch, matching the extra
                // step filterCount adds when hidden files are excluded.
                if (!config.UserConfig.IncludeHiddenFiles)
                {
                    try
                    {
                        fileEntries = fileEntries.Where(x => !(new ZlpFileInfo(x.FullPath).Attributes.HasFlag(ZetaLongPaths.Native.FileAttributes.Hidden))).ToList();

                        _log.Info("Total MFT Items after hidden filter: " + fileEntries.Count);
                    } catch (Exception e1)
                    {
                        _log.Error("Something went wrong. Alternative Filter for Hidden Files activated");
                        List<FileEntry> fileEntriesNew = new List<FileEntry>();
                        // Fallback reads attributes through System.IO.FileInfo instead of
                        // ZlpFileInfo; a file whose attributes throw is skipped, so it is dropped
                        // rather than kept.
                        foreach (FileEntry item in fileEntries)
                        {
                            if ((_worker.CancellationPending == true))
                            {
                                e.Cancel = true;
                                break;
                            }
                            FileInfo f = null;
                            System.IO.FileAttributes attributes;
                            try
                            {
                                f = new FileInfo(item.FullPath);
                                attributes = f.Attributes;
                            }
                            catch (Exception e2)
                            {
                                continue;
                            }
                            if (!((attributes & System.IO.FileAttributes.Hidden) == System.IO.FileAttributes.Hidden))
                            {
                                fileEntriesNew.Add(item);
                            }
                        }
                        fileEntries = fileEntriesNew;
                    }

                    currentIterationCount += 1;
                    percentageDone = (currentIterationCount / completeIterationCount) * 100;

                    _worker.ReportProgress((int)percentageDone);
                }

                // Removes entries whose FullPath exactly equals, with the case-sensitive default
                // string comparison, a path from the network list loaded at the start of this
                // iteration.
                if (currentDrive.DriveType == DriveType.Network && networkFiles != null && networkFiles.Count > 0)
                {
                    fileEntries.RemoveAll(x => networkFiles.Contains(x.FullPath));
                }

                if (config.UserConfig.Filters != null && config.UserConfig.Filters.Count > 0)
                {
                    // A single filter of type None with no extensions means no file-type
                    // restriction, so the list is left as is. The step is still counted because
                    // filterCount added it whenever any filter exists, which keeps the total
                    // reachable.
                    if (!(config.UserConfig.Filters.Count == 1 && config.UserConfig.Filters[0].FilterType == FusionGlobal.Enums.FilterType.None && config.UserConfig.Filters[0].FileExtensions.Count() == 0))
                    {
                        fileEntries = ApplyFiletypeFilter(fileEntries, config.UserConfig.Filters);
                        _log.Info("Total MFT Items after Filetype filter: " + fileEntries.Count);
                    }
                    currentIterationCount += 1;
                    percentageDone = (currentIterationCount / completeIterationCount) * 100;
                    _worker.ReportProgress((int)percentageDone);
                }

                // Each source gets its own new DriveInfo key and its list sorted ascending by
                // RealSize. The source is recorded in ScannedSources only after every step ran
                // without a cancel.
                driveCandidates.Add(new DriveInfo(config.Sources[i]), fileEntries.OrderBy(s => s.RealSize).ToList());
                Analytics.ScannedSources.Add(config.Sources[i]);

            }
            return driveCandidates;
        }

        /// <summary>
        /// Works like ScanDrives but per folder. The reparse/system filter runs first and uses
        /// System.IO; a file whose attributes cannot be read is dropped, as in ScanDrives.
        /// </summary>
        private Dictionary<DriveInfo, List<FileEntry>> ScanFolders(FusionConfiguration config, DoWorkEventArgs e)
        {
           
            _log.Info("Scan Folder Process started");
            Dictionary<DriveInfo, List<FileEntry>> driveCandidates = new Dictionary<DriveInfo, List<FileEntry>>();

            List<List<FileEntry>> fileEntriesLists = new List<List<FileEntry>>();

            // Sources is used as configured here, and Sources[0] must exist for this line to
            // succeed.
            Analytics.CurrentScanSource = config.Sources[0];
            _worker.ReportProgress(_initializationProgress);

            int filterCount = 3;
            if (!config.UserConfig.IncludeHiddenFiles)
            {
                filterCount++;
            }
            if (config.UserConfig.Filters != null && config.UserConfig.Filters.Count > 0)
            {
                filterCount++;
            }

            double completeIterationCount = (filterCount) * config.Sources.Count(); // complete Work-Count for all. The 3 is the min number of needed Filters. More is a bonus
            double currentIterationCount = 0;
            double percentageDone = 0;
            // for each drive get the file entries that contain the file path
            for (int i = 0; i < config.Sources.Count(); i++)
            {
                if ((_worker.CancellationPending == true))
                {
                    e.Cancel = true;
                    break;
                }

                Analytics.CurrentScanSource = config.Sources[i];
                // Path.GetPathRoot turns a folder such as "D:\Media\Set" into "D:\", so the drive
                // type, the network file list and the later grouping all come from the folder's
                // root.
                DriveInfo currentDrive = new DriveInfo(Path.GetPathRoot(config.Sources[i]));

                List<string> networkFiles = null;
                if (currentDrive.DriveType == DriveType.Network)
                {
                    networkFiles = _networkDriveHelper.LoadNetworkFiles(Path.GetPathRoot(config.Sources[i]));
                }

                List<FileEntry> fileEntries = _mftScanner.ScanFolderFileEntries(config.Sources[i]);
                _log.Info("Scanning Folder: " + (i + 1) + "/" + config.Sources.Count());
                _log.Info("Current Folder: " + config.Sources[i]);
                _log.Info("Total MFT Items: " + fileEntries.Count);
                // GetFileAttributes catches its own exceptions, so unlike ScanDrives this query
                // needs no item-by-item fallback. Attributes are read once per Where clause for
                // each file.
                fileEntries = fileEntries.Where(x => !GetFileAttributes(x.FullPath).HasFlag(System.IO.FileAttributes.ReparsePoint)).Where(x => !GetFileAttributes(x.FullPath).HasFlag(System.IO.FileAttributes.System)).ToList();

                currentIterationCount += 1;
                percentageDone = (currentIterationCount / completeIterationCount) * 100;
                _worker.ReportProgress((int)percentageDone);

                _log.Info("Total MFT Items after ReparsePoint and system Filter: " + fileEntries.Count);

                if ((_worker.CancellationPending == true))
                {
                    e.Cancel = true;
                    break;
                }

                List<FileEntry> result = new List<FileEntry>();
                // Same size rule as ScanDrives, but this loop has no cancellation check, so a
                // cancel is noticed only after the whole folder has been sized.
                for (int f = 0; f < fileEntries.Count; f++)
                {
                    if (fileEntries[f].RealSize > config.UserConfig.MinSizeThreshold || ((fileEntries[f].RealSize == 0) && (fileEntries[f].AllocatedSize > config.UserConfig.MinSizeThreshold)))
                    {
                        FileInfo fInfo = null;
                        if (fileEntries[f].RealSize == 0)
                        {
                            try
                            {
                                fInfo = new FileInfo(fileEntries[f].FullPath);
                                fileEntries[f].RealSize = fInfo.Length;
                            }
                            catch (Exception)
                            {
                                fileEntries[f].RealSize = fileEntries[f].AllocatedSize;
                            }
                        }
                        result.Add(fileEntries[f]);
                    }
                }
                fileEntries = result;
                
                currentIterationCount += 1;
                percentageDone = (currentIterationCount / completeIterationCount) * 100;
                _worker.ReportProgress((int)percentageDone);

                _log.Info("Total MFT Items after > " + config.UserConfig.MinSizeThreshold + " filter: " + fileEntries.Count);

                if ((_worker.CancellationPending == true))
                {
                    e.Cancel = true;
                    break;
                }

                fileEntries = ApplyBlacklist(fileEntries);

                currentIterationCount += 1;
                percentageDone = (currentIterationCount / completeIterationCount) * 100;
                _worker.ReportProgress((int)percentageDone);

                _log.Info("Total MFT Items after Blacklist Filter: " + fileEntries.Count);

                if ((_worker.CancellationPending == true))
                {
                    e.Cancel = true;
                    break;
                }

                if (!config.UserConfig.IncludeHiddenFiles)
                {
                    // Files whose attributes cannot be read also carry the Hidden flag through
                    // GetFileAttributes, so this filter drops them as well.
                    fileEntries = fileEntries.Where(x => !GetFileAttributes(x.FullPath).HasFlag(System.IO.FileAttributes.Hidden)).ToList();
                    currentIterationCount += 1;
                    percentageDone = (currentIterationCount / completeIterationCount) * 100;

                    _worker.ReportProgress((int)percentageDone);

                    _log.Info("Total MFT Items after HiddenFiles Filter: " + fileEntries.Count);
                }

                if ((_worker.CancellationPending == true))
                {
                    e.Cancel = true;
                    break;
                }

                if (currentDrive.DriveType == DriveType.Network && networkFiles != null && networkFiles.Count > 0)
                {
                    fileEntries.RemoveAll(x => networkFiles.Contains(x.FullPath));
                }

                if (config.UserConfig.Filters != null && config.UserConfig.Filters.Count > 0)
                {
                    if (!(config.UserConfig.Filters.Count == 1 && config.UserConfig.Filters[0].FilterType == FusionGlobal.Enums.FilterType.None && config.UserConfig.Filters[0].FileExtensions.Count() == 0))
                    {
                        fileEntries = ApplyFiletypeFilter(fileEntries, config.UserConfig.Filters);
                        _log.Info("Total MFT Items after Filetype filter: " + fileEntries.Count);
                    }
                    currentIterationCount += 1;
                    percentageDone = (currentIterationCount / completeIterationCount) * 100;
                    _worker.ReportProgress((int)percentageDone);
                }

                // Another folder on the same drive appends to the list that is already there, and
                // the list is sorted by size again so equal sizes stay next to each other.
                if (driveCandidates != null && driveCandidates.Keys.Any(x => x.Name == currentDrive.Name))
                {
                    List<FileEntry> currentEntries = new List<FileEntry>();
                    // TryGetValue returns the list object stored in the dictionary, so AddRange
                    // and Sort change the stored list in place and nothing has to be added again.
                    // Single cannot find two matches, because a key with this Name is only added
                    // when none exists.
                    driveCandidates.TryGetValue(driveCandidates.Keys.Single(x => x.Name == currentDrive.Name), out currentEntries);
                    currentEntries.AddRange(fileEntries);
                    currentEntries.Sort((a, b) => a.RealSize.CompareTo(b.RealSize));
                } else
                {
                    // The first folder seen on a drive creates the entry, with its list sorted
                    // ascending by RealSize.
                    driveCandidates.Add(new DriveInfo(config.Sources[i]), fileEntries.OrderBy(s => s.RealSize).ToList());
                }

                fileEntriesLists.Add(fileEntries);
                // ScannedSources records the folder path as configured, not its drive root.
                Analytics.ScannedSources.Add(config.Sources[i]);
            }
            return driveCandidates;
        }

        /// <summary>
        /// The attributes of a file that cannot be read, for example because it was deleted, is
        /// locked or its path is too long, come back with every flag set, so the filters drop it.
        /// </summary>
        private static System.IO.FileAttributes GetFileAttributes(string path)
        {
            try
            {
                return new FileInfo(path).Attributes;
            }
            catch (Exception)
            {
                return (System.IO.FileAttributes)(-1);
            }
        }
    }
}
