/*
 * The frame around one display's feature panel on the Display page: the mode list (ModeListControl)
 * or the colour settings (DisplayColor). Its previous and next arrows switch the display to the
 * feature that Utils.GetPrevFeature / GetNextFeature give for the hosted one.
 */
namespace GfxUIMetro.Display
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for FeatureUserControl.xaml
    /// </summary>
    public partial class FeatureUserControl : UserControl
    {
        private readonly MonitorModeList owner;
        private readonly Utils.Features feature;

        public FeatureUserControl(UserControl content, MonitorModeList owner)
        {
            InitializeComponent();

            this.owner = owner;
            feature = content is DisplayColor ? Utils.Features.color : Utils.Features.Display;
            featureContent.Content = content;

            previousArrow.Source = "/GfxRes;component/Resources/Images/previousarrow.png";
            nextArrow.Source = "/GfxRes;component/Resources/Images/nextarrow.png";
            previousArrow.SetGridForSmallButtons();
            nextArrow.SetGridForSmallButtons();
            previousArrow.ImageClicked += PreviousArrowClicked;
            nextArrow.ImageClicked += NextArrowClicked;
        }

        public void CollapseArrows()
        {
            previousArrow.Visibility = Visibility.Collapsed;
            nextArrow.Visibility = Visibility.Collapsed;
        }

        private void PreviousArrowClicked(object sender, MouseButtonEventArgs e)
        {
            owner.Show(Utils.GetPrevFeature(feature));
        }

        private void NextArrowClicked(object sender, MouseButtonEventArgs e)
        {
            owner.Show(Utils.GetNextFeature(feature));
        }
    }
}
