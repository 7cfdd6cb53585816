/*
 * Ties one display target from a topology to its on-screen parts: a draggable monitor tile, a mode
 * list bound to a view model, and a color panel, all built from the same path entry. Selection
 * goes through IsDeviceClicked, which draws or removes the tile border and reloads the modes.
 * DeviceClicked and Show then ask the shared parent panel to show one feature panel, and the
 * current feature is recorded on the parent. Cancel rebuilds all three parts from a fresh
 * topology.
 */
namespace GfxUIMetro.Display
{
    using System.Windows;
    using System.Windows.Controls;
    using GfxUIMetro.Media;
    using static Utils;

    public class MonitorModeList
    {
        #region Class memebers
        /// <summary>
        /// Target device of the path entry given to the constructor; DeviceID reads its 32-bit ID
        /// on each call.
        /// </summary>
        private readonly ServiceLibrary.CDevice deviceID;
        private bool isDeviceClicked;
        /// <summary>
        /// Owning panel shared by all devices; it is used to deselect siblings, swap the feature
        /// panel and hold the current feature.
        /// </summary>
        private readonly MonitorControlsInPanel mcipParent;

        public ModeListViewModel ModeListViewModel;
        #endregion

        #region Public memebers

        public uint DeviceID
        {
            get { return this.deviceID.U32DeviceID; }
        }

        public MonitorControl MonitorControl;

        public ModeListControl ModeListControl;

        public DisplayColor ColorControl;
        #endregion

        #region Properties
        public double MonitorControlLeft
        {
            // Positions the tile on its Canvas parent; WPF returns NaN when no left value was set,
            // and that NaN also flows into MonitorControlRight.
            get { return Canvas.GetLeft(this.MonitorControl); }
            set { Canvas.SetLeft(this.MonitorControl, value); }
        }

        public double MonitorControlTop
        {
            get { return Canvas.GetTop(this.MonitorControl); }
            set { Canvas.SetTop(this.MonitorControl, value); }
        }

        public double MonitorControlRight
        {
            // Adds the declared Width, not the rendered size, so an unset Width makes the result
            // NaN.
            get { return Canvas.GetLeft(this.MonitorControl) + this.MonitorControl.Width; }
        }
        public bool IsDeviceClicked
        {
            get { return this.isDeviceClicked; }
            // Acts on every assignment, even when the value is unchanged: setting true again
            // repeats SetBorder and reloads the mode list.
            set
            {
                this.isDeviceClicked = value;
                if (this.isDeviceClicked)
                {
                    this.MonitorControl.SetBorder();
                    this.ModeListViewModel.InitModeList();
                }
                else
                {
                    this.MonitorControl.RemoveBorder();
                }
            }
        }
        #endregion

        #region Internals
        public ColorUtils.CColor monitorcolor;

        public FeatureUserControl ModeListUserControl { get { return this.ModeListControl.ModelistUserControl; } }
        public FeatureUserControl ColorUserControl { get { return this.ColorControl.ColorUserControl; } }
        #endregion

        /// <summary>
        /// Order matters here. The view model and the monitor control must exist before
        /// IsDeviceClicked is set, because its setter uses both. InitMonitorControl must also run
        /// first so that IsPrimary reflects this path. A primary device starts selected without
        /// going through DeviceClicked, so sibling devices are not touched.
        /// </summary>
        public MonitorModeList(MonitorControlsInPanel monitorControlsInPanel, ServiceLibrary.CTopology cTopology, int index)
        {
            this.mcipParent = monitorControlsInPanel;

            this.deviceID = cTopology.PathInfo[index].TargetDevice;
            this.ModeListControl = new ModeListControl(this);
            this.ModeListViewModel = new ModeListViewModel(monitorControlsInPanel, cTopology.PathInfo[index]);
            this.ModeListControl.DataContext = this.ModeListViewModel;
            this.MonitorControl = new MonitorControl(this, monitorControlsInPanel, cTopology.PathInfo[index]);
            this.ColorControl = new DisplayColor(this, this.deviceID, monitorControlsInPanel);

            this.MonitorControl.InitMonitorControl(cTopology, index);

            if (this.MonitorControl.IsPrimary)
            {
                this.IsDeviceClicked = true;
            }
        }

        public void SetModeListControlVisibility(Visibility visibility)
        {
            this.ModeListViewModel.ControlVisibility = visibility;
        }

        /// <summary>
        /// Other devices are deselected only on the first click. Later clicks still reload the mode
        /// list and show the panel again, and after that the parent rechecks the rotation and
        /// scaling policy.
        /// </summary>
        public void DeviceClicked()
        {
            if (!this.IsDeviceClicked)
                this.mcipParent.UnselectOtherDevicesIfSelected(this);
            this.IsDeviceClicked = true;
            this.Show(this.mcipParent.currentFeature);

            this.mcipParent.EnableOrDisableRotationScalingPolicy();
        }
        
        public void SetOpModeAndMakeActiveIfInactive(ServiceLibrary.eViewType opMode, bool makeActive)
        {
            this.MonitorControl.SetOpModeAndMakeActiveIfInactive(opMode, makeActive);
        }

        public void SetImagesAndVisibilityBasedOnOpMode()
        {
            this.MonitorControl.SetImagesAndVisibilityBasedOnOpMode();
        }

        public void SetDraggable()
        {
            this.MonitorControl.SetDraggable();
        }

        public void SetAsActivePrimaryDevice()
        {
            this.MonitorControl.SetAsActivePrimaryDevice();
        }

        /// <summary>
        /// Display puts the mode list first and color second, and color does the reverse. Any other
        /// feature skips the panel swap but is still stored as the parent's current feature.
        /// </summary>
        public void Show(Features featureToShow)
        {
            if (featureToShow == Features.Display)
                this.mcipParent.OneModeListControl(this.ModeListUserControl, this.ColorUserControl, this.DeviceID);
            else if (featureToShow == Features.color)
                this.mcipParent.OneModeListControl(this.ColorUserControl, this.ModeListUserControl, this.DeviceID);

            this.mcipParent.currentFeature = featureToShow;
        }

        /// <summary>
        /// The view model gets the path before it reloads, and the monitor control gets the path
        /// before it reinitializes. If the device is now primary, DeviceClicked selects it and
        /// deselects the others.
        /// </summary>
        public void Cancel(ServiceLibrary.CTopology cTopology, int index)
        {
            //Cancel ModeList Stuff
            this.ModeListViewModel.PathInfo = cTopology.PathInfo[index];
            this.ModeListViewModel.InitModeList();

            //Cancel Color Stuff
            this.ColorControl.Cancel();

            //Reload the monitor control, possibly making device primary or secondary
            this.MonitorControl.UpdatePathInfo(cTopology.PathInfo[index]);
            this.MonitorControl.InitMonitorControl(cTopology, index);
            
            //Select device if primary
            if (this.MonitorControl.IsPrimary)
                this.DeviceClicked();
        }

        public void BackUpColorValues()
        {
            this.ColorControl.BackUpValues();
        }

        public ColorUtils.CColor GetBackedupColor()
        {
            return this.ColorControl.GetBackedupColor();
        }

        public void CollapseArrows()
        {
            this.ModeListUserControl.CollapseArrows();
            this.ColorUserControl.CollapseArrows();
        }

        public void DisableColorIfNotSupported()
        {
            this.ColorControl.DisableColorIfNotSupported();
        }
    }
}
