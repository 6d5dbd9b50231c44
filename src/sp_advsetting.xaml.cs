/*
 * Shows two on/off settings held on the shared SystemInfo, each drawn as a status label and a
 * switch image. The constructor draws both from their current values. Each click handler redraws
 * its switch for the opposite state and then flips the stored value, and the reset button turns
 * any enabled setting off by calling those same handlers. The labels bind to enable and disable
 * strings in the application resource named "Resources", so the text comes from that resource
 * rather than being set here.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Dragon
{
    /// <summary>
    /// Interaction logic for sp_advsetting.xaml
    /// </summary>
    public partial class SP_AdvSetting : UserControl
    {
        SystemInfo systemInfo = null;
        /// <summary>
        /// Each binding is reused by both labels; both are set up once in the constructor and not
        /// changed afterwards.
        /// </summary>
        Binding bindingEnableString = new Binding();
        Binding bindingDisableString = new Binding();
        public SP_AdvSetting(SystemInfo _systemInfo)
        {
            InitializeComponent();
            systemInfo = _systemInfo;

            bindingEnableString.Path = new PropertyPath("strEnable");
            bindingEnableString.Source = Application.Current.FindResource("Resources");

            bindingDisableString.Path = new PropertyPath("strDisable");
            bindingDisableString.Source = Application.Current.FindResource("Resources");


            #region -- Initialize setting
            // The first label and image come from the stored value, so the page matches SystemInfo
            // when it opens.
            if (systemInfo.IsEnableWebRecognized)
            {
                BindingOperations.SetBinding(txtStatusWebRecognized, TextBlock.TextProperty, bindingEnableString);
                imgWebRecognizedSwitch.Source = new BitmapImage(new Uri(@"image/SP_CF_switch_on.png", UriKind.Relative));
            }
            else
            {
                BindingOperations.SetBinding(txtStatusWebRecognized, TextBlock.TextProperty, bindingDisableString);
                imgWebRecognizedSwitch.Source = new BitmapImage(new Uri(@"image/SP_CF_switch_off.png", UriKind.Relative));
            }


            if (systemInfo.IsEnableRxHighPriority)
            {
                BindingOperations.SetBinding(txtStatusRxHighPriority, TextBlock.TextProperty, bindingEnableString);
                imgRxHighPrioritySwitch.Source = new BitmapImage(new Uri(@"image/SP_CF_switch_on.png", UriKind.Relative));
            }
            else
            {
                BindingOperations.SetBinding(txtStatusRxHighPriority, TextBlock.TextProperty, bindingDisableString);
                imgRxHighPrioritySwitch.Source = new BitmapImage(new Uri(@"image/SP_CF_switch_off.png", UriKind.Relative));
            }
            #endregion

        }

        private void bnReset_Click(object sender, RoutedEventArgs e)
        {
            // On Yes, both settings go back to off, as SystemInfo starts them, through the switch
            // handlers so that the labels and images follow.
            if (MessageBox.Show(Dragon.Properties.Resources.strResetConfirm, "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                // The check matters because each handler toggles: calling one for a setting that
                // is already off would turn it on.
                if (systemInfo.IsEnableWebRecognized)
                {
                    bnWebRecognized_Click(sender, e);
                }
                if (systemInfo.IsEnableRxHighPriority)
                {
                    bnRxHighPriority_Click(sender, e);
                }
            }
        }

        /// <summary>
        /// The UI is drawn from the value before the flip, so it shows the new state. Moving the
        /// flip above the if would draw the old state instead.
        /// </summary>
        private void bnRxHighPriority_Click(object sender, RoutedEventArgs e)
        {        
            if (systemInfo.IsEnableRxHighPriority)
            {
                BindingOperations.SetBinding(txtStatusRxHighPriority, TextBlock.TextProperty, bindingDisableString);
                imgRxHighPrioritySwitch.Source = new BitmapImage(new Uri(@"image/SP_CF_switch_off.png", UriKind.Relative));
            }
            else
            {
                BindingOperations.SetBinding(txtStatusRxHighPriority, TextBlock.TextProperty, bindingEnableString);
                imgRxHighPrioritySwitch.Source = new BitmapImage(new Uri(@"image/SP_CF_switch_on.png", UriKind.Relative));
            }
            // Same as negating the stored value.
            systemInfo.IsEnableRxHighPriority = systemInfo.IsEnableRxHighPriority ? false : true;

        }


        /// <summary>
        /// Same steps as the high-priority handler, applied to the web recognition switch and its
        /// value.
        /// </summary>
        private void bnWebRecognized_Click(object sender, RoutedEventArgs e)
        {

            if (systemInfo.IsEnableWebRecognized)
            {
                BindingOperations.SetBinding(txtStatusWebRecognized, TextBlock.TextProperty, bindingDisableString);
                imgWebRecognizedSwitch.Source = new BitmapImage(new Uri(@"image/SP_CF_switch_off.png", UriKind.Relative));
            }
            else
            {
                BindingOperations.SetBinding(txtStatusWebRecognized, TextBlock.TextProperty, bindingEnableString);
                imgWebRecognizedSwitch.Source = new BitmapImage(new Uri(@"image/SP_CF_switch_on.png", UriKind.Relative));
            }
            systemInfo.IsEnableWebRecognized = systemInfo.IsEnableWebRecognized ? false : true;

        }

    }
}
