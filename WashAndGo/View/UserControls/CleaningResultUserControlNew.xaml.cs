/*
 * Draws a stacked horizontal bar of garbage sizes per file category from
 * App.MainViewModel.CleaningResult each time the control becomes visible. init sums the megabytes
 * of all categories and scales them to a 470-pixel bar. It then walks the categories in dictionary
 * order, giving each a colour, its label text and one of the segments p1 to p6. p0 takes the first
 * category's brush and p7 the last one's.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AbCommons.Converter;
using ResultTree = WashAndGo.Api.Results.ResultTree;
using WashAndGo.Api.Results.ResultTree;
using WashAndGo.Controller.Delegates;
using WashAndGo.Framework.ErrorReporter;
using WashAndGo.Gui;
using WashAndGo.Logging;
using WashAndGo.Model.ValueObject;
using WashAndGo.ViewModel.ViewModels;

namespace WashAndGo.View.UserControls {
    public partial class CleaningResultUserControlNew : UserControl
    {
        public CleaningResultUserControlNew()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is the new IsVisible value, so the bar is rebuilt from the current result
            // every time the control is shown, not only when it is first loaded.
            if ((bool) e.NewValue)
            {
                init();
            }
        }

        private void init()
        {
            var vo = App.MainViewModel.CleaningResult;
            // With no result yet, the texts and segments from any earlier call stay as they were.
            if (vo == null) return;

            label_memory.Text = vo.Size + " MB";
            label_garbadge.Text = vo.Traces + "";
            // Every segment width is a share of this fixed pixel width.
            var barWidth = 470.0;

            // Total over all categories, e.g. temp 30 MB plus logs 10 MB gives 40.
            double totalMegabytes = 0.0;
            foreach (var fc in vo.fileCats.Keys)
            {
                double mb = 0.0;
                if (vo.fileCats.TryGetValue(fc, out mb))
                {
                    totalMegabytes += mb;
                }
            }

            // If every category is 0 MB, totalMegabytes is 0 and pixelsPerMegabyte is infinity; a 0 MB
            // entry then gives NaN as its width.
            var pixelsPerMegabyte = barWidth / totalMegabytes;
            // Position in key enumeration order, not the category itself; it picks which of p1 to
            // p6 receives the current category.
            int index = 0;
            // Segments and labels of categories the new result lacks do not keep the last result's
            // widths and texts.
            foreach (var segment in new[] { p1, p2, p3, p4, p5, p6 })
                segment.Width = 0;
            foreach (var label in new[] { Label_tmp, Label_downloads, Label_logs, Label_registry, Label_cache, Label_other })
                label.Text = "";
            // An empty result hides p0 and p7; the segments were already set to zero width above.
            if (vo.fileCats.Keys.Count == 0)
            {
                p0.Visibility = Visibility.Collapsed;
                p7.Visibility = Visibility.Collapsed;
                return;
            }
            p0.Visibility = Visibility.Visible;
            p7.Visibility = Visibility.Visible;
            foreach (var fc in vo.fileCats.Keys)
            {
                double mb = 0.0;
                if (vo.fileCats.TryGetValue(fc, out mb))
                {
                    // Red is kept for a category that none of the six checks below matches; that
                    // category still gets a segment but no label text.
                    Brush brush = Brushes.Red;
                    // Separate checks on the same key, so at most one of them sets the brush and
                    // label.
                    if (fc == ResultTree.GetNuberOfSizeOfAllGarbageFilesResult.Filecategories.temp)
                    {
                        brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F13C3F"));

                        Label_tmp.Text = mb + " MB";
                    }

                    if (fc == ResultTree.GetNuberOfSizeOfAllGarbageFilesResult.Filecategories.downloads)
                    {
                        brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#8A0000"));

                        Label_downloads.Text = mb + " MB";
                    }

                    if (fc == ResultTree.GetNuberOfSizeOfAllGarbageFilesResult.Filecategories.logs)
                    {
                        brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFA679"));
                        Label_logs.Text = mb + " MB";
                    }

                    if (fc == ResultTree.GetNuberOfSizeOfAllGarbageFilesResult.Filecategories.registry)
                    {
                        brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00FFAB"));
                        Label_registry.Text = mb + " MB";
                    }

                    if (fc == ResultTree.GetNuberOfSizeOfAllGarbageFilesResult.Filecategories.cache)
                    {
                        brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#9FD245"));
                        Label_cache.Text = mb + " MB";
                    }

                    if (fc == ResultTree.GetNuberOfSizeOfAllGarbageFilesResult.Filecategories.other)
                    {
                        brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0082FF"));
                        Label_other.Text = mb + " MB";
                    }
                    // With 40 MB in total, pixelsPerMegabyte is 470 / 40 = 11.75, so temp's 30 MB
                    // gives 352.5 px and logs' 10 MB gives 117.5 px, which together fill the 470.
                    var segmentWidth = pixelsPerMegabyte * mb;

                    if (index == 0)
                    {
                        // The first category also colours p0.
                        p0.Background = brush;
                        p1.Background = brush;
                        p1.Width = segmentWidth;
                    }
                    if (index == 1)
                    {
                        p2.Background = brush;
                        p2.Width = segmentWidth;
                    }
                    if (index == 2)
                    {
                        p3.Background = brush;
                        p3.Width = segmentWidth;
                    }
                    if (index == 3)
                    {
                        p4.Background = brush;
                        p4.Width = segmentWidth;
                    }
                    if (index == 4)
                    {
                        p5.Background = brush;
                        p5.Width = segmentWidth;
                    }
                    if (index == 5)
                    {
                        // A seventh or later category gets no segment but still counts in the
                        // total, so the drawn segments then cover less than the full bar width.
                        p6.Background = brush;
                        p6.Width = segmentWidth;
                    }
                    // The last category colours p7; with only one category, p0, p1 and p7 all
                    // share its brush.
                    if (index == vo.fileCats.Keys.Count - 1)
                    {
                        p7.Background = brush;
                    }
                }
                // Moves to the next segment slot for the next key.
                index++;
            }
        }
    }
}
