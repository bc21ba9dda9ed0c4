using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace MotionStudio.Controls.Chart
{
    /// <summary>
    /// The scope's chart: a plot 10 divisions wide and 8 high holding the analog and digital
    /// channels of every capture, with value and time labels, a legend and four cursors. Captures
    /// are kept by position; only visible ones are drawn.
    /// </summary>
    public class ChartControl : FrameworkElement
    {
        private const int Columns = 10;
        private const int Rows = 8;
        private const double LeftMargin = 70;
        private const double TopMargin = 22;
        private const double RightMargin = 10;
        private const double BottomMargin = 22;

        private static readonly Pen GridPen = CreatePen(Brushes.LightGray, 1);
        private static readonly Pen AxisPen = CreatePen(Brushes.Gray, 1);
        private static readonly Typeface LabelTypeface = new Typeface("Segoe UI");

        private readonly Dictionary<int, Channel> analogChannels = new Dictionary<int, Channel>();
        private readonly Dictionary<int, Channel> digitalChannels = new Dictionary<int, Channel>();
        private readonly List<Capture> captures = new List<Capture>();

        private int scaleChannel;
        private double pointRange = 50;
        private double timeInterval = 1;

        private double? t1;
        private double? t2;
        private double? v1;
        private double? v2;
        private Brush t1Brush = Brushes.Red;
        private Brush t2Brush = Brushes.Blue;
        private Brush v1Brush = Brushes.Green;
        private Brush v2Brush = Brushes.DarkOrange;
        private bool timeCursorVisiable;
        private bool valueCursorVisiable;

        #region Channels

        public void AddAnalogChannel(int index, double range, double offset, Brush brush, bool isHex)
        {
            this.analogChannels[index] = new Channel { Range = range, Offset = offset, Brush = brush, IsHex = isHex };
        }

        public void RemoveAnalogChannel(int index)
        {
            this.analogChannels.Remove(index);
        }

        public void AddDigitalChannel(int index, double range, double offset, Brush brush)
        {
            this.digitalChannels[index] = new Channel { Range = range, Offset = offset, Brush = brush };
        }

        /// <summary>
        /// Volts per division, in the channel's shown unit.
        /// </summary>
        public void SetAnalogRange(int index, double range)
        {
            this.Update(this.analogChannels, index, c => c.Range = range);
        }

        public void SetAnalogOffset(int index, double offset)
        {
            this.Update(this.analogChannels, index, c => c.Offset = offset);
        }

        public void SetAnalogVisiable(int index, bool visible)
        {
            this.Update(this.analogChannels, index, c => c.Visible = visible);
        }

        /// <summary>
        /// Shows the value labels of this channel, when it is the scale channel, in hex.
        /// </summary>
        public void SetAnalogIsHex(int index, bool isHex)
        {
            this.Update(this.analogChannels, index, c => c.IsHex = isHex);
        }

        /// <summary>
        /// Decimal places of the channel: a raw point shows as raw / 10^scale.
        /// </summary>
        public void SetAnalogScale(int index, int scale)
        {
            this.Update(this.analogChannels, index, c => c.Scale = scale);
        }

        public void SetAnalogBrush(int index, Brush brush)
        {
            this.Update(this.analogChannels, index, c => c.Brush = brush);
        }

        public void SetDigitalVisiable(int index, bool visible)
        {
            this.Update(this.digitalChannels, index, c => c.Visible = visible);
        }

        public void SetDigitalBrush(int index, Brush brush)
        {
            this.Update(this.digitalChannels, index, c => c.Brush = brush);
        }

        /// <summary>
        /// Shows the channel's newest value in the legend in hex.
        /// </summary>
        public void SetLegendHex(int index, bool isAnalog, bool isHex)
        {
            this.Update(isAnalog ? this.analogChannels : this.digitalChannels, index, c => c.LegendHex = isHex);
        }

        /// <summary>
        /// The analog channel whose values label the horizontal grid lines and place the value
        /// cursors.
        /// </summary>
        public void SetScaleChannel(int index)
        {
            this.scaleChannel = index;
        }

        #endregion

        #region Time base

        /// <summary>
        /// Points per division.
        /// </summary>
        public void SetPointRange(double value)
        {
            this.pointRange = value > 0 ? value : 1;
        }

        /// <summary>
        /// Time between two points, in ms.
        /// </summary>
        public void SetTimeInterval(double value)
        {
            this.timeInterval = value;
        }

        #endregion

        #region Captures

        /// <summary>
        /// Shows or hides a capture; naming the next position makes a new capture.
        /// </summary>
        public void SetHistoryVisiable(int history, bool visible)
        {
            this.GetCapture(history).Visible = visible;
        }

        /// <summary>
        /// Removes the capture at this position; the later ones move down.
        /// </summary>
        public void RemoveHistoryVisiable(int history)
        {
            if (history >= 0 && history < this.captures.Count)
            {
                this.captures.RemoveAt(history);
            }
        }

        /// <summary>
        /// Appends points to a channel of a capture; naming the next position makes a new, visible
        /// capture.
        /// </summary>
        public void AddPoints(int channel, int history, IEnumerable<int> values, bool isAnalog)
        {
            var points = this.GetCapture(history).Points(isAnalog);
            if (!points.ContainsKey(channel))
            {
                points[channel] = new List<int>();
            }

            points[channel].AddRange(values);
        }

        /// <summary>
        /// The points of a channel in a capture; empty when there are none.
        /// </summary>
        public IList<int> GetPoints(int channel, int history, bool isAnalog)
        {
            List<int> points;
            if (history < 0 || history >= this.captures.Count || !this.captures[history].Points(isAnalog).TryGetValue(channel, out points))
            {
                return new List<int>();
            }

            return points;
        }

        public void RemovePoints(int channel, int history, bool isAnalog)
        {
            if (history >= 0 && history < this.captures.Count)
            {
                this.captures[history].Points(isAnalog).Remove(channel);
            }
        }

        /// <summary>
        /// Removes every capture; the channels stay.
        /// </summary>
        public void Clear()
        {
            this.captures.Clear();
        }

        #endregion

        #region Cursors

        /// <summary>
        /// A cursor not yet set takes a third of the current range on its first read and keeps
        /// it, so that the chart and the cursor window agree; likewise two thirds for T2 and V2.
        /// </summary>
        public double GetT1() => (this.t1 = this.t1 ?? this.GetTMin() + (this.GetTMax() - this.GetTMin()) / 3).Value;

        public double GetT2() => (this.t2 = this.t2 ?? this.GetTMin() + (this.GetTMax() - this.GetTMin()) * 2 / 3).Value;

        public double GetV1() => (this.v1 = this.v1 ?? this.GetVMin() + (this.GetVMax() - this.GetVMin()) / 3).Value;

        public double GetV2() => (this.v2 = this.v2 ?? this.GetVMin() + (this.GetVMax() - this.GetVMin()) * 2 / 3).Value;

        /// <summary>
        /// Time cursors are in ms from a capture's first point.
        /// </summary>
        public void SetT1(double value, bool refresh)
        {
            this.t1 = value;
            this.RefreshIf(refresh);
        }

        public void SetT2(double value, bool refresh)
        {
            this.t2 = value;
            this.RefreshIf(refresh);
        }

        /// <summary>
        /// Value cursors are in the scale channel's shown unit.
        /// </summary>
        public void SetV1(double value, bool refresh)
        {
            this.v1 = value;
            this.RefreshIf(refresh);
        }

        public void SetV2(double value, bool refresh)
        {
            this.v2 = value;
            this.RefreshIf(refresh);
        }

        public Brush GetT1Brush() => this.t1Brush;

        public Brush GetT2Brush() => this.t2Brush;

        public Brush GetV1Brush() => this.v1Brush;

        public Brush GetV2Brush() => this.v2Brush;

        public void SetT1Brush(Brush brush)
        {
            this.t1Brush = brush;
            this.InvalidateVisual();
        }

        public void SetT2Brush(Brush brush)
        {
            this.t2Brush = brush;
            this.InvalidateVisual();
        }

        public void SetV1Brush(Brush brush)
        {
            this.v1Brush = brush;
            this.InvalidateVisual();
        }

        public void SetV2Brush(Brush brush)
        {
            this.v2Brush = brush;
            this.InvalidateVisual();
        }

        public double GetTMin() => 0;

        /// <summary>
        /// Span of the longest visible trace, in ms.
        /// </summary>
        public double GetTMax() => Math.Max(this.GetLongestTrace() - 1, 0) * this.timeInterval;

        /// <summary>
        /// The scale channel's value at the bottom edge.
        /// </summary>
        public double GetVMin() => this.GetScaleValue(-Rows / 2);

        /// <summary>
        /// The scale channel's value at the top edge.
        /// </summary>
        public double GetVMax() => this.GetScaleValue(Rows / 2);

        public void SetTimeCursorVisiable(bool visible)
        {
            this.timeCursorVisiable = visible;
            this.InvalidateVisual();
        }

        public void SetValueCursorVisiable(bool visible)
        {
            this.valueCursorVisiable = visible;
            this.InvalidateVisual();
        }

        #endregion

        #region Rendering

        /// <summary>
        /// Redraws the whole chart.
        /// </summary>
        public void Refresh()
        {
            this.InvalidateVisual();
        }

        /// <summary>
        /// Every operation redraws the whole chart from the current state.
        /// </summary>
        public void Refresh(ChartRefreshOperation operation)
        {
            this.InvalidateVisual();
        }

        /// <summary>
        /// Offered infinite room, as under a window that sizes to its content, the chart takes a
        /// fixed default size; else all it is offered.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            return new Size(double.IsInfinity(availableSize.Width) ? 800 : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? 500 : availableSize.Height);
        }

        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, this.ActualWidth, this.ActualHeight));
            var plot = new Rect(LeftMargin, TopMargin, Math.Max(this.ActualWidth - LeftMargin - RightMargin, 1), Math.Max(this.ActualHeight - TopMargin - BottomMargin, 1));
            double columnWidth = plot.Width / Columns;
            double rowHeight = plot.Height / Rows;

            // The last 10 divisions of the longest visible trace are shown, so roll modes scroll.
            int longest = this.GetLongestTrace();
            double firstPoint = Math.Max(longest - (Columns * this.pointRange), 0);

            Channel scale;
            this.analogChannels.TryGetValue(this.scaleChannel, out scale);
            for (int row = 0; row <= Rows; row++)
            {
                double y = plot.Bottom - (row * rowHeight);
                dc.DrawLine(row == Rows / 2 ? AxisPen : GridPen, new Point(plot.Left, y), new Point(plot.Right, y));
                if (scale != null)
                {
                    this.DrawText(dc, this.Format(this.GetScaleValue(row - (Rows / 2)), scale, scale.IsHex), scale.Brush, new Point(plot.Left - 4, y), 1, 0.5);
                }
            }

            for (int column = 0; column <= Columns; column++)
            {
                double x = plot.Left + (column * columnWidth);
                dc.DrawLine(GridPen, new Point(x, plot.Top), new Point(x, plot.Bottom));
                double time = (firstPoint + (column * this.pointRange)) * this.timeInterval;
                this.DrawText(dc, string.Format(CultureInfo.CurrentCulture, "{0:0.###}ms", time), Brushes.Black, new Point(x, plot.Bottom + 2), 0.5, 0);
            }

            dc.DrawRectangle(null, AxisPen, plot);

            dc.PushClip(new RectangleGeometry(plot));
            foreach (var capture in this.captures.Where(c => c.Visible))
            {
                this.DrawTraces(dc, capture.Analog, this.analogChannels, plot, firstPoint, true);
                this.DrawTraces(dc, capture.Digital, this.digitalChannels, plot, firstPoint, false);
            }

            if (this.timeCursorVisiable && this.timeInterval > 0)
            {
                foreach (var cursor in new[] { Tuple.Create(this.GetT1(), this.t1Brush), Tuple.Create(this.GetT2(), this.t2Brush) })
                {
                    double x = plot.Left + (((cursor.Item1 / this.timeInterval) - firstPoint) / this.pointRange * columnWidth);
                    dc.DrawLine(CreatePen(cursor.Item2, 1), new Point(x, plot.Top), new Point(x, plot.Bottom));
                }
            }

            if (this.valueCursorVisiable && scale != null)
            {
                foreach (var cursor in new[] { Tuple.Create(this.GetV1(), this.v1Brush), Tuple.Create(this.GetV2(), this.v2Brush) })
                {
                    double y = plot.Top + (plot.Height / 2) - ((cursor.Item1 + scale.Offset) / scale.Range * rowHeight);
                    dc.DrawLine(CreatePen(cursor.Item2, 1), new Point(plot.Left, y), new Point(plot.Right, y));
                }
            }

            dc.Pop();
            this.DrawLegend(dc, plot);
        }

        private void DrawTraces(DrawingContext dc, Dictionary<int, List<int>> traces, Dictionary<int, Channel> channels, Rect plot, double firstPoint, bool isAnalog)
        {
            double columnWidth = plot.Width / Columns;
            double rowHeight = plot.Height / Rows;
            foreach (var trace in traces)
            {
                Channel channel;
                if (!channels.TryGetValue(trace.Key, out channel) || !channel.Visible || trace.Value.Count == 0)
                {
                    continue;
                }

                double divisor = Math.Pow(10, channel.Scale);
                var geometry = new StreamGeometry();
                using (var context = geometry.Open())
                {
                    int first = Math.Max((int)firstPoint - 1, 0);
                    for (int k = first; k < trace.Value.Count; k++)
                    {
                        // Analog points lie (raw / 10^scale + offset) / range divisions above the
                        // centre line, digital ones (bit + offset) / range above the bottom edge.
                        double x = plot.Left + ((k - firstPoint) / this.pointRange * columnWidth);
                        double y = isAnalog
                            ? plot.Top + (plot.Height / 2) - (((trace.Value[k] / divisor) + channel.Offset) / channel.Range * rowHeight)
                            : plot.Bottom - ((trace.Value[k] + channel.Offset) / channel.Range * rowHeight);
                        if (k == first)
                        {
                            context.BeginFigure(new Point(x, y), false, false);
                        }
                        else
                        {
                            context.LineTo(new Point(x, y), true, false);
                        }
                    }
                }

                geometry.Freeze();
                dc.DrawGeometry(null, CreatePen(channel.Brush, 1), geometry);
            }
        }

        /// <summary>
        /// One entry per visible channel, with its colour and its newest value in the newest
        /// visible capture.
        /// </summary>
        private void DrawLegend(DrawingContext dc, Rect plot)
        {
            var newest = this.captures.LastOrDefault(c => c.Visible);
            double x = plot.Left;
            foreach (var entry in this.analogChannels.Select(c => Tuple.Create("CH", c.Key, c.Value, true))
                .Concat(this.digitalChannels.Select(c => Tuple.Create("D", c.Key, c.Value, false))))
            {
                var channel = entry.Item3;
                if (!channel.Visible)
                {
                    continue;
                }

                string text = string.Format("{0}{1}", entry.Item1, entry.Item2);
                List<int> points;
                if (newest != null && newest.Points(entry.Item4).TryGetValue(entry.Item2, out points) && points.Count > 0)
                {
                    int raw = points[points.Count - 1];
                    text += ": " + this.Format(raw / Math.Pow(10, channel.Scale), channel, channel.LegendHex);
                }

                x += this.DrawText(dc, text, channel.Brush, new Point(x, 3), 0, 0) + 12;
            }
        }

        /// <summary>
        /// Draws text with its anchor at the given fractions of its width and height; returns the
        /// width.
        /// </summary>
        private double DrawText(DrawingContext dc, string text, Brush brush, Point anchor, double alignX, double alignY)
        {
            var formatted = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, LabelTypeface, 11, brush, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            dc.DrawText(formatted, new Point(anchor.X - (formatted.Width * alignX), anchor.Y - (formatted.Height * alignY)));
            return formatted.Width;
        }

        #endregion

        /// <summary>
        /// A shown value, or in hex the raw value it stands for.
        /// </summary>
        private string Format(double value, Channel channel, bool hex)
        {
            return hex
                ? ((int)Math.Round(value * Math.Pow(10, channel.Scale))).ToString("X")
                : value.ToString("F" + channel.Scale, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The scale channel's value at a horizontal grid line, counted from the centre line.
        /// </summary>
        private double GetScaleValue(int row)
        {
            Channel scale;
            return this.analogChannels.TryGetValue(this.scaleChannel, out scale) ? (row * scale.Range) - scale.Offset : row;
        }

        private int GetLongestTrace()
        {
            var lengths = this.captures.Where(c => c.Visible).SelectMany(c => c.Analog.Values.Concat(c.Digital.Values)).Select(p => p.Count);
            return lengths.DefaultIfEmpty(0).Max();
        }

        private Capture GetCapture(int history)
        {
            while (this.captures.Count <= history)
            {
                this.captures.Add(new Capture());
            }

            return this.captures[history];
        }

        private void Update(Dictionary<int, Channel> channels, int index, Action<Channel> update)
        {
            // A channel not yet added is left alone; it takes its values when it is added.
            Channel channel;
            if (channels.TryGetValue(index, out channel))
            {
                update(channel);
            }
        }

        private void RefreshIf(bool refresh)
        {
            if (refresh)
            {
                this.InvalidateVisual();
            }
        }

        private static Pen CreatePen(Brush brush, double thickness)
        {
            var pen = new Pen(brush, thickness);
            if (pen.CanFreeze)
            {
                pen.Freeze();
            }

            return pen;
        }

        private class Channel
        {
            public double Range;
            public double Offset;
            public Brush Brush;
            public bool Visible = true;
            public bool IsHex;
            public bool LegendHex;
            public int Scale;
        }

        private class Capture
        {
            public bool Visible = true;
            public readonly Dictionary<int, List<int>> Analog = new Dictionary<int, List<int>>();
            public readonly Dictionary<int, List<int>> Digital = new Dictionary<int, List<int>>();

            public Dictionary<int, List<int>> Points(bool isAnalog)
            {
                return isAnalog ? this.Analog : this.Digital;
            }
        }
    }
}
