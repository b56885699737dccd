// Stand-in for the LiveCharts chart library (not served here): one drawn point of a series and its shape.
using LiveCharts.Definitions.Points;

namespace LiveCharts
{
    public class ChartPoint
    {
        /// <summary>
        /// The shape that shows the point.
        /// </summary>
        public IChartPointView View { get; set; }
    }
}

namespace LiveCharts.Definitions.Points
{
    public interface IChartPointView
    {
    }

    /// <summary>
    /// A slice of a pie: where it starts and how wide it is, in degrees.
    /// </summary>
    public interface IPieSlicePointView : IChartPointView
    {
        double Rotation { get; set; }

        double Wedge { get; set; }
    }
}
