// Stand-in for the LiveCharts chart library's WPF part (not served here): the chart renderer is not here, so a chart
// holds its series and its tooltip and draws nothing.
using System.Windows;
using System.Windows.Controls;

namespace LiveCharts.Wpf
{
    public class Chart : Control
    {
        public static readonly DependencyProperty SeriesProperty =
            DependencyProperty.Register(nameof(Series), typeof(SeriesCollection), typeof(Chart));

        /// <summary>
        /// The series the chart shows.
        /// </summary>
        public SeriesCollection Series
        {
            get { return (SeriesCollection)GetValue(SeriesProperty); }
            set { SetValue(SeriesProperty, value); }
        }

        /// <summary>
        /// The tooltip shown beside a point.
        /// </summary>
        public UserControl DataTooltip { get; set; } = new UserControl();

        /// <summary>
        /// Where the tooltip of a point goes: the chart's centre.
        /// </summary>
        protected virtual Point GetTooltipPosition(ChartPoint senderPoint)
        {
            return new Point(ActualWidth / 2, ActualHeight / 2);
        }
    }

    public class PieChart : Chart
    {
    }
}
