/*
 * Builds a PDF cleaning report from a Cleaner's protocol. The constructor prepares two TreeLine
 * lists: a summary of the cleaned applications, and a detailed list of deleted directories, files,
 * changed files and registry keys, each colored by its delete status, followed by a registry
 * section. Create then writes a cover page and an information page into the shared File. It
 * appends each list that has more than its fixed heading lines, and saves the result with up to
 * three attempts. Every visible text goes through the static TranslateLanguageRessource delegate,
 * which must be assigned before an instance is constructed.
 */
using ZalsaNix;
using PdfSharp.Drawing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Media.Imaging;
using WashAndGo.Api.Results.ResultTree;
using File = ZalsaNix.File;

namespace WashAndGo.Api
{
    public class PDFProtocol : AProtocol
    {
        /// <summary>
        /// Shared document: WrapperPage, ContentPage and createPage all receive this instance, and
        /// Create saves it at the end.
        /// </summary>
        private File m_file = new File();
        private Cleaner m_cleaner;
        /// <summary>
        /// Starts with only the heading line, so Create renders it only when its count exceeds one.
        /// </summary>
        private List<TreeLine> m_content = new List<TreeLine>();
        /// <summary>
        /// Gets the heading, an optional application block, three spacer lines and an optional
        /// registry block, so a count of exactly four means neither optional block was added.
        /// </summary>
        private List<TreeLine> m_contentDetails = new List<TreeLine>();
        private Uri m_smallLogo;
        private Uri m_bigLogo;
        /// <summary>
        /// Passed to GetDisplayName so applications are named and sorted in the chosen language.
        /// </summary>
        bool _isGermanLanguage = true;

        public PDFProtocol(Cleaner cleaner, Uri smallLogo, Uri bigLogo, bool isGermanLanguage)
        {
            _isGermanLanguage = isGermanLanguage;
            m_smallLogo = smallLogo;
            m_bigLogo = bigLogo;
            // Must be assigned before createOverview and createDetails run below, because both
            // read m_cleaner.CleaningProtocol.
            m_cleaner = cleaner;

            // Heading of the summary; it stays the sole entry when no application produced a row.
            var line1 =new TreeLine()
            {
                Text = TranslateLanguageRessource("WashAndGo.Pdf.ExecClean"), FontSize = 14,
                Style = PdfSharp.Drawing.XFontStyle.Bold
            };
            m_content.Add(line1);
    
            // Column headings Name and Size; createOverview adds one subline per cleaned
            // application beneath them.
            TreeLine line2 = new TreeLine()
                {
                    Text = TranslateLanguageRessource("WashAndGo.Pdf.Name"),
                    Style = PdfSharp.Drawing.XFontStyle.Bold,
                    RightAdditions = new List<LineBase>() { new LineBase() { Text = TranslateLanguageRessource("WashAndGo.Pdf.Size"), Style = XFontStyle.Bold } }
                };

            // Throws if the cleaner, its CleaningProtocol or the list of cleaned applications is
            // null, so construction fails rather than yielding an empty report.
            createOverview(line2);

            // With zero rows the headings are left out and m_content keeps only its heading.
            if (line2.SubLines.Count > 0)
            {
                m_content.Add(line2);
            }

            // Heading of the detail section, always the first entry of m_contentDetails.
            m_contentDetails.Add(new TreeLine() { Text = TranslateLanguageRessource("WashAndGo.Pdf.DetailedReport"), FontSize = 18, Style = PdfSharp.Drawing.XFontStyle.Bold });
            // Starts with exactly four sublines: the legend and three spacers. The check below
            // therefore detects whether createDetails added anything.
            TreeLine line4 = new TreeLine()
            {
                Text = TranslateLanguageRessource("WashAndGo.Pdf.ExecClean"),
                FontSize = 14,
                Style = PdfSharp.Drawing.XFontStyle.Bold,
                SubLines = new List<TreeLine>()
                    {
                        new TreeLine()
                        {
                            // The legend colors match getBrush: red for skipped, blue for deleted
                            // on reboot, green-yellow for changed, green for deleted.
                            Text = TranslateLanguageRessource("WashAndGo.Pdf.Legend"), Style = XFontStyle.Bold, FontSize = 7,
                            RightAdditions = new List<LineBase>()
                            {
                                new LineBase(){Text = TranslateLanguageRessource("WashAndGo.Pdf.EntrySkipped"), FontSize=7, Style = XFontStyle.Bold, Color = XBrushes.Red},
                                new LineBase(){Text = TranslateLanguageRessource("WashAndGo.Pdf.EntryDeletedOnReboot"), FontSize=7, Style = XFontStyle.Bold, Color = XBrushes.Blue},
                                new LineBase(){Text = TranslateLanguageRessource("WashAndGo.Pdf.EntryChanged"), FontSize=7, Style = XFontStyle.Bold, Color = XBrushes.GreenYellow},
                                new LineBase(){Text = TranslateLanguageRessource("WashAndGo.Pdf.EntryDeleted"), FontSize=7, Style = XFontStyle.Bold, Color = XBrushes.Green}
                            }
                        },
                        new TreeLine(){Text = " ", Style = XFontStyle.Bold},
                        new TreeLine(){Text = " ", Style = XFontStyle.Bold},
                        new TreeLine(){Text = " ", Style = XFontStyle.Bold},
                    }
            };

            // Adds two sublines per application, so any cleaned application pushes the count above
            // four.
            createDetails(line4);

            // Four means only the legend and spacers are present, so the block is dropped.
            if (line4.SubLines.Count > 4)
            {
                m_contentDetails.Add(line4);
            }

            // These three spacers plus the heading give the baseline count of four that Create
            // checks.
            m_contentDetails.Add(new TreeLine() { Text = " ", FontSize = 18 });
            m_contentDetails.Add(new TreeLine() { Text = " ", FontSize = 18 });
            m_contentDetails.Add(new TreeLine() { Text = " ", FontSize = 18 });

            // Registry section listing every bad key found by the backup's registry scans.
            var line5 = new TreeLine()
            {
                Text = TranslateLanguageRessource("WashAndGo.Pdf.DeleteRegkey"),
                FontSize = 14,
                Style = PdfSharp.Drawing.XFontStyle.Bold,
                SubLines = createRegistry()
            };
            // A blank first line is inserted, so a count above one means at least one key was
            // listed.
            line5.SubLines.Insert(0, new TreeLine());

            if (line5.SubLines.Count > 1)
            {
                m_contentDetails.Add(line5);
            }
        }

        /// <summary>
        /// Flattens the bad keys of every scan into 6-point lines in scan order; the list is empty
        /// when no scan reported keys.
        /// </summary>
        private List<TreeLine> createRegistry()
        {
            var list = new List<TreeLine>();

            // Reads the scanner through m_cleaner.Backup.From, so that whole chain has to be set.
            foreach (var scanner in m_cleaner.Backup.From.RegScanner.Scans)
            {
                foreach (var item in scanner.BadKeys)
                {
                    list.Add(new TreeLine()
                    {
                        Text = item.RegKeyPath,
                        FontSize = 6
                    });
                }
            }

            return list;
        }

        /// <summary>
        /// Adds one summary row per application, sorted by display name, after checking each
        /// required reference and throwing with the missing member's name.
        /// </summary>
        private void createOverview(TreeLine overview)
        {
            if (overview != null)
            {
                if (m_cleaner != null)
                {
                    if (m_cleaner.CleaningProtocol != null)
                    {
                        if (m_cleaner.CleaningProtocol.CleanedApplications != null)
                        {
                            // Sorting uses the localized display name, so the order can differ
                            // between German and other languages.
                            foreach (var app in m_cleaner.CleaningProtocol.CleanedApplicationsWithoutDuplicates.OrderBy((item) =>
                            {
                                return item.GetDisplayName(_isGermanLanguage);
                            }))
                            {
                                // If loading the image fails, the exception is swallowed and the
                                // row is still added without an icon.
                                XImage icon = null;
                                try
                                {
                                    
                                    // An application without its own image gets the bundled
                                    // VisualBasic.ico icon.
                                    icon =app.Image == null ? XImage.FromBitmapSource(new BitmapImage(WgoResultsToTreeConverter.GenerateImageUri("VisualBasic.ico", false))) : XImage.FromBitmapSource(new BitmapImage(app.Image));

                                }
                                catch (Exception)
                                { }
                                
                                // Format string takes the display name as {0} and the trace count
                                // as {1}.
                                string langEntry = (TranslateLanguageRessource("WashAndGo.Pdf.Traces"));
                                if (langEntry == null)
                                {
                                    throw new NullReferenceException(nameof(langEntry));
                                }
                                if (app.Name == null)
                                {
                                    throw new NullReferenceException("app.Name");
                                }
                                if (app.ChildNodes == null)
                                {
                                    throw new NullReferenceException("app.ChildNodes");
                                }
                                // The unit is chosen by size. For 512 bytes, 512/1024 = 0.5, below
                                // 1, so "512Byte" is shown. For 2048 bytes it gives 2 and "2KB".
                                // N0 rounds to whole numbers with the culture's group separator.
                                float diskSpaceByte = app.CleanDataSize;
                                float diskSpaceKb = diskSpaceByte / 1024f;
                                if (diskSpaceKb >= 1)
                                {
                                    overview.SubLines.Add(new TreeLine()
                                    {
                                        Text = String.Format(langEntry, app.GetDisplayName(_isGermanLanguage), app.GetTraces()),
                                        RightAdditions=new List<LineBase>(){new LineBase(){Text = $"{(diskSpaceKb):N0}KB"}},
                                        Icon = icon
                                        
                                    });
                                }
                                else
                                {
                                    overview.SubLines.Add(new TreeLine()
                                    {
                                        Text = String.Format(langEntry, app.GetDisplayName(_isGermanLanguage), app.GetTraces()),
                                        RightAdditions = new List<LineBase>() { new LineBase() { Text = $"{(diskSpaceByte):N0}Byte" } },
                                        Icon = icon
                                    });
                                }
                            }
                        }
                        else
                        {
                            throw new NullReferenceException("m_cleaner.CleaningProtocol.CleanedApplications");
                        }
                    }
                    else
                    {
                        throw new NullReferenceException("m_cleaner.CleaningProtocol");
                    }
                }
                else
                {
                    throw new NullReferenceException("m_cleaner");
                }
            }
            else
            {
                throw new ArgumentNullException(nameof(overview));
            }
        }

        /// <summary>
        /// For each application, adds a spacer and a bold node carrying its files and registry
        /// keys. Unlike createOverview it checks nothing for null.
        /// </summary>
        private void createDetails(TreeLine overview)
        {
            if (m_cleaner.CleaningProtocol.CleanedApplicationsWithoutDuplicates.Count() > 0)
            {
                foreach (var app in m_cleaner.CleaningProtocol.CleanedApplicationsWithoutDuplicates.OrderBy((item)=>
                {
                    return item.GetDisplayName(_isGermanLanguage);
                }))
                {
                    XImage icon = null;
                    try
                    {
                        // No fallback image here; any loading failure leaves the icon null.
                        icon = XImage.FromBitmapSource(new BitmapImage(app.Image));

                    }
                    catch (Exception)
                    { }

                    // Traces2 receives the name as {0}, the traces as {1} and the size in
                    // kilobytes as {2}, e.g. 3072 bytes gives 3.
                    TreeLine appnode = new TreeLine() 
                    { 
                        Text = String.Format(TranslateLanguageRessource("WashAndGo.Pdf.Traces2"), app.GetDisplayName(_isGermanLanguage), app.GetTraces(),app.CleanDataSize/1024f), 
                        Icon = icon,
                        Style=XFontStyle.Bold
                    };
                    // The 20-point blank line separates consecutive application blocks.
                    overview.SubLines.Add(new TreeLine() {Text=" ", FontSize=20 });
                    overview.SubLines.Add(appnode);

                    var dirs = m_cleaner.CleaningProtocol.GetDeletedDirectoriesForApplication(app);
                    var files = m_cleaner.CleaningProtocol.GetDeletedFilesForApplication(app);
                    var filesChanged = m_cleaner.CleaningProtocol.GetChangedFilesForApplication(app);
                    var regKeys = m_cleaner.CleaningProtocol.GetDeletedRegistryKeysForApplication(app);


                    // The files heading appears only if at least one directory, file or changed
                    // file exists.
                    if(dirs.Count()>0||files.Count()>0||filesChanged.Count()>0)
                    { 
                        appnode.SubLines.Add(new TreeLine() { Text = TranslateLanguageRessource("WashAndGo.Pdf.FilesDir") });

                         foreach (var file in dirs)
                         {
                             appnode.SubLines.Add(new TreeLine() { Text = String.Format("{0}", file.Name), FontSize=8,Color=getBrush(file) });
                            
                         }
                            
                         foreach (var file in files)
                         {
                             appnode.SubLines.Add(new TreeLine() { Text = String.Format("{0}", file.Name), FontSize = 8, Color = getBrush(file) });
                            
                         }
                        
                         foreach (var file in filesChanged)
                         {
                            // Changed entries can carry placeholders that are replaced by
                            // translated text before display.
                            string data=ReplacePlaceholders(file.Name);
                            appnode.SubLines.Add(new TreeLine() { Text = String.Format("{0}", data), FontSize = 8, Color = getBrush(file) });
                            
                         }
                        
                         // Blank separator, added only when both a file part and a registry part
                         // follow for this application.
                         if (regKeys.Count() > 0)
                         {
                            appnode.SubLines.Add(new TreeLine() { Text = ("") });
                         }
                    }

                    // Registry keys are listed even when the file part above was skipped.
                    if (regKeys.Count() > 0)
                    {
                        appnode.SubLines.Add(new TreeLine() { Text = TranslateLanguageRessource("WashAndGo.Pdf.Regkey") });

                        foreach (var file in regKeys)
                        {
                            appnode.SubLines.Add(new TreeLine() { Text = String.Format("{0}", file.Name), FontSize = 8, Color = getBrush(file) });
                            
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Replaces both email placeholders with their translated texts; a name without them is
        /// returned unchanged.
        /// </summary>
        private static string ReplacePlaceholders(string name)
        {
            return name
                .Replace("%EML_FILE%", TranslateLanguageRessource("WashAndGo.Pdf.EmailData.File"))
                .Replace("%EMAILS_DELETED%", TranslateLanguageRessource("WashAndGo.Pdf.EmailData.EmailsDeleted"));
        }

        /// <summary>
        /// Maps the delete status to the legend color. Any status other than the four checked ones
        /// falls through to red. GetDeleteStatus may be called up to four times for one item.
        /// </summary>
        private XBrush getBrush(IResultTreeNode item)
        {
            if (m_cleaner.CleaningProtocol.GetDeleteStatus(item) == Results.ResultTree.Protocol.DeleteStatus.DELETE_SUCCESS)
            {
                return XBrushes.Green;
            }
            else if (m_cleaner.CleaningProtocol.GetDeleteStatus(item) == Results.ResultTree.Protocol.DeleteStatus.MARKED_TO_BE_DELETED_AT_SYSTEM_START)
            {
                return XBrushes.Blue;
            }
            else if (m_cleaner.CleaningProtocol.GetDeleteStatus(item) == Results.ResultTree.Protocol.DeleteStatus.UNDEFINED)
            {
                return XBrushes.Black;
            }
            else if (m_cleaner.CleaningProtocol.GetDeleteStatus(item) == Results.ResultTree.Protocol.DeleteStatus.CHANGED_SUCCESS)
            {
                return XBrushes.GreenYellow;
            }

            return XBrushes.Red;
        }

        /// <summary>
        /// Pages are added in order: cover, information, summary, details. The document is then
        /// saved to pdffile's local path.
        /// </summary>
        public override void Create(Uri pdffile, String version)
        {
            //Create Wrapper Page
            var wrapper = new WrapperPage(m_file);
            wrapper.Logo = m_smallLogo;
            wrapper.Image = m_bigLogo;
            // The CleanReport format receives the current time as {0}.
            wrapper.Text = string.Format(TranslateLanguageRessource("WashAndGo.Pdf.CleanReport"), DateTime.Now);

            //Create Information Page
            var page = new ContentPage(m_file);
            page.Logo = m_smallLogo;
            page.AddLine(TranslateLanguageRessource("WashAndGo.Pdf.Info"), 16, XFontStyle.Bold);
            page.AddLine("");
            page.AddLine("");

            // Program name is taken from the entry assembly, not from this library.
            Assembly assem = Assembly.GetEntryAssembly();
            page.AddLine(String.Format(TranslateLanguageRessource("WashAndGo.Pdf.Program"), assem.GetName().Name));
            page.AddLine("");
            page.AddLine(String.Format(TranslateLanguageRessource("WashAndGo.Pdf.Version"), version));
            page.AddLine("");
            // The end time uses a fixed day.month.year pattern independent of culture.
            page.AddLine(String.Format(TranslateLanguageRessource("WashAndGo.Pdf.CleanEnd"), DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss")));
            page.AddLine("");

            // Chooses between two resource texts depending on whether the cleaner holds a backup.
            if (m_cleaner.Backup.HasBackup == true)
            {
                page.AddLine(TranslateLanguageRessource("WashAndGo.Pdf.BackupStatus1"));
            }
            else
            {
                page.AddLine(TranslateLanguageRessource("WashAndGo.Pdf.BackupStatus2"));
            }
            page.AddLine("");
            page.AddLine(String.Format(TranslateLanguageRessource("WashAndGo.Pdf.TracesDeleted"), m_cleaner.TracesToBeDeletedCount));
            page.AddLine("");
            page.AddLine(String.Format(TranslateLanguageRessource("WashAndGo.Pdf.DeletedRegkey"), m_cleaner.DeletedRegistryKeyCount));
            page.AddLine("");
            page.AddLine(String.Format(TranslateLanguageRessource("WashAndGo.Pdf.DeletedFiles"), m_cleaner.FilesDeletedCount));
            page.AddLine("");
            page.AddLine(String.Format(TranslateLanguageRessource("WashAndGo.Pdf.FreeMemory"), m_cleaner.FileGarbageMegaBytes));


            // Renders the summary only when rows exist beyond its heading.
            if (m_content.Count > 1)
            {
                // createPage is passed so any page created through it carries the small logo.
                TreeLine.AddToFile(m_content, createPage);
            }


            // Four is the baseline of heading plus three spacers.
            if (m_contentDetails.Count > 4)
            {
                TreeLine.AddToFile(m_contentDetails, createPage);
            }

                        

            // Up to three save attempts with five seconds between them. If the first two fail and
            // the third succeeds, the loop has waited ten seconds. A third failure throws,
            // wrapping the last exception.
            for (int i = 1; i <= 3; i++)
            {
                //try to save
                try
                {
                    try
                    {
                        m_file.Create().Save(pdffile.LocalPath);
                    }
                    catch (System.IO.DirectoryNotFoundException)
                    {
                        // A missing target directory is created, then the save is retried at once
                        // within the same attempt.
                        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(pdffile.LocalPath));
                        m_file.Create().Save(pdffile.LocalPath);
                    }
                }
                catch (Exception ex)
                {
                    if (i < 3)
                    {
                        System.Threading.Thread.Sleep(5000);
                        continue;
                    }
                    else
                    {
                        throw new Exception("Can't save Protocol", ex);
                    }
                }
                // Reached only after a successful save, ending the loop.
                break;
            }
        }

        /// <summary>
        /// Page factory handed to TreeLine.AddToFile; each call adds a ContentPage to m_file with
        /// the small logo.
        /// </summary>
        private ContentPage createPage()
        {
            var page = new ContentPage(m_file);
            page.Logo = m_smallLogo;

            return page; 
        }
    }
}
