// Stand-in for the RtUICtrlLib control library, which cannot be had here: a pie chart.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace RtUICtrlLib
{
    public class PieSegment
    {
        public Color Color { get; set; }
        public double Value { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Draws Data as a pie, clockwise from the top, each segment's share of the circle being its
    /// share of the total value.
    /// </summary>
    public class PieControl : FrameworkElement
    {
        private ObservableCollection<PieSegment> data = new ObservableCollection<PieSegment>();

        public ObservableCollection<PieSegment> Data
        {
            get { return data; }
            set { data = value; InvalidateVisual(); }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return new Size(Math.Min(200, availableSize.Width), Math.Min(200, availableSize.Height));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            double total = data.Sum(segment => segment.Value);
            if (total <= 0)
            {
                return;
            }

            double radius = Math.Min(ActualWidth, ActualHeight) / 2;
            Point center = new Point(ActualWidth / 2, ActualHeight / 2);
            double startAngle = 0;

            foreach (PieSegment segment in data.Where(s => s.Value > 0))
            {
                double sweepAngle = segment.Value / total * 360;
                Brush fill = new SolidColorBrush(segment.Color);

                // An arc cannot end where it starts, so a segment that is the whole pie is a circle.
                if (sweepAngle >= 360)
                {
                    drawingContext.DrawEllipse(fill, null, center, radius, radius);
                }
                else
                {
                    StreamGeometry geometry = new StreamGeometry();
                    using (StreamGeometryContext context = geometry.Open())
                    {
                        context.BeginFigure(center, true, true);
                        context.LineTo(PointOnCircle(center, radius, startAngle), true, false);
                        context.ArcTo(PointOnCircle(center, radius, startAngle + sweepAngle), new Size(radius, radius), 0,
                            sweepAngle > 180, SweepDirection.Clockwise, true, false);
                    }
                    drawingContext.DrawGeometry(fill, null, geometry);
                }
                startAngle += sweepAngle;
            }
        }

        private static Point PointOnCircle(Point center, double radius, double angle)
        {
            double radian = angle * Math.PI / 180;
            return new Point(center.X + radius * Math.Sin(radian), center.Y - radius * Math.Cos(radian));
        }
    }
}
