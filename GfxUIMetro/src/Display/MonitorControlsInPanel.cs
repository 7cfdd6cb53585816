/*
 * Keeps one MonitorModeList per connected display and drives the monitor panel from the selected
 * topology. It builds or refreshes those entries, places their monitor controls on the canvas, and
 * keeps positions, images, device selection, rotation/scaling layout and color backups in step.
 * MonitorControlsInPanelInitialize with true must run before Initialize, because only that call
 * creates the array, the positions helper and the color buffer. Toggle and SelectedConfig change
 * which devices are on and the operation mode, then rerun the same update steps. The static
 * Monitor.CurrentSelectedOpMode and MonitorControl.Primary are state shared with other classes and
 * are read throughout.
 */
using System;
using System.CodeDom;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ServiceLibrary;
using GfxUIMetro;
using static GfxUIMetro.Display.Utils;
using static GfxUIMetro.Display.ColorUtils;

namespace GfxUIMetro.Display
{
    public class MonitorControlsInPanel
    {
        /// <summary>
        /// Entry i is built from topology path i, so path indexes such as those from
        /// GetPathIndexBasedOnOrdinal are used directly as indexes into this array.
        /// </summary>
        public MonitorModeList[] monitorModeListArray;
        public MonitorPanel parent;
        public Features currentFeature;
        /// <summary>
        /// One color backup slot per connected device; GetBackedupColorValue fills this array and
        /// returns the same instance, not a copy.
        /// </summary>
        public CColor[] monitorcontrolinpanelcolor;
        Topology displayTopology;
        MonitorPositions monitorPositions;
        public CTopology SelectedTopology
        {
            get { return displayTopology.SelectedTopology; }
        }
        /// <summary>
        /// Filled by Initialize from the driver registry; the rotation policy acts only when the
        /// read returned true and this value is 0.
        /// </summary>
        public uint isIntegratedRotationSupported;
        public bool hasIntegratedRotationSetting;
        /// <summary>
        /// Hooks canvas size changes right away; the handler does nothing until
        /// MonitorControl.Primary is set, which happens only after the arrays exist.
        /// </summary>
        public MonitorControlsInPanel(MonitorPanel parentMonitorPanel, Topology topology)
        {
            displayTopology = topology;
            parent = parentMonitorPanel;
            parentMonitorPanel.MonitorCanvas.SizeChanged += MonitorCanvasOnSizeChanged;
        }
        /// <summary>
        /// Only the first-time call allocates the per-device arrays and the positions helper, sized
        /// by NumberOfConnectedDevices. Later calls just rebind the topology and parent, so the
        /// existing monitors stay and Initialize(false) can reset them in place.
        /// </summary>
        public void MonitorControlsInPanelInitialize(MonitorPanel parentMonitorPanel, Topology topology, bool bIsFirstTimeInitialize)
        {
            displayTopology = topology;
            parent = parentMonitorPanel;
            if (bIsFirstTimeInitialize)
            {
                monitorModeListArray = new MonitorModeList[displayTopology.NumberOfConnectedDevices];
                monitorPositions = new MonitorPositions(monitorModeListArray, parent.MonitorCanvas);
                monitorcontrolinpanelcolor=new CColor[displayTopology.NumberOfConnectedDevices] ;
                for (int i = 0; i < displayTopology.NumberOfConnectedDevices; i++)
                {
                    monitorcontrolinpanelcolor[i] = new CColor();
                    
                }
            }
        }

        /// <summary>
        /// Recalculation is skipped until a primary control exists, since positions are laid out
        /// relative to it.
        /// </summary>
        void MonitorCanvasOnSizeChanged(object sender, System.Windows.SizeChangedEventArgs sizeChangedEventArgs)
        {
            if (MonitorControl.Primary != null)
                UpdateRealRectAndRecalculate();
        }

        public void DisableColorIfNotSupported()
        {
            foreach (var monitormodelist in monitorModeListArray)
            {
                monitormodelist.DisableColorIfNotSupported();
            }
        }
        /// <summary>
        /// Recomputes each monitor's real rectangle from the path with the same index, then lays
        /// out all positions again around the primary.
        /// </summary>
        void UpdateRealRectAndRecalculate()
        {
            for (int i = 0; i < monitorModeListArray.Length; i++)
            {
                monitorModeListArray[i].MonitorControl.InitRealRect(SelectedTopology, i);
            }
            monitorPositions.Recalculate(MonitorControl.Primary);
        }

        /// <summary>
        /// Order matters here. Connected devices without a path are first appended as inactive
        /// paths, so each gets a MonitorModeList. Monitors are then created or reset, their
        /// controls are added to the canvas, and they are positioned around the primary. Finally
        /// images, the power button, color and rotation/scaling visibility are updated. With false,
        /// each monitor is reset via Cancel and nothing is added to the canvases again.
        /// </summary>
        public void Initialize(bool bIsCreateNewMonitors)
        {
            CTopology cTopology = displayTopology.SelectedTopology;
            hasIntegratedRotationSetting = Settings.GetDriverRegDWORD("EnableIntegratedRotationSupport", ref isIntegratedRotationSupported, (uint)FeatureVal.GfxValMax);
            // For example, with 3 connected devices and 2 paths, one path is appended for the
            // missing device, so the build loop covers all 3.
            if (displayTopology.NumberOfConnectedDevices > cTopology.PathInfo.Count)
                AddInactiveDeviceToTopology(cTopology);

            InitializeMonitorsAndAddToCanvas(cTopology, bIsCreateNewMonitors);

            if (bIsCreateNewMonitors)
                AddMonitorControlsToPanel();
            MonitorPositionsRecalculate(MonitorControl.Primary);
            if (bIsCreateNewMonitors)
                AlignModeListControls();

            UpdateImages();


            // A lone display has its power button collapsed.
            if (monitorModeListArray.Length == 1)
                monitorModeListArray[0].MonitorControl.CollapsePowerButton();
           
                

            DisableColorIfNotSupported();
            EnableOrDisableRotationScalingPolicy();

        }
        /// <summary>
        /// Does anything only when the registry value was read and is 0. In that case rotation is
        /// hidden for LFP targets and their scaling panel moves up; other targets get rotation
        /// shown and scaling left in its lower row. Single-display mode checks only the primary
        /// path, extended mode checks primary and secondary separately, and clone mode depends on
        /// bIsIDDCRotSupported.
        /// </summary>
        public void EnableOrDisableRotationScalingPolicy()
        {
            // Path indexes of the primary and secondary ordinals; they index both PathInfo and
            // monitorModeListArray.
            int firstindex = SelectedTopology.GetPathIndexBasedOnOrdinal(Imp_Ordinal.IMP_ORDINAL_PRIM);
            int secondindex = SelectedTopology.GetPathIndexBasedOnOrdinal(Imp_Ordinal.IMP_ORDINAL_SEC);
            if (isIntegratedRotationSupported == 0 && hasIntegratedRotationSetting)
            {
                var primaryDev = SelectedTopology.GetPrimaryDeviceID();
                if (SelectedTopology.OpMode.IsSPSD)
                {
                    if (SelectedTopology.PathInfo[firstindex].TargetDevice.IsLFP())
                    {
                        monitorModeListArray[firstindex].ModeListControl.RotationStackPanel.Visibility = Visibility.Hidden;
                        MoveUpScalingPanel(monitorModeListArray[firstindex], true);

                    }
                    else
                    {
                        monitorModeListArray[firstindex].ModeListControl.RotationStackPanel.Visibility = Visibility.Visible;
                        MoveUpScalingPanel(monitorModeListArray[firstindex], false);
                    }
                }
                else if (SelectedTopology.OpMode.IsClone)
                {
                    // With bIsIDDCRotSupported, only the first LFP found, primary before
                    // secondary, has rotation hidden; visible states are not reset in this branch.
                    if (SelectedTopology.bIsIDDCRotSupported)
                    {
                        if (SelectedTopology.PathInfo[firstindex].TargetDevice.IsLFP())
                        {
                            monitorModeListArray[firstindex].ModeListControl.RotationStackPanel.Visibility = Visibility.Hidden;
                            MoveUpScalingPanel(monitorModeListArray[firstindex], true);

                        }
                        else if (SelectedTopology.PathInfo[secondindex].TargetDevice.IsLFP())
                        {
                            monitorModeListArray[secondindex].ModeListControl.RotationStackPanel.Visibility = Visibility.Hidden;
                            MoveUpScalingPanel(monitorModeListArray[secondindex], true);

                        }
                    }
                    else
                    {
                        // Otherwise rotation is hidden on both displays only when exactly one of
                        // them is LFP; if both or neither are, nothing changes.
                        bool bIsPrimaryLFP = SelectedTopology.PathInfo[firstindex].TargetDevice.IsLFP();
                        bool bIsSecondaryLFP = SelectedTopology.PathInfo[secondindex].TargetDevice.IsLFP();
                        if ((bIsPrimaryLFP && !bIsSecondaryLFP) || (bIsSecondaryLFP && !bIsPrimaryLFP))
                        {
                            monitorModeListArray[firstindex].ModeListControl.RotationStackPanel.Visibility = Visibility.Hidden;
                            monitorModeListArray[secondindex].ModeListControl.RotationStackPanel.Visibility = System.Windows.Visibility.Hidden;
                            MoveUpScalingPanel(monitorModeListArray[firstindex], true);
                            MoveUpScalingPanel(monitorModeListArray[secondindex], true);

                        }
                    }
                }
                else if (SelectedTopology.OpMode.IsExtended)
                {
                    if (SelectedTopology.PathInfo[firstindex].TargetDevice.IsLFP())
                    {
                        monitorModeListArray[firstindex].ModeListControl.RotationStackPanel.Visibility = Visibility.Hidden;
                        MoveUpScalingPanel(monitorModeListArray[firstindex], true);
                    }
                    else
                    {
                        monitorModeListArray[firstindex].ModeListControl.RotationStackPanel.Visibility = Visibility.Visible;
                        MoveUpScalingPanel(monitorModeListArray[firstindex], false);
                    }
                    if (SelectedTopology.PathInfo[secondindex].TargetDevice.IsLFP())
                    {
                        monitorModeListArray[secondindex].ModeListControl.RotationStackPanel.Visibility = Visibility.Hidden;
                        MoveUpScalingPanel(monitorModeListArray[secondindex], true);

                    }
                    else
                    {
                        monitorModeListArray[secondindex].ModeListControl.RotationStackPanel.Visibility = Visibility.Visible;
                        MoveUpScalingPanel(monitorModeListArray[secondindex], false);
                    }

                }
            }

        }
        /// <summary>
        /// Moving up puts the scaling panel in grid row 2, otherwise row 3; callers pass true
        /// exactly where they hide the rotation panel.
        /// </summary>
        void MoveUpScalingPanel(MonitorModeList monitorModeList, bool moveUp)
        {
            if (moveUp)
                Grid.SetRow(monitorModeList.ModeListControl.ScalingStackPanel, 2);
            else
                Grid.SetRow(monitorModeList.ModeListControl.ScalingStackPanel, 3);

        }
        /// <summary>
        /// A null monitor is ignored, e.g. when no primary has been set yet.
        /// </summary>
        public void MonitorPositionsRecalculate(MonitorControl movedMonitor)
        {
            if (null != movedMonitor)
                monitorPositions.Recalculate(movedMonitor);
        }

        /// <summary>
        /// Shows the clicked device's mode-list control, or its color control when the feature is
        /// color, and collapses both controls of every other device. Any feature other than color
        /// shows the mode list. Expects a device to be clicked.
        /// </summary>
        public virtual void AlignModeListControls()
        {
            if (Features.Display == currentFeature)
            {
                OneModeListControl(monitorModeListArray[SelectedDevice()].ModeListUserControl, monitorModeListArray[SelectedDevice()].ColorUserControl, monitorModeListArray[SelectedDevice()].DeviceID);
            }
            else if (Features.color == currentFeature)
            {
                OneModeListControl(monitorModeListArray[SelectedDevice()].ColorUserControl, monitorModeListArray[SelectedDevice()].ModeListUserControl, monitorModeListArray[SelectedDevice()].DeviceID);

            }
            else
            {
                OneModeListControl(monitorModeListArray[SelectedDevice()].ModeListUserControl, monitorModeListArray[SelectedDevice()].ColorUserControl, monitorModeListArray[SelectedDevice()].DeviceID);
            }
        }

        /// <summary>
        /// Returns the index of the first monitor marked clicked, or -1 when none is.
        /// </summary>
        public int SelectedDevice()
        {
            int deviceselected = -1;
            for (int i = 0; i < monitorModeListArray.Length; i++)
            {
                if (monitorModeListArray[i].IsDeviceClicked)
                {
                    deviceselected = i;
                    break;
                }
            }
            return deviceselected;
        }
        /// <summary>
        /// Other devices are matched by device ID, not by array position; featureone and featuretwo
        /// are expected to belong to the device with deviceID.
        /// </summary>
        public void OneModeListControl(FeatureUserControl featureone, FeatureUserControl featuretwo, uint deviceID)
        {
            featureone.Visibility = Visibility.Visible;
            featuretwo.Visibility = Visibility.Collapsed;
            foreach (MonitorModeList monitor in monitorModeListArray)
            {
                if (deviceID != monitor.DeviceID)
                {
                    monitor.ModeListUserControl.Visibility = Visibility.Collapsed;
                    monitor.ColorUserControl.Visibility = Visibility.Collapsed;
                }
            }

        }

        /// <summary>
        /// Applies a new operation mode. Every active monitor takes the mode first, then one
        /// inactive monitor is activated: the earliest device in LastActiveDeviceID that is
        /// inactive, or else the first inactive one. bWasSPSD is read before the shared mode
        /// changes, so each monitor is told whether the previous mode was single display. Images,
        /// dragging, the clicked display's mode list and the rotation/scaling policy are then
        /// refreshed.
        /// </summary>
        internal void SelectedConfig(eViewType opMode)
        {
            bool bWasSPSD = Monitor.CurrentSelectedOpMode.IsSPSD;

            var currentlyActiveMonitors = Utils.GetActiveMonitorsFrom(monitorModeListArray);
            foreach (var monitor in currentlyActiveMonitors)
            {
                monitor.SetOpModeAndMakeActiveIfInactive(opMode, bWasSPSD);
            }

            {
                bool bHasMadeDeviceActive = false;
                var currentlyInactiveMonitors = Utils.GetInactiveMonitorsFrom(monitorModeListArray);
                if (0 < currentlyInactiveMonitors.Length)
                {
                    // For example, with inactive IDs 5 and 8 and a last-active list of [8, 5],
                    // device 8 is found first and activated, and the loop stops.
                    foreach (CDevice cDevice in displayTopology.LastActiveDeviceID)
                    {
                        int i = FindIndexIn(currentlyInactiveMonitors, cDevice.U32DeviceID);
                        if (-1 != i)
                        {
                            bHasMadeDeviceActive = true;
                            currentlyInactiveMonitors[i].SetOpModeAndMakeActiveIfInactive(opMode, bWasSPSD);
                            break;
                        }
                    }
                    if (!bHasMadeDeviceActive)
                        currentlyInactiveMonitors[0].SetOpModeAndMakeActiveIfInactive(opMode, bWasSPSD);
                }
                Monitor.CurrentSelectedOpMode.ViewType = opMode;
                UpdateImages();
                foreach (var monitor in monitorModeListArray)
                {
                    monitor.SetDraggable();
                }                
                RefreshModeListOfSelectedDisplay();
                EnableOrDisableRotationScalingPolicy();
            }
        }

        /// <summary>
        /// Rebuilds the mode list of the clicked display only, so a device must be clicked.
        /// </summary>
        private void RefreshModeListOfSelectedDisplay()
        {
            monitorModeListArray[SelectedDevice()].ModeListViewModel.InitModeList();
        }

        public void UpdateImages()
        {
            foreach (var monitor in monitorModeListArray)
            {
                monitor.SetImagesAndVisibilityBasedOnOpMode();
            }
        }

        /// <summary>
        /// Returns the midpoint between the smallest left edge and the largest right edge of all
        /// monitor controls; width serves as the starting minimum. For example, spans 20–120 and
        /// 130–230 give 20 + (230 − 20) / 2 = 125. With no monitors the result is width / 2.
        /// </summary>
        internal double GetCenterPointOfDevices(double width)
        {
            var centerPoint = width;

            double max = 0;
            foreach (var monitorModeList in monitorModeListArray)
            {
                var monitorControlLeft = monitorModeList.MonitorControlLeft;
                var monitorControlRight = monitorModeList.MonitorControlRight;
                if (centerPoint > monitorControlLeft)
                    centerPoint = monitorControlLeft;
                if (max < monitorControlRight)
                    max = monitorControlRight;
            }
            centerPoint = centerPoint + (max - centerPoint) / 2;
            return centerPoint;
        }

        /// <summary>
        /// Repeats until FindConnectedDeviceNotIn returns 0, appending one path per connected
        /// device that has none. Each new path copies resolution and rotation from the path just
        /// before it and is placed next to it, so several inactive devices line up one after
        /// another.
        /// </summary>
        internal void AddInactiveDeviceToTopology(CTopology cTopology)
        {
            uint inactiveDeviceID;
            while (0 != (inactiveDeviceID = displayTopology.FindConnectedDeviceNotIn(cTopology)))
            {
                cTopology.addPaths(1);
                // The build loop in InitializeMonitorsAndAddToCanvas runs to U32NumOfPaths, so the
                // count is raised with every added path.
                cTopology.U32NumOfPaths++;
                int newIndex = cTopology.PathInfo.Count - 1;
                SetInactiveTargetPathFromSource(cTopology, inactiveDeviceID, newIndex, newIndex - 1);
            }
        }

        /// <summary>
        /// Copies only the device ID, horizontal and vertical resolution and rotation; placement is
        /// left to Utils.PositionTargetPathNextToSource.
        /// </summary>
        static void SetInactiveTargetPathFromSource(CTopology cTopology, uint inactiveDeviceID,
                                                    int targetIndex,
                                                    int sourceIndex)
        {
            cTopology.PathInfo[targetIndex].TargetDevice.U32DeviceID = inactiveDeviceID;
            cTopology.PathInfo[targetIndex].currentMode.U16HzRes = cTopology.PathInfo[sourceIndex].currentMode.U16HzRes;
            cTopology.PathInfo[targetIndex].currentMode.U16VtRes = cTopology.PathInfo[sourceIndex].currentMode.U16VtRes;
            cTopology.PathInfo[targetIndex].currentMode.U16Rotation = cTopology.PathInfo[sourceIndex].currentMode.U16Rotation;
            Utils.PositionTargetPathNextToSource(cTopology.PathInfo[targetIndex], cTopology.PathInfo[sourceIndex]);
        }

        /// <summary>
        /// Each monitor's clicked state becomes the result of its control's UpdatePrimary. The
        /// rotation/scaling policy is then reapplied for the current primary and secondary.
        /// </summary>
        public void UpdatePrimaryAndDeviceSelection()
        {
            foreach (var monitor in monitorModeListArray)
            {
                monitor.IsDeviceClicked =
                            monitor.MonitorControl.UpdatePrimary();
            }
            EnableOrDisableRotationScalingPolicy();

        }

        /// <summary>
        /// An ID of 0 leaves everything unchanged; otherwise that device's monitor becomes the
        /// active primary and is selected.
        /// </summary>
        internal virtual void ActivateNextPrimaryDevice()
        {
            uint impOrdinalPrimary = displayTopology.FindNextPrimaryDeviceID();
            if (0 != impOrdinalPrimary)
            {
                int i = FindIndexIn(monitorModeListArray, impOrdinalPrimary);

                monitorModeListArray[i].SetAsActivePrimaryDevice();
                monitorModeListArray[i].DeviceClicked();
            }
        }

        /// <summary>
        /// Publishes the topology's operation mode as the shared current mode before any monitor is
        /// built. It then creates or resets one MonitorModeList per path and records the active
        /// devices that SelectedConfig later prefers.
        /// </summary>
        public void InitializeMonitorsAndAddToCanvas(CTopology cTopology, bool bIsCreateNewMonitors)
        {
            Monitor.CurrentSelectedOpMode = displayTopology.SelectedTopology.OpMode;
            for (int index = 0; index < cTopology.U32NumOfPaths; index++)
            {
                if (bIsCreateNewMonitors)
                    CreateNewMonitorModeList(cTopology, index);
                else
                    RefreshMonitors(cTopology, index);

            }
            UpdateLastActiveDevices();
        }

        void RefreshMonitors(CTopology cTopology, int index)
        {
            monitorModeListArray[index].Cancel(cTopology, index);

        }

        /// <summary>
        /// Both the mode-list control and the color control of each new monitor go onto the
        /// mode-list canvas; which of them shows is set later by OneModeListControl.
        /// </summary>
        void CreateNewMonitorModeList(CTopology cTopology, int index)
        {
            monitorModeListArray[index] = new MonitorModeList(this, cTopology, index);

            parent.AddToModeListCanvas(monitorModeListArray[index].ModeListUserControl);
            parent.AddToModeListCanvas(monitorModeListArray[index].ColorUserControl);
        }

        void AddMonitorControlsToPanel()
        {

            // Controls are added from the last index to the first.
            for (int i = monitorModeListArray.Length - 1; i >= 0; i--)
            {

                parent.AddToMonitorCanvas(monitorModeListArray[i].MonitorControl);
            }

        }



        public void ShowOptionsForCurrentSelectedOpMode()
        {
            parent.ShowOptionsForCurrentSelectedOpMode();
        }

        public void UpdateLastActiveDevices()
        {
            displayTopology.UpdateLastActiveDeviceIDs();
        }

        public void AssignDefaultPositionBasedOnImpOrdinal()
        {
            SelectedTopology.AssignDefaultPositionBasedOnImpOrdinal();
        }

        public void UpdateDeviceNames()
        {
            foreach (var monitor in monitorModeListArray)
            {
                monitor.MonitorControl.UpdateDeviceName();
            }
        }
        /// <summary>
        /// Linear search by device ID that returns the first matching index, or -1.
        /// </summary>
        public int FindIndexIn(MonitorModeList[] monitorArray, uint deviceID)
        {
            int i = -1;
            for (int j = 0; j < monitorArray.Length; j++)
            {
                if (deviceID == monitorArray[j].DeviceID)
                {
                    i = j;
                    break;
                }
            }
            return i;
        }
        /// <summary>
        /// Acts only with more than one active device. It clears other selections, places this
        /// device's mode list at grid row 7, column 1 spanning 4 by 4, and collapses the mode list
        /// of the first other device found.
        /// </summary>
        public void DeviceSettingsSelected(MonitorModeList selectedMonitor)
        {
            int nActiveDevices = displayTopology.GetNumActiveDevices();
            if (1 < nActiveDevices)
            {
                
                UnselectOtherDevicesIfSelected(selectedMonitor);
                selectedMonitor.ModeListViewModel.ControlVisibility = Visibility.Visible;
                Grid.SetRow(selectedMonitor.ModeListControl, 7);
                Grid.SetColumn(selectedMonitor.ModeListControl, 1);
                Grid.SetRowSpan(selectedMonitor.ModeListControl, 4);
                Grid.SetColumnSpan(selectedMonitor.ModeListControl, 4);
                
                int unSelectedDevice = FindOtherDevice(selectedMonitor.DeviceID);
                monitorModeListArray[unSelectedDevice].ModeListViewModel.ControlVisibility = Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Returns the first non-null monitor whose ID differs, or -1, e.g. when there is only one
        /// monitor.
        /// </summary>
        private int FindOtherDevice(uint device)
        {
            int i = -1;
            for (int j = 0; j < monitorModeListArray.Length; j++)
            {
                if ((monitorModeListArray[j] != null) && (device != monitorModeListArray[j].DeviceID))
                {
                    i = j;
                    break;
                }
            }
            return i;
        }

        public void UnselectOtherDevicesIfSelected(MonitorModeList monitorModeList)
        {
            foreach (var monitor in monitorModeListArray)
            {
                if (monitor != null)
                {
                    if ((monitorModeList != monitor) && monitor.IsDeviceClicked)
                    {
                        monitor.IsDeviceClicked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Has effect only in clone mode. The topology sets every active monitor to the given
        /// resolution and rotation, then every monitor but the clicked one updates its refresh
        /// rates for that resolution.
        /// </summary>
        public void SetAllActiveMonitorTo(ushort x, ushort y, ushort rotation)
        {
            if (SelectedTopology.OpMode.IsClone)
            {
                displayTopology.SetAllActiveMonitorTo(x, y, rotation);

                for (int index = 0; index < monitorModeListArray.Length; index++)
                {
                    if ((monitorModeListArray[index] != null) &&
                        (SelectedDevice() != index))
                        monitorModeListArray[index].ModeListViewModel.UpdateRefreshRateforClonedMonitors(x, y);
                        
                }
            }
        }


        public void UpdateMaxWidth()
        {
            foreach (var monitordata in monitorModeListArray)
            {
                monitordata.ModeListViewModel.UpdateScalingAndRotationImagesWidth();
            }
        }

        public void UpdateColorUILayout()
        {
            foreach (var monitordata in monitorModeListArray)
            {
                monitordata.ColorControl.UpdateUILayout();
            }
        }

        public void CancelColorSettings()
        {
            foreach (MonitorModeList monitor in monitorModeListArray)
            {
                monitor.ColorControl.Cancel();
            }
        }


        /// <summary>
        /// monitorcolors needs at least one entry per monitor, in array order, as
        /// GetBackedupColorValue returns them.
        /// </summary>
        public void RevertColorSettings(CColor[] monitorcolors)
        {
            int i=0;
            foreach (MonitorModeList monitor in monitorModeListArray)
            {
                monitor.ColorControl.Revert(monitorcolors[i]);
                i++;
            }
        }

        /// <summary>
        /// Overwrites and returns the shared buffer, so an array obtained from an earlier call
        /// shows the new values too.
        /// </summary>
        public CColor[] GetBackedupColorValue()
        {
            int i = 0;
            foreach (MonitorModeList monitor in monitorModeListArray)
            {
                monitorcontrolinpanelcolor[i]=monitor.GetBackedupColor();
                i++;
            }
            return monitorcontrolinpanelcolor;
        }
        
        /// <summary>
        /// Cancelling reruns Initialize without creating monitors, so each one is reset from the
        /// selected topology.
        /// </summary>
        public void CancelSettings()
        {
            Initialize(false);
        }

        public void BackUpColorValues()
        {
            foreach (MonitorModeList monitor in monitorModeListArray)
            {
                monitor.BackUpColorValues();
            }
        }

        /// <summary>
        /// The current primary takes the given control's ordinal, then the given control is made
        /// primary; positions are recalculated around it.
        /// </summary>
        public void SwapPrimaryAnd(MonitorControl monitorControl)
        {
            MonitorControl.Primary.ImpOrdinal = monitorControl.ImpOrdinal;
            monitorControl.SetPrimaryDevice(true);
            MonitorPositionsRecalculate(monitorControl);
            UpdateImages();
            UpdateDeviceNames();
        }

        /// <summary>
        /// Turning a device off hands its role on first. In single-display mode a primary is
        /// replaced by the next primary device; otherwise a primary triggers an ordinal update and
        /// a secondary promotes the third. Turning a device on depends on the mode and on how many
        /// devices are active and allowed. Both paths then refresh positions, names, selection,
        /// images and the apply bar.
        /// </summary>
        public void Toggle(MonitorControl monitorControl)
        {
            bool bIsActivated = false;
            if (monitorControl.monitor.BIsDeviceOn)
            {
                if (monitorControl.IsPrimary && Monitor.CurrentSelectedOpMode.IsSPSD)
                {
                    ActivateNextPrimaryDevice();
                }
                else if (monitorControl.IsPrimary)
                {
                    displayTopology.UpdateImpOrdinalsInSelectedTopology();
                }
                else if (Imp_Ordinal.IMP_ORDINAL_SEC == monitorControl.ImpOrdinal)
                {
                    displayTopology.MakeThirdAsSecondary();
                }
                monitorControl.monitor.BIsDeviceOn = false;
                UpdatePrimaryAndDeviceSelection();
            }

            else
            {
                // For example, if the device's LastSetOpMode is extended, the shared mode becomes
                // extended and the device joins as secondary; if it was last primary, it swaps
                // with the current primary.
                if (Monitor.CurrentSelectedOpMode.IsSPSD)
                {
                    Monitor.CurrentSelectedOpMode.ViewType = monitorControl.monitor.LastSetOpMode.ViewType;
                    monitorControl.monitor.BIsDeviceOn = true;
                    
                    monitorControl.ImpOrdinal = Imp_Ordinal.IMP_ORDINAL_SEC;
                    if (monitorControl.monitor.LastSetordinal == Imp_Ordinal.IMP_ORDINAL_PRIM)
                    {
                        
                        bIsActivated = true;
                        SwapPrimaryAnd(monitorControl);
                    }
                }

                else
                {
                    // When the allowed maximum of 2 is already active, the current secondary is
                    // switched off and this device takes its ordinal while keeping the mode. With
                    // a maximum of 3 and 3 active, the third is replaced the same way. With 2 of 3
                    // active, the device simply becomes third.
                    if (
                        (Monitor.CurrentSelectedOpMode.IsClone || Monitor.CurrentSelectedOpMode.IsExtended) &&
                        ((2 == Monitor.CurrentSelectedOpMode.U16NActiveDevices) &&
                        (2 == MainWindow.MaxActiveDevices)
                        ))
                    {
                        eViewType opMode = Monitor.CurrentSelectedOpMode.ViewType;

                        MonitorControlWithOrdinal(Imp_Ordinal.IMP_ORDINAL_SEC).monitor.BIsDeviceOn = false;
                        monitorControl.monitor.BIsDeviceOn = true;
                        monitorControl.ImpOrdinal = Imp_Ordinal.IMP_ORDINAL_SEC;
                        Monitor.CurrentSelectedOpMode.ViewType = monitorControl.monitor.LastSetOpMode.ViewType = opMode;
                    }
                    else if (
                        (Monitor.CurrentSelectedOpMode.IsClone || Monitor.CurrentSelectedOpMode.IsExtended) &&
                        ((3 == Monitor.CurrentSelectedOpMode.U16NActiveDevices) &&
                        (3 == MainWindow.MaxActiveDevices)
                        ))
                    {
                        eViewType opMode = Monitor.CurrentSelectedOpMode.ViewType;
                        MonitorControlWithOrdinal(Imp_Ordinal.IMP_ORDINAL_THIRD).monitor.BIsDeviceOn = false;
                        monitorControl.monitor.BIsDeviceOn = true;
                        monitorControl.ImpOrdinal = Imp_Ordinal.IMP_ORDINAL_THIRD;
                        Monitor.CurrentSelectedOpMode.ViewType = monitorControl.monitor.LastSetOpMode.ViewType = opMode;
                    }
                    else if ((Monitor.CurrentSelectedOpMode.IsClone || Monitor.CurrentSelectedOpMode.IsExtended) && ((2 == Monitor.CurrentSelectedOpMode.U16NActiveDevices) && ( 3 == MainWindow.MaxActiveDevices)))
                    {
                        monitorControl.monitor.BIsDeviceOn = true;
                        monitorControl.ImpOrdinal = Imp_Ordinal.IMP_ORDINAL_THIRD;
                                          
                    }


                    else
                        monitorControl.monitor.BIsDeviceOn = true;
                }
            }

            // Default positions are reassigned in extended mode, except after a primary swap,
            // which already recalculated positions.
            if (!bIsActivated && Monitor.CurrentSelectedOpMode.IsExtended)
                AssignDefaultPositionBasedOnImpOrdinal();
            UpdateLastActiveDevices();
            UpdateDeviceNames();
            monitorControl.SetDraggable();
            if (monitorControl.monitor.BIsDeviceOn)
                monitorControl.mmlParent.DeviceClicked();
            else
                AlignModeListControls();
            UpdateImages();

            ShowOptionsForCurrentSelectedOpMode();
            // With more than two monitors, positions are recalculated again around the primary.
            if (2 < monitorModeListArray.Length)
                monitorPositions.Recalculate(MonitorControl.Primary);

            //Updating Bottom Bar on Apply Button
            parent.parent.bInternalUpdate = false;
            // The flag is cleared just before this check, so the apply animation always runs here.
            if (!parent.parent.bInternalUpdate)
                parent.parent.AnimateApply();
        }

        /// <summary>
        /// Returns the control of the last monitor holding the given ordinal, or null when none
        /// does.
        /// </summary>
        MonitorControl MonitorControlWithOrdinal(Imp_Ordinal impOrdinal)
        {
            MonitorControl monitorControl = null;
            var monitors = from monitor in monitorModeListArray
                           where impOrdinal == monitor.MonitorControl.ImpOrdinal
                           select monitor;

            foreach (var monitor in monitors)
            {
                monitorControl = monitor.MonitorControl;
            }

            return monitorControl;
        }
    }

}
