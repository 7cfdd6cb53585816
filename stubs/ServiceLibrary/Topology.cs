// Stand-in for the graphics driver library's configuration types (ServiceLibrary): operating mode,
// display paths and their modes, the topology of all paths, the system configuration sent to the
// driver, and the list of valid configurations.
using System.Collections.Generic;

namespace ServiceLibrary
{
    /// <summary>View type and number of active displays. One active display counts as single (SPSD).</summary>
    public class COperatingMode
    {
        public eViewType ViewType;
        public ushort U16NActiveDevices;

        public bool IsSPSD
        {
            get { return U16NActiveDevices <= 1 || ViewType == eViewType.PRIMARY_ONLY; }
        }

        public bool IsClone
        {
            get { return !IsSPSD && ViewType == eViewType.DISPLAY_DESKTOP_DDC_CLONE; }
        }

        public bool IsExtended
        {
            get { return !IsSPSD && ViewType == eViewType.DISPLAY_DESKTOP_EXTENDED; }
        }
    }

    /// <summary>Scaling flags: 1 center, 2 full screen, 4 aspect ratio, 8 custom, 0x40 display scaling.</summary>
    public class CompensationArgs
    {
        public ushort U16Compensation;
    }

    /// <summary>A display mode; U16Rotation is 0, 1 (90), 2 (180) or 4 (270).</summary>
    public class CThreePipe_CMode
    {
        public ushort U16HzRes;
        public ushort U16VtRes;
        public ushort U16RefreshRate;
        public ushort U16Rotation;
        public bool BInterlaceFlag;
        public CompensationArgs compensationArgs = new CompensationArgs();
    }

    public class CPosition
    {
        public int ILeft;
        public int ITop;
        public int IRight;
        public int IBottom;
    }

    public class CPathInfo
    {
        public CDevice TargetDevice = new CDevice();
        public Imp_Ordinal EImpOrdinal;
        public ModeInfoType EModeInfoType;
        public CThreePipe_CMode currentMode = new CThreePipe_CMode();
        public CPosition Position = new CPosition();

        // The Current* members are views onto currentMode.
        public ushort CurrentHzRes
        {
            get { return currentMode.U16HzRes; }
            set { currentMode.U16HzRes = value; }
        }

        public ushort CurrentVtRes
        {
            get { return currentMode.U16VtRes; }
            set { currentMode.U16VtRes = value; }
        }

        public ushort CurrentRefreshRate
        {
            get { return currentMode.U16RefreshRate; }
            set { currentMode.U16RefreshRate = value; }
        }

        public bool CurrentInterlacedFlag
        {
            get { return currentMode.BInterlaceFlag; }
            set { currentMode.BInterlaceFlag = value; }
        }

        public ushort CurrentRotation
        {
            get { return currentMode.U16Rotation; }
            set { currentMode.U16Rotation = value; }
        }

        public ushort CurrentCompensation
        {
            get { return currentMode.compensationArgs.U16Compensation; }
            set { currentMode.compensationArgs.U16Compensation = value; }
        }

        internal CPathInfo Copy()
        {
            CPathInfo copy = new CPathInfo { TargetDevice = new CDevice(TargetDevice.U32DeviceID), EImpOrdinal = EImpOrdinal, EModeInfoType = EModeInfoType };
            copy.CurrentHzRes = CurrentHzRes;
            copy.CurrentVtRes = CurrentVtRes;
            copy.CurrentRefreshRate = CurrentRefreshRate;
            copy.CurrentInterlacedFlag = CurrentInterlacedFlag;
            copy.CurrentRotation = CurrentRotation;
            copy.CurrentCompensation = CurrentCompensation;
            copy.Position.ILeft = Position.ILeft;
            copy.Position.ITop = Position.ITop;
            copy.Position.IRight = Position.IRight;
            copy.Position.IBottom = Position.IBottom;
            return copy;
        }
    }

    public class CTopology
    {
        public COperatingMode OpMode = new COperatingMode();
        public List<CPathInfo> PathInfo = new List<CPathInfo>();
        public uint U32NumOfPaths;
        public bool bIsIDDCRotSupported;

        /// <summary>A copy that shares no object with the source.</summary>
        public static CTopology DeepCopy(CTopology source)
        {
            CTopology copy = new CTopology
            {
                OpMode = { ViewType = source.OpMode.ViewType, U16NActiveDevices = source.OpMode.U16NActiveDevices },
                U32NumOfPaths = source.U32NumOfPaths,
                bIsIDDCRotSupported = source.bIsIDDCRotSupported
            };
            foreach (CPathInfo path in source.PathInfo)
                copy.PathInfo.Add(path.Copy());
            return copy;
        }

        /// <summary>Index of the path with this ordinal, or -1.</summary>
        public int GetIndexForImpOrdinal(Imp_Ordinal ordinal)
        {
            return PathInfo.FindIndex(p => p.EImpOrdinal == ordinal);
        }

        public int GetPathIndexBasedOnOrdinal(Imp_Ordinal ordinal)
        {
            return GetIndexForImpOrdinal(ordinal);
        }

        /// <summary>The path with this ordinal, or null.</summary>
        public CPathInfo GetPathBasedOnOrdinal(Imp_Ordinal ordinal)
        {
            return PathInfo.Find(p => p.EImpOrdinal == ordinal);
        }

        /// <summary>Index of the path of this device, or -1.</summary>
        public int FindPathIndex(uint deviceId)
        {
            return PathInfo.FindIndex(p => p.TargetDevice.U32DeviceID == deviceId);
        }

        /// <summary>Device id of the primary path, or 0.</summary>
        public uint GetPrimaryDeviceID()
        {
            CPathInfo primary = GetPathBasedOnOrdinal(Imp_Ordinal.IMP_PRIMARY);
            return primary == null ? 0 : primary.TargetDevice.U32DeviceID;
        }

        /// <summary>Appends n blank inactive paths; U32NumOfPaths is left to the caller.</summary>
        public void addPaths(int n)
        {
            for (int i = 0; i < n; i++)
                PathInfo.Add(new CPathInfo());
        }

        /// <summary>Places the active paths side by side from (0, 0), left to right by ordinal.</summary>
        public void AssignDefaultPositionBasedOnImpOrdinal()
        {
            int left = 0;
            for (Imp_Ordinal ordinal = Imp_Ordinal.IMP_PRIMARY; ordinal <= Imp_Ordinal.IMP_THIRD; ordinal++)
            {
                CPathInfo path = GetPathBasedOnOrdinal(ordinal);
                if (path == null)
                    continue;
                path.Position.ILeft = left;
                path.Position.ITop = 0;
                path.Position.IRight = left + path.currentMode.U16HzRes;
                path.Position.IBottom = path.currentMode.U16VtRes;
                left = path.Position.IRight;
            }
        }
    }

    public class CThreePipe_COptimalMode
    {
        public ushort U16OptimalHzRes;
        public ushort U16OptimalVtRes;
        public ushort U16OptimalRefreshRate;
        public bool BIsInterlaced;
    }

    /// <summary>The configuration sent to and read from the driver: one DispCfg entry per active display.</summary>
    public class CSystemConfig
    {
        public COperatingMode OpMode = new COperatingMode();
        public CDisplayCfg[] DispCfg = new CDisplayCfg[FakeDriver.MaxActiveDevices + 1];

        public CSystemConfig()
        {
            for (int i = 0; i < DispCfg.Length; i++)
                DispCfg[i] = new CDisplayCfg();
        }

        public class CDisplayCfg
        {
            public CDevice DisplayDev = new CDevice();
            public COrientation DisplayOrientation = new COrientation();
            public CResolution Resolution = new CResolution();
            public CScaling Scaling = new CScaling();
            public CPosition Position = new CPosition();
        }

        public class COrientation
        {
            public ushort Orientation;
        }

        public class CResolution
        {
            public ushort U16HzRes;
            public ushort U16VtRes;
            public ushort U16RefreshRate;
            public ushort U16PixelDepth;
            public bool BInterlaceFlag;
        }

        public class CScaling
        {
            public uint u32AspectOption;
        }
    }

    /// <summary>The valid configurations: for each view type, the numbers of displays it can drive.</summary>
    public class CAvailableConfigs
    {
        public List<CAvailableViewType> AvailableViewTypesList = new List<CAvailableViewType>();

        public class CAvailableViewType
        {
            public List<CAvailableView> AvailableViewsList = new List<CAvailableView>();
        }

        public class CAvailableView
        {
            public ushort u16NActiveDevices;
        }
    }
}
