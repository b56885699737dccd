/*
 * Builds a cleaning report as a PDF from a Cleaner's protocol. The constructor does most of the
 * work: it builds two lists of TreeLine trees, an overview table of cleaned applications with
 * their sizes and a detailed listing per application of deleted directories, files, changed files
 * and registry keys. CreateReport then adds a title page and a summary page with the cleaner's
 * counts, passes both lists to TreeLine.AddToFile with CreatePage as the page factory, and saves
 * _file with retries. The header, footer and watermark images and the translated header and footer
 * texts are loaded once and shared by every content page. The cleaner's protocol must be filled
 * before construction, because CreateOverview throws when parts of it are null.
 */
namespace WashAndGo.Api
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Media.Imaging;
    using ZalsaNix;
    using AbLog.Commons.Interfaces;
    using PdfSharp.Drawing;
    using RegCleaner;
    using WashAndGo.Api.Results.ResultTree;
    using File = ZalsaNix.File;
    using Protocol = WashAndGo.Api.Results.ResultTree.Protocol;

    public class PDFReport : ReportBase
    {
        /// <summary>
        /// Read twice: in the constructor for the protocol that feeds both trees, and again in
        /// CreateReport for the summary counts.
        /// </summary>
        private readonly Cleaner _cleaner;
        /// <summary>
        /// Every page is built against this one document, and CreateReport saves it at the end.
        /// </summary>
        private readonly File _file = new File();
        /// <summary>
        /// Overview section: the first entry is always the heading, and the name/size table is
        /// added only when it has rows, so a count above one means there is at least one
        /// application.
        /// </summary>
        private readonly List<TreeLine> _content = new List<TreeLine>();
        /// <summary>
        /// Details section: a title, a spacer, the legend and per-application tree, three spacers,
        /// and then the registry block when there is one.
        /// </summary>
        private readonly List<TreeLine> _contentDetails = new List<TreeLine>();
        /// <summary>
        /// May be null, in which case the constructor leaves out the whole registry block.
        /// </summary>
        private readonly IEnumerable<BadRegistryKey> _cleanedKeys;

        /// <summary>
        /// Kept as a Uri and handed to WrapperPage unchanged, while the other three images are
        /// turned into XImage up front.
        /// </summary>
        private readonly Uri _firstPageLogo;

        /// <summary>
        /// Converted once in the constructor and reused for the summary page and for every page
        /// CreatePage makes.
        /// </summary>
        private readonly XImage _header;
        private readonly XImage _footer;
        private readonly XImage _watermark;

        private readonly string _footerText;
        private readonly string _headerText;
        /// <summary>
        /// The initializer is always overwritten by the constructor argument. The flag is passed to
        /// GetDisplayName both for the text shown and for the sort order of applications.
        /// </summary>
        private readonly bool _isGermanLanguage = true; // default is german

        private readonly IAbLog _log;

        /// <summary>
        /// None of the image loads is guarded, so a failure to load the header, footer or watermark
        /// propagates out of the constructor. A failure in CreateOverview's null checks propagates
        /// the same way.
        /// </summary>
        public PDFReport(IAbLog log, Cleaner cleaner, Uri firstPageLogo, Uri header, Uri footer, Uri watermark, bool isGermanLanguage, IEnumerable<BadRegistryKey> cleanedKeys)
        {
            this._log = log;
            this._isGermanLanguage = isGermanLanguage;
            _firstPageLogo = firstPageLogo;
            _header = GetXImageFromUri(header);
            _footer = GetXImageFromUri(footer);
            _watermark = GetXImageFromUri(watermark);
            // Footer and header texts are translated once here and shared by every content page.
            _footerText = TranslateLanguageRessource("WashAndGo.Pdf.FooterInfo");
            _headerText = TranslateLanguageRessource("WashAndGo.Pdf.CleanReport");
            _cleaner = cleaner;
            _cleanedKeys = cleanedKeys;

            var overview = new TreeLine
            {
                Text = TranslateLanguageRessource("WashAndGo.Pdf.ExecClean"), FontSize = 24, Style = XFontStyleEx.Bold
            };
            // Four blank 10-point sub lines put space between the heading and the table.
            overview = CreateEmptyLine(overview, 4);

            _content.Add(overview);

            // This is the table header, with the name column as Text and the size column as a
            // right addition. CreateOverview appends one sub line per application beneath it.
            var topLine = new TreeLine
            {
                Text = TranslateLanguageRessource("WashAndGo.Pdf.Name"),
                Style = XFontStyleEx.Bold,
                FontSize = 12,
                FontName = "Poppins Bold",
                Color = new XSolidBrush(XColor.FromArgb(74, 80, 100)),
                RightAdditions = new List<LineBase> { new LineBase
                {
                    Text = TranslateLanguageRessource("WashAndGo.Pdf.Size"), Style = XFontStyleEx.Bold, Color = new XSolidBrush(XColor.FromArgb(74, 80, 100)),
                    FontName = "Poppins Bold", FontSize = 12
                } }
            };

            CreateOverview(topLine);

            // With no cleaned applications the header row is dropped, which leaves _content with
            // only the heading and makes CreateReport skip the section.
            if (topLine.SubLines.Count > 0)
                _content.Add(topLine);

            _contentDetails.Add(new TreeLine
            {
                Text = TranslateLanguageRessource("WashAndGo.Pdf.DetailedReport"),
                FontSize = 24,
                Style = XFontStyleEx.Bold,
                Color = XBrushes.Black
            });

            // An empty 24-point line serves as vertical spacing under the title.
            _contentDetails.Add(new TreeLine { Text = "", FontSize = 24 });

            // The first two sub lines are a blank bold line and the legend block with a
            // background. CreateDetails appends the per-application blocks after them, inside this
            // same object.
            var overviewDetails = new TreeLine
            {
                Text = TranslateLanguageRessource("WashAndGo.Pdf.ExecClean"),
                FontSize = 18,
                Style = XFontStyleEx.Bold,
                Color = XBrushes.Black,
                SubLines = new List<TreeLine>
                {
                    new TreeLine
                    {
                        Text = " ", Style = XFontStyleEx.Bold, FontSize = 18, Color = XBrushes.Black
                    },
                    new TreeLine
                    {
                        CenterAdditions = new List<LineBase>
                        {
                            new LineBase
                            {
                                Text = " ",
                                FontSize = 30,
                                Color = XBrushes.Black
                            }, new LineBase
                            {
                                Text = TranslateLanguageRessource("WashAndGo.Pdf.Legend"),
                                Style = XFontStyleEx.Bold,
                                FontSize = 16,
                                Color = new XSolidBrush(XColor.FromArgb(51, 97, 255))
                            }
                        },
                        HasBackground = true,
                        SubLines = new List<TreeLine>
                        {
                            new TreeLine
                            {
                                // The first three legend icons are the same files CreateDetails
                                // uses for its status headings, so the legend matches those
                                // headings.
                                Text = "  - " + TranslateLanguageRessource("WashAndGo.Pdf.EntryDeleted"),
                                FontSize = 12,
                                Color = new XSolidBrush(XColor.FromArgb(74, 80, 100)),
                                Icon = ZalsaNix.Helper.FromBitmapSource(new BitmapImage(WgoResultsToTreeConverter.GenerateImageUri(this._log, "PDF-DeleteIcon.ico", false))),
                                SpaceBelow = 14
                            },
                            new TreeLine
                            {
                                Text = "  - " + TranslateLanguageRessource("WashAndGo.Pdf.EntryChanged"),
                                FontSize = 12,
                                Color = new XSolidBrush(XColor.FromArgb(74, 80, 100)),
                                Icon = ZalsaNix.Helper.FromBitmapSource(new BitmapImage(WgoResultsToTreeConverter.GenerateImageUri(this._log, "PDF-Changed.ico", false))),
                                SpaceBelow = 14
                            },
                            new TreeLine
                            {
                                Text = "  - " + TranslateLanguageRessource("WashAndGo.Pdf.EntryDeletedOnReboot"),
                                FontSize = 12,
                                Color = new XSolidBrush(XColor.FromArgb(74, 80, 100)),
                                Icon = ZalsaNix.Helper.FromBitmapSource(new BitmapImage(WgoResultsToTreeConverter.GenerateImageUri(this._log, "PDF-RebootIcon.ico", false))),
                                SpaceBelow = 14
                            },
                            new TreeLine
                            {
                                Text = "  - " + TranslateLanguageRessource("WashAndGo.Pdf.EntrySkipped"),
                                FontSize = 12,
                                Color = new XSolidBrush(XColor.FromArgb(74, 80, 100)),
                                Icon = ZalsaNix.Helper.FromBitmapSource(new BitmapImage(WgoResultsToTreeConverter.GenerateImageUri(this._log, "PDF-SkippedIcon.ico", false)))
                            }
                        }
                    }
                }
            };

            // CreateDetails works on overviewDetails in place, so it has to run before the object
            // is added to the list below.
            CreateDetails(overviewDetails);

            _contentDetails.Add(overviewDetails);
            // Three 18-point spacer lines come before the optional registry block.
            _contentDetails.Add(new TreeLine { Text = " ", FontSize = 18 });
            _contentDetails.Add(new TreeLine { Text = " ", FontSize = 18 });
            _contentDetails.Add(new TreeLine { Text = " ", FontSize = 18 });

            if (_cleanedKeys != null)
            {
                var reg = new TreeLine
                {
                    Text = TranslateLanguageRessource("WashAndGo.Pdf.DeleteRegkey"), FontSize = 14, Style = XFontStyleEx.Bold
                };

                // CreateRegistry returns one 6-point line per key path, in enumeration order.
                reg.SubLines = CreateRegistry();
                // A blank first row is inserted as spacing, so a count above one means at least
                // one key. An empty key set therefore adds no block.
                reg.SubLines.Insert(0, new TreeLine());

                if (reg.SubLines.Count > 1)
                    _contentDetails.Add(reg);
            }
        }

        /// <summary>
        /// Builds the title page and the summary page, adds the overview and detail trees, and
        /// saves. The summary counts come from the cleaner at call time, while the trees were fixed
        /// in the constructor.
        /// </summary>
        public override void CreateReport(Uri reportFile, bool backupCreated, string version, bool cleaningAborted)
        {
            var firstPage = new WrapperPage(_file) { Image = _firstPageLogo, Text = TranslateLanguageRessource("WashAndGo.Pdf.CleanReport") };

            var content = new ContentPage(_file)
            {
                Header = _header, Footer = _footer, WaterMark = _watermark, FooterText = _footerText, HeaderText = _headerText
            };

            // A line spacing of 12 plus four blank lines push the heading down the summary page.
            content.LineSpace = 12;
            content.AddLine("");
            content.AddLine("");
            content.AddLine("");
            content.AddLine("");
            content.AddLine(TranslateLanguageRessource("WashAndGo.Pdf.Info"), 24, "Poppins Bold");
            content.AddLine("");
            content.AddLine("");
            // The program name shown is the simple name of the process's entry assembly, not of
            // this library.
            var assembly = System.Reflection.Assembly.GetEntryAssembly();
            // Each summary row formats its resource with an empty string so that any {0}
            // placeholder disappears. The value itself goes in BoldText.
            content.AddLine(new Line()
            {
                Text = string.Format(TranslateLanguageRessource("WashAndGo.Pdf.Program"), ""), BoldText = assembly.GetName().Name
            });
            content.AddLine("");
            content.AddLine(new Line()
            {
                Text = string.Format(TranslateLanguageRessource("WashAndGo.Pdf.Version"), ""), BoldText = version
            });
            content.AddLine("");
            content.AddLine(new Line()
            {
                Text = string.Format(TranslateLanguageRessource("WashAndGo.Pdf.CleanEnd"), ""), BoldText = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss")
            });
            content.AddLine("");

            // Only the bold value changes with the backup flag; the label is the same resource in
            // both cases.
            if (backupCreated)
                content.AddLine(new Line()
                {
                    Text = TranslateLanguageRessource("WashAndGo.Pdf.BackupStatus"),
                    BoldText = TranslateLanguageRessource("WashAndGo.Pdf.BackupStatus1")
                });
            else
                content.AddLine(new Line()
                {
                    Text = TranslateLanguageRessource("WashAndGo.Pdf.BackupStatus"),
                    BoldText = TranslateLanguageRessource("WashAndGo.Pdf.BackupStatus2")
                });

            content.AddLine("");
            content.AddLine(new Line()
            {
                Text = string.Format(TranslateLanguageRessource("WashAndGo.Pdf.TracesDeleted"), ""), BoldText = _cleaner.TracesToBeDeletedCount
            });
            content.AddLine("");
            content.AddLine(new Line()
            {
                Text = string.Format(TranslateLanguageRessource("WashAndGo.Pdf.DeletedRegkey"), ""), BoldText = _cleaner.DeletedRegistryKeyCount
            });
            content.AddLine("");
            content.AddLine(new Line()
            {
                Text = string.Format(TranslateLanguageRessource("WashAndGo.Pdf.DeletedFiles"), ""), BoldText = _cleaner.FilesDeletedCount
            });
            content.AddLine("");
            // Three spaces are passed as the format argument, which pads the label where the
            // resource has a placeholder.
            content.AddLine(new Line()
            {
                Text = string.Format(TranslateLanguageRessource("WashAndGo.Pdf.FreeMemory"), "   "), BoldText = _cleaner.FileGarbageMegaBytes + " MB"
            });
            content.AddLine("");
            content.AddLine(new Line()
            {
                Text = string.Format(TranslateLanguageRessource("WashAndGo.Pdf.FreeMemory.Restart"), "   "), BoldText = _cleaner.FileDeletedMegaBytes + " MB"
            });

            // The aborted note is added only when the caller reports that cleaning was aborted.
            if (cleaningAborted)
            {
                content.AddLine("");
                content.AddLine(TranslateLanguageRessource("WashAndGo.Pdf.Aborted"));
            }

            // Skipped when the overview holds only its heading, that is, when no application was
            // cleaned.
            if (_content.Count > 1)
                TreeLine.AddToFile(_content, CreatePage);

            // CreatePage is passed as the factory, so pages added for the tree carry the same
            // header, footer and watermark as the summary page.
            if (_contentDetails.Count > 4)
                TreeLine.AddToFile(_contentDetails, CreatePage);

            List<Exception> exlist;
            const int retries = 3;
            // Up to three attempts, five seconds apart. If attempts one and two fail, the caller
            // waits ten seconds in all before the third attempt, and a third failure is rethrown
            // wrapped.
            for (var i = 1; i <= retries; i++)
            {
                try
                {
                    try
                    {
                        _file.Create(out exlist).Save(reportFile.LocalPath);
                    }
                    catch (System.IO.DirectoryNotFoundException)
                    {
                        // A missing target directory is created and the save is tried once more
                        // within the same attempt. If that retry fails too, the outer catch counts
                        // it as a failed attempt.
                        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(reportFile.LocalPath));
                        _file.Create(out exlist).Save(reportFile.LocalPath);
                    }

                    // Errors returned through exlist are only logged; the save still counts as
                    // successful and the loop ends.
                    if (null != exlist)
                    {
                        foreach (var ex in exlist)
                        {
                            _log?.Error(ex);
                        }
                    }
                    break;
                }
                catch (Exception ex)
                {
                    if (i < retries)
                    {
                        // Sleep blocks the calling thread during each wait.
                        System.Threading.Thread.Sleep(5000);
                        continue;
                    }
                    // After the last attempt the original exception is kept as the inner
                    // exception.
                    throw new Exception("Can't save Protocol", ex);
                }
            }
        }

        /// <summary>
        /// Swaps the two known tokens in a changed-file name for translated text. Any other text
        /// passes through unchanged, and a null name throws because Replace is called on it.
        /// </summary>
        private static string ReplacePlaceholders(string name)
        {
            return name.Replace("%EML_FILE%", TranslateLanguageRessource("WashAndGo.Pdf.EmailData.File"))
                       .Replace("%EMAILS_DELETED%",TranslateLanguageRessource("WashAndGo.Pdf.EmailData.EmailsDeleted") );
        }

        /// <summary>
        /// Loads the image through WPF's BitmapImage and converts it with the ZalsaNix helper.
        /// Exceptions from either step reach the caller.
        /// </summary>
        private static XImage GetXImageFromUri(Uri imageUri)
        {
            return ZalsaNix.Helper.FromBitmapSource(new BitmapImage(imageUri));
        }

        /// <summary>
        /// The caller must check that _cleanedKeys is not null before calling this, because it is
        /// enumerated directly.
        /// </summary>
        private List<TreeLine> CreateRegistry()
        {
            var lines = new List<TreeLine>();
            foreach (var cleanedKey in _cleanedKeys)
            {
                lines.Add(new TreeLine { Text = cleanedKey.RegKeyPath, FontSize = 6 });
            }

            return lines;
        }

        /// <summary>
        /// Validates the chain from cleaner to protocol to application list with explicit
        /// exceptions. It then adds one row per application to the given table header: name and
        /// trace count on the left and size on the right.
        /// </summary>
        private void CreateOverview(TreeLine overview)
        {
            if (overview == null)
            {
                throw new ArgumentNullException(nameof(overview));
            }

            if (_cleaner == null)
            {
                throw new NullReferenceException(nameof(_cleaner));
            }

            if (_cleaner.CleaningProtocol == null)
            {
                throw new NullReferenceException("_cleaner.CleaningProtocol");
            }

            if (_cleaner.CleaningProtocol.CleanedApplications == null)
            {
                throw new NullReferenceException("_cleaner.CleaningProtocol.CleanedApplications");
            }

            // Sorting by display name in the chosen language gives the same order that
            // CreateDetails uses, so the two sections list applications alike.
            foreach (var node in _cleaner.CleaningProtocol.CleanedApplicationsWithoutDuplicates.OrderBy(item=>item.GetDisplayName(_isGermanLanguage)))
            {
                XImage icon = null;
                try
                {
                    // An application without an image falls back to the VisualBasic.ico resource.
                    // If loading fails, the warning is logged and icon stays null, so the row is
                    // drawn without an icon instead of aborting the report.
                    icon = node.Image == null ? ZalsaNix.Helper.FromBitmapSource(new BitmapImage(WgoResultsToTreeConverter.GenerateImageUri(this._log, "VisualBasic.ico", false))) : ZalsaNix.Helper.FromBitmapSource(new BitmapImage(node.Image));
                }
                catch (Exception ex)
                {
                    LogPossibleIOExceptionAsWarning("Error creating image element for app icon. '" + node.Name + "'" ,ex);
                }

                // The resource is fetched for every application, and a null result aborts the
                // whole overview. It is formatted with the display name and the trace count.
                var langEntry = TranslateLanguageRessource("WashAndGo.Pdf.Traces");
                if (langEntry == null)
                {
                    throw new NullReferenceException(nameof(langEntry));
                }

                if (node.Name == null)
                {
                    throw new NullReferenceException("app.Name");
                }

                if (node.ChildNodes == null)
                {
                    throw new NullReferenceException("app.ChildNodes");
                }

                // CleanDataSize is taken as bytes. From 1024 bytes upward the size is shown as
                // whole kilobytes, for example 5000 bytes gives about 4.88 and prints "5 KB".
                // Below that, 800 bytes prints "800 Byte".
                var kilobyte = node.CleanDataSize / 1024f;
                if (kilobyte >= 1)
                {
                    overview.SubLines.Add(new TreeLine
                    {
                        Text = string.Format(langEntry, node.GetDisplayName(_isGermanLanguage), node.GetTraces()),
                        RightAdditions = new List<LineBase>
                        {
                            new LineBase
                            {
                                Text = String.Format("{0:N0} KB", kilobyte)
                            }
                        },
                        Icon = icon
                    });

                }
                else
                {
                    overview.SubLines.Add(new TreeLine
                    {
                        Text = string.Format(langEntry, node.GetDisplayName(_isGermanLanguage), node.GetTraces()),
                        RightAdditions = new List<LineBase>
                        {
                            new LineBase
                            {
                                Text = String.Format("{0:N0} Byte", node.CleanDataSize)
                            }
                        },
                        Icon = icon
                    });
                }
            }
        }

        /// <summary>
        /// Logs a warning that puts the exception type, message and HResult into the text. The
        /// exception object itself is passed only when it is not an IOException or
        /// UnauthorizedAccessException. HResult prints in lowercase hex as two's complement, so -1
        /// shows as 0xffffffff.
        /// </summary>
        private void LogPossibleIOExceptionAsWarning(string message, Exception ex)
        {
            Exception attachedException = ex;
            if (attachedException is System.IO.IOException || attachedException is System.UnauthorizedAccessException)
            {
                attachedException = null;
            }
            _log?.Warn(string.Format("{0} [{1}: '{2}' - HR: 0x{3:x}]", message, ex.GetType(), ex.Message, ex.HResult), attachedException);
        }

        /// <summary>
        /// Does nothing when there are no applications. Otherwise it adds ten spacers and then one
        /// block per application. The status headings inside a block group consecutive entries that
        /// share a delete status.
        /// </summary>
        private void CreateDetails(TreeLine overview)
        {
            if (_cleaner.CleaningProtocol.CleanedApplicationsWithoutDuplicates.Any())
            {
                // CreateEmptyLine returns the same instance it was given, so these reassignments
                // only add spacer sub lines and never replace the object.
                overview = CreateEmptyLine(overview, 10);

                foreach (var app in _cleaner.CleaningProtocol.CleanedApplicationsWithoutDuplicates.OrderBy(item=>item.GetDisplayName(_isGermanLanguage)))
                {
                    XImage icon = null;
                    try
                    {
                        // Unlike the overview there is no fallback icon here. Any failure,
                        // including a missing image, is logged and the line has no icon.
                        icon = ZalsaNix.Helper.FromBitmapSource(new BitmapImage(app.Image));
                    }
                    catch (Exception ex)
                    {
                        LogPossibleIOExceptionAsWarning("Error creating image element for app icon. '" + app.Name + "'" ,ex);
                    }

                    var appLine = new TreeLine
                    {
                        FontSize = 16,
                        Text = string.Format(TranslateLanguageRessource("WashAndGo.Pdf.Traces2"), app.GetDisplayName(_isGermanLanguage), app.GetTraces(),
                                             app.CleanDataSize / 1024f), Icon = icon, Style = XFontStyleEx.Bold
                    };
                    appLine.SubLines.Add(new TreeLine { Text = TranslateLanguageRessource("WashAndGo.Pdf.FilesDir"), FontSize = 14 });
                    appLine = CreateEmptyLine(appLine, 2);
                    // The application line is attached to the tree before its entries are filled
                    // in. The code below keeps adding to the same object, so those later entries
                    // still appear under it.
                    overview.SubLines.Add(appLine);

                    // Four spacers follow each application block in the parent tree.
                    overview = CreateEmptyLine(overview, 4);

                    var deletedDirectories = _cleaner.CleaningProtocol.GetDeletedDirectoriesForApplication(app);
                    var deletedFiles = _cleaner.CleaningProtocol.GetDeletedFilesForApplication(app);
                    var changedFiles = _cleaner.CleaningProtocol.GetChangedFilesForApplication(app);
                    var deletedRegistryKeys = _cleaner.CleaningProtocol.GetDeletedRegistryKeysForApplication(app);

                    // The file section appears only when there is at least one deleted directory,
                    // deleted file or changed file. The registry list below can appear without it.
                    if (deletedDirectories.Count() > 0 || deletedFiles.Count() > 0 || changedFiles.Count() > 0)
                    {
                        // lastEntryValue holds the status of the previous item, so a heading is
                        // added only when the status changes. For statuses success, success,
                        // reboot, success the headings are Deleted, Reboot, Deleted, and each is
                        // followed by its names.
                        var lastEntryValue = Protocol.DeleteStatus.UNDEFINED;
                        foreach (var dir in deletedDirectories)
                        {
                            var deleteStatus = _cleaner.CleaningProtocol.GetDeleteStatus(dir);
                            // Statuses other than success or reboot get no heading. Their names
                            // are appended under whichever heading came before.
                            if (lastEntryValue == Protocol.DeleteStatus.UNDEFINED || lastEntryValue != deleteStatus)
                            {
                                if (deleteStatus == Protocol.DeleteStatus.DELETE_SUCCESS)
                                {
                                    appLine = CreateEmptyLine(appLine, 4);
                                    appLine.SubLines.Add(new TreeLine
                                    {
                                        Text = "  " + TranslateLanguageRessource("WashAndGo.Pdf.EntryDeleted"),
                                        FontSize = 18,
                                        Style = XFontStyleEx.Bold,
                                        Color = new XSolidBrush(XColor.FromArgb(74, 80, 100)),
                                        Icon = ZalsaNix.Helper.FromBitmapSource(
                                            new BitmapImage(WgoResultsToTreeConverter.GenerateImageUri(this._log, "PDF-DeleteIcon.ico", false))),
                                        HasGradientBackground = true
                                    });
                                    appLine = CreateEmptyLine(appLine, 4);
                                }

                                if (deleteStatus == Protocol.DeleteStatus.MARKED_TO_BE_DELETED_AT_SYSTEM_START)
                                {
                                    appLine = CreateEmptyLine(appLine, 4);
                                    appLine.SubLines.Add(new TreeLine
                                    {
                                        Text = "  " + TranslateLanguageRessource("WashAndGo.Pdf.EntryDeletedOnReboot"),
                                        FontSize = 18,
                                        Style = XFontStyleEx.Bold,
                                        Color = new XSolidBrush(XColor.FromArgb(74, 80, 100)),
                                        Icon = ZalsaNix.Helper.FromBitmapSource(new BitmapImage(WgoResultsToTreeConverter.GenerateImageUri( this._log ,"PDF-RebootIcon.ico", false
                                   ))),
                                        HasGradientBackground = true
                                    });
                                    appLine = CreateEmptyLine(appLine, 4);
                                }

                                lastEntryValue = deleteStatus;
                            }

                            // Every directory name is listed at 8 points, under the most recent
                            // status heading.
                            appLine.SubLines.Add(new TreeLine { Text = dir.Name, FontSize = 8, Color = XBrushes.Black });
                        }

                        // Reset so that the first file opens a new heading even when it has the
                        // same status as the last directory.
                        lastEntryValue = Protocol.DeleteStatus.UNDEFINED;

                        foreach (var file in deletedFiles)
                        {
                            var deleteStatus = _cleaner.CleaningProtocol.GetDeleteStatus(file);
                            if (lastEntryValue == Protocol.DeleteStatus.UNDEFINED || lastEntryValue != deleteStatus)
                            {
                                // The extra inequality check means that an UNDEFINED status on a
                                // file never adds a heading, just as on directories.
                                if (lastEntryValue != deleteStatus && deleteStatus == Protocol.DeleteStatus.DELETE_SUCCESS)
                                {
                                    appLine = CreateEmptyLine(appLine, 4);
                                    appLine.SubLines.Add(new TreeLine
                                    {
                                        Text = "  " + TranslateLanguageRessource("WashAndGo.Pdf.EntryDeleted"),
                                        FontSize = 18,
                                        Style = XFontStyleEx.Bold,
                                        Color = new XSolidBrush(XColor.FromArgb(74, 80, 100)),
                                        Icon = ZalsaNix.Helper.FromBitmapSource(
                                            new BitmapImage(WgoResultsToTreeConverter.GenerateImageUri(this._log, "PDF-DeleteIcon.ico", false))),
                                        HasGradientBackground = true
                                    });
                                    appLine = CreateEmptyLine(appLine, 4);
                                }

                                if (lastEntryValue != deleteStatus && deleteStatus ==
                                    Protocol.DeleteStatus.MARKED_TO_BE_DELETED_AT_SYSTEM_START)
                                {
                                    appLine = CreateEmptyLine(appLine, 4);
                                    appLine.SubLines.Add(new TreeLine
                                    {
                                        Text = "  " + TranslateLanguageRessource("WashAndGo.Pdf.EntryDeletedOnReboot"),
                                        FontSize = 18,
                                        Style = XFontStyleEx.Bold,
                                        Color = new XSolidBrush(XColor.FromArgb(74, 80, 100)),
                                        Icon = ZalsaNix.Helper.FromBitmapSource(
                                            new BitmapImage(WgoResultsToTreeConverter.GenerateImageUri(this._log, "PDF-RebootIcon.ico", false))),
                                        HasGradientBackground = true
                                    });
                                    appLine = CreateEmptyLine(appLine, 4);
                                }

                                lastEntryValue = deleteStatus;
                            }

                            appLine.SubLines.Add(new TreeLine { Text = file.Name, FontSize = 8, Color = XBrushes.Black });
                        }

                        // Changed files get a single non-bold heading and no status grouping. Each
                        // name goes through ReplacePlaceholders first.
                        if (changedFiles.Any())
                        {
                            appLine = CreateEmptyLine(appLine, 4);
                            appLine.SubLines.Add(new TreeLine
                            {
                                Text = TranslateLanguageRessource("WashAndGo.Pdf.EntryChanged"),
                                FontSize = 18,
                                Color = new XSolidBrush(XColor.FromArgb(74, 80, 100)),
                                HasGradientBackground = true,
                                Icon = ZalsaNix.Helper.FromBitmapSource(
                                    new BitmapImage(WgoResultsToTreeConverter.GenerateImageUri(this._log, "PDF-Changed.ico", false)))
                            });
                            appLine = CreateEmptyLine(appLine, 4);
                            foreach (var file in changedFiles)
                            {
                                var dataName = ReplacePlaceholders(file.Name);
                                appLine.SubLines.Add(new TreeLine { Text = dataName, FontSize = 8, Color = XBrushes.Black });
                            }
                        }

                        // The blank separator goes in only when a registry list follows the file
                        // entries.
                        if(deletedRegistryKeys.Any())
                            appLine.SubLines.Add(new TreeLine { Text = "" });
                    }

                    // Registry entries are listed flat, under one 14-point heading, after any file
                    // entries.
                    if (deletedRegistryKeys.Any())
                    {
                        appLine.SubLines.Add(new TreeLine { Text = TranslateLanguageRessource("WashAndGo.Pdf.Regkey"), FontSize = 14 });
                        foreach (var registry in deletedRegistryKeys)
                        {
                            appLine.SubLines.Add(new TreeLine { Text = registry.Name, FontSize = 8, Color = XBrushes.Black });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Page factory for TreeLine.AddToFile. It carries the same header, footer, watermark and
        /// texts as the summary page, built against the shared _file.
        /// </summary>
        private ContentPage CreatePage()
        {
            var page = new ContentPage(_file)
            {
                Header = _header, Footer = _footer, FooterText = _footerText, WaterMark = _watermark, HeaderText = _headerText
            };

            return page;
        }

        /// <summary>
        /// Appends RowCount blank 10-point sub lines and returns the same instance, which lets
        /// calls be chained. A count of zero or less adds nothing.
        /// </summary>
        private TreeLine CreateEmptyLine(TreeLine treeLine, int RowCount)
        {
            for (var i = 0; i < RowCount; i++)
            {
                treeLine.SubLines.Add(new TreeLine
                {
                    Text = " ", FontSize = 10
                });
            }

            return treeLine;
        }
    }
}
