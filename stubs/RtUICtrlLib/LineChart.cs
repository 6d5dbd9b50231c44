// Stand-in for the RtUICtrlLib control library, which cannot be had here: a line chart and the
// list of line segments kept per line.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace RtUICtrlLib
{
    /// <summary>
    /// The segments of one chart line. Each segment added gets the line's colour and thickness.
    /// </summary>
    public class ChartLine : Collection<Line>
    {
        public Brush LineColor { get; set; }
        public double Thickness { get; set; }

        protected override void InsertItem(int index, Line item)
        {
            item.Stroke = LineColor;
            item.StrokeThickness = Thickness;
            base.InsertItem(index, item);
        }
    }

    /// <summary>
    /// Draws one line per name over its last showLineLength values, from the left edge to the
    /// right, with 0 at the bottom and maxValue at the top. Values above maxValue are drawn at
    /// the top.
    /// </summary>
    public class LineChart : Canvas
    {
        private class Series
        {
            public ChartLine Line;
            public int ShowLineLength;
            public List<double> Values = new List<double>();
        }

        private readonly Dictionary<string, Series> series = new Dictionary<string, Series>();

        public double maxValue { get; set; } = 100;

        public void addNewLine(string name, double thickness, Brush brush, int showLineLength = 20)
        {
            Series newSeries = new Series();
            newSeries.Line = new ChartLine();
            newSeries.Line.LineColor = brush;
            newSeries.Line.Thickness = thickness;
            newSeries.ShowLineLength = showLineLength;
            series.Add(name, newSeries);
        }

        public void addNewValue(string name, double value)
        {
            Series line = series[name];
            line.Values.Add(value);
            if (line.Values.Count > line.ShowLineLength)
            {
                line.Values.RemoveAt(0);
            }

            // The whole line is drawn again, so it follows the current size and maxValue.
            foreach (Line segment in line.Line)
            {
                Children.Remove(segment);
            }
            line.Line.Clear();

            double step = ActualWidth / Math.Max(1, line.ShowLineLength - 1);
            for (int i = 1; i < line.Values.Count; i++)
            {
                Line segment = new Line();
                segment.X1 = (i - 1) * step;
                segment.Y1 = HeightOf(line.Values[i - 1]);
                segment.X2 = i * step;
                segment.Y2 = HeightOf(line.Values[i]);
                line.Line.Add(segment);
                Children.Add(segment);
            }
        }

        private double HeightOf(double value)
        {
            if (maxValue <= 0)
            {
                return ActualHeight;
            }
            return ActualHeight - Math.Max(0, Math.Min(1, value / maxValue)) * ActualHeight;
        }
    }
}
