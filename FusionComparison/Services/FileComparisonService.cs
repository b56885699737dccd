using AbLog.Commons.Interfaces;
using FusionGlobal.Enums;
using FusionGlobal.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using ZetaLongPaths;

namespace FusionComparison.Services
{
    /// <summary>
    /// Compares the contents of files by the chosen ComparisonAlgorithm.
    /// </summary>
    public class FileComparisonService
    {
        public delegate void ProgressUpdateEvent(ScanProgress progress);
        public ProgressUpdateEvent UpdateProgressEvent;

        /// <summary>
        /// 81920 bytes per read; a byte comparison holds two such buffers, 160 KiB per file pair.
        /// </summary>
        private const int BUFFER_SIZE = 81920;
        private readonly IAbLog log;

        public FileComparisonService(FusionConfiguration configuration, IAbLog log)
        {
            this.log = log;
        }

        /// <summary>
        /// Groups the files by equal content. Key is the first file of a group in list order (the
        /// original), value the later files with the same content; groups without duplicates are left
        /// out. A file that cannot be read is logged and skipped; on cancel the groups found so far are
        /// returned.
        /// </summary>
        public Dictionary<ZlpFileInfo, List<ZlpFileInfo>> CompareBulkFiles(List<ZlpFileInfo> files, ComparisonAlgorithm algorithm, BackgroundWorker worker, ScanProgress progress)
        {
            var groups = new Dictionary<ZlpFileInfo, List<ZlpFileInfo>>();
            var hashes = new Dictionary<string, ZlpFileInfo>();
            // Progress continues from the caller's value; starting at 40 with 3 files it reports
            // 41, 42, 43.
            int startValue = progress.CurrentValue;

            for (int i = 0; i < files.Count; i++)
            {
                // Checked only between files; a file already being read is finished first.
                if (worker.CancellationPending)
                {
                    break;
                }
                try
                {
                    ZlpFileInfo original = null;
                    if (algorithm == ComparisonAlgorithm.ByteByByte)
                    {
                        // Only group keys are checked, since every member equals its key; n
                        // distinct files can cost n(n-1)/2 pair reads.
                        original = groups.Keys.FirstOrDefault(x => HaveSameContent(x, files[i]));
                    }
                    else
                    {
                        // Equal digests count as equal content; no bytes are compared for MD5 or
                        // SHA256.
                        string hash = GetHash(files[i], algorithm);
                        if (!hashes.TryGetValue(hash, out original))
                        {
                            hashes.Add(hash, files[i]);
                        }
                    }

                    if (original != null)
                    {
                        // original always has a group, because a hash is stored only in the same
                        // iteration that adds its file as a key.
                        groups[original].Add(files[i]);
                    }
                    else
                    {
                        groups.Add(files[i], new List<ZlpFileInfo>());
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Cannot compare " + files[i].FullName + " - " + ex.Message);
                }
                // Advances for failed files too, so the count moves by exactly one per file.
                progress.CurrentValue = startValue + i + 1;
                UpdateProgressEvent?.Invoke(progress);
            }
            // Groups without later files are dropped.
            return groups.Where(x => x.Value.Count > 0).ToDictionary(x => x.Key, x => x.Value);
        }

        private static string GetHash(ZlpFileInfo file, ComparisonAlgorithm algorithm)
        {
            // Any value other than MD5 selects SHA256.
            using (HashAlgorithm hashAlgorithm = algorithm == ComparisonAlgorithm.MD5 ? (HashAlgorithm)MD5.Create() : SHA256.Create())
            using (var stream = File.OpenRead(file.FullName))
            {
                return Convert.ToBase64String(hashAlgorithm.ComputeHash(stream));
            }
        }

        private static bool HaveSameContent(ZlpFileInfo file1, ZlpFileInfo file2)
        {
            using (var stream1 = File.OpenRead(file1.FullName))
            using (var stream2 = File.OpenRead(file2.FullName))
            {
                // Files of different length are rejected without reading any content.
                if (stream1.Length != stream2.Length)
                {
                    return false;
                }
                var buffer1 = new byte[BUFFER_SIZE];
                var buffer2 = new byte[BUFFER_SIZE];
                int read1;
                while ((read1 = stream1.Read(buffer1, 0, BUFFER_SIZE)) > 0)
                {
                    int read2 = 0;
                    // Read may return fewer bytes than asked, so buffer2 is filled up to read1; a
                    // zero read means file2 ended early.
                    while (read2 < read1)
                    {
                        int read = stream2.Read(buffer2, read2, read1 - read2);
                        if (read == 0)
                        {
                            return false;
                        }
                        read2 += read;
                    }
                    for (int i = 0; i < read1; i++)
                    {
                        if (buffer1[i] != buffer2[i])
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
        }
    }
}
