// Stand-in for the RtUICtrlLib control library, which cannot be had here: a bar that shows a
// current value and a limit the user drags.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace RtUICtrlLib
{
    /// <summary>
    /// Draws CurrentValue as a filled bar and RestrictValue as a marker, both against MaxValue,
    /// with ProgressText on top. Pressing the mouse on the bar and dragging moves RestrictValue;
    /// the owner's PreviewMouseLeftButtonUp handler then reads the new limit.
    /// </summary>
    public class ProgressScroll : FrameworkElement
    {
        private double maxValue = 0;
        private double restrictValue = 0;
        private double currentValue = 0;
        private string progressText = "";

        public double MaxValue
        {
            get { return maxValue; }
            set { maxValue = value; InvalidateVisual(); }
        }

        public double RestrictValue
        {
            get { return restrictValue; }
            set { restrictValue = value; InvalidateVisual(); }
        }

        public double CurrentValue
        {
            get { return currentValue; }
            set { currentValue = value; InvalidateVisual(); }
        }

        public string ProgressText
        {
            get { return progressText; }
            set { progressText = value; InvalidateVisual(); }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            CaptureMouse();
            RestrictValue = ValueAt(e.GetPosition(this).X);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (IsMouseCaptured)
            {
                RestrictValue = ValueAt(e.GetPosition(this).X);
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            ReleaseMouseCapture();
        }

        /// <summary>
        /// The value under a point of the bar, kept between 0 and MaxValue.
        /// </summary>
        private double ValueAt(double x)
        {
            if (ActualWidth <= 0)
            {
                return 0;
            }
            return Math.Max(0, Math.Min(1, x / ActualWidth)) * maxValue;
        }

        private double WidthOf(double value)
        {
            if (maxValue <= 0)
            {
                return 0;
            }
            return Math.Max(0, Math.Min(1, value / maxValue)) * ActualWidth;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return new Size(0, 18);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.DimGray, null, new Rect(0, 0, ActualWidth, ActualHeight));
            drawingContext.DrawRectangle(Brushes.SteelBlue, null, new Rect(0, 0, WidthOf(currentValue), ActualHeight));

            double x = WidthOf(restrictValue);
            drawingContext.DrawLine(new Pen(Brushes.Orange, 2), new Point(x, 0), new Point(x, ActualHeight));

            FormattedText text = new FormattedText(progressText, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                new Typeface("Segoe UI"), 11, Brushes.White, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            drawingContext.DrawText(text, new Point(4, (ActualHeight - text.Height) / 2));
        }
    }
}
