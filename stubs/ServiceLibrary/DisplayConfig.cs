// Stand-in for the graphics driver library's display configuration service (ServiceLibrary):
// connected devices, the active configuration, valid configurations, mode lists and connectors of
// the fake machine in FakeDriver. SetConfiguration changes what GetConfiguration returns.
using System.Collections.Generic;

namespace ServiceLibrary
{
    public class CDisplayConfig
    {
        /// <summary>Bit mask of the connected displays.</summary>
        public bool GetAvailableDevices(ref CDevice devices)
        {
            devices.U32DeviceID = FakeDriver.ConnectedDevices;
            return true;
        }

        public bool GetDisplayDeviceInfo(ref CDeviceInfo info)
        {
            FakeDisplay display = FakeDriver.Find(info.DisplayDev.U32DeviceID);
            if (display == null)
                return false;
            info.bIsHDMIDevice = display.IsHdmi;
            info.bIsDPDevice = display.IsDp;
            info.bIsDisplayLinkDevice = false;
            return true;
        }

        public bool GetConnectorInfo(ref CConnectorInfo connector)
        {
            FakeDisplay display = FakeDriver.Find(connector.DisplayDev.U32DeviceID);
            if (display == null)
                return false;
            connector.u32AttachedConnector = display.Connector;
            return true;
        }

        /// <summary>No display of the machine supports stereo 3D.</summary>
        public bool GetS3DCaps(ref CS3DCaps caps)
        {
            return false;
        }

        /// <summary>
        /// Clone drives 1 to 3 displays (one display is reported as clone), extended 2 to 3, never
        /// more than are connected. Returns the number of views.
        /// </summary>
        public uint GetTotalConfig(ref CAvailableConfigs configs)
        {
            int connected = 0;
            for (uint bit = 1; bit != 0x10000; bit <<= 1)
            {
                if (FakeDriver.Find(bit) != null)
                    connected++;
            }
            int max = System.Math.Min(connected, FakeDriver.MaxActiveDevices);
            uint views = 0;
            configs.AvailableViewTypesList.Clear();
            foreach (eViewType viewType in new[] { eViewType.DISPLAY_DESKTOP_DDC_CLONE, eViewType.DISPLAY_DESKTOP_EXTENDED })
            {
                CAvailableConfigs.CAvailableViewType available = new CAvailableConfigs.CAvailableViewType();
                for (int n = viewType == eViewType.DISPLAY_DESKTOP_EXTENDED ? 2 : 1; n <= max; n++, views++)
                    available.AvailableViewsList.Add(new CAvailableConfigs.CAvailableView { u16NActiveDevices = (ushort)n });
                configs.AvailableViewTypesList.Add(available);
            }
            return views;
        }

        /// <summary>The active paths only, ordered by ordinal.</summary>
        public bool GetConfiguration(ref CTopology topology)
        {
            CTopology active = CTopology.DeepCopy(FakeDriver.Active);
            topology.OpMode.ViewType = active.OpMode.ViewType;
            topology.OpMode.U16NActiveDevices = active.OpMode.U16NActiveDevices;
            topology.PathInfo.Clear();
            topology.PathInfo.AddRange(active.PathInfo);
            topology.U32NumOfPaths = (uint)topology.PathInfo.Count;
            topology.bIsIDDCRotSupported = false;
            return true;
        }

        /// <summary>One DispCfg entry per active display in ordinal order; the rest have device 0.</summary>
        public bool GetConfiguration(ref CSystemConfig config)
        {
            CTopology active = FakeDriver.Active;
            config.OpMode.ViewType = active.OpMode.ViewType;
            config.OpMode.U16NActiveDevices = active.OpMode.U16NActiveDevices;
            for (int i = 0; i < config.DispCfg.Length; i++)
            {
                CSystemConfig.CDisplayCfg cfg = config.DispCfg[i] = new CSystemConfig.CDisplayCfg();
                CPathInfo path = active.GetPathBasedOnOrdinal((Imp_Ordinal)(i + 1));
                if (path == null)
                    continue;
                cfg.DisplayDev.U32DeviceID = path.TargetDevice.U32DeviceID;
                cfg.DisplayOrientation.Orientation = path.CurrentRotation;
                cfg.Resolution.U16HzRes = path.CurrentHzRes;
                cfg.Resolution.U16VtRes = path.CurrentVtRes;
                cfg.Resolution.U16RefreshRate = path.CurrentRefreshRate;
                cfg.Resolution.U16PixelDepth = 32;
                cfg.Resolution.BInterlaceFlag = path.CurrentInterlacedFlag;
                cfg.Scaling.u32AspectOption = path.CurrentCompensation;
                cfg.Position = path.Copy().Position;
            }
            return true;
        }

        /// <summary>
        /// Makes the configuration active. Refused (false) unless it names 1 to 3 different
        /// connected displays in a view that GetTotalConfig offers.
        /// </summary>
        public bool SetConfiguration(CSystemConfig config)
        {
            int n = config.OpMode.U16NActiveDevices;
            bool validView = config.OpMode.ViewType == eViewType.DISPLAY_DESKTOP_DDC_CLONE
                || (config.OpMode.ViewType == eViewType.DISPLAY_DESKTOP_EXTENDED && n >= 2);
            if (!validView || n < 1 || n > FakeDriver.MaxActiveDevices)
                return false;

            CTopology topology = new CTopology { OpMode = { ViewType = config.OpMode.ViewType, U16NActiveDevices = (ushort)n } };
            for (int i = 0; i < n; i++)
            {
                CSystemConfig.CDisplayCfg cfg = config.DispCfg[i];
                uint device = cfg.DisplayDev.U32DeviceID;
                if (FakeDriver.Find(device) == null || topology.FindPathIndex(device) != -1)
                    return false;
                CPathInfo path = new CPathInfo { TargetDevice = new CDevice(device), EImpOrdinal = (Imp_Ordinal)(i + 1) };
                path.CurrentHzRes = cfg.Resolution.U16HzRes;
                path.CurrentVtRes = cfg.Resolution.U16VtRes;
                path.CurrentRefreshRate = cfg.Resolution.U16RefreshRate;
                path.CurrentInterlacedFlag = cfg.Resolution.BInterlaceFlag;
                path.CurrentRotation = cfg.DisplayOrientation.Orientation;
                path.CurrentCompensation = (ushort)cfg.Scaling.u32AspectOption;
                path.Position.ILeft = cfg.Position.ILeft;
                path.Position.ITop = cfg.Position.ITop;
                path.Position.IRight = cfg.Position.IRight;
                path.Position.IBottom = cfg.Position.IBottom;
                topology.PathInfo.Add(path);
            }
            topology.U32NumOfPaths = (uint)n;
            FakeDriver.Active = topology;
            return true;
        }

        /// <summary>
        /// Fills the list with the modes of the topology's SOURCE_MODE path, one entry per
        /// resolution in ascending order with its refresh rates in ModeInfo.
        /// </summary>
        public bool getGraphicsModes(ref CTopology topology, ref CThreePipe_CSortedModeList list)
        {
            CPathInfo source = topology.PathInfo.Find(p => p.EModeInfoType == ModeInfoType.SOURCE_MODE);
            FakeDisplay display = source == null ? null : FakeDriver.Find(source.TargetDevice.U32DeviceID);
            list.SortedModeList.Clear();
            if (display == null)
                return false;

            foreach (FakeMode mode in display.Modes)
            {
                CThreePipe_CSortedMode sorted = list.SortedModeList.Find(s => s.U16HzRes == mode.HzRes && s.U16VtRes == mode.VtRes);
                if (sorted == null)
                {
                    sorted = new CThreePipe_CSortedMode { U16HzRes = mode.HzRes, U16VtRes = mode.VtRes };
                    list.SortedModeList.Add(sorted);
                }
                CThreePipe_CModeInfo info = new CThreePipe_CModeInfo { SupportedRotation = display.Rotations };
                info.SupportedRefreshRate.u16RefreshRate = mode.RefreshRate;
                info.SupportedRefreshRate.IsInterlaced = mode.Interlaced;
                info.SupportedCompensation.U16Compensation = display.Compensation;
                info.PreferredCompensation.U16Compensation = display.PreferredCompensation;
                sorted.ModeInfo.Add(info);
            }
            list.optimalMode.U16OptimalHzRes = display.Optimal.HzRes;
            list.optimalMode.U16OptimalVtRes = display.Optimal.VtRes;
            list.optimalMode.U16OptimalRefreshRate = display.Optimal.RefreshRate;
            list.optimalMode.BIsInterlaced = display.Optimal.Interlaced;
            return true;
        }

        public class CThreePipe_CSortedModeList
        {
            public List<CThreePipe_CSortedMode> SortedModeList = new List<CThreePipe_CSortedMode>();
            public CThreePipe_COptimalMode optimalMode = new CThreePipe_COptimalMode();
        }

        public class CThreePipe_CSortedMode
        {
            public ushort U16HzRes;
            public ushort U16VtRes;
            public List<CThreePipe_CModeInfo> ModeInfo = new List<CThreePipe_CModeInfo>();
        }

        public class CThreePipe_CModeInfo
        {
            public CRefreshRate SupportedRefreshRate = new CRefreshRate();
            public CompensationArgs SupportedCompensation = new CompensationArgs();
            public CompensationArgs PreferredCompensation = new CompensationArgs();
            /// <summary>Rotation bits: 1 (90), 2 (180), 4 (270); 0 (landscape) is always supported.</summary>
            public uint SupportedRotation;
        }

        public class CRefreshRate
        {
            public ushort u16RefreshRate;
            public bool IsInterlaced;
        }

        public class CConnectorInfo
        {
            public CDevice DisplayDev = new CDevice();
            /// <summary>One of the Utils.CUI_CONNECTOR_TYPE_* bits.</summary>
            public uint u32AttachedConnector;
        }

        public class CS3DCaps
        {
            public CDevice DisplayDev = new CDevice();
        }

        public class CEdidModeList
        {
            public List<CEdidMode> Modes = new List<CEdidMode>();
        }

        public class CEdidMode
        {
            public ushort U16HzRes;
            public ushort U16VtRes;
            public float fRefreshRate;
            /// <summary>1 = interlaced.</summary>
            public uint BScanrate;
        }
    }
}
