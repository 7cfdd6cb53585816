/*
 * Keeps one display path's mode settings (resolution, refresh rate, scaling and rotation) in step
 * with four UI control models and with the shared path record `pathInfo`. InitModeList fills the
 * resolution list from `Modes`. UpdateResolution then writes the chosen size into `pathInfo` and
 * rebuilds the refresh-rate list, which in turn rebuilds the scaling and rotation panels through
 * the `Scaling` and `Rotation` setters. Positions found in `ResolutionList` and `RefreshRateList`
 * are used directly as indexes into `SortedModeList` and its `ModeInfo`, so the lists must be
 * filled from the same `Modes` state before any index is used. The `bInternalUpdate` flag on
 * `mcipParent.parent.parent` is held true during population so the setters skip `AnimateApply`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using System.Windows;


namespace GfxUIMetro.Display
{
    /// <summary>
    /// Holds no list data of its own: the resolution and refresh-rate lists live in the slider
    /// models, and every selection is written back into `pathInfo`.
    /// </summary>
    public class ModeList
    {
        // Creation of an variable object of Modes class.
        readonly Modes modes;

        // Creation of an variable object of ModalPathInfo class
        ServiceLibrary.CPathInfo pathInfo;
        /// <summary>
        /// Owning panel; its `parent.parent` carries the `bInternalUpdate` flag and the
        /// `AnimateApply` call used throughout this class.
        /// </summary>
        readonly MonitorControlsInPanel mcipParent;

        readonly SliderControlModel resolutionControlModel;
        readonly SliderControlModel refreshRateControlModel;

        readonly LabelImageTextsModel rotationControlModel;
        readonly LabelImageTextsModel scalingControlModel;

        /// <summary>
        /// Bitmasks from `Modes`: one bit per supported scaling or rotation, tested with `&amp;`
        /// and `IsSupported`.
        /// </summary>
        ushort SupportedScalings { get; set; }
        ushort SupportedRotations { get; set; }

        /// <summary>
        /// Assigning this replaces the slider's items, so the control shows the new list at once.
        /// </summary>
        ObservableCollection<string> ResolutionList
        {
            get { return resolutionControlModel.ItemsSrc; }
            set { resolutionControlModel.ItemsSrc = value; }
        }

        ObservableCollection<string> RefreshRateList
        {
            get { return refreshRateControlModel.ItemsSrc; }
            set { refreshRateControlModel.ItemsSrc = value; }
        }

        /// <summary>
        /// An ordinal of 0 marks the path as unusable, and InitModeList then leaves every control
        /// untouched.
        /// </summary>
        bool IsPathValid { get { return (0 != (int) pathInfo.EImpOrdinal); } }

        ServiceLibrary.CTopology SelectedTopology { get { return mcipParent.SelectedTopology; } }

        /// <summary>
        /// Both give -1 for an empty list, which the index checks below treat as "not found".
        /// </summary>
        int RefreshRateLastIndex { get { return (RefreshRateList.Count - 1); } }
        int ResolutionLastIndex { get { return (ResolutionList.Count - 1); } }

        List<ServiceLibrary.CDisplayConfig.CThreePipe_CSortedMode> SortedModeList
        {get { return modes.SortedModeList;}}

        /// <summary>
        /// Write-only, so the owner can point this object at another path record without rebuilding
        /// it.
        /// </summary>
        internal ServiceLibrary.CPathInfo PathInfo
        {
            set { this.pathInfo = value; }
        }

        public ModeList(ServiceLibrary.CPathInfo cPathInfo, MonitorControlsInPanel monitorControlsInPanel, SliderControlModel resolutionModel, SliderControlModel refreshRateModel,
            LabelImageTextsModel rotationModel, LabelImageTextsModel scalingModel)
        {
            pathInfo = cPathInfo;
            mcipParent = monitorControlsInPanel;

            this.resolutionControlModel = resolutionModel;
            this.refreshRateControlModel = refreshRateModel;
            this.rotationControlModel = rotationModel;
            this.scalingControlModel = scalingModel;

            // Instantiate the Modes Class
            modes = new Modes();
        }

        #region Init ModeList

        //To set list of properties for given monitor.
        public void InitModeList()
        {
            if (IsPathValid)
            {
                // Builds the texts of the path's current mode so that PopulateModes can reselect
                // the same entries in the fresh lists.
                PopulateModes(Utils.ResolutionText(pathInfo.CurrentHzRes, pathInfo.CurrentVtRes), new Utils().RefreshRateText(pathInfo.CurrentRefreshRate, pathInfo.CurrentInterlacedFlag));
            }
        }
        #endregion Init ModeList

        #region Public Methods

        /// <summary>
        /// Goes through UpdateResolution, so the refresh-rate list, scaling and rotation are all
        /// rebuilt for the new resolution.
        /// </summary>
        internal void SetResolution(string selectedResolution, string currentSelectedRefreshRate)
        {
            UpdateResolution(selectedResolution, currentSelectedRefreshRate);
        }

        /// <summary>
        /// Needs both texts to be in the current lists, and otherwise changes nothing; unlike
        /// SetResolution it does not rebuild the refresh-rate list.
        /// </summary>
        internal void SetRefreshRate(string selectedResolution, string selectedRefreshRate)
        {
            int resolutionIndex = Utils.FindIndexIn(ResolutionList, selectedResolution);
            int refreshRateIndex = Utils.FindIndexIn(RefreshRateList, selectedRefreshRate);
            if (-1 == resolutionIndex || -1 == refreshRateIndex) { return; }
            UpdateRRInPathInfo(resolutionIndex, refreshRateIndex);
            UpdateRotationAndScaling(resolutionIndex, refreshRateIndex);

            // AnimateApply runs only for user changes, not while PopulateModes holds
            // `bInternalUpdate` true.
            if (!mcipParent.parent.parent.bInternalUpdate)
            {
                mcipParent.parent.parent.AnimateApply();
            }
        }

        //This will call when change scaling done
        internal UInt16 Scaling
        {
            // Also reached from UpdateRotationAndScaling, so one user change of resolution can
            // reach AnimateApply from several steps in the same pass.
            set
            {
                this.pathInfo.CurrentCompensation = value;

                // Fall back to a default scaling when none is set
                if (this.pathInfo.CurrentCompensation == 0)
                {
                    // A zero compensation is replaced by `Utils.AS_MDS` before the panel selection
                    // is set.
                    pathInfo.CurrentCompensation = Utils.AS_MDS;
                }

                scalingControlModel.SelectedValue = pathInfo.CurrentCompensation;
                if (!mcipParent.parent.parent.bInternalUpdate)
                {
                    mcipParent.parent.parent.AnimateApply();
                }
            }
        }

        //This will call when change ROT done
        internal UInt16 Rotation
        {
            set
            {
                pathInfo.CurrentRotation = value;

                // Update rotation in rotation panel
                rotationControlModel.SelectedValue = value;

                // Pushes this path's resolution and new rotation to all active monitors through
                // the owning panel.
                SetSameModeForClonedMonitors();

                if (!mcipParent.parent.parent.bInternalUpdate)
                {
                    mcipParent.parent.parent.AnimateApply();
                }
            }
        }

        #endregion Public Methods

        #region Private Methods

        private int ResolutionPathInfo
        {
            set
            {
                // An index of -1 leaves the stored resolution as it was.
                if (-1 != value)
                {
                    pathInfo.CurrentHzRes = SortedModeList[value].U16HzRes;
                    pathInfo.CurrentVtRes = SortedModeList[value].U16VtRes;
                }
            }
        }
        private void UpdateRRInPathInfo(int resolutionIndex, int refreshrateIndex)
        {
            // If either index is -1, the stored refresh rate and interlace flag stay unchanged.
            if (-1 != resolutionIndex && -1 != refreshrateIndex)
            {
                pathInfo.CurrentRefreshRate = SortedModeList[resolutionIndex].ModeInfo[refreshrateIndex].SupportedRefreshRate.u16RefreshRate;
                pathInfo.CurrentInterlacedFlag = SortedModeList[resolutionIndex].ModeInfo[refreshrateIndex].SupportedRefreshRate.IsInterlaced;
            }
        }

        /// <summary>
        /// Falls back from the exact text to the optimal rate, then to the last entry. Example:
        /// list ["50Hz","60Hz"], selected "75Hz" and optimal "60Hz" give 1; an empty list gives -1.
        /// </summary>
        private int GetRRIndexAndFallBackIfNotSet(string selectedRefreshRate)
        {
            int RRIndex = Utils.FindIndexIn(RefreshRateList, selectedRefreshRate);
            if (-1 == RRIndex) { RRIndex = Utils.FindIndexIn(RefreshRateList, modes.OptimalRefreshRateText); }
            if (-1 == RRIndex) { RRIndex = RefreshRateLastIndex; }
            return RRIndex;
        }

        // Get RR and upsate the CurrentRR in path info if current RR is not supported by clone devce
        public void GetRRandFallbackifnotsupported(UInt16 x, UInt16 y)
        {
            string CurrentResolutionText = Utils.ResolutionText(x, y);
            int CurrentResolutionIndex = Utils.FindIndexIn(ResolutionList, CurrentResolutionText);
            // If the resolution is supported
            if (-1 != CurrentResolutionIndex)
            {
                RefreshRateList = modes.PopulateRefreshRateList(CurrentResolutionIndex);
            }

            string CurrentRefreshRateText = new Utils().RefreshRateText(pathInfo.CurrentRefreshRate, pathInfo.CurrentInterlacedFlag);
            int CurrentRRIndex = Utils.FindIndexIn(RefreshRateList, CurrentRefreshRateText);
            if (-1 == CurrentRRIndex) { CurrentRRIndex = Utils.FindIndexIn(RefreshRateList, modes.OptimalRefreshRateText); }
            if (-1 == CurrentRRIndex) { CurrentRRIndex = RefreshRateLastIndex; }
            UpdateRRInPathInfo(CurrentResolutionIndex, CurrentRRIndex);
        }

        /// <summary>
        /// Only the optimal and last-entry fallbacks move the slider selection; an exact match
        /// leaves the selection for the caller to set.
        /// </summary>
        private int GetResolutionIndexAndFallBackIfNotSet(string currentSelectedResolution)
        {
            int resolutionIndex = Utils.FindIndexIn(ResolutionList, currentSelectedResolution);
            if (-1 == resolutionIndex)
            {
                resolutionIndex = Utils.FindIndexIn(ResolutionList, modes.OptimalResolutionText);
                resolutionControlModel.SelectedIndex = resolutionIndex;
            }
            // The chained assignment sets both the local index and the slider to the last entry,
            // or to -1 when the list is empty.
            if (-1 == resolutionIndex) { resolutionIndex = resolutionControlModel.SelectedIndex = ResolutionLastIndex; }
            return resolutionIndex;
        }

        private void PopulateModes(string currentSelectedResolution, string currentSelectedRefreshRate)
        {
            // Held true for the whole fill so the nested updates below do not trigger
            // AnimateApply.
            mcipParent.parent.parent.bInternalUpdate = true;
            // The available resolutions depend on both the target device ID and the topology
            // selected in the owning panel.
            ResolutionList = modes.PopulateModeList(pathInfo.TargetDevice.U32DeviceID, SelectedTopology);
            int currentResolutionIndex = Utils.FindIndexIn(ResolutionList, currentSelectedResolution);
            if (-1 != currentResolutionIndex)
            {
                resolutionControlModel.SelectedIndex = currentResolutionIndex;
            }

            // Passes the text rather than the index found above, so the lookup runs again with its
            // fallbacks.
            UpdateResolution(currentSelectedResolution, currentSelectedRefreshRate);
            mcipParent.parent.parent.bInternalUpdate = false;
        }

        private void UpdateResolution(string currentSelectedResolution, string currentSelectedRefreshRate)
        {
            int resolutionIndex = GetResolutionIndexAndFallBackIfNotSet(currentSelectedResolution);
            ResolutionPathInfo = resolutionIndex;
            UpdateRRList(resolutionIndex, currentSelectedRefreshRate);
            if (!mcipParent.parent.parent.bInternalUpdate)
            {
                mcipParent.parent.parent.AnimateApply();
            }
        }

        private void UpdateRRList(int selectedResolutionIndex, string currentSelectedRefreshRate)
        {
            RefreshRateList = modes.PopulateRefreshRateList(selectedResolutionIndex);
            int RRIndex = GetRRIndexAndFallBackIfNotSet(currentSelectedRefreshRate);
            // Selects the first entry whose text equals the chosen one.
            refreshRateControlModel.SelectedIndex = Utils.FindIndexIn(RefreshRateList, RefreshRateList[RRIndex]);
            UpdateRRInPathInfo(selectedResolutionIndex, RRIndex);
            UpdateRotationAndScaling(selectedResolutionIndex, RRIndex);

            if (!mcipParent.parent.parent.bInternalUpdate)
            {
                mcipParent.parent.parent.AnimateApply();
            }
        }

        private void UpdateRotationAndScaling(int selectedResolutionIndex, int selectedRefreshRateIndex)
        {
            // Scaling is set before rotation, and both read the supported masks refreshed for the
            // same resolution and refresh-rate pair.
            Scaling = UpdateScaling(selectedResolutionIndex, selectedRefreshRateIndex);
            Rotation = UpdateRotation(selectedResolutionIndex, selectedRefreshRateIndex);
        }

        private UInt16 UpdateScaling(int selectedResolutionIndex, int selectedRefreshRateIndex)
        {
            SupportedScalings = modes.PopulateScalingList(selectedResolutionIndex, selectedRefreshRateIndex);
            AddSupportedScalingImagesToPanel(SupportedScalings);
            // The path's current compensation is offered first and kept if the new mode still
            // supports it.
            return GetScalingAndFallBackIfNotSet(selectedResolutionIndex, selectedRefreshRateIndex, pathInfo.CurrentCompensation);
        }

        private UInt16 GetScalingAndFallBackIfNotSet(int selectedResolutionIndex, int selectedRefreshRateIndex, UInt16 selectedScaling)
        {
            UInt16 scaling = selectedScaling;
            // Example: supported mask 0b0101 and current 0b0010 give 0, so the mode's preferred
            // compensation is used instead.
            if (0 == (scaling & SupportedScalings))
            { scaling = SortedModeList[selectedResolutionIndex].ModeInfo[selectedRefreshRateIndex].PreferredCompensation.U16Compensation; }
            return scaling;
        }

        private UInt16 UpdateRotation(int selectedResolutionIndex, int selectedRefreshRateIndex)
        {
            // Populate supported rotations and rotation images
            SupportedRotations = modes.PopulateRotationList(selectedResolutionIndex, selectedRefreshRateIndex);
            AddSupportedRotationImagesToPanel(SupportedRotations);
            // The current rotation is returned unchecked; only the panel contents depend on the
            // new mask.
            return pathInfo.CurrentRotation;
        }

        private void SetSameModeForClonedMonitors()
        {
            mcipParent.SetAllActiveMonitorTo(pathInfo.CurrentHzRes, pathInfo.CurrentVtRes, pathInfo.CurrentRotation);
        }

        private bool ShowLandscapeWhenIDDCRotEnabled(ushort supportedRotations, CIntStringPair rotation)
        {
            // Returns false only for rotation value 0 in clone mode on a path other than `Imp_1`,
            // when the topology supports IDDC rotation and the non-zero mask has no bits besides
            // those for `RotationStrings[1]` and `[3]` (`R_PORTRAIT`, `R_PORTRAIT_FLIPPED`).
            return !(rotation.U32Value == 0 &&
                    Monitor.CurrentSelectedOpMode.IsClone &&
                    pathInfo.EImpOrdinal != ServiceLibrary.Imp_Ordinal.Imp_1 &&
                    SelectedTopology.bIsIDDCRotSupported &&
                    supportedRotations != 0 &&
                    supportedRotations == ((Utils.RotationStrings[1].IsSupported(supportedRotations) ? Utils.R_PORTRAIT : 0) |
                                           (Utils.RotationStrings[3].IsSupported(supportedRotations) ? Utils.R_PORTRAIT_FLIPPED : 0)));
        }

        private void AddSupportedScalingImagesToPanel(ushort supportedScalings)
        {
            ushort currentSelectedScaling;

            /* Clear the existing elements in scaling panel */
            currentSelectedScaling = scalingControlModel.SelectedValue;
            // The selection is read before clearing so Add can mark the same value again in the
            // rebuilt panel.
            scalingControlModel.Clear();

            /* Add only supported scaling to the panel */
            foreach (var s in Utils.GetScalingStrings().Where(s => s.IsSupported(supportedScalings)))
            {
                scalingControlModel.Add(Utils.GetScalingImageSource(s), Utils.GetScalingText(s), (ushort)s.U32Value, currentSelectedScaling);
            }
            scalingControlModel.IncreaseScalingImagesWidth();
            scalingControlModel.CollapseIfTextNull();
            // With an empty mask no entries are added, so the whole control is hidden.
            if (supportedScalings == 0)
                scalingControlModel.ControlVisibility = Visibility.Collapsed;
        }

        private void AddSupportedRotationImagesToPanel(ushort supportedRotations)
        {
            uint currentSelectedRotation;

            /* Clear the existing rotation images and labels in rotation panel */
            currentSelectedRotation = rotationControlModel.SelectedValue;
            // The previous selection is kept to mark the matching entry after the rebuild.
            rotationControlModel.Clear();

            /* Add only supported rotations to the panel */
            foreach (var rotation in Utils.RotationStrings.Where(rotation => rotation.IsSupported(supportedRotations)))
            {
                // Entries rejected here are left out of the panel.
                if (ShowLandscapeWhenIDDCRotEnabled(supportedRotations, rotation))
                {
                    rotationControlModel.Add(Utils.GetRotationImageSource(rotation), "", (ushort)rotation.U32Value, (ushort)currentSelectedRotation);
                }
                else if (currentSelectedRotation == 0)
                {
                    // When the landscape entry is hidden and nothing was selected, a non-zero
                    // default from the mask becomes the selection passed to the entries added
                    // after it.
                    currentSelectedRotation = Utils.GetNonZeroDefaultRotationFor(supportedRotations);
                }
            }
            rotationControlModel.CollapseIfTextNull();
        }
        #endregion Private Methods
    }
}
