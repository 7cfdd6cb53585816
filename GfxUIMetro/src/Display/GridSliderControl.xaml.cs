/*
 * A labelled slider over a list of texts (resolutions or refresh rates). Its DataContext is a
 * SliderControlViewModel; moving the slider runs the view model's SelectionChangedCommand.
 */
namespace GfxUIMetro.Display
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for GridSliderControl.xaml
    /// </summary>
    public partial class GridSliderControl : UserControl
    {
        public GridSliderControl()
        {
            InitializeComponent();
        }
    }
}
