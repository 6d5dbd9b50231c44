/*
 * Pings a server once a second and draws each result as a heartbeat-style trace of short line
 * segments on a canvas. Alongside the trace it shows the ping count, best, worst, average and loss
 * rate in text fields. StartEKGRefresh builds the log file paths and starts the timer. Each tick
 * calls Ping.Send, updates the counters and labels, and adds six segments through addNewValue,
 * which scrolls the trace with ShiftLineLeft once it passes 600 pixels. Replies are sorted into
 * two message lists by the maxValue threshold, and StopEKGRefresh appends both lists to files.
 * FilteringDataSource separately wraps a list with a filter and reports any change to the source
 * as a reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Net.NetworkInformation;
using System.IO;
using System.Windows.Threading;
using RtUICtrlLib;
using System.Windows.Media.Animation;

namespace Dragon
{
    /// <summary>
    /// ekgusrCtrl.xaml 的互動邏輯
    /// </summary>
    public partial class EKGusrCtrl : UserControl
    {
        /// <summary>
        /// One Ping instance, reused by every tick.
        /// </summary>
        Ping pingSender = new Ping();
        PingOptions pingOptions = new PingOptions();

        /// <summary>
        /// Counts every tick since the last RemoveLine, lost or not. nPingCount minus
        /// nTotalPingLost is the number of successful replies.
        /// </summary>
        UInt32 nPingCount;
        /// <summary>
        /// Sum of successful round trip times, divided by the success count to get the average.
        /// </summary>
        Int32 nPingTotalValue;
        Int32 nPingAvgValue;
        UInt32 nBestPingValue;
        UInt32 nWorstPingValue;
        /// <summary>
        /// Failed ticks; used for both the loss rate and the success count.
        /// </summary>
        UInt32 nTotalPingLost;

        /// <summary>
        /// Incremented on each failure and set back to zero whenever the average is recomputed.
        /// </summary>
        UInt16 nPingLost;
        string[] strArrPingValue = new string[10];
        /// <summary>
        /// Messages for replies under maxValue, written to ErrLogFile on stop.
        /// </summary>
        List<string> ErrLogMsg_Connect = new List<string>();
        /// <summary>
        /// Messages for replies at or above maxValue and for lost pings, written to
        /// ErrLogFileWarning on stop.
        /// </summary>
        List<string> ErrLogMsg_Disconnect = new List<string>();

        /// <summary>
        /// Segments for each trace name. Each ChartLine is used as an ordered list whose last
        /// element is the newest segment.
        /// </summary>
        private Dictionary<string, ChartLine> _lines =
        new Dictionary<string, ChartLine>();

        /// <summary>
        /// Horizontal step in pixels between segment ends, and also the distance the trace moves
        /// left on each scroll.
        /// </summary>
        private int xoffset = 5;
        /// <summary>
        /// Baseline value passed for flat NORMAL segments.
        /// </summary>
        private int yoffset = 3;
        private string ErrLogIndexFileName = "";
        private string ErrLogIndexDesc = "";
        private string ErrLogFile = "";
        private string ErrLogFileWarning = "";

        /// <summary>
        /// Ticks on the dispatcher thread, so the Dispatcher.Invoke calls in the handler run
        /// directly on that thread.
        /// </summary>
        DispatcherTimer timerRefreshEKG = new DispatcherTimer();

        public string ErrMsgFolder { get; set; } = Constants.InitLogErrFolder;
        public string PingServer { get; set; } = Constants.PingServer;

        /// <summary>
        /// Besides setting the scale, this value is the threshold that sorts replies into the two
        /// message lists.
        /// </summary>
        private double _maxValue = Constants.unPingThreshold;

        public double maxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
                // Splits the scale into five bands for the labels. With a value of 100, the labels
                // read 100, 80, 60, 40 and 20, and MinTag shows minValue.
                double dAvgValue = _maxValue / 5;
                // Invoke lets this setter be called from any thread.
                this.Dispatcher.Invoke(() =>
                {
                    MaxTag.Text = value.ToString();
                    SecTag.Text = (_maxValue - dAvgValue).ToString();
                    ThiTag.Text = (_maxValue - 2 * dAvgValue).ToString();
                    FourTag.Text = (_maxValue - 3 * dAvgValue).ToString();
                    FifTag.Text = (_maxValue - 4 * dAvgValue).ToString();
                });
            }
        }

        private double _minValue = 0;

        public double minValue
        {
            get { return _minValue; }
            set
            {
                _minValue = value;
                // Writes to the control directly, so this setter must run on the UI thread.
                MinTag.Text = value.ToString();
            }
        }

        private int _chartFontSize = 12;

        public int ChartFontSize
        {
            get { return _chartFontSize; }
            set
            {
                _chartFontSize = value;
                MaxTag.FontSize = value;
                MinTag.FontSize = value;
            }
        }

        private Brush _chartTextColor = Brushes.Yellow;

        public Brush ChartTextColor
        {
            get { return _chartTextColor; }
            set
            {
                _chartTextColor = value;
                MaxTag.Foreground = value;
                MinTag.Foreground = value;
            }
        }

        public EKGusrCtrl()
        {
            InitializeComponent();
            UIPingLostRate.Text = "0";
            Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            //new line parameters initialized 
            BrushConverter bc = new BrushConverter();
            // The tick handler and RemoveLine both use the name "PING", so this line must exist
            // before the timer starts. Adding the same name again would throw from Dictionary.Add.
            addNewLine("PING", 1, (Brush)bc.ConvertFrom("#559072"), 20);

            // Runs the setter once so the scale labels show the default threshold.
            maxValue = maxValue;
            timerRefreshEKG.Tick += timerRefreshEKG_Elapsed;
            // The handler is attached here, but nothing pings until StartEKGRefresh starts the
            // timer.
            timerRefreshEKG.Interval = TimeSpan.FromMilliseconds(1000);
        }

        /// <summary>
        /// Chooses how addNewValue computes a segment's end height; only Systolic uses the banded
        /// scale.
        /// </summary>
        public enum EKGParam { Fibrillation, Diastolic, Systolic, NORMAL }

        public void StartEKGRefresh()
        {
            //Blink animation
            DoubleAnimation dbAni = new DoubleAnimation();
            // Fades the heart icon out and back in over a two-second cycle that repeats until
            // StopEKGRefresh removes it.
            dbAni.From = 1;
            dbAni.To = 0;
            dbAni.Duration = new Duration(TimeSpan.FromSeconds(1));
            dbAni.AutoReverse = true;
            dbAni.RepeatBehavior = RepeatBehavior.Forever;
            IC_Heart.BeginAnimation(UIElement.OpacityProperty, dbAni);
            //BW test EKG chart Timer

            InitErrLogMsg();

            timerRefreshEKG.Start();
        }

        public void StopEKGRefresh()
        {
            timerRefreshEKG.Stop();
            // Passing null removes the running animation from the property.
            IC_Heart.BeginAnimation(UIElement.OpacityProperty, null);
            // Appends this session's messages to the log files and empties the lists.
            Write2ErrLogFile();
        }

        void InitComponent()
        {
            UIPingValue.Text = "";
        }

        void timerRefreshEKG_Elapsed(object sender, EventArgs e)
        {
            nPingCount++;
            pingOptions.DontFragment = true;

            //創建傳送的資料
            string data = Constants.PingData;
            byte[] buffer = Encoding.ASCII.GetBytes(data);

            //設定timeout
            int timeout = 120;
            // The trailing space separates the timestamp from the message text.
            string strSysDate = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss ");

            try
            {
                //把建立的資料還有設定值傳進去，獲得回應值
                PingReply reply = pingSender.Send(PingServer, timeout, buffer, pingOptions);

                if (reply.Status == IPStatus.Success)
                {
                    UInt32 nPingValue = Convert.ToUInt32(reply.RoundtripTime);

                    // On the first successful reply, best and worst are both seeded with it,
                    // whatever value they held before.
                    if (nBestPingValue > nPingValue || nPingCount - nTotalPingLost == 1)
                    {
                        nBestPingValue = nPingValue;
                        this.Dispatcher.Invoke(() =>
                        {
                            UIPingBestValue.Text = nBestPingValue.ToString();
                        });
                    }

                    if (nWorstPingValue < nPingValue || nPingCount - nTotalPingLost == 1)
                    {
                        nWorstPingValue = nPingValue;
                        this.Dispatcher.Invoke(() =>
                        {
                            UIPingWorstValue.Text = nWorstPingValue.ToString();
                        });
                    }

                    // Replies at or above the threshold are logged together with lost pings, not
                    // as normal replies.
                    if (Convert.ToDouble(reply.RoundtripTime) >= maxValue)
                    {
                        ErrLogMsg_Disconnect.Add(strSysDate + "round trip time is " + nPingValue);
                    }
                    else
                    {
                        ErrLogMsg_Connect.Add(strSysDate + "round trip time is " + nPingValue);
                    }

                    nPingTotalValue += Convert.ToInt32(reply.RoundtripTime);

                    // The check uses the count of all ticks, so if the tenth tick is lost the
                    // average is not updated on that tick. For example, after 10 ticks with 2 lost
                    // and 400 ms in total, the average is 400 / 8 = 50 (integer division).
                    if (nPingCount % 10 == 0)
                    {
                        nPingAvgValue = Convert.ToInt32(nPingTotalValue / (nPingCount - nTotalPingLost));
                        nPingLost = 0;

                        this.Dispatcher.Invoke(() =>
                        {
                            UiAvgPingValue.Text = nPingAvgValue.ToString();
                        });
                    }

                    this.Dispatcher.Invoke(() =>
                    {
                        UIPingValue.Text = reply.RoundtripTime.ToString();
                        UIPingQuantity.Text = nPingCount.ToString();
                        // Draws one spike at the reply's band, a dip at 2.8, then four baseline
                        // segments: six segments, or 30 pixels of trace per reply.
                        addNewValue("PING", reply.RoundtripTime, EKGParam.Systolic);
                        addNewValue("PING", 2.8, EKGParam.Diastolic);
                        for (int i = 0; i < 4; i++)
                            addNewValue("PING", yoffset, EKGParam.NORMAL);
                    });
                }
                else
                {
                    nPingLost++;
                    nTotalPingLost++;
                    // Loss rate over all ticks. With 1 lost out of 3, the ratio 0.333 becomes 33
                    // after rounding.
                    float fPingLost = (((float)nTotalPingLost) / (float)nPingCount);
                    UInt32 nPingLostRatio = Convert.ToUInt32(fPingLost * 100);

                    ErrLogMsg_Disconnect.Add(strSysDate + " Request Time Out. ");

                    this.Dispatcher.Invoke(() =>
                    {
                        UIPingValue.Text = "N/A";
                        UIPingQuantity.Text = nPingCount.ToString();
                        UIPingLostRate.Text = nPingLostRatio.ToString();
                        // Four segments at 1.2 sit below the baseline of 3, then two return to it.
                        // A lost ping therefore draws a flat low stretch of the same six-segment
                        // width as a reply.
                        addNewValue("PING", 1.2, EKGParam.NORMAL);
                        addNewValue("PING", 1.2, EKGParam.NORMAL);
                        addNewValue("PING", 1.2, EKGParam.NORMAL);
                        addNewValue("PING", 1.2, EKGParam.NORMAL);
                        for (int i = 0; i < 2; i++)
                            addNewValue("PING", yoffset, EKGParam.NORMAL);
                    });
                }
            }
            catch (PingException)
            {
                nPingLost++;
                nTotalPingLost++;
                // A thrown PingException counts as a lost ping and draws the same low stretch as
                // an unsuccessful reply.
                float fPingLost = (((float)nTotalPingLost) / (float)nPingCount);
                UInt32 nPingLostRatio = Convert.ToUInt32(fPingLost * 100);

                ErrLogMsg_Disconnect.Add(strSysDate + " Request Time Out. ");

                this.Dispatcher.Invoke(() =>
                {
                    UIPingValue.Text = "N/A";
                    UIPingQuantity.Text = nPingCount.ToString();
                    UIPingLostRate.Text = nPingLostRatio.ToString();
                    addNewValue("PING", 1.2, EKGParam.NORMAL);
                    addNewValue("PING", 1.2, EKGParam.NORMAL);
                    addNewValue("PING", 1.2, EKGParam.NORMAL);
                    addNewValue("PING", 1.2, EKGParam.NORMAL);
                    for (int i = 0; i < 2; i++)
                        addNewValue("PING", yoffset, EKGParam.NORMAL);
                });
            }
        }

        void InitErrLogMsg()
        {
            // Each path takes its timestamp from its own DateTime.Now call. The index file later
            // records the two log paths, separated by a comma, so a session's pair of files can be
            // found together.
            ErrLogIndexFileName = ErrMsgFolder + "\\" + DateTime.Now.ToString("yyyyMMddHHmmss") + Constants.ErrMsgIndexExtension;
            ErrLogFile = ErrMsgFolder + "\\" + DateTime.Now.ToString("yyyyMMddHHmmss") + Constants.ErrMsgNormalFile + Constants.ErrMsgExtension;
            ErrLogFileWarning = ErrMsgFolder + "\\" + DateTime.Now.ToString("yyyyMMddHHmmss") + Constants.ErrMsgWarnningFile + Constants.ErrMsgExtension;
            ErrLogIndexDesc = ErrLogFile + "," + ErrLogFileWarning;
        }

        void Write2ErrLogFile()
        {
            //check whether directory exist or not 
            Directory.CreateDirectory(ErrMsgFolder);

            if (!string.IsNullOrEmpty(ErrLogIndexFileName))
            {
                // AppendText creates the file if it is missing, so a repeated path adds to the
                // file instead of overwriting it.
                using (StreamWriter writer = File.AppendText(ErrLogIndexFileName))
                {
                    writer.WriteLine(ErrLogIndexDesc);
                    writer.Close();
                }
            }

            if (!string.IsNullOrEmpty(ErrLogFile))
            {
                using (StreamWriter writer = File.AppendText(ErrLogFile))
                {
                    // When the list is empty, a fixed placeholder line is written instead, so the
                    // session always leaves at least one line in the file.
                    if (ErrLogMsg_Connect.Count == 0)
                    {
                        writer.WriteLine(Constants.ErrMsg_DropAllPacket);
                    }
                    else
                    {
                        foreach (string var in ErrLogMsg_Connect)
                        {
                            writer.WriteLine(@var);
                        }

                        // Cleared after writing so the next session's file holds only its own
                        // messages.
                        ErrLogMsg_Connect.Clear();
                    }

                    writer.Close();
                }
            }

            if (!string.IsNullOrEmpty(ErrLogFileWarning))
            {
                using (StreamWriter writer = File.AppendText(ErrLogFileWarning))
                {
                    if (ErrLogMsg_Disconnect.Count == 0)
                    {
                        writer.WriteLine(Constants.ErrMsg_NoPingLost);
                    }
                    else
                    {
                        foreach (string var in ErrLogMsg_Disconnect)
                        {
                            writer.WriteLine(@var);
                        }

                        ErrLogMsg_Disconnect.Clear();
                    }

                    writer.Close();
                }
            }
        }

        public bool addNewLine(string name, double thickness,
           Brush brush, int ShowLineLength = 20)
        {
            // Registers an empty trace under the given name; the brush and thickness are stored on
            // the ChartLine.
            ChartLine newLine = new ChartLine();
            newLine.LineColor = brush;
            newLine.Thickness = thickness;

            _lines.Add(name, newLine);

            return true;
        }

        public bool addNewValue(string _name, double _value, EKGParam ekgParam)
        {
            Line newLine;
            // Unknown names return false without drawing anything.
            if (_lines.Count == 0 || !_lines.ContainsKey(_name))
            {
                return false;
            }

            double height = EKGCanvas.Height;
            // Drawable height inside CenterBorder. A zero height or a zero value range would make
            // the bands meaningless, so nothing is drawn in those cases.
            double maxYPixels = height - CenterBorder.BorderThickness.Bottom - CenterBorder.BorderThickness.Top;
            if (maxYPixels == 0 || (maxValue - minValue) == 0)
            {
                return false;
            }

            // The cast applies before the division, so a range of 100 gives 10 per band. Any range
            // below 10 gives 0, which sends every Systolic value to the top (Y2 = 0).
            int sectorDivider = (int)(maxValue - minValue) / 10;
            // start line at lype's last position
            // last line of first sample
            Line ELine;
            // The first segment of an empty trace is a 6-pixel stub at height 175, running from X
            // = 2 to X = 8, which gives later segments a point to start from.
            if (_lines[_name].Count == 0)
            {
                ELine = new Line();
                ELine.X1 = xoffset - 3;
                ELine.Y1 = 175;
                ELine.X2 = ELine.X1 + 6;
                ELine.Y2 = ELine.Y1;

                _lines[_name].Add(ELine);
                EKGCanvas.Children.Add(ELine as Line);
            }

            // transition line
            Line preLine = _lines[_name][_lines[_name].Count - 1];
            newLine = new Line();
            // Starting one pixel left of the previous end makes consecutive segments overlap, so
            // the trace has no gaps.
            newLine.X1 = preLine.X2 - 1;
            newLine.Y1 = preLine.Y2;
            newLine.X2 = preLine.X2 + xoffset;

            switch (ekgParam)
            {
                case EKGParam.Fibrillation:
                    // Height is measured up from the bottom. With ActualHeight 200 and no border,
                    // a value of 3 lands at 125, 2.8 at 130 and 1.2 at 170.
                    newLine.Y2 = (EKGCanvas.ActualHeight - _value * 25) - CenterBorder.BorderThickness.Bottom;
                    break;
                case EKGParam.Diastolic:
                    newLine.Y2 = (EKGCanvas.ActualHeight - _value * 25) - CenterBorder.BorderThickness.Bottom;
                    break;
                case EKGParam.NORMAL:
                    newLine.Y2 = (EKGCanvas.ActualHeight - _value * 25) - CenterBorder.BorderThickness.Bottom;
                    break;

                case EKGParam.Systolic:
                    // Band lookup with a range of 100: a value of 25 is under 30, so Y2 is 152. A
                    // value of 95 is under 100, so Y2 is 19, and anything at 100 or above goes to
                    // the top.
                    if (_value < sectorDivider)
                        newLine.Y2 = 170;
                    else if (_value < sectorDivider * 2)
                        newLine.Y2 = 165;
                    else if (_value < sectorDivider * 3)
                        newLine.Y2 = 152;
                    else if (_value < sectorDivider * 4)
                        newLine.Y2 = 133;
                    else if (_value < sectorDivider * 5)
                        newLine.Y2 = 114;
                    else if (_value < sectorDivider * 6)
                        newLine.Y2 = 95;
                    else if (_value < sectorDivider * 7)
                        newLine.Y2 = 76;
                    else if (_value < sectorDivider * 8)
                        newLine.Y2 = 57;
                    else if (_value < sectorDivider * 9)
                        newLine.Y2 = 38;
                    else if (_value < sectorDivider * 10)
                        newLine.Y2 = 19;
                    else
                        newLine.Y2 = 0;
                    break;
            }
            // The new segment is added before shifting, so it moves with the rest.
            _lines[_name].Add(newLine);

            // Scrolling starts once the previous end passes X = 600. Each new segment then adds
            // one step and the shift removes one, which keeps the newest segment near that edge.
            if (preLine.X2 > 600)
                ShiftLineLeft(_name);

            // draw
            EKGCanvas.Children.Add(newLine as Line);
            return true;
        }

        private void ShiftLineLeft(string _name)
        {
            // The layer margin moves 10 pixels on each call, independent of xoffset.
            perLayer.Margin = new Thickness(perLayer.Margin.Left - 10,
                                            perLayer.Margin.Top,
                                            perLayer.Margin.Right,
                                            perLayer.Margin.Bottom);
            ChartLine currLine = _lines[_name];

            if (currLine.Count < 1)
                return;

            // Drops from the front every segment whose end has slid past the left border. Each one
            // is also removed from the canvas so the canvas and the list stay in step.
            while (currLine[0].X2 < (xoffset + this.CenterBorder.BorderThickness.Left))
            {
                EKGCanvas.Children.Remove(currLine[0] as Line);
                currLine.RemoveAt(0);
            }

            // Every remaining segment then moves left by one step, cancelling the step the new
            // segment added.
            for (int i = 0; i < _lines[_name].Count; i++)
            {
                _lines[_name][i].X1 = _lines[_name][i].X1 - xoffset;
                _lines[_name][i].X2 = _lines[_name][i].X2 - xoffset;
            }
        }

        /// <summary>
        /// Clears the trace and resets the counters. Best and worst values are not cleared. They
        /// are reseeded on the next successful reply because the ping counters restart at 0.
        /// </summary>
        public void RemoveLine(string _name = "PING")
        {
            // The count is captured first because the loop removes index 0 on each pass. After
            // this, the next addNewValue starts again with the stub segment.
            int nCount = _lines[_name].Count;

            for (int i = 0; i < nCount; i++)
            {
                EKGCanvas.Children.Remove(_lines[_name][0] as Line);
                _lines[_name].RemoveAt(0);
            }

            nPingCount = 0;
            nPingTotalValue = 0;
            nPingAvgValue = 0;
            nPingLost = 0;
            nTotalPingLost = 0;

            this.Dispatcher.Invoke(() =>
            {
                UIPingQuantity.Text = "";
                UiAvgPingValue.Text = "";
                UIPingBestValue.Text = "";
                UIPingWorstValue.Text = "";
                UIPingLostRate.Text = "";
            });
        }
    }

    /// <summary>
    /// Read-only view that applies the filter to the list each time it is enumerated, so it always
    /// reflects the list's current contents.
    /// </summary>
    public sealed class FilteringDataSource<T> : IEnumerable<T>, INotifyCollectionChanged
    {
        private readonly IList<T> collection;
        private readonly IFilter<T> filter;

        public FilteringDataSource(IList<T> collection, IFilter<T> filter)
        {
            // Both arguments are required; a null for either throws ArgumentNullException.
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            if (filter == null)
            {
                throw new ArgumentNullException("filter");
            }

            this.collection = collection;
            // Only lists that raise change notifications are watched. Changes to other lists reach
            // listeners only if those listeners re-enumerate on their own.
            var observable = collection as INotifyCollectionChanged;
            if (observable != null)
            {
                observable.CollectionChanged += collection_CollectionChanged;
            }

            this.filter = filter;
        }

        private void collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change, whatever its kind, is passed on as a reset because the filtered
            // positions of items are not tracked.
            RaiseCollectionChanged();
        }

        public IEnumerator<T> GetEnumerator()
        {
            // filter.Filter receives the whole list, and its result is enumerated fresh on every
            // call.
            return this.filter.Filter(this.collection).GetEnumerator();
        }
        
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        private void RaiseCollectionChanged()
        {
            if (this.CollectionChanged != null)
            {
                // The sender is this view, not the source list.
                this.CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }
    }
}
