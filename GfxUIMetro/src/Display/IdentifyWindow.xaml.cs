/*
 * A borderless window laid over one display that shows its number (1, 2 or 3) while the Display
 * page identifies the displays. The page sets its position and size and closes it again.
 */
namespace GfxUIMetro.Display
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for IdentifyWindow.xaml
    /// </summary>
    public partial class IdentifyWindow : Window
    {
        public string Identity
        {
            get { return identityText.Text; }
            set { identityText.Text = value; }
        }

        public IdentifyWindow()
        {
            InitializeComponent();
        }
    }
}
