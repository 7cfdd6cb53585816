/*
 * Code-behind for the ImageText user control; it builds the XAML content and binds it to a new
 * ImageTextViewModel.
 */
using System.Windows.Controls;
namespace GfxUIMetro.Display
{
    /// <summary>
    /// Interaction logic for imagetext.xaml
    /// </summary>
    public partial class ImageText : UserControl
    {
        public ImageText()
        {
            InitializeComponent();
            DataContext = new ImageTextViewModel();
        }
    }
}
