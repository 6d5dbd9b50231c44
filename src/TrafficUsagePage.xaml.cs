/*
 * Hosts a page-transition control and switches it among three views: the live bandwidth page,
 * shown first by the constructor, and the upload and download top-five pages, each shown by its
 * button. Every switch builds a fresh page instance and sets the slide-and-fade transition before
 * showing it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using RtUICtrlLib;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Timers;


namespace Dragon
{
    using System.Windows.Controls;

    /// <summary>
    /// TrafficUsagePage.xaml 的互動邏輯
    /// </summary>
    public partial class TrafficUsagePage : System.Windows.Controls.UserControl
    {

        public TrafficUsagePage()
        {
            InitializeComponent();

            // Enum.Parse matches the name without regard to case; a name that is not in
            // PageTransitionType would throw ArgumentException here.
            pageTransitionCtrl.TransitionType = (PageTransitionType)Enum.Parse(typeof(PageTransitionType), "SlideAndFade", true);
            BwUsagePage nextPage = new BwUsagePage();
            pageTransitionCtrl.ShowPage(nextPage);
        }

        private void bnTrafficUpload_Click(object sender, RoutedEventArgs e)
        {
            //UpTop5.xaml
            pageTransitionCtrl.TransitionType = (PageTransitionType)Enum.Parse(typeof(PageTransitionType), "SlideAndFade", true);
            // A new UpTop5Page queries its data and draws its chart in its constructor, so each
            // click shows fresh figures.
            UpTop5Page nextPage = new UpTop5Page();
            pageTransitionCtrl.ShowPage(nextPage);
        }

        private void bnTrafficDownload_Click(object sender, RoutedEventArgs e)
        {
            //DnTop5.xaml
            pageTransitionCtrl.TransitionType = (PageTransitionType)Enum.Parse(typeof(PageTransitionType), "SlideAndFade", true);
            DnTop5Page nextPage = new DnTop5Page();
            pageTransitionCtrl.ShowPage(nextPage);
        }

        private void bnImmediate_Click(object sender, RoutedEventArgs e)
        {
            //BwUsage.xaml
            pageTransitionCtrl.TransitionType = (PageTransitionType)Enum.Parse(typeof(PageTransitionType), "SlideAndFade", true);
            BwUsagePage nextPage = new BwUsagePage();
            pageTransitionCtrl.ShowPage(nextPage);
        }
    }
}
