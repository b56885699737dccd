using System.Windows.Media;

namespace WashAndGo.Interfaces
{
    /// <summary>
    /// One segment of a stacked bar chart: its value and its colour.
    /// </summary>
    public interface IStackedBarChartItem
    {
        double Value { get; }

        Brush Brush { get; }
    }
}
