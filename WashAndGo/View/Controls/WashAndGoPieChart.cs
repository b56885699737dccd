/*
 * Places a pie chart's tooltip halfway out along the hovered slice instead of at LiveCharts'
 * default spot. A tooltip that implements ICustomTooltip can shift it further.
 */
using System;
using System.Windows;
using LiveCharts;
using LiveCharts.Wpf;
using WashAndGo.Interfaces;

namespace WashAndGo.View.Controls
{
    public class WashAndGoPieChart : PieChart
    {
        protected override Point GetTooltipPosition(ChartPoint senderPoint)
        {
            var position = new Point(ActualWidth / 2, ActualHeight / 2);

            if (senderPoint.View is LiveCharts.Definitions.Points.IPieSlicePointView slice)
            {
                //get the angle of the slice and convert it to radians
                var angle = ((slice.Rotation + slice.Wedge / 2) - 90) * Math.PI / 180;
                // A quarter of the smaller side is half the largest radius that fits.
                var radius = Math.Min(ActualWidth, ActualHeight) / 4;
                //move half to the radius and offset the angle
                position.Offset(Math.Cos(angle) * radius, Math.Sin(angle) * radius);
            }

            // Refreshes the tooltip's layout before its own offsets are read.
            DataTooltip.UpdateLayout();

            if (DataTooltip is ICustomTooltip customTooltip)
            {
                position.Offset(customTooltip.GetXOffset(), customTooltip.GetYOffset());
            }
            return position;
        }
    }
}
