/*
 * View model of one ImageText: a rotation or scaling choice on the mode list, shown as an image
 * with its text. It keeps the choice's value in an ImageTextModel, shows a border while the choice
 * is selected, and on a click hands the value to the delegate given in Init.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GfxUIMetro.Display
{
    public class ImageTextViewModel : BaseViewModel
    {
        private readonly ImageTextModel model = new ImageTextModel();
        private ModeListViewModel.ImageClickedDelegate imageClicked;
        private ImageSource imageSource;
        private string text;
        private Brush imageBorderBrush = Brushes.Transparent;
        private Thickness imageBorderThickness = new Thickness(0);
        private Visibility controlVisibility;
        private double widthInGridColumns = 0.4;
        private GfxICommand clickCommand;

        public ImageSource ImageSource
        {
            get { return imageSource; }
            set
            {
                imageSource = value;
                NotifyPropertyChanged("ImageSource");
            }
        }

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                NotifyPropertyChanged("Text");
            }
        }

        public Brush ImageBorderBrush
        {
            get { return imageBorderBrush; }
            set
            {
                imageBorderBrush = value;
                NotifyPropertyChanged("ImageBorderBrush");
            }
        }

        public Thickness ImageBorderThickness
        {
            get { return imageBorderThickness; }
            set
            {
                imageBorderThickness = value;
                NotifyPropertyChanged("ImageBorderThickness");
            }
        }

        public Visibility ControlVisibility
        {
            get { return controlVisibility; }
            set
            {
                controlVisibility = value;
                NotifyPropertyChanged("ControlVisibility");
            }
        }

        /// <summary>
        /// A share of one Display window grid column, so the images follow the window size.
        /// </summary>
        public double ImageMaxWidth
        {
            get { return MainWindow.GridWidth * widthInGridColumns; }
        }

        public ICommand ClickCommand
        {
            get
            {
                return clickCommand ?? (clickCommand = new GfxICommand(p => imageClicked(model.Value), p => imageClicked != null));
            }
        }

        public void Init(string imageSource, ModeListViewModel.ImageClickedDelegate onClicked, string text, ushort value, ushort currentSelectedValue)
        {
            imageClicked = onClicked;
            ImageSource = new BitmapImage(new Uri(imageSource, UriKind.Relative));
            Text = text;
            model.Init(value, currentSelectedValue);
            if (model.IsCurrentlySelected)
            {
                SetBorder();
            }
        }

        private void SetBorder()
        {
            ImageBorderBrush = Brushes.Brown;
            ImageBorderThickness = new Thickness(3);
        }

        public void RemoveBorder()
        {
            model.IsCurrentlySelected = false;
            ImageBorderBrush = Brushes.Transparent;
            ImageBorderThickness = new Thickness(0);
        }

        public void SetBorderIfValueEquals(ushort value)
        {
            if (model.ValueEquals(value))
            {
                model.IsCurrentlySelected = true;
                SetBorder();
            }
        }

        public ushort GetValueIfCurrentlySelected()
        {
            return model.ValueIfCurrentlySelected();
        }

        /// <summary>
        /// Scaling choices carry a text under the image and get more room than rotation choices.
        /// </summary>
        public void IncreaseImageWidth()
        {
            widthInGridColumns = 0.6;
            UpdateMaxWidth();
        }

        public void UpdateMaxWidth()
        {
            NotifyPropertyChanged("ImageMaxWidth");
        }
    }
}
