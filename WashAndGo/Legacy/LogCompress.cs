/*
 * Rotates and gzips this program's numbered log files in its log folder under the user's roaming
 * ApplicationData, keeping at most maxNo compressed archives. CompressAndCleanup first finds the
 * highest number among the uncompressed rotated logs. It then moves the existing ".gz" archives up
 * to make room for them. Finally it compresses each of those logs with Compress and deletes the
 * plain file. Every file step swallows its own exceptions, so one locked or odd file does not stop
 * the rest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace WashAndGo.Legacy
{
    class LogCompress
    {
        //Compress:
        public static void CompressAndCleanup(int maxNo, string progName)
        {
            DateTime timeStart = DateTime.Now;

            string folderPathStr =
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                "\\Obrotia\\" + progName + "\\log\\";

            //\AppData\Roaming\Obrotia\AppName\log\"
            string fileMask = progName + ".log.";

            DirectoryInfo di = new DirectoryInfo(folderPathStr);

            // Stays -1 when the folder is missing and 0 when only ".log.0" exists; both end the
            // method at the early return below.
            int lastNo = -1;
            if (di.Exists)
            {
                //1. Determining Files
                FileInfo[] rgFiles = di.GetFiles();
                foreach (FileInfo fi in rgFiles)
                {
                    if (fi.Name.StartsWith(fileMask) && !fi.Name.EndsWith(".gz"))
                    {
                        try
                        {
                            // Only the final character of the name is parsed, so a name not ending
                            // in a digit throws here and is skipped.
                            var no = int.Parse(fi.Name[fi.Name.Length - 1].ToString() ?? "");
                            if (no > lastNo)
                                lastNo = no;
                        }
                        catch (Exception)
                        {
                            //Ignored
                        }
                    }
                }
            }

            if (lastNo < 1)
                return; //nothing to do

            //2. rename old ones
            for (int i = 0; i < lastNo; i++)
            {
                // Example with lastNo 2 and maxNo 3: the first pass deletes .3.gz and moves .2.gz
                // to .3 and .1.gz to .2. The second pass does the same again, leaving slots 1 and
                // 2 free for the two new archives. Counting down keeps each move from overwriting
                // an archive that has not moved yet.
                for (int j = maxNo; j > 0; j--)
                {
                    try
                    {
                        FileInfo fi = new FileInfo(folderPathStr + progName + ".log." + j.ToString() + ".gz");
                        if (fi.Exists)
                        {
                            if (j == maxNo)
                                fi.Delete();
                            else
                            {
                                fi.MoveTo(folderPathStr + progName + ".log." + (j + 1).ToString() + ".gz");
                            }
                        }
                    }
                    catch (Exception)
                    {
                        //Ignored
                    }
                }
            }

            //3. Compress the rest
            FileInfo[] rgFiles2 = di.GetFiles();
            foreach (FileInfo fi in rgFiles2)
            {
                if (fi.Name.StartsWith(fileMask) && !fi.Name.EndsWith(".gz"))
                {
                    try
                    {
                        var no = int.Parse(fi.Name[fi.Name.Length - 1].ToString() ?? "");
                        // Logs numbered above maxNo are deleted without being archived, since no
                        // archive slot is kept for them.
                        if (no > maxNo)
                        {
                            fi.Delete();
                        }
                        else
                        {
                            Compress(fi);
                            // Runs only if Compress returned, so a failed compression leaves the
                            // plain log in place.
                            fi.Delete();
                        }
                    }
                    catch (Exception)
                    {
                        //Ignored
                    }
                }
            }

            TimeSpan ts = DateTime.Now - timeStart;
            Console.WriteLine("Compressed old log files in " + (int)ts.TotalMilliseconds + " milliseconds.");

        }

        /// <summary>
        /// Writes the gzip of the file next to it as name + ".gz", replacing any file with that
        /// name. The nested usings close the GZipStream first, which writes out the rest of the
        /// gzip data before the output file closes.
        /// </summary>
        public static void Compress(FileInfo fi)
        {
            // Get the stream of the source file.
            using (FileStream inFile = fi.OpenRead())
            {
                using (FileStream outFile = File.Create(fi.FullName + ".gz"))
                {
                    using (GZipStream Compress = new GZipStream(outFile,CompressionMode.Compress))
                    {
                        inFile.CopyTo(Compress);
                    }
                }
            }
        }

    }
}
