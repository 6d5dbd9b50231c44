// Stand-in for the RtUICtrlLib control library, which cannot be had here: a host that shows one
// page at a time.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace RtUICtrlLib
{
    public enum PageTransitionType
    {
        SlideAndFade
    }

    /// <summary>
    /// Shows one page in place of the one shown before. While a page is shown the host paints the
    /// window background, so a page shown over other content (BwCtrlPage over SysInfoPage) hides
    /// it.
    /// </summary>
    public class PageTransition : UserControl
    {
        public PageTransitionType TransitionType { get; set; } = PageTransitionType.SlideAndFade;

        public void ShowPage(UserControl newPage)
        {
            Content = newPage;
            Background = SystemColors.WindowBrush;

            // SlideAndFade, the one transition the program asks for: the page slides in from the
            // right while it fades in.
            Duration duration = new Duration(TimeSpan.FromMilliseconds(300));
            TranslateTransform slide = new TranslateTransform();
            newPage.RenderTransform = slide;
            slide.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(ActualWidth / 4, 0, duration));
            newPage.BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, duration));
        }

        public void UnloadPage()
        {
            Content = null;
            Background = null;
        }
    }
}
