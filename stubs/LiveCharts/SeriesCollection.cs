// Stand-in for the LiveCharts chart library (not served here): the series a chart shows.
using System.Collections.ObjectModel;
using LiveCharts.Definitions.Series;

namespace LiveCharts
{
    public class SeriesCollection : ObservableCollection<ISeriesView>
    {
    }
}

namespace LiveCharts.Definitions.Series
{
    public interface ISeriesView
    {
        IChartValues Values { get; set; }

        string Title { get; set; }
    }
}
