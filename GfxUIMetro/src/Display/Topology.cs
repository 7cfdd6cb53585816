/*
 * Holds the display topology read from the graphics service and a separate, editable copy of it,
 * and turns that copy into a system configuration. UpdateConfigData runs the start-up sequence: it
 * reads the detected-device bitmask, sizes and clears the last-active-device slots, reads the
 * current topology, splits the bitmask into one entry per device, copies the active topology into
 * the selected one, then records which device holds each ordinal. The editing methods change only
 * the selected copy. LastActiveDeviceID is null until InitLastActiveDeviceIDs runs, so the methods
 * that read it depend on that call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ServiceLibrary;

namespace GfxUIMetro.Display
{
    public class Topology
    {
        readonly ValidConfigs validConfigs = new ValidConfigs();
        /// <summary>
        /// Working copy that the editing methods change; it is replaced by a deep copy of
        /// activeTopology in SetSelectedTopologyAsCurrent.
        /// </summary>
        CTopology selectedTopology = new CTopology();
        /// <summary>
        /// Topology as last reported by the service; the edits made here never write into it.
        /// </summary>
        CTopology activeTopology = new CTopology();
        /// <summary>
        /// U32DeviceID is a bitmask with one bit per detected device, not a single ID; 0 means
        /// nothing was detected.
        /// </summary>
        internal CDevice DetectedDevices = new CDevice();
        /// <summary>
        /// One entry per set bit of DetectedDevices, lowest bit first, rebuilt by
        /// UpdateConnectedDeviceList.
        /// </summary>
        private readonly List<CDevice> connectedDeviceList = new List<CDevice>();

        public CTopology SelectedTopology
        {
            get
            {
                return selectedTopology;
            }
        }

        public CTopology ActiveTopology
        {
            get
            {
                return activeTopology;
            }
        }

        /// <summary>
        /// Slot 0 holds the primary, slot 1 the secondary and slot 2 the third device, followed by
        /// earlier devices; 0 marks an empty slot.
        /// </summary>
        private CDevice[] lastActiveDeviceID;

        /// <summary>
        /// Returns the array itself, so callers that write to its elements change this object's
        /// state.
        /// </summary>
        public CDevice[] LastActiveDeviceID
        {
            get
            {
                return lastActiveDeviceID;
            }
        }

        public void InitLastActiveDeviceIDs()
        {
            // The array length follows MainWindow.MaxActiveDevices, so UpdateConfigData sets that
            // value before calling this.
            lastActiveDeviceID = new CDevice[MainWindow.MaxActiveDevices];
            for (int i = 0; i < lastActiveDeviceID.Length; i++)
            {
                lastActiveDeviceID[i] = new CDevice { U32DeviceID = 0 };
            }
        }



        public CSystemConfig GetSelectedSystemConfig()
        {
            // The parameterless overload reads the selectedTopology field; the overload that takes
            // a topology does the same work on any topology passed in.
            CSystemConfig sysconfig = new CSystemConfig { OpMode = { U16NActiveDevices = selectedTopology.OpMode.U16NActiveDevices, ViewType = selectedTopology.OpMode.ViewType } };

            for (int n = 0; n < selectedTopology.OpMode.U16NActiveDevices; n++)
            {
                // Slot n of DispCfg takes the path whose ordinal has the value n + 1, so the
                // output follows ordinal order rather than path order.
                var pathInfo = SelectedTopology.GetPathBasedOnOrdinal((Imp_Ordinal)(n + 1));
                
                sysconfig.DispCfg[n].DisplayDev.U32DeviceID = pathInfo.TargetDevice.U32DeviceID;
                sysconfig.DispCfg[n].DisplayOrientation.Orientation = pathInfo.currentMode.U16Rotation;

                sysconfig.DispCfg[n].Resolution.U16HzRes = pathInfo.currentMode.U16HzRes;
                sysconfig.DispCfg[n].Resolution.U16VtRes = pathInfo.currentMode.U16VtRes;
                sysconfig.DispCfg[n].Resolution.U16RefreshRate = pathInfo.currentMode.U16RefreshRate;

                sysconfig.DispCfg[n].Resolution.BInterlaceFlag = pathInfo.currentMode.BInterlaceFlag;
                // Pixel depth is fixed at 32 for every display and is not read from the mode.
                sysconfig.DispCfg[n].Resolution.U16PixelDepth = 32;


                sysconfig.DispCfg[n].Scaling.u32AspectOption = pathInfo.currentMode.compensationArgs.U16Compensation;

                sysconfig.DispCfg[n].Position.ILeft = pathInfo.Position.ILeft;
                sysconfig.DispCfg[n].Position.IRight = pathInfo.Position.IRight;
                sysconfig.DispCfg[n].Position.ITop = pathInfo.Position.ITop;
                sysconfig.DispCfg[n].Position.IBottom = pathInfo.Position.IBottom;
            }

            return sysconfig;
        }

        /// <summary>
        /// This should get the Platform configuration from the driver
        /// </summary>
        public bool UpdateConfigData()
        {
            CallGfxSrvc callsrvc = new CallGfxSrvc();
            callsrvc.GetAvailableDevicesFromSrvc(ref DetectedDevices); //Get value in DetectedDevices     

            // With no detected devices the method stops before anything else is read, and the
            // existing topology and slots stay unchanged.
            if (0 == DetectedDevices.U32DeviceID)
            {
                return false;
            }

            Utils.Init(DetectedDevices.U32DeviceID);
            MainWindow.MaxActiveDevices = this.validConfigs.MaxActiveDevices();

            // Must come after MaxActiveDevices is updated, because it sizes the slot array from
            // that value.
            InitLastActiveDeviceIDs();

            callsrvc.GetCurrentConfigFromSrvc(ref activeTopology);

            UpdateConnectedDeviceList();
            // Must run before UpdateLastActiveDeviceIDs, which reads ordinals from the selected
            // topology that this replaces.
            SetSelectedTopologyAsCurrent();
            UpdateLastActiveDeviceIDs();
            return true;
        }


        internal void UpdateConnectedDeviceList()
        {
            this.connectedDeviceList.Clear();

            // Tests each bit position in turn; for example, a mask of 0x5 yields two devices, with
            // IDs 0x1 and 0x4.
            for (int i = 0; i < MainWindow.MaxDevicesSupported; i++)
            {
                int deviceId = 1 << i;
                long result = (DetectedDevices.U32DeviceID) & deviceId;
                if (0 != result)
                {
                    CDevice displaydevice = new CDevice { U32DeviceID = (uint)deviceId };
                    this.connectedDeviceList.Add(displaydevice);
                }
            }
        }

        public IEnumerable<CDevice> ConnectedDeviceList
        {
            get
            {
                return this.connectedDeviceList;
            }
        }

        public int NumberOfConnectedDevices
        {
            get
            {
                return this.connectedDeviceList.Count;
            }
        }

        public eViewType CurrentActiveOpMode
        {
            get { return activeTopology.OpMode.ViewType; }
        }


        /// <summary>
        /// Returns the first connected device, in bit order, whose ID matches none of the first
        /// U32NumOfPaths targets, or 0 if every connected device already appears.
        /// </summary>
        public virtual uint FindConnectedDeviceNotIn(CTopology topology)
        {
            uint deviceToAdd = 0;
            foreach (CDevice connectedDevice in this.connectedDeviceList)
            {
                bool alreadyInTheTopology = false;
                for (int i = 0; i < topology.U32NumOfPaths; i++)
                {
                    if (connectedDevice.U32DeviceID == topology.PathInfo[i].TargetDevice.U32DeviceID)
                    {
                        alreadyInTheTopology = true;
                        break;
                    }
                }

                if (false == alreadyInTheTopology)
                {
                    deviceToAdd = connectedDevice.U32DeviceID;
                    break;

                }
            }
            return deviceToAdd;
        }

        /// <summary>
        /// Scans the paths of SelectedTopology and returns the target of the first path marked
        /// inactive, or 0 if there is none.
        /// </summary>
        internal virtual uint FindInactiveDeviceIn(CTopology topology)
        {
            uint targetDeviceId = 0;
            for (int i = 0; i < SelectedTopology.PathInfo.Count; i++)
            {
                if (Imp_Ordinal.IMP_ORDINAL_INACTIVE == SelectedTopology.PathInfo[i].EImpOrdinal)
                {
                    targetDeviceId = SelectedTopology.PathInfo[i].TargetDevice.U32DeviceID;
                    break;
                }
            }
            return targetDeviceId;
        }

        public uint FindNextPrimaryDeviceID()
        {
            // Slot 1 holds the last secondary device; if it is empty, the first inactive device in
            // the selected topology is used instead.
            if (LastActiveDeviceID[1].U32DeviceID == 0)
            {
                return FindInactiveDeviceIn(selectedTopology);
            }

            return LastActiveDeviceID[1].U32DeviceID;
        }

        internal void UpdateLastActiveDeviceIDs()
        {
            uint numActiveDevices = 0;
            uint activeDevicesBitmask = 0;
            // The new values are built in a separate array so that the old slots can still be read
            // while the leftover slots are filled below.
            CDevice[] newLastActiveDeviceId = new CDevice[MainWindow.MaxActiveDevices];
            for (int i = 0; i < lastActiveDeviceID.Length; i++)
            {
                newLastActiveDeviceId[i] = new CDevice { U32DeviceID = 0 };
            }

            int storeIndex;

            storeIndex = SelectedTopology.GetIndexForImpOrdinal(Imp_Ordinal.IMP_ORDINAL_PRIMARY);
            if (-1 != storeIndex)
            {
                newLastActiveDeviceId[0].U32DeviceID = SelectedTopology.PathInfo[storeIndex].TargetDevice.U32DeviceID;
                activeDevicesBitmask |= newLastActiveDeviceId[0].U32DeviceID; 
                
                numActiveDevices++;
            }

            storeIndex = SelectedTopology.GetIndexForImpOrdinal(Imp_Ordinal.IMP_ORDINAL_SECONDARY);
            if (-1 != storeIndex)
            {
                newLastActiveDeviceId[1].U32DeviceID = SelectedTopology.PathInfo[storeIndex].TargetDevice.U32DeviceID;
                activeDevicesBitmask |= newLastActiveDeviceId[1].U32DeviceID; 
                
                numActiveDevices++;
            }

            storeIndex = SelectedTopology.GetIndexForImpOrdinal(Imp_Ordinal.IMP_ORDINAL_THIRD);
            if (-1 != storeIndex)
            {
                newLastActiveDeviceId[2].U32DeviceID = SelectedTopology.PathInfo[storeIndex].TargetDevice.U32DeviceID;
                activeDevicesBitmask |= newLastActiveDeviceId[2].U32DeviceID; 
                ++numActiveDevices;
            }


            // Leftover slots are filled with earlier slot values that share no bit with the
            // current ordinals. For example, with three slots, a primary of 0x2 and old slots
            // [0x1, 0x2, 0x4], the mask is 0x2 and two slots are needed, so the result is [0x2,
            // 0x1, 0x4].
            if (0 < (MainWindow.MaxActiveDevices - numActiveDevices))
            {
                long deviceCountRequired = (MainWindow.MaxActiveDevices - numActiveDevices);

                foreach (CDevice device in LastActiveDeviceID)
                {
                    if (0 == (device.U32DeviceID & activeDevicesBitmask))
                    {
                        // The write position is MaxActiveDevices minus the count still needed, so
                        // filling starts at index numActiveDevices and moves forward.
                        newLastActiveDeviceId[(MainWindow.MaxActiveDevices - deviceCountRequired)].U32DeviceID = device.U32DeviceID;
                        --deviceCountRequired;
                        if (0 == deviceCountRequired)
                        {
                            break;
                        }
                    }
                }
            }

            // Values are copied into the existing CDevice objects, not by swapping the array, so
            // references already handed out see the new IDs.
            for (int i = 0; i < LastActiveDeviceID.Length; i++)
            {
                LastActiveDeviceID[i].U32DeviceID = newLastActiveDeviceId[i].U32DeviceID;
            }
        }


        public int GetNumActiveDevices()
        {
            return SelectedTopology.PathInfo.Count(t => Imp_Ordinal.IMP_ORDINAL_INACTIVE != t.EImpOrdinal);
        }

        public uint ActiveDeviceIDWhenOneActivePathInTopology()
        {
            // Gives the target ID of the primary path, or 0 if no path is primary.
            return SelectedTopology.PathInfo.Where(t => Imp_Ordinal.IMP_ORDINAL_PRIMARY == t.EImpOrdinal).Select(t => t.TargetDevice.U32DeviceID).FirstOrDefault();
        }

        public void UpdateImpOrdinalsInSelectedTopology()
        {
            // Order matters: promoting third to secondary first would let the following step
            // promote that same path again, to primary.
            MakeSecondaryAsPrimary();

            MakeThirdAsSecondary();
        }

        public void MakeThirdAsSecondary()
        {
            foreach (var path in SelectedTopology.PathInfo.Where(t => Imp_Ordinal.IMP_ORDINAL_THIRD == t.EImpOrdinal))
            {
                path.EImpOrdinal = Imp_Ordinal.IMP_ORDINAL_SECONDARY;
            }
        }

        private void MakeSecondaryAsPrimary()
        {
            foreach (var path in SelectedTopology.PathInfo.Where(t => Imp_Ordinal.IMP_ORDINAL_SECONDARY == t.EImpOrdinal))
            {
                path.EImpOrdinal = Imp_Ordinal.IMP_ORDINAL_PRIMARY;
            }
        }


        public void SetAllActiveMonitorTo(ushort x, ushort y, ushort rotation)
        {
            foreach (var pathInfo in SelectedTopology.PathInfo)
            {
                if (Imp_Ordinal.IMP_ORDINAL_INACTIVE != pathInfo.EImpOrdinal)
                {
                    pathInfo.currentMode.U16HzRes = x;
                    pathInfo.currentMode.U16VtRes = y;
                    // When the service reports bIsIDDCRotSupported, rotation changes only if
                    // Utils.IsIndependentRotation returns false for the current and requested
                    // values; otherwise every active path takes the requested rotation.
                    if (activeTopology.bIsIDDCRotSupported)
                    {
                        if (!Utils.IsIndependentRotation(pathInfo.currentMode.U16Rotation, rotation))
                        {
                            pathInfo.currentMode.U16Rotation = rotation;
                        }
                    }
                    else
                    {
                        pathInfo.currentMode.U16Rotation = rotation;
                    }
                }
            }
        }

        public void SetSelectedTopologyAsCurrent()
        {
            // A deep copy keeps edits to the selected topology from reaching activeTopology until
            // a new configuration is read back.
            selectedTopology = CTopology.DeepCopy(activeTopology);
            if (selectedTopology.OpMode.IsClone)
                UpdateSecondaryPositionForClone();
        }

        public CSystemConfig GetSelectedSystemConfig(CTopology selectedTopology)
        {
            CSystemConfig sysconfig = new CSystemConfig { OpMode = { U16NActiveDevices = selectedTopology.OpMode.U16NActiveDevices, ViewType = selectedTopology.OpMode.ViewType } };

            for (int n = 0; n < selectedTopology.OpMode.U16NActiveDevices; n++)
            {
                var pathInfo = selectedTopology.GetPathBasedOnOrdinal((Imp_Ordinal)(n + 1));

                sysconfig.DispCfg[n].DisplayDev.U32DeviceID = pathInfo.TargetDevice.U32DeviceID;
                sysconfig.DispCfg[n].DisplayOrientation.Orientation = pathInfo.currentMode.U16Rotation;

                sysconfig.DispCfg[n].Resolution.U16HzRes = pathInfo.currentMode.U16HzRes;
                sysconfig.DispCfg[n].Resolution.U16VtRes = pathInfo.currentMode.U16VtRes;
                sysconfig.DispCfg[n].Resolution.U16RefreshRate = pathInfo.currentMode.U16RefreshRate;

                sysconfig.DispCfg[n].Resolution.BInterlaceFlag = pathInfo.currentMode.BInterlaceFlag;
                sysconfig.DispCfg[n].Resolution.U16PixelDepth = 32;

                sysconfig.DispCfg[n].Scaling.u32AspectOption = pathInfo.currentMode.compensationArgs.U16Compensation;

                sysconfig.DispCfg[n].Position.ILeft = pathInfo.Position.ILeft;
                sysconfig.DispCfg[n].Position.IRight = pathInfo.Position.IRight;
                sysconfig.DispCfg[n].Position.ITop = pathInfo.Position.ITop;
                sysconfig.DispCfg[n].Position.IBottom = pathInfo.Position.IBottom;
            }

            return sysconfig;
        }

        private void UpdateSecondaryPositionForClone()
        {
            for (int i = 1; i < selectedTopology.PathInfo.Count; i++)
            {
                // Each path is positioned from the one before it, so path 2 is placed next to path
                // 1 after path 1 has moved next to path 0.
                Utils.PositionTargetPathNextToSource(selectedTopology.PathInfo[i], selectedTopology.PathInfo[i - 1]);
            }
        }

        /// <summary>
        /// Asks the service again and compares bitmasks only; DetectedDevices is left as it was, so
        /// a later UpdateConfigData is needed to pick up the change.
        /// </summary>
        public bool IsConnectedDevicesChanged()
        {
            CDevice currentDevices = new CDevice();
            (new CallGfxSrvc()).GetAvailableDevicesFromSrvc(ref currentDevices);

            return (DetectedDevices.U32DeviceID != currentDevices.U32DeviceID);
        }
    }
}
