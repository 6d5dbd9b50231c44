/*
 * A user control that shows one network adapter's colour marker, name, IP and MAC address, speed
 * and connection status. Each property setter stores the value in its backing field and copies it
 * straight into the matching named element, so an assignment updates the display at once. The
 * getters return the stored value, not what the element currently shows.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Dragon
{
    /// <summary>
    /// UIAdapInfo.xaml 的互動邏輯
    /// </summary>
    public partial class UIAdapInfo : UserControl
    {
        private Brush _recAdpColor;
        private string _adapterName;
        private string _ipAddr;
        private string _macAddr;
        private string _speed;
        private string _connectStatus;
        public UIAdapInfo()
        {
            InitializeComponent();
        }

        public Brush RecAdpColor
        {
            get { return _recAdpColor; }
            set
            {
                _recAdpColor = value;
                // The brush is applied as given; a null value clears the fill.
                recAdpColor.Fill = _recAdpColor;
            }
        }

        public string AdapterName
        {
            get { return _adapterName; }
            set 
            { 
                // The name must not be null: the length check below reads it after the text has
                // already been set.
                _adapterName = value;
                txtAdpName.Text = _adapterName;
                // Names longer than 40 characters get a smaller font; a shorter name assigned
                // later gets the inherited size back.
                if (_adapterName.Length>40)
                {
                    txtAdpName.FontSize = 10;
                }
                else
                {
                    txtAdpName.ClearValue(TextBlock.FontSizeProperty);
                }
            }
        }

        public string IPAddr
        {
            get { return _ipAddr; }
            set 
            { 
                _ipAddr = value;
                // Shown as given, with no formatting or checking; the MAC, speed and status
                // setters work the same way.
                txtIPAddr.Text = _ipAddr;
            }
        }

        public string MacAddr
        {
            get { return _macAddr; }
            set 
            { 
                _macAddr = value;
                txtMACAddr.Text = _macAddr;
            }
        }

        public string Speed
        {
            get { return _speed; }
            set 
            { 
                _speed = value;
                txtSpeed.Text = _speed;
            }
        }

        public string ConnectStatus
        {
            get { return _connectStatus; }
            set
            {
                _connectStatus = value;
                txtStatus.Text = _connectStatus;
            }
        }
    }
}
