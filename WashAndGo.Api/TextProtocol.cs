/*
 * Writes a cleaning report as a plain text file in the language chosen at construction. The
 * constructor reads the Cleaner's protocol once and builds all body lines eagerly. m_content gets
 * the overview, the detailed report and a registry heading, and m_contentDetails gets the removed
 * registry key paths. Create later adds a header with the Cleaner's counters and writes header,
 * m_content and m_contentDetails in that order, retrying the write up to three times. Cleaning
 * therefore has to be finished before construction, because later changes to the protocol are not
 * picked up by the body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WashAndGo.Api.Results.ResultTree;
using WashAndGo.Api.Results.ResultTree.Protocol;
using System.IO;
using System.Threading;

namespace WashAndGo.Api
{
      /// <summary>
      /// Implementation of TextProtocol, which comes from AProtocol 
      /// </summary>
      public class TextProtocol : AProtocol    
      {
          #region Data
          //content that must be written in the text file
          List<string> m_content = new List<string>();
          /// <summary>
          /// Holds only registry key paths; since Create writes it after m_content, these paths
          /// land under the registry heading that ends m_content.
          /// </summary>
          List<string> m_contentDetails = new List<string>();

          // The cleaner instance
          private Cleaner m_cleaner;

           //Is this system with GermanLanguage
          private bool _isGermanLanguage = true;
          #endregion

          #region Constructor
          /// <summary>
          /// Create an instance of TextProtocol
          /// </summary>
          public TextProtocol(Cleaner cleaner,bool isGermanLanguage)
          {
              // Must be assigned before the Create* helpers below run, since all of them read it.
              m_cleaner = cleaner;

              //Set to true, it is germanLanguage, otherwise with not
              _isGermanLanguage = isGermanLanguage;  

              m_content.Add(TranslateLanguageRessource("WashAndGo.Pdf.ExecClean") + ":");

              //Get a text overview
              List<string> overview = new List<string>();
              // Throws if the cleaner, its protocol or its application list is null, so a
              // TextProtocol cannot be built from an incomplete Cleaner.
              CreateOverview(overview);
              foreach (string item in overview)
              {
                  m_content.Add(item);
              }
              // Two empty lines separate each section in the output.
              m_content.Add("");
              m_content.Add("");   

              // heading
              m_content.Add(TranslateLanguageRessource("WashAndGo.Pdf.DetailedReport") + ":");

              //Create detail report
              List<string> details = new List<string>();
              // Relies on the null checks done by CreateOverview just above, since CreateDetails
              // has no guards of its own.
              CreateDetails(details);

              foreach (string item in details)
              {
                  m_content.Add(item);
              }
              m_content.Add("");
              m_content.Add("");

              // heading
              m_content.Add(TranslateLanguageRessource("WashAndGo.Pdf.DeleteRegkey") + ":");

              List<string> registryContent = new List<string>();
              CreateRegistry(registryContent);

              foreach (var item in registryContent)
              {
                  // Kept apart from m_content so Create can put two blank lines between the
                  // registry heading and the key paths.
                  m_contentDetails.Add(item);
              }
          }

          /// <summary>
          /// Flattens the bad key paths of every scan of the backup source's registry scanner, in
          /// scan order; a key found by two scans appears twice.
          /// </summary>
          private void CreateRegistry(List<string> registryContent)
          {
              foreach (var scanner in m_cleaner.Backup.From.RegScanner.Scans)
              {
                  registryContent.AddRange(scanner.BadKeys.Select(key => key.RegKeyPath));
              }
          }
        #endregion

          #region Public Methods      
          /// <summary>
          /// Create the text protocol and save it
          /// </summary>
          /// <param name="pdfFile">the Uri to the protocol file</param>
          public override void Create(Uri pdfFile,string version)
          {
              // Header lines use DateTime.Now at the moment Create runs, not the time the
              // constructor collected the data.
              StringBuilder builder = new StringBuilder();
              builder.AppendLine(string.Format(TranslateLanguageRessource("WashAndGo.Pdf.CleanReport"), DateTime.Now));
              builder.AppendLine(TranslateLanguageRessource("WashAndGo.Pdf.Info"));
              builder.AppendLine("");
              builder.AppendLine("");
              System.Reflection.Assembly assembly = System.Reflection.Assembly.GetEntryAssembly();
              // The program name shown is the entry assembly's name, not this library's.
              builder.AppendLine(string.Format(TranslateLanguageRessource("WashAndGo.Pdf.CleanProgram"), assembly.GetName().Name));
              builder.AppendLine("");
              builder.AppendLine(string.Format(TranslateLanguageRessource("WashAndGo.Pdf.Version"), version));
              builder.AppendLine("");
              // The end time uses a fixed day.month.year 24-hour pattern, independent of the
              // current culture.
              builder.AppendLine(string.Format(TranslateLanguageRessource("WashAndGo.Pdf.CleanEnd"), DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss")));
              builder.AppendLine("");

              // One of two resource lines states whether the Cleaner holds a backup.
              if (m_cleaner.Backup.HasBackup)
              {
                  builder.AppendLine(TranslateLanguageRessource("WashAndGo.Pdf.BackupStatus1"));
              }
              else
              {
                  builder.AppendLine(TranslateLanguageRessource("WashAndGo.Pdf.BackupStatus2"));
              }
              builder.AppendLine("");

              // These summary counts come straight from the Cleaner's properties at write time.
              builder.AppendLine(string.Format(TranslateLanguageRessource("WashAndGo.Pdf.DeletedRegkey"), m_cleaner.DeletedRegistryKeyCount));
              builder.AppendLine("");
              builder.AppendLine(string.Format(TranslateLanguageRessource("WashAndGo.Pdf.TracesDeleted"), m_cleaner.TracesToBeDeletedCount));
              builder.AppendLine("");

              builder.AppendLine(string.Format(TranslateLanguageRessource("WashAndGo.Pdf.DeletedFiles"), m_cleaner.FilesDeletedCount));
              builder.AppendLine("");
              builder.AppendLine(string.Format(TranslateLanguageRessource("WashAndGo.Pdf.FreeMemory"), m_cleaner.FileGarbageMegaBytes));
              builder.AppendLine();
              builder.AppendLine();

              foreach (string item in m_content)
              {
                  builder.AppendLine(item);
              }
              builder.AppendLine();
              builder.AppendLine();

              foreach (string item in m_contentDetails)
              {
                  builder.AppendLine(item);
              }

              // Up to three attempts with a 5 s pause after each failure; e.g. failures on
              // attempts 1 and 2 and success on 3 cost about 10 s, while a third failure throws
              // "Can't save Protocol" wrapping the last error.
              int TryCount = 3;
              for (int i = 1; i <= TryCount; i++)
              {
                  try
                  {
                      try
                      {
                          // StreamWriter with a path replaces any existing file at that location.
                          using (StreamWriter protocol = new StreamWriter(pdfFile.LocalPath))
                          {
                              protocol.Write(builder.ToString());
                          }
                      }
                      catch (DirectoryNotFoundException)
                      {
                          // A missing folder is created and the write repeated within the same
                          // attempt; if that second write fails, the outer catch counts it as a
                          // failed attempt.
                          Directory.CreateDirectory(Path.GetDirectoryName(pdfFile.LocalPath));
                          using (StreamWriter protocol = new StreamWriter(pdfFile.LocalPath))
                          {
                              protocol.Write(builder.ToString());
                          }
                      }
                  }
                  catch (Exception exp)
                  {
                      if (i < TryCount)
                      {
                          Thread.Sleep(5000);
                          continue;
                      }
                      throw new Exception("Can't save Protocol", exp);
                  }
                  // Leaves the retry loop after the first successful write.
                  break;
              }
          }
          #endregion

            #region Private Methods
            /// <summary>
            /// Create a clean protocol overview text
            /// </summary>
            /// <param name="overview">the overview text</param>
            private void CreateOverview(List<string> overview)
            {
                if (overview == null)
                {
                    throw new ArgumentNullException("overview");
                }

                // The explicit NullReferenceExceptions name the missing member, so a failure
                // points at which part of the Cleaner was not filled.
                if (m_cleaner == null)
                {
                    throw new NullReferenceException("m_cleaner");
                }

                if (m_cleaner.CleaningProtocol == null)
                {
                    throw new NullReferenceException("m_cleaner.CleaningProtocol");
                }

                if (m_cleaner.CleaningProtocol.CleanedApplications == null)
                {
                    throw new NullReferenceException("m_cleaner.CleaningProtocol.CleanedApplications");
                }

                // Sorting by the display name in the chosen language keeps this overview in the
                // same order as the detailed report.
                foreach (var app in m_cleaner.CleaningProtocol.CleanedApplications.OrderBy(item => item.GetDisplayName(_isGermanLanguage)))
                {
                    // The resource is fetched per application and must contain placeholders for
                    // the display name and the entry count.
                    string langEntry = TranslateLanguageRessource("WashAndGo.Pdf.Traces");
                    if (langEntry == null)
                    {
                        throw new NullReferenceException("langEntry");
                    }

                    if (app.Name == null)
                    {
                        throw new NullReferenceException("app.Name");
                    }

                    if (app.ChildNodes == null)
                    {
                        throw new NullReferenceException("app.ChildNodes");
                    }

                    // The size is appended in KB with no decimals and culture-specific digit
                    // grouping; e.g. CleanDataSize 1536000 bytes becomes 1536000 / 1024 = 1500,
                    // shown as "1,500KB" under an English culture.
                    overview.Add(string.Format(langEntry, app.GetDisplayName(_isGermanLanguage),app.ChildNodes.Count()) + " " + string.Format("{0:N0}KB", app.CleanDataSize / 1024f));
                }
            }
      
            /// <summary>
            /// Create a fully detailed overview report
            /// </summary>
            /// <param name="overview">the overview string</param>
            private void CreateDetails(List<string> overview)
            {
                // With no cleaned applications nothing is added, leaving the detailed heading
                // followed only by blank lines.
                if (m_cleaner.CleaningProtocol.CleanedApplications.Count() > 0)
                {
                    foreach (var app in m_cleaner.CleaningProtocol.CleanedApplications.OrderBy(item => item.GetDisplayName(_isGermanLanguage)))
                    {
                        // Here the KB value is passed as the third format argument, so the Traces2
                        // resource decides how the size is formatted.
                        overview.Add(string.Format(TranslateLanguageRessource("WashAndGo.Pdf.Traces2"), app.GetDisplayName(_isGermanLanguage), app.ChildNodes.Count(), app.CleanDataSize / 1024f));

                        // The four per-application lookups split entries into deleted folders,
                        // deleted files, changed files and deleted registry keys.
                        var deletedDirs = m_cleaner.CleaningProtocol.GetDeletedDirectoriesForApplication(app);
                        var deletedFiles = m_cleaner.CleaningProtocol.GetDeletedFilesForApplication(app);
                        var changedFiles = m_cleaner.CleaningProtocol.GetChangedFilesForApplication(app);
                        var changedRegKeys = m_cleaner.CleaningProtocol.GetDeletedRegistryKeysForApplication(app);

                        // The files heading appears only when there is at least one folder or file
                        // entry; the registry block below can appear without it.
                        if ((deletedDirs.Count()) > 0 || (deletedFiles.Count() > 0) || (changedFiles.Count() > 0))
                        {
                            overview.Add(TranslateLanguageRessource("WashAndGo.Pdf.FilesDir"));
                            foreach (var item in deletedDirs)
                            {
                                overview.Add(string.Format(@"{0}", item.Name) + " " + GetStatusString(item));
                            }

                            foreach (var item in deletedFiles)
                            {
                                overview.Add(string.Format(@"{0}", item.Name) + " " + GetStatusString(item));
                            }

                            foreach (var item in changedFiles)
                            {
                                overview.Add(string.Format(@"{0}", item.Name) + " " + GetStatusString(item));
                            }
                            // A blank line separates the file and registry blocks only when both
                            // are present.
                            if (changedRegKeys.Count() > 0)
                            {
                                overview.Add(string.Empty);
                            }
                        }

                        if (changedRegKeys.Count() > 0)
                        {
                            overview.Add(TranslateLanguageRessource("WashAndGo.Pdf.Regkey"));
                            foreach (var item in changedRegKeys)
                            {
                                overview.Add(string.Format(@"{0}", item.Name) + " " + GetStatusString(item));
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Returns the string type for the status string
            /// </summary>
            /// <param name="item">the item, to which the status was returned</param>
            /// <returns>the status it was deleted or not etc</returns>
            private string GetStatusString(IResultTreeNode item)
            {
                // Maps the protocol's delete status to a bracketed translated note: deleted,
                // deleted on reboot, or for CHANGED_SUCCESS the EntrySkipped text; UNDEFINED and
                // any other status give an empty string, leaving a trailing space after the name.
                if (m_cleaner.CleaningProtocol.GetDeleteStatus(item) == DeleteStatus.DELETE_SUCCESS)
                {
                    return @"(" + TranslateLanguageRessource("WashAndGo.Pdf.EntryDeleted") + @")";
                }
                else if (m_cleaner.CleaningProtocol.GetDeleteStatus(item) == DeleteStatus.MARKED_TO_BE_DELETED_AT_SYSTEM_START)
                {
                    return @"(" + TranslateLanguageRessource("WashAndGo.Pdf.EntryDeletedOnReboot") + @")";
                }
                else if (m_cleaner.CleaningProtocol.GetDeleteStatus(item) == DeleteStatus.UNDEFINED)
                {
                    return string.Empty;
                }
                else if (m_cleaner.CleaningProtocol.GetDeleteStatus(item) == DeleteStatus.CHANGED_SUCCESS)
                {
                    return @"(" + TranslateLanguageRessource("WashAndGo.Pdf.EntrySkipped") + @")";
                }
                return string.Empty;
            }
          #endregion
    }
}
