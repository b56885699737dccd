/*
 * Draws a progress ring as a single arc whose sweep follows Percentage. A change to Percentage
 * sets the private Angle, and Angle's setter redraws only when the value actually differs. A
 * change to Radius redraws directly. StrokeThickness has no change callback, so it takes effect at
 * the next redraw. RenderArc writes into the pathRoot, pathFigure and arcSegment elements of the
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace WashAndGo.View.Controls
{
    /// <summary>
    /// Interaction logic for CircularProgressControl.xaml
    /// </summary>
    public partial class CircularProgressControl : UserControl
    {
        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register("Radius", typeof(int), typeof(CircularProgressControl), new PropertyMetadata(48, OnPropertyChanged));

        public static readonly DependencyProperty PercentageProperty =
            DependencyProperty.Register("Percentage", typeof(double), typeof(CircularProgressControl), new PropertyMetadata(0.0, OnPercentageChanged));

        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register("StrokeThickness", typeof(int), typeof(CircularProgressControl), new PropertyMetadata(12));

        /// <summary>
        /// Degrees of sweep measured from the top of the circle, derived from Percentage; it is
        /// kept only so RenderArc can read it.
        /// </summary>
        private double _angle;
        private double Angle
        {
            get => _angle;
            set
            {
                if (value != _angle)
                {
                    _angle = value;
                    RenderArc();
                }
            }
        }

        public int Radius
        {
            get { return (int)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        public double Percentage
        {
            get { return (double)GetValue(PercentageProperty); }
            set { SetValue(PercentageProperty, value); }
        }

        public int StrokeThickness
        {
            get { return (int)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        public CircularProgressControl()
        {
            InitializeComponent();
        }

        private static void OnPercentageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var circularProgressControl = d as CircularProgressControl;
            if (circularProgressControl != null)
            {
                // Maps 0–100 onto 0–360 degrees, so 25 gives 90 and 50 gives 180.
                circularProgressControl.Angle = circularProgressControl.Percentage * 360 / 100;
            }
        }

        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var circularProgressControl = d as CircularProgressControl;
            if (circularProgressControl != null)
            {
                circularProgressControl.RenderArc();
            }
        }

        public void RenderArc()
        {
            // The arc always starts at the top centre of a box of side 2·Radius.
            var startPoint = new Point(Radius, 0);
            var point = ComputeCartesianCoordinate(Angle, Radius);
            // Shifts from circle-centred coordinates to the box, where the centre is (Radius,
            // Radius).
            point.X += Radius;
            point.Y += Radius;

            pathRoot.Width = Radius * 2 + StrokeThickness;
            pathRoot.Height = Radius * 2 + StrokeThickness;
            // The path is sized to the diameter plus one stroke, and offset by the stroke so the
            // thick edge is not clipped.
            pathRoot.Margin = new Thickness(StrokeThickness, StrokeThickness, 0, 0);
            // Two end points fit both a short and a long arc, so anything past half a turn must
            // ask for the long one.
            bool largeArc = Angle > 180.0;
            var sizeOfArc = new Size(Radius, Radius);

            pathFigure.StartPoint = startPoint;

            // At 360 degrees the end lands back on (Radius, 0), and an arc whose ends coincide
            // draws nothing. Nudging X by 0.01 keeps it a near-full ring.
            if (startPoint.X == System.Math.Round(point.X) && (startPoint.Y == System.Math.Round(point.Y)))
            {
                point.X -= 0.01;
            }

            arcSegment.Point = point;
            arcSegment.Size = sizeOfArc;
            arcSegment.IsLargeArc = largeArc;
        }

        private Point ComputeCartesianCoordinate(double angle, double radius)
        {
            // convert to radians
            double angleRad = (System.Math.PI / 180.0) * (angle - (90));

            double x = radius * System.Math.Cos(angleRad);
            double y = radius * System.Math.Sin(angleRad);

            return new Point(x, y);
        }
    }
}
