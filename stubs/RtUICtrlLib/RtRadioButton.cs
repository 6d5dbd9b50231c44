// Stand-in for the RtUICtrlLib control library, which cannot be had here: a row of up to four
// radio options, one per network adapter.
using System.Windows;
using System.Windows.Controls;

namespace RtUICtrlLib
{
    /// <summary>
    /// Shows rtRBQuantity options side by side; rtRBSelection is the checked one, set by code or
    /// by the user's click.
    /// </summary>
    public class RtRadioButton : UserControl
    {
        /// <summary>
        /// The option slots 0 to 3; RBSELECTION_MAX means none is checked.
        /// </summary>
        public enum RBSelection
        {
            RBSELECTION_FIRST = 0,
            RBSELECTION_SECOND,
            RBSELECTION_THIRD,
            RBSELECTION_FOURTH,
            RBSELECTION_MAX
        }

        /// <summary>
        /// How many options are shown. RBQUANTITY_MAX means none has been set; it is 0, so a walk
        /// over (int)quantity slots stays inside four-slot arrays.
        /// </summary>
        public enum RBQuantity
        {
            RBQUANTITY_ONE = 1,
            RBQUANTITY_TWO,
            RBQUANTITY_THREE,
            RBQUANTITY_FOUR,
            RBQUANTITY_MAX = 0
        }

        private readonly RadioButton[] options = new RadioButton[(int)RBSelection.RBSELECTION_MAX];
        private RBQuantity quantity = RBQuantity.RBQUANTITY_MAX;

        public RtRadioButton()
        {
            StackPanel panel = new StackPanel();
            panel.Orientation = Orientation.Horizontal;
            for (int i = 0; i < options.Length; i++)
            {
                options[i] = new RadioButton();
                options[i].Content = (i + 1).ToString();
                options[i].Margin = new Thickness(4, 0, 4, 0);
                options[i].Visibility = Visibility.Collapsed;
                panel.Children.Add(options[i]);
            }
            Content = panel;
        }

        public RBQuantity rtRBQuantity
        {
            get { return quantity; }
            set
            {
                quantity = value;
                for (int i = 0; i < options.Length; i++)
                {
                    options[i].Visibility = (i < (int)quantity) ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        public RBSelection rtRBSelection
        {
            get
            {
                for (int i = 0; i < options.Length; i++)
                {
                    if (options[i].IsChecked == true)
                    {
                        return (RBSelection)i;
                    }
                }
                return RBSelection.RBSELECTION_MAX;
            }
            set
            {
                for (int i = 0; i < options.Length; i++)
                {
                    options[i].IsChecked = (i == (int)value);
                }
            }
        }

        public void EnableSelection(RBSelection selection, bool isEnable)
        {
            options[(int)selection].IsEnabled = isEnable;
        }
    }
}
