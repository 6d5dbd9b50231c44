// Stand-in for the RtUICtrlLib control library, which cannot be had here: plain WPF buttons
// with only the members the program uses.
using System.Windows;
using System.Windows.Controls;

namespace RtUICtrlLib
{
    /// <summary>
    /// A plain button; the program uses only Click, IsEnabled and Visibility.
    /// </summary>
    public class ImageTextButton : Button
    {
    }

    /// <summary>
    /// A button that shows, in bold, whether its tab or mode is the selected one. Clicking does
    /// not change IsSelected; the pages set it themselves.
    /// </summary>
    public class ImgSelectTxtBtn : Button
    {
        private bool isSelected = false;

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                FontWeight = isSelected ? FontWeights.Bold : FontWeights.Normal;
            }
        }
    }

    /// <summary>
    /// The mode buttons of the main page; they behave as ImgSelectTxtBtn.
    /// </summary>
    public class ImgSelectTxtBtnTypeA : ImgSelectTxtBtn
    {
    }
}
