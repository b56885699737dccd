using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Image = System.Windows.Controls.Image;

namespace WashAndGo.Model
{
    /// <summary>
    /// An installed program together with what the prefetch records tell about its use. LastRun
    /// and RunCount are null when no record matched the program's folder.
    /// </summary>
    public class InstalledAppInfoEx : InstalledAppInfo
    {
        private const double IconSize = 32;

        public DateTimeOffset? LastRun { get; }

        public int? RunCount { get; }

        public InstalledAppInfoEx(InstalledAppInfo app, DateTimeOffset? lastRun, int? runCount)
            : base(app.DisplayName, app.InstallLocation, app.Executable, app.UninstallExecutable, app.Publisher, app.IconPath, app.Size, app.InstallDate)
        {
            LastRun = lastRun;
            RunCount = runCount;
        }

        /// <summary>
        /// The program's icon as a template showing it, with its height and width. The icon comes
        /// from the registry's DisplayIcon ("path,index") or else from the executable; without
        /// either the "ApplicationGlyph" resource stands in.
        /// </summary>
        public (object Icon, double Height, double Width) CreateIconDataTemplate()
        {
            var iconSource = GetIconSource();
            if (iconSource == null)
            {
                return (Application.Current?.TryFindResource("ApplicationGlyph"), IconSize, IconSize);
            }

            var image = new FrameworkElementFactory(typeof(Image));
            image.SetValue(Image.SourceProperty, iconSource);
            image.SetValue(FrameworkElement.HeightProperty, IconSize);
            image.SetValue(FrameworkElement.WidthProperty, IconSize);
            var template = new DataTemplate { VisualTree = image };
            template.Seal();
            return (template, IconSize, IconSize);
        }

        private ImageSource GetIconSource()
        {
            var iconFile = IconPath?.Split(',')[0].Trim('"');
            if (string.IsNullOrWhiteSpace(iconFile) || !File.Exists(iconFile))
            {
                iconFile = Executable;
            }
            if (string.IsNullOrWhiteSpace(iconFile) || !File.Exists(iconFile))
            {
                return null;
            }

            try
            {
                using (var icon = Icon.ExtractAssociatedIcon(iconFile))
                {
                    var source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    source.Freeze();
                    return source;
                }
            }
            catch (Exception)
            {
                // A file without a readable icon gets the stand-in glyph.
                return null;
            }
        }
    }
}
