/*
 * Fills a system information page with OS, CPU, memory, graphics card, network adapter and
 * bandwidth details. The constructor picks a one-card or two-card layout from the graphics card
 * count, then runs the system, adapter and bandwidth steps in that order. Adapter data comes from
 * a native library: it supplies an adapter count, fills a binding table that maps display rows to
 * adapter indexes, and then answers one query per mapped row for up to three rows. Bandwidth
 * values from SystemInfo are scaled by 1024 into a unit. The speed test button opens a bandwidth
 * page, and a timer handler refreshes the bandwidth text after a run of elapsed events.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RtUICtrlLib;
using System.Windows.Threading;
using System.Timers;
using System.Runtime.InteropServices;


namespace Dragon
{
    public partial class SysInfoPage : UserControl
    {
        /// <summary>
        /// Cast from the int the native adapter call returns. Only WIFI changes how a row is drawn;
        /// other values leave the row's color as it was.
        /// </summary>
        private enum ADAPTERTYPE : int
        {
            NIC = 0,
            WIFI = 1,
            INITIAL = 0xFF
        };

        /// <summary>
        /// Length of the binding table handed to the native mapping call, and the upper bound on
        /// how many rows the fill loop will try.
        /// </summary>
        const int MAXADAPTER = 10;
        /// <summary>
        /// Used twice: as the marker for an empty binding-table slot, and as the starting capacity
        /// of each StringBuilder the native call writes text into.
        /// </summary>
        const int UNDEFINED = 255;

        SystemInfo systemInfo = null;


        /// <summary>
        /// Read once in the constructor. It picks the one-card or two-card layout and decides
        /// whether GetSysInfo fills in the second graphics text.
        /// </summary>
        private int nVGACount = 0;


        #region -- Import DLL --
        /// <summary>
        /// Writes the adapter count through the ref argument. The count only sets how many rows are
        /// shown and bounds the fill loop.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_GetNetAdapterCount(ref Int32 _nCount);

        /// <summary>
        /// Fills the four StringBuilders as UTF-16 text and the speed as a 64-bit integer. The bool
        /// is marshalled as one byte, and false makes the caller skip that row.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool API_GetSpeciAdapInfo(int AdpIndex, ref int adapterType,
                                                [MarshalAs(UnmanagedType.LPWStr)]StringBuilder strIPAddr,
                                                [MarshalAs(UnmanagedType.LPWStr)]StringBuilder strMACAddr,
                                                [MarshalAs(UnmanagedType.I8)]ref Int64 strSpeed,
                                                [MarshalAs(UnmanagedType.LPWStr)]StringBuilder strLinkState,
                                                [MarshalAs(UnmanagedType.LPWStr)]StringBuilder strDescription);

        /// <summary>
        /// Receives the binding table. After this call the code reads each slot and treats any
        /// value other than UNDEFINED as an adapter index to pass to API_GetSpeciAdapInfo.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_DllMapping2EnableAdapter(int nMaxSize, int[] MappingArray);

        #endregion
        
        
        /// <summary>
        /// The position in the table is the display row; the value stored there is the adapter
        /// index given to the native call.
        /// </summary>
        private int[] AdapterBindingTable = new int[MAXADAPTER];


        /// <summary>
        /// nVGACount has to be set before GetSysInfo runs, since that method reads it to decide
        /// whether to fill the second graphics line.
        /// </summary>
        public SysInfoPage(SystemInfo _systemInfo)
        {
            InitializeComponent();
            systemInfo = _systemInfo;

            nVGACount = systemInfo.GetVGACount();
            if (nVGACount > 1)
            {
                sysInfo.Visibility = Visibility.Collapsed;
                sys2VGAInfo.Visibility = Visibility.Visible;
                spVGA2.Visibility = Visibility.Visible;

            }
            else
            {
                sysInfo.Visibility = Visibility.Visible;
                sys2VGAInfo.Visibility = Visibility.Collapsed;
                spVGA2.Visibility = Visibility.Collapsed;

            }
            GetSysInfo();
            UIGetAdapterInfo();
            GetBandwidth();

        }

        
        /// <summary>
        /// Zero hides all three rows, one or two show that many, and three or more show all three.
        /// There are only three rows, so a count such as 5 still shows three. A negative count
        /// falls to the default and shows all three.
        /// </summary>
        void UIEnAdapterInfo(int nAdapterCount)
        {
            switch (nAdapterCount)
            {
                case 0:
                    UIAdpInfo1.Visibility = Visibility.Collapsed;
                    UIAdpInfo2.Visibility = Visibility.Collapsed;
                    UIAdpInfo3.Visibility = Visibility.Collapsed;
                    break;

                case 1:
                    UIAdpInfo1.Visibility = Visibility.Visible;
                    UIAdpInfo2.Visibility = Visibility.Collapsed;
                    UIAdpInfo3.Visibility = Visibility.Collapsed;
                    break;

                case 2:
                    UIAdpInfo1.Visibility = Visibility.Visible;
                    UIAdpInfo2.Visibility = Visibility.Visible;
                    UIAdpInfo3.Visibility = Visibility.Collapsed;
                    break;

                case 3:
                    UIAdpInfo1.Visibility = Visibility.Visible;
                    UIAdpInfo2.Visibility = Visibility.Visible;
                    UIAdpInfo3.Visibility = Visibility.Visible;
                    break;

                case 4:
                    UIAdpInfo1.Visibility = Visibility.Visible;
                    UIAdpInfo2.Visibility = Visibility.Visible;
                    UIAdpInfo3.Visibility = Visibility.Visible;
                    break;

                default:
                    UIAdpInfo1.Visibility = Visibility.Visible;
                    UIAdpInfo2.Visibility = Visibility.Visible;
                    UIAdpInfo3.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Row positions 0 to 2 map to the three row controls, and any other position is ignored.
        /// The shown code only ever sets the Wi-Fi color, so a row keeps that color while this page
        /// exists.
        /// </summary>
        void SetUIAdapterInfoDetail(int adapterIndex, ADAPTERTYPE _adapterType, String _strIPAddr, String _strMACAddr, String _strLinkSpeed, String _strLinkState, String _strDescription)
        {
            switch (adapterIndex)
            {
                case 0:
                    UIAdpInfo1.AdapterName = _strDescription;
                    UIAdpInfo1.IPAddr = _strIPAddr;
                    UIAdpInfo1.MacAddr = _strMACAddr;
                    UIAdpInfo1.Speed = _strLinkSpeed;
                    UIAdpInfo1.ConnectStatus = _strLinkState;
                    if (_adapterType == ADAPTERTYPE.WIFI)
                    {
                        var bc = new BrushConverter();
                        UIAdpInfo1.recAdpColor.Fill = (Brush)bc.ConvertFrom("#FF0094E3");
                    }
                    break;

                case 1:
                    UIAdpInfo2.AdapterName = _strDescription;
                    UIAdpInfo2.IPAddr = _strIPAddr;
                    UIAdpInfo2.MacAddr = _strMACAddr;
                    UIAdpInfo2.Speed = _strLinkSpeed;
                    UIAdpInfo2.ConnectStatus = _strLinkState;
                    if (_adapterType == ADAPTERTYPE.WIFI)
                    {
                        var bc = new BrushConverter();
                        UIAdpInfo2.recAdpColor.Fill = (Brush)bc.ConvertFrom("#FF0094E3");
                    }
                    break;

                case 2:
                    UIAdpInfo3.AdapterName = _strDescription;
                    UIAdpInfo3.IPAddr = _strIPAddr;
                    UIAdpInfo3.MacAddr = _strMACAddr;
                    UIAdpInfo3.Speed = _strLinkSpeed;
                    UIAdpInfo3.ConnectStatus = _strLinkState;
                    if (_adapterType == ADAPTERTYPE.WIFI)
                    {
                        var bc = new BrushConverter();
                        UIAdpInfo3.recAdpColor.Fill = (Brush)bc.ConvertFrom("#FF0094E3");
                    }
                    break;

                default:
                    break;
            }

        }

        /// <summary>
        /// Resets the binding table, lets the native side map adapters into it, and sizes the
        /// visible rows from the adapter count. It then fills each mapped row from its own native
        /// query.
        /// </summary>
        void UIGetAdapterInfo()
        {
            int nCount = 0;
            StringBuilder strIPAddr = new StringBuilder(UNDEFINED);
            StringBuilder strMACAddr = new StringBuilder(UNDEFINED);
            Int64 strSpeed = 0;
            StringBuilder strLinkState = new StringBuilder(UNDEFINED);
            StringBuilder strDescription = new StringBuilder(UNDEFINED);
            int adapterType = 0;



            API_GetNetAdapterCount(ref nCount);

            // Every slot starts as UNDEFINED, so any slot the mapping call leaves alone is
            // recognised as empty and skipped.
            for (int i = 0; i < MAXADAPTER; i++)
            {
                AdapterBindingTable[i] = UNDEFINED;
            }
            API_DllMapping2EnableAdapter(MAXADAPTER, AdapterBindingTable);

            UIEnAdapterInfo(nCount);
            // The same buffers are used again on each pass; each adapter's values are turned into
            // strings right away, before the next call writes over them.
            // Only the MAXADAPTER slots of the table can be read, whatever the count is.
            for (int i = 0; i < nCount && i < MAXADAPTER; i++)
            {

                // An empty slot is not asked for, and a failed call leaves the row as it is rather
                // than showing what the buffers held before.
                if (AdapterBindingTable[i] == UNDEFINED ||
                    !API_GetSpeciAdapInfo(AdapterBindingTable[i], ref adapterType, strIPAddr, strMACAddr, ref strSpeed, strLinkState, strDescription))
                {
                    continue;
                }
                // The row is chosen by the table position i, not by the mapped adapter index. The
                // speed is shown as its raw integer with no unit.
                SetUIAdapterInfoDetail(i, (ADAPTERTYPE)adapterType, strIPAddr.ToString(), strMACAddr.ToString(), strSpeed.ToString(), strLinkState.ToString(), strDescription.ToString());

            }
        }

        /// <summary>
        /// Reads the download and upload values from SystemInfo and writes them as text with a
        /// unit. It is called from the constructor and again from the timer handler through the
        /// dispatcher.
        /// </summary>
        void GetBandwidth()
        {
            Int32 nBLevelCount = 0;
            Double dDNBandwidth = Convert.ToDouble(systemInfo.GetDNBandwidth());
            Double dUPBandwidth = Convert.ToDouble(systemInfo.GetUPBandwidth());

            // Divides by 1024 while above 1024 and counts the steps, e.g. 3,500,000 -> 3417.97 ->
            // 3.34 with count 2, giving "3.34 MBps". The count stops at 2, so larger values stay in
            // MBps.
            while (dDNBandwidth > 1024 && nBLevelCount < 2)
            {
                dDNBandwidth = dDNBandwidth / 1024;
                nBLevelCount++;
            }
            switch (nBLevelCount)
            {
                case 0:
                    // Values up to 1024 are written without a format string, for example 512 shows
                    // as "512 Bps".
                    txtDN.Text = dDNBandwidth.ToString() + " Bps";
                    break;
                case 1:
                    txtDN.Text = dDNBandwidth.ToString("#0.00") + " KBps";
                    break;
                case 2:
                    txtDN.Text = dDNBandwidth.ToString("#0.00") + " MBps";
                    break;
            }

            // The counter is shared with the download block, so it must be cleared before the
            // upload value is scaled.
            nBLevelCount = 0;
            while (dUPBandwidth > 1024 && nBLevelCount < 2)
            {
                dUPBandwidth = dUPBandwidth / 1024;
                nBLevelCount++;
            }
            switch (nBLevelCount)
            {
                case 0:
                    txtUP.Text = dUPBandwidth.ToString() + " Bps";
                    break;
                case 1:
                    // "f2" and "#0.00" both give two decimals. For example, 2048 becomes 2 with
                    // count 1 and shows as "2.00 KBps".
                    txtUP.Text = dUPBandwidth.ToString("f2") + " KBps";
                    break;
                case 2:
                    txtUP.Text = dUPBandwidth.ToString("#0.00") + " MBps";
                    break;
            }
        }
      

        /// <summary>
        /// Wraps all control updates in Dispatcher.Invoke so they run on the UI thread. When called
        /// from the constructor, which is already on that thread, the delegate runs at once, before
        /// the adapter and bandwidth steps.
        /// </summary>
        void GetSysInfo()
        {
            #region -- Get system info --
            this.Dispatcher.Invoke(
                (Action)(() =>
                    {
                        // Both lines append to the text the boxes already hold, so whatever text
                        // was there stays as a prefix.
                        txtOSversion.Text = txtOSversion.Text + systemInfo.GetOSInfo();
                        txtProcessor.Text = txtProcessor.Text + systemInfo.GetCPUInfo();

                        Int32 nBLevelCount = 0;
                        Double dMemory = Convert.ToDouble(systemInfo.GetMEMInfo());
                        // Loops while the value is above 1000 but divides by 1024, with no cap on
                        // the count. For example, 8,589,934,592 becomes 8,388,608, then 8192, then
                        // 8 with count 3, shown as "8.00 GB", and 1010 becomes about 0.99 KB. A
                        // count above 3 matches no case and leaves the text as it was.
                        while (dMemory > 1000)
                        {
                            dMemory = dMemory / 1024;
                            nBLevelCount++;
                        }
                        switch (nBLevelCount)
                        {
                            case 0:
                                txtMemory.Text = "RAM: " + dMemory.ToString() + " Byte";
                                break;
                            case 1:
                                txtMemory.Text = "RAM: " + dMemory.ToString("#0.00") + " KB";
                                break;
                            case 2:
                                txtMemory.Text = "RAM: " + dMemory.ToString("#0.00") + " MB";
                                break;
                            case 3:
                                txtMemory.Text = "RAM: " + dMemory.ToString("#0.00") + " GB";
                                break;
                        }


                        // The first card is always read; the second only when more than one card
                        // was counted, matching the layout chosen in the constructor.
                        txtVGAInfo.Text = systemInfo.GetVGAInfo(0);   
                        if (nVGACount > 1)
                        {
                            txtVGA2Info.Text = systemInfo.GetVGAInfo(1);  
                        }


                    }));

            #endregion


        }
    
        /// <summary>
        /// Counts elapsed events. The counter climbs to 61, and the next event stops the timer,
        /// refreshes the bandwidth and clears the counter, so the refresh comes on the 62nd event.
        /// </summary>
        private void timerSpeedTest_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (nSpeedTestTimerCount > 60)
            {
                timerSpeedTest.Stop();

                // A System.Timers.Timer with no synchronizing object raises Elapsed on a pool
                // thread, so the text updates are sent to the UI thread here.
                this.Dispatcher.Invoke(
                    (Action)(() =>
                        {
                            GetBandwidth();
                        }
                    ));
                nSpeedTestTimerCount = 0;
            }
            else
            {
                nSpeedTestTimerCount++;
            }
        }

        System.Timers.Timer timerSpeedTest = new System.Timers.Timer();
        private int nSpeedTestTimerCount = 0;      // for GetDownload Bandwidth after wizard test complete, do not update GUI-Bandwidth until delay "n"secs
       
        /// <summary>
        /// Creates the bandwidth page with the page transition control, the shared SystemInfo and
        /// this page, then shows it.
        /// </summary>
        private void bnSpeedTest_Click(object sender, RoutedEventArgs e)
        {
            BwCtrlPage bwCtrlPage = new BwCtrlPage(pageTransitionCtrl, systemInfo, this);
            pageTransitionCtrl.ShowPage(bwCtrlPage);

        }


    }
}
