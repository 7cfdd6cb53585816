/*
 * Hosts the resolution, refresh-rate, rotation and scaling controls from its XAML, and hands
 * itself and the mode list to the FeatureUserControl it keeps.
 */
namespace GfxUIMetro.Display
{
    using System.Windows;
    using System.Windows.Controls;
    using GfxRes;

    /// <summary>
    /// Interaction logic for ModeListControl.xaml
    /// </summary>
    public partial class ModeListControl : UserControl
    {
        public FeatureUserControl ModelistUserControl;

        #region Constructor

        public ModeListControl(MonitorModeList monitorModeList)
        {
            InitializeComponent();

            ModelistUserControl = new FeatureUserControl(this, monitorModeList);
        }

        #endregion
    }
}
