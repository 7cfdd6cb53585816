namespace GfxUIMetro.Display
{
    using System.Windows.Controls;


    /// <summary>
    /// Interaction logic for LabelAndImagesTexts.xaml
    /// </summary>
    public partial class LabelAndImagesTexts : UserControl
    {
        public LabelAndImagesTexts()
        {
            this.InitializeComponent();
        }
    }
}
