/*
 * A user control that shows one image inside a bordered element and lets its host set the image,
 * toggle a highlight border and receive clicks. The Source setter loads the image and adds a drop
 * shadow. SetBorder and RemoveBorder switch a brown 3-pixel border and record the state in
 * BorderSet. The mouse-down handler forwards clicks to the ImageClicked delegate.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace GfxUIMetro.Display
{
    public partial class ImageCentered : UserControl
    {
        public string ImageName
        {
            set { this.image.Name = value; }
        }
        public string Source
        {
            set
            {
                // The string is parsed as a relative URI, so a null value makes the Uri
                // constructor throw.
                this.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(value, UriKind.Relative));
                this.image.Effect = new System.Windows.Media.Effects.DropShadowEffect();
            }
        }

        /// <summary>
        /// This flag follows whichever of SetBorder or RemoveBorder ran last.
        /// </summary>
        public bool BorderSet = false;
        public void SetBorder()
        {
            BorderSet = true;
            imageControl.BorderBrush = System.Windows.Media.Brushes.Brown;
            imageControl.BorderThickness = new System.Windows.Thickness(3);
        }
        public void RemoveBorder()
        {
            BorderSet = false;
            imageControl.BorderBrush = System.Windows.Media.Brushes.Transparent;
            imageControl.BorderThickness = new System.Windows.Thickness(0);
        }

        /// <summary>
        /// This is a plain delegate field, not an event, so it is null until assigned; the handler
        /// checks for null and passes this control, not the inner image, as the sender.
        /// </summary>
        public MouseButtonEventHandler ImageClicked;
        public ImageCentered()
        {
            InitializeComponent();
        }

        private void ImageMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ImageClicked != null)
                ImageClicked(this, e);
        }

        public void SetGridForSmallButtons()
        {
            // The image ends up at row 2, column 2, spanning five rows and five columns, for
            // example rows 2 to 6.
            System.Windows.Controls.Grid.SetRow(this.image, 2);
            System.Windows.Controls.Grid.SetRowSpan(this.image, 5);
            System.Windows.Controls.Grid.SetColumn(this.image, 2);
            System.Windows.Controls.Grid.SetColumnSpan(this.image, 5);
        }
    }
}
