/*
 * Backs a panel that assigns network adapters to six priority rows of radio buttons and switches a
 * crossfire mode on or off, talking to a native DLL through P/Invoke. The constructor asks the DLL
 * for the adapter count, and setting AdapterCount fetches the button-to-adapter mapping, probes
 * each adapter's link state and enables only the linked columns. The rows then show the bindings
 * the DLL already holds, translated back from adapter indexes to button positions. Turning
 * crossfire on pushes every row's choice back to the DLL and locks the rows, with the shared
 * SystemInfo flag recording the mode.
 */
using RtUICtrlLib;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Dragon
{
    /// <summary>
    /// Interaction logic for CFPriSetting.xaml
    /// </summary>
    public partial class CFPriSetting : UserControl
    {
        /// <summary>
        /// Priority slots as the DLL numbers them; the six rows use LOWESTPRIORITY (0) through
        /// FIFTHPRIORITY (5), with RBPriority1 on slot 0 and RBPriority6 down to RBPriority2 on
        /// slots 1 to 5.
        /// </summary>
        public enum ENUMPRIORITY
        {
            LOWESTPRIORITY = 0,          
            FIRSTPRIORITY,
            SECONDPRIORITY,
            THIRDPRIORITY,
            FOURTHPRIORITY,
            FIFTHPRIORITY,
            SIXTHPRIORITY,
            SEVENTHPRIORITY,
            UNDEFINE,
        };
        /// <summary>
        /// Compact list of button positions whose adapters reported a link, in position order;
        /// after the AdapterCount setter runs, slots past _nLinkCount hold RBSELECTION_MAX, and
        /// InitCFPriSelection reads the first four.
        /// </summary>
        private RtRadioButton.RBSelection[] AdapterIsLink = new RtRadioButton.RBSelection[MAXADAPTER];
        /// <summary>
        /// Maps a button position (0 to 3) to the DLL's adapter index, with UNDEFINED where no
        /// adapter is bound; SetCRPriorityBindAdapter reads it forward and ReverseAdapter2RButton
        /// searches it backward.
        /// </summary>
        private int[] RButtonAdapterBinding = new int[MAXADAPTER];
        /// <summary>
        /// Number of adapter columns the rows show; it also bounds the loops in the setter and in
        /// ReverseAdapter2RButton.
        /// </summary>
        private RtRadioButton.RBQuantity _nAdapterCount = RtRadioButton.RBQuantity.RBQUANTITY_MAX;
        private const int MAXADAPTER = 4;
        /// <summary>
        /// Marker for an empty mapping slot; it fills the mapping before the DLL call and is never
        /// passed on to API_SetCRPriorityBindAdapter.
        /// </summary>
        private const int UNDEFINED = 255;
        /// <summary>
        /// Count of linked adapters found by the setter; below two, the whole control is disabled.
        /// </summary>
        private int _nLinkCount;
        /// <summary>
        /// Settings object handed in by the caller; its IsEnableCrossFire flag is read at
        /// construction and flipped by the switch handler.
        /// </summary>
        private SystemInfo systemInfo;

        /// <summary>
        /// Fills _nCount with the number of network adapters; InitCFPriSetting clamps anything
        /// above four to four.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_GetNetAdapterCount(ref int _nCount);

        /// <summary>
        /// The one-byte bool return is treated as whether the query worked; isLink is only trusted
        /// when it is true, otherwise the column is disabled.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool API_GetSpeciAdapIsLink(int AdpIndex, ref bool isLink);

        /// <summary>
        /// Used by ChangeWifiImage; adapterType is compared with
        /// CAPIData.ENUMADAPTERTYPE.WIFIADAPTER only after a true return.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool API_GetSpeciAdapType(int AdpIndex, ref int adapterType);

        /// <summary>
        /// Binds one priority slot (an ENUMPRIORITY value) to a DLL adapter index; it is called
        /// only from SetCRPriorityBindAdapter.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_SetCRPriorityBindAdapter(int nPriorityIdx, int nAdapterIdx);

        /// <summary>
        /// Returns the adapter index bound to a priority slot, which ReverseAdapter2RButton turns
        /// back into a button position.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I4)]
        public static extern int API_GetCRPriorityBindAdapter(int nPriorityIdx);

        /// <summary>
        /// Receives the four-entry mapping array; an int[] is pinned for the call, so values the
        /// DLL writes into it are visible to the setter afterwards.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_DllMapping2EnableAdapter(int nMaxSize, int[] MappingArray);

        #region Set Adapter Count（EnableSelection, active, inactive Button.）

        /// <summary>
        /// Setting this rebuilds all per-adapter state from the DLL rather than just storing the
        /// value, and it may disable the control and show a message box, so assign it only after
        /// the named controls exist.
        /// </summary>
        public RtRadioButton.RBQuantity AdapterCount
        {
            get
            {
                return _nAdapterCount;
            }

            set
            {
                _nAdapterCount = value;
                // Both arrays are reset first, so stale positions or bindings from an earlier
                // assignment cannot carry over into the new probe.
                for (int i = 0; i < AdapterIsLink.Length; i++)
                {
                    AdapterIsLink[i] = RtRadioButton.RBSelection.RBSELECTION_MAX;
                }
                for (int j = 0; j < MAXADAPTER; j++)
                {
                    RButtonAdapterBinding[j] = UNDEFINED;
                }

                // The loop below reads the mapping right after this call; a slot still at
                // UNDEFINED gets neither an image change nor an enable or disable call.
                API_DllMapping2EnableAdapter(MAXADAPTER, RButtonAdapterBinding);

                RBPriority6.rtRBQuantity = _nAdapterCount;
                RBPriority5.rtRBQuantity = _nAdapterCount;
                RBPriority4.rtRBQuantity = _nAdapterCount;
                RBPriority3.rtRBQuantity = _nAdapterCount;
                RBPriority2.rtRBQuantity = _nAdapterCount;
                RBPriority1.rtRBQuantity = _nAdapterCount;

                _nLinkCount = 0;

                // Index i is the button position, and AdapterIsLink stores i, not the adapter
                // index. Example: with four adapters, mapping {2, UNDEFINED, 0, 1} and adapters 2
                // and 1 linked gives AdapterIsLink {0, 3, ...} and _nLinkCount 2, while column 2
                // is disabled.
                for (int i = 0; i < (int)_nAdapterCount; i++)
                {
                    int nAdapterIndex = RButtonAdapterBinding[i];

                    if (nAdapterIndex != UNDEFINED)
                    {
                        // The image slot is chosen from the DLL adapter index, while the enable
                        // calls below use button position i.
                        ChangeWifiImage(nAdapterIndex);
                        bool bIsLink = false;
                        // A failed query is handled the same as an unlinked adapter: column i is
                        // disabled in all six rows.
                        if (API_GetSpeciAdapIsLink(nAdapterIndex, ref bIsLink))
                        {
                            if (bIsLink)
                            {
                                AdapterIsLink[_nLinkCount] = (RtRadioButton.RBSelection)i;
                                _nLinkCount++;

                                RBPriority6.EnableSelection((RtRadioButton.RBSelection)i, true);
                                RBPriority5.EnableSelection((RtRadioButton.RBSelection)i, true);
                                RBPriority4.EnableSelection((RtRadioButton.RBSelection)i, true);
                                RBPriority3.EnableSelection((RtRadioButton.RBSelection)i, true);
                                RBPriority2.EnableSelection((RtRadioButton.RBSelection)i, true);
                                RBPriority1.EnableSelection((RtRadioButton.RBSelection)i, true);
                            }
                            else
                            {                           
                                RBPriority6.EnableSelection((RtRadioButton.RBSelection)i, false);
                                RBPriority5.EnableSelection((RtRadioButton.RBSelection)i, false);
                                RBPriority4.EnableSelection((RtRadioButton.RBSelection)i, false);
                                RBPriority3.EnableSelection((RtRadioButton.RBSelection)i, false);
                                RBPriority2.EnableSelection((RtRadioButton.RBSelection)i, false);
                                RBPriority1.EnableSelection((RtRadioButton.RBSelection)i, false);
                            }
                        }
                        else
                        {
                            RBPriority6.EnableSelection((RtRadioButton.RBSelection)i, false);
                            RBPriority5.EnableSelection((RtRadioButton.RBSelection)i, false);
                            RBPriority4.EnableSelection((RtRadioButton.RBSelection)i, false);
                            RBPriority3.EnableSelection((RtRadioButton.RBSelection)i, false);
                            RBPriority2.EnableSelection((RtRadioButton.RBSelection)i, false);
                            RBPriority1.EnableSelection((RtRadioButton.RBSelection)i, false);
                        }                      
                    }
                    
                }

                // With fewer than two linked adapters, the whole UserControl is disabled, not just
                // the priority grid, and a blocking message box is shown.
                if (_nLinkCount < 2)
                {
                    IsEnabled = false;
                    MessageBox.Show("There is no two or more than two network was linked, so disable this feature");                 
                }

            }
        }

        /// <summary>
        /// Swaps one adapter column's image to the WiFi picture when the DLL reports a WiFi
        /// adapter; other types keep their current image. nAdpIndex is cast to RBSelection, so a
        /// value outside the four cases changes nothing.
        /// </summary>
        private void ChangeWifiImage(int nAdpIndex)
        {
            int nAdapterType = 0;
            if ((API_GetSpeciAdapType(nAdpIndex, ref nAdapterType)) && (nAdapterType == (int)CAPIData.ENUMADAPTERTYPE.WIFIADAPTER))
            {
                switch ((RtRadioButton.RBSelection)nAdpIndex)
                {
                    case RtRadioButton.RBSelection.RBSELECTION_FIRST:
                        imgNic1.Source = new BitmapImage(new Uri(@"image/SP_CF_wifi_1.png", UriKind.Relative));
                        break;
                    case RtRadioButton.RBSelection.RBSELECTION_SECOND:
                        imgNic2.Source = new BitmapImage(new Uri(@"image/SP_CF_wifi_1.png", UriKind.Relative));
                        break;
                    case RtRadioButton.RBSelection.RBSELECTION_THIRD:
                        imgNic3.Source = new BitmapImage(new Uri(@"image/SP_CF_wifi_1.png", UriKind.Relative));
                        break;
                    case RtRadioButton.RBSelection.RBSELECTION_FOURTH:
                        imgNic4.Source = new BitmapImage(new Uri(@"image/SP_CF_wifi_1.png", UriKind.Relative));
                        break;
                    default:
                        break;
                }
            }
            
        }

        #endregion

        #region Initialize Button attributes(labelText , visibility , optionValue)

        /// <summary>
        /// Spreads the six rows over the linked adapters from RBPriority6 down to RBPriority1, so
        /// each linked adapter gets at least one row. With three links, rows 6 and 5 take the first
        /// linked position, rows 4 and 3 the second, and rows 2 and 1 the third. The int link count
        /// is cast to RBQuantity, in the same way that InitCFPriSetting compares those values with
        /// raw counts.
        /// </summary>
        private void InitCFPriSelection()
        {
            RtRadioButton.RBSelection select0 = AdapterIsLink[0];
            RtRadioButton.RBSelection select1 = AdapterIsLink[1];
            RtRadioButton.RBSelection select2 = AdapterIsLink[2];
            RtRadioButton.RBSelection select3 = AdapterIsLink[3];

            switch ((RtRadioButton.RBQuantity)_nLinkCount)
            {
                case RtRadioButton.RBQuantity.RBQUANTITY_TWO:
                    RBPriority6.rtRBSelection = select0;
                    RBPriority5.rtRBSelection = select0;
                    RBPriority4.rtRBSelection = select0;
                    RBPriority3.rtRBSelection = select1;
                    RBPriority2.rtRBSelection = select1;
                    RBPriority1.rtRBSelection = select1;
                    break;
                case RtRadioButton.RBQuantity.RBQUANTITY_THREE:
                    RBPriority6.rtRBSelection = select0;                    
                    RBPriority5.rtRBSelection = select0;
                    RBPriority4.rtRBSelection = select1;               
                    RBPriority3.rtRBSelection = select1;
                    RBPriority2.rtRBSelection = select2;                 
                    RBPriority1.rtRBSelection = select2;
                    break;
                case RtRadioButton.RBQuantity.RBQUANTITY_FOUR:
                    RBPriority6.rtRBSelection = select0;                   
                    RBPriority5.rtRBSelection = select1;                  
                    RBPriority4.rtRBSelection = select2;
                    RBPriority3.rtRBSelection = select2;
                    RBPriority2.rtRBSelection = select3;                   
                    RBPriority1.rtRBSelection = select3;
                    break;
                // Covers fewer than two links and any other count with the two-link layout;
                // select1 may then be RBSELECTION_MAX.
                default:
                    RBPriority6.rtRBSelection = select0;                 
                    RBPriority5.rtRBSelection = select0;
                    RBPriority4.rtRBSelection = select0;                  
                    RBPriority3.rtRBSelection = select1;
                    RBPriority2.rtRBSelection = select1;                    
                    RBPriority1.rtRBSelection = select1;
                    break;
            }

        }

        /// <summary>
        /// Reads the adapter count from the DLL and sets AdapterCount, which runs the whole setter,
        /// then shows one adapter image per column. A count above four is clamped to four. A count
        /// of zero skips the setter entirely, so the arrays keep their initial values, no link
        /// check runs and the control is not disabled.
        /// </summary>
        private void InitCFPriSetting()
        {
            int nAdapterCount = 0;
            API_GetNetAdapterCount(ref nAdapterCount);
            switch (nAdapterCount)
            {
                case (int)RtRadioButton.RBQuantity.RBQUANTITY_ONE:
                    AdapterCount = RtRadioButton.RBQuantity.RBQUANTITY_ONE;
                    break;
                case (int)RtRadioButton.RBQuantity.RBQUANTITY_TWO:
                    AdapterCount = RtRadioButton.RBQuantity.RBQUANTITY_TWO;
                    break;
                case (int)RtRadioButton.RBQuantity.RBQUANTITY_THREE:
                    AdapterCount = RtRadioButton.RBQuantity.RBQUANTITY_THREE;
                    break;
                case (int)RtRadioButton.RBQuantity.RBQUANTITY_FOUR:
                    AdapterCount = RtRadioButton.RBQuantity.RBQUANTITY_FOUR;
                    break;
                case 0:
                    break;
                default:
                    AdapterCount = RtRadioButton.RBQuantity.RBQUANTITY_FOUR;
                    break;
            }

            // Switches on the stored field rather than the local count, so the clamped value is
            // used; when the setter never ran, the default case shows only the first image.
            switch (_nAdapterCount)
            {
                case RtRadioButton.RBQuantity.RBQUANTITY_ONE:
                    imgNic1.Visibility = Visibility.Visible;
                    imgNic2.Visibility = Visibility.Collapsed;
                    imgNic3.Visibility = Visibility.Collapsed;
                    imgNic4.Visibility = Visibility.Collapsed;
                    break;
                case RtRadioButton.RBQuantity.RBQUANTITY_TWO:
                    imgNic1.Visibility = Visibility.Visible;
                    imgNic2.Visibility = Visibility.Visible;
                    imgNic3.Visibility = Visibility.Collapsed;
                    imgNic4.Visibility = Visibility.Collapsed;
                    break;
                case RtRadioButton.RBQuantity.RBQUANTITY_THREE:
                    imgNic1.Visibility = Visibility.Visible;
                    imgNic2.Visibility = Visibility.Visible;
                    imgNic3.Visibility = Visibility.Visible;
                    imgNic4.Visibility = Visibility.Collapsed;
                    break;
                case RtRadioButton.RBQuantity.RBQUANTITY_FOUR:
                    imgNic1.Visibility = Visibility.Visible;
                    imgNic2.Visibility = Visibility.Visible;
                    imgNic3.Visibility = Visibility.Visible;
                    imgNic4.Visibility = Visibility.Visible;
                    break;
                default:
                    imgNic1.Visibility = Visibility.Visible;
                    imgNic2.Visibility = Visibility.Collapsed;
                    imgNic3.Visibility = Visibility.Collapsed;
                    imgNic4.Visibility = Visibility.Collapsed;
                    break;
            }

        }

        /// <summary>
        /// Syncs the switch image and the grid lock with the stored flag: while crossfire is on,
        /// the priority rows cannot be edited.
        /// </summary>
        private void InitCFEnButton()
        {
            if (systemInfo.IsEnableCrossFire)
            {
                imgCFSwitch.Source = new BitmapImage(new Uri(@"image/SP_CF_switch_on.png", UriKind.Relative));
                grPrioritySetting.IsEnabled = false;
            }
            else
            {
                imgCFSwitch.Source = new BitmapImage(new Uri(@"image/SP_CF_switch_off.png", UriKind.Relative));
                grPrioritySetting.IsEnabled = true;
            }              
        }

        /// <summary>
        /// Reads the DLL's current bindings into the rows, using the same row-to-slot pairing as
        /// SetCRPriorityBindAdapter, so writing back rows the user did not change sends the same
        /// adapters. A slot whose adapter is not in the mapping leaves its row at RBSELECTION_MAX.
        /// </summary>
        private void GetPriorityAdapterBinding()
        {
            RBPriority1.rtRBSelection = ReverseAdapter2RButton((API_GetCRPriorityBindAdapter((int)ENUMPRIORITY.LOWESTPRIORITY)));
            RBPriority6.rtRBSelection = ReverseAdapter2RButton((API_GetCRPriorityBindAdapter((int)ENUMPRIORITY.FIRSTPRIORITY)));
            RBPriority5.rtRBSelection = ReverseAdapter2RButton((API_GetCRPriorityBindAdapter((int)ENUMPRIORITY.SECONDPRIORITY)));
            RBPriority4.rtRBSelection = ReverseAdapter2RButton((API_GetCRPriorityBindAdapter((int)ENUMPRIORITY.THIRDPRIORITY)));
            RBPriority3.rtRBSelection = ReverseAdapter2RButton((API_GetCRPriorityBindAdapter((int)ENUMPRIORITY.FOURTHPRIORITY)));
            RBPriority2.rtRBSelection = ReverseAdapter2RButton((API_GetCRPriorityBindAdapter((int)ENUMPRIORITY.FIFTHPRIORITY)));
        }

        /// <summary>
        /// Reverse lookup over the first _nAdapterCount slots, at most MAXADAPTER (with zero
        /// adapters the count stays RBQUANTITY_MAX). There is no break, so if an index
        /// appears twice the last slot wins. Returns RBSELECTION_MAX when nothing matches.
        /// </summary>
        private RtRadioButton.RBSelection ReverseAdapter2RButton(int nAdapter)
        {
            RtRadioButton.RBSelection rtSelection = RtRadioButton.RBSelection.RBSELECTION_MAX;
            // Example: with mapping {2, 0, 1, UNDEFINED}, three adapters and nAdapter 1, this
            // returns position 2; nAdapter 3 matches nothing and yields RBSELECTION_MAX.
            for (int i = 0; i < (int)_nAdapterCount && i < MAXADAPTER; i++)
            {
                if (RButtonAdapterBinding[i] == nAdapter)
                {
                    rtSelection = (RtRadioButton.RBSelection)i;
                }
            }

            return rtSelection;
        }
        #endregion

        /// <summary>
        /// InitializeComponent must run first because every step below touches named controls, and
        /// systemInfo must be set before InitCFEnButton reads it. GetPriorityAdapterBinding runs
        /// after InitCFPriSelection and assigns all six rows, so the rows end up showing the DLL's
        /// stored bindings.
        /// </summary>
        public CFPriSetting(SystemInfo _systemInfo)
        {
            InitializeComponent();
            systemInfo = _systemInfo;

            InitCFPriSetting();
            InitCFPriSelection();
            GetPriorityAdapterBinding();
            InitCFEnButton();

        }

        #region Crossfire Event handle

        /// <summary>
        /// Toggles crossfire. Turning it on writes the rows to the DLL before setting the flag and
        /// locking the grid; turning it off only flips the flag and unlocks the rows, sending
        /// nothing to the DLL.
        /// </summary>
        private void bnEnableCF_Click(object sender, RoutedEventArgs e)
        {
            if (!systemInfo.IsEnableCrossFire)
            {
                imgCFSwitch.Source = new BitmapImage(new Uri(@"image/SP_CF_switch_on.png", UriKind.Relative));
                SetCRPriorityBindAdapter();
                systemInfo.IsEnableCrossFire = true;
                grPrioritySetting.IsEnabled = false;
            }
            else
            {
                imgCFSwitch.Source = new BitmapImage(new Uri(@"image/SP_CF_switch_off.png", UriKind.Relative));
                systemInfo.IsEnableCrossFire = false;
                grPrioritySetting.IsEnabled = true;
            }
  
        }

        /// <summary>
        /// Each row's selection is used directly as an index into the four-entry mapping. A row
        /// with no selection (RBSELECTION_MAX) or one that maps to UNDEFINED is skipped, and that
        /// priority keeps its previous binding in the DLL.
        /// </summary>
        private void SetCRPriorityBindAdapter()
        {
            int nAdapterIndex = UNDEFINED;
            
            // RBSELECTION_MAX is the no-choice value and is never used as an index. Example:
            // RBPriority6 on position 1 with mapping {3, 0, UNDEFINED, 1} binds FIRSTPRIORITY to
            // adapter 0; on position 2 it reads UNDEFINED and nothing is sent.
            nAdapterIndex = RBPriority6.rtRBSelection < RtRadioButton.RBSelection.RBSELECTION_MAX ? RButtonAdapterBinding[(int)RBPriority6.rtRBSelection] : UNDEFINED;
            if (nAdapterIndex != UNDEFINED)
            {
                API_SetCRPriorityBindAdapter((int)ENUMPRIORITY.FIRSTPRIORITY, nAdapterIndex);
            }

            nAdapterIndex = RBPriority5.rtRBSelection < RtRadioButton.RBSelection.RBSELECTION_MAX ? RButtonAdapterBinding[(int)RBPriority5.rtRBSelection] : UNDEFINED;
            if(nAdapterIndex != UNDEFINED)
            {
                API_SetCRPriorityBindAdapter((int)ENUMPRIORITY.SECONDPRIORITY, nAdapterIndex);
            }

            nAdapterIndex = RBPriority4.rtRBSelection < RtRadioButton.RBSelection.RBSELECTION_MAX ? RButtonAdapterBinding[(int)RBPriority4.rtRBSelection] : UNDEFINED;
            if (nAdapterIndex != UNDEFINED)
            {
                API_SetCRPriorityBindAdapter((int)ENUMPRIORITY.THIRDPRIORITY, nAdapterIndex);
            }

            nAdapterIndex = RBPriority3.rtRBSelection < RtRadioButton.RBSelection.RBSELECTION_MAX ? RButtonAdapterBinding[(int)RBPriority3.rtRBSelection] : UNDEFINED;
            if (nAdapterIndex != UNDEFINED)
            {
                API_SetCRPriorityBindAdapter((int)ENUMPRIORITY.FOURTHPRIORITY, nAdapterIndex);
            }

            nAdapterIndex = RBPriority2.rtRBSelection < RtRadioButton.RBSelection.RBSELECTION_MAX ? RButtonAdapterBinding[(int)RBPriority2.rtRBSelection] : UNDEFINED;
            if (nAdapterIndex != UNDEFINED)
            {
                API_SetCRPriorityBindAdapter((int)ENUMPRIORITY.FIFTHPRIORITY, nAdapterIndex);
            }

            // RBPriority1 writes slot 0, matching the pairing GetPriorityAdapterBinding uses when
            // it reads the bindings back.
            nAdapterIndex = RBPriority1.rtRBSelection < RtRadioButton.RBSelection.RBSELECTION_MAX ? RButtonAdapterBinding[(int)RBPriority1.rtRBSelection] : UNDEFINED;
            if (nAdapterIndex != UNDEFINED)
            {
                API_SetCRPriorityBindAdapter((int)ENUMPRIORITY.LOWESTPRIORITY, nAdapterIndex);
            }
        }

        #endregion
    }
}
