// Stand-in for the LiveCharts chart library's WPF part (not served here): a series of a pie chart and how it is
// painted; nothing draws it.
using System.Windows.Media;
using LiveCharts.Definitions.Series;

namespace LiveCharts.Wpf
{
    public class PieSeries : ISeriesView
    {
        public IChartValues Values { get; set; }

        public string Title { get; set; }

        public Brush Fill { get; set; }

        public double StrokeThickness { get; set; }
    }
}
