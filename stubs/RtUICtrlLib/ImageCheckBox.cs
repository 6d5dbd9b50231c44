// Stand-in for the RtUICtrlLib control library, which cannot be had here: a check box that shows
// a program's icon and name.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace RtUICtrlLib
{
    /// <summary>
    /// Shows, over a background rectangle, the image for its state (checked or not, mouse over it
    /// or not), the icon and the text. The text takes TextUnFocusColor while the mouse is away.
    /// </summary>
    public class ImageCheckBox : CheckBox
    {
        private readonly Rectangle background = new Rectangle();
        private readonly Image stateImage = new Image();
        private readonly Image icon = new Image();
        private readonly TextBlock text = new TextBlock();
        private Brush textUnFocusColor;
        private ImageSource imageUnCheckUnFocusSource;
        private ImageSource imageCheckUnFocusSource;
        private ImageSource imageUnCheckFocusSource;
        private ImageSource imageCheckFocusSource;

        public ImageCheckBox()
        {
            stateImage.Width = 16;
            stateImage.Height = 16;
            icon.Width = 32;
            icon.Height = 32;
            icon.Margin = new Thickness(4);
            text.VerticalAlignment = VerticalAlignment.Center;
            text.TextTrimming = TextTrimming.CharacterEllipsis;

            StackPanel row = new StackPanel();
            row.Orientation = Orientation.Horizontal;
            row.Children.Add(stateImage);
            row.Children.Add(icon);
            row.Children.Add(text);

            Grid grid = new Grid();
            grid.Children.Add(background);
            grid.Children.Add(row);
            Content = grid;
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Stretch;
        }

        public string CheckBoxText
        {
            get { return text.Text; }
            set { text.Text = value; }
        }

        public ImageSource ImageIconSource
        {
            get { return icon.Source; }
            set { icon.Source = value; }
        }

        public string ImageIconPath { get; set; }

        public Brush TextUnFocusColor
        {
            get { return textUnFocusColor; }
            set { textUnFocusColor = value; ShowState(); }
        }

        public Brush RecBackground
        {
            get { return background.Fill; }
            set { background.Fill = value; }
        }

        public double RecOpacity
        {
            get { return background.Opacity; }
            set { background.Opacity = value; }
        }

        public ImageSource ImageUnCheckUnFocusSource
        {
            get { return imageUnCheckUnFocusSource; }
            set { imageUnCheckUnFocusSource = value; ShowState(); }
        }

        public ImageSource ImageCheckUnFocusSource
        {
            get { return imageCheckUnFocusSource; }
            set { imageCheckUnFocusSource = value; ShowState(); }
        }

        public ImageSource ImageUnCheckFocusSource
        {
            get { return imageUnCheckFocusSource; }
            set { imageUnCheckFocusSource = value; ShowState(); }
        }

        public ImageSource ImageCheckFocusSource
        {
            get { return imageCheckFocusSource; }
            set { imageCheckFocusSource = value; ShowState(); }
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            ShowState();
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            ShowState();
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            ShowState();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            ShowState();
        }

        private void ShowState()
        {
            if (IsChecked == true)
            {
                stateImage.Source = IsMouseOver ? imageCheckFocusSource : imageCheckUnFocusSource;
            }
            else
            {
                stateImage.Source = IsMouseOver ? imageUnCheckFocusSource : imageUnCheckUnFocusSource;
            }

            if (IsMouseOver || textUnFocusColor == null)
            {
                text.ClearValue(TextBlock.ForegroundProperty);
            }
            else
            {
                text.Foreground = textUnFocusColor;
            }
        }
    }
}
