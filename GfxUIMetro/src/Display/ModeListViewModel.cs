/*
 * Wires the resolution, refresh rate, rotation and scaling controls of one monitor to a ModeList
 * that applies the chosen mode. The constructor subscribes to each child view model, hands their
 * models to ModeList, and then loads the labels and fills the lists. Slider changes pass both
 * current slider texts to ModeList, and image clicks pass the chosen rotation or scaling value.
 */
using GfxUIMetro.Display;
using ServiceLibrary;

namespace GfxUIMetro.Display
{
    public class ModeListViewModel : BaseViewModel
    {
        SliderControlViewModel resolutionControlViewModel;
        /// <summary>
        /// Created on first access, so the constructor and any binding share one instance; the
        /// other three child view models follow the same pattern.
        /// </summary>
        public SliderControlViewModel ResolutionControlViewModel
        {
            get
            {
                return resolutionControlViewModel ?? (resolutionControlViewModel = new SliderControlViewModel());
            }
        }

        SliderControlViewModel refreshRateControlViewModel;
        public SliderControlViewModel RefreshRateControlViewModel
        {
            get
            {
                return refreshRateControlViewModel ?? (refreshRateControlViewModel = new SliderControlViewModel());
            }
        }
        LabelImageTextsViewModel rotationViewModel;
        public LabelImageTextsViewModel RotationViewModel
        {
            get
            {
                return rotationViewModel ?? (rotationViewModel = new LabelImageTextsViewModel());
            }
        }

        LabelImageTextsViewModel scalingViewModel;
        public LabelImageTextsViewModel ScalingViewModel
        {
            get
            {
                return scalingViewModel ?? (scalingViewModel = new LabelImageTextsViewModel());
            }
        }

        readonly ModeList modeList;
        System.Windows.Visibility controlVisibility;
        /// <summary>
        /// Write-only; it only forwards the path to ModeList.
        /// </summary>
        internal CPathInfo PathInfo // setting is on demand
        {
            set { modeList.PathInfo = value; }
        }
        public ModeListViewModel(MonitorControlsInPanel monitorControlsInPanel, CPathInfo cPathInfo)
        {
            // Reading these properties creates the child view models, so the ModeList built below
            // receives the same models these handlers listen to.
            ResolutionControlViewModel.SliderSelectionChanged += new SliderSelectionChangedDelegate(ResolutionChanged);
            RefreshRateControlViewModel.SliderSelectionChanged += new SliderSelectionChangedDelegate(RefreshRateChanged);
            RotationViewModel.ImageClicked += new ImageClickedDelegate(RotationSelectionChanged);
            ScalingViewModel.ImageClicked += new ImageClickedDelegate(ScalingSelectionChanged);

            modeList = new ModeList(cPathInfo, monitorControlsInPanel,
                ResolutionControlViewModel.Model, RefreshRateControlViewModel.Model, RotationViewModel.Model, ScalingViewModel.Model);
            // Labels and lists are filled only after modeList exists, because InitModeList uses
            // it.
            LoadStrings();
            InitModeList();
        }
        public void LoadStrings()
        {
            ResolutionControlViewModel.LabelText = ServiceLibrary.Utils.LoadResource("DisplayResolution");
            RefreshRateControlViewModel.LabelText = ServiceLibrary.Utils.LoadResource("DisplayRR");
            RotationViewModel.SetLabelName(ServiceLibrary.Utils.LoadResource("DisplayRotation"));
            ScalingViewModel.SetLabelName(ServiceLibrary.Utils.LoadResource("DisplayScaling"));
        }
        public System.Windows.Visibility ControlVisibility
        {
            get
            {
                return controlVisibility;
            }

            set
            {
                controlVisibility = value;
                // Raises change notification so bindings pick up the new visibility.
                NotifyPropertyChanged("ControlVisibility");
            }
        }

        public void InitModeList() // called by display screen after watching visibility state
        {
            modeList.InitModeList();
        }

        internal void UpdateScalingAndRotationImagesWidth()
        {
            ScalingViewModel.UpdateMaxWidth();
            RotationViewModel.UpdateMaxWidth();
        }

        public delegate void SliderSelectionChangedDelegate();
        private void ResolutionChanged()
        {
            // Passes both slider texts, so ModeList sees the new resolution together with the
            // current refresh rate.
            modeList.SetResolution(ResolutionControlViewModel.ValueText, RefreshRateControlViewModel.ValueText);
        }

        private void RefreshRateChanged()
        {
            modeList.SetRefreshRate(ResolutionControlViewModel.ValueText, RefreshRateControlViewModel.ValueText);
        }

        public delegate void ImageClickedDelegate(ushort value);
        private void RotationSelectionChanged(ushort value)
        {
            modeList.Rotation = value;
        }

        private void ScalingSelectionChanged(ushort value)
        {
            modeList.Scaling = value;
        }

        /// <summary>
        /// Forwards the given resolution to ModeList's refresh rate lookup.
        /// </summary>
        public void UpdateRefreshRateforClonedMonitors(ushort xres,ushort yres)
        {
            modeList.GetRRandFallbackifnotsupported(xres,yres);
        }
    }
}
