// Stand-in for the graphics driver library's device types (ServiceLibrary): device ids, device
// information and EDID data, answered from the fake machine in FakeDriver.
using System;

namespace ServiceLibrary
{
    public enum Imp_Ordinal
    {
        IMP_NONE = 0,
        IMP_ORDINAL_INACTIVE = 0,
        IMP_ORDINAL_INVALID = 0,
        ORDINAL_NOT_DEFINED = 0,
        IMP_PRIMARY = 1,
        IMP_ORDINAL_PRIMARY = 1,
        IMP_ORDINAL_PRIM = 1,
        Imp_1 = 1,
        IMP_SECONDARY = 2,
        IMP_ORDINAL_SECONDARY = 2,
        IMP_ORDINAL_SEC = 2,
        IMP_THIRD = 3,
        IMP_ORDINAL_THIRD = 3
    }

    public enum eViewType
    {
        PRIMARY_ONLY = 1,
        DISPLAY_DESKTOP_DDC_CLONE = 2,
        Clone = DISPLAY_DESKTOP_DDC_CLONE,
        DISPLAY_DESKTOP_EXTENDED = 3,
        Extended = DISPLAY_DESKTOP_EXTENDED
    }

    public enum ModeInfoType
    {
        SOURCE_MODE,
        VIEWPORT_CNL_IGNORE
    }

    public enum FeatureVal
    {
        GfxValMax = 5
    }

    public enum enumrUpdate
    {
        PARAMS_REQUEST = 1
    }

    /// <summary>
    /// A device id: one bit per display, or a mask of several. The kind is given by the bit's
    /// nibble: CRT bits 0-3, TV 4-7, DFP 8-11, LFP 12-15.
    /// </summary>
    public class CDevice : ICloneable
    {
        public uint U32DeviceID;

        public CDevice()
        {
        }

        public CDevice(uint deviceId)
        {
            U32DeviceID = deviceId;
        }

        public bool IsCRT() { return (U32DeviceID & 0x000F) != 0; }
        public bool IsTV() { return (U32DeviceID & 0x00F0) != 0; }
        public bool IsDFP() { return (U32DeviceID & 0x0F00) != 0; }
        public bool IsLFP() { return (U32DeviceID & 0xF000) != 0; }

        public object Clone()
        {
            return new CDevice(U32DeviceID);
        }
    }

    public class CDeviceInfo
    {
        public CDevice DisplayDev = new CDevice();
        public bool bIsDisplayLinkDevice;
        public bool bIsHDMIDevice;
        public bool bIsDPDevice;
    }

    public class CEDID
    {
        /// <summary>Reads the EDID of block.DsiplayDev into the block; false when it is not connected.</summary>
        public bool GetEDIDBlock(ref CEDID_V1_Block block)
        {
            block.display = FakeDriver.Find(block.DsiplayDev.U32DeviceID);
            return block.display != null;
        }

        public class CEDID_V1_Block
        {
            public CDevice DsiplayDev = new CDevice();
            public uint U32EDIDBlock;
            internal FakeDisplay display;

            public bool IsDigitalDisplayType()
            {
                return display != null && !new CDevice(display.Id).IsCRT();
            }

            public string MonitorSerial()
            {
                return display == null ? "" : display.Serial;
            }

            public double GetGamma()
            {
                return display == null ? 0 : 2.2;
            }

            public bool GetDisplaySize(ref double vertical, ref double horizontal)
            {
                if (display == null)
                    return false;
                vertical = display.HeightInches;
                horizontal = display.WidthInches;
                return true;
            }

            /// <summary>DPMS bits: 0x001 standby, 0x010 suspend, 0x100 active off.</summary>
            public uint GetDisplayCapabilities()
            {
                return display == null ? 0 : display.DpmsCaps;
            }

            /// <summary>Fills the list with the EDID modes of the device and returns their count.</summary>
            public uint GetEDIDModes(ref CDisplayConfig.CEdidModeList list, uint deviceId)
            {
                FakeDisplay edidDisplay = FakeDriver.Find(deviceId);
                list.Modes.Clear();
                if (edidDisplay != null)
                {
                    foreach (FakeMode mode in edidDisplay.Modes)
                        list.Modes.Add(new CDisplayConfig.CEdidMode { U16HzRes = mode.HzRes, U16VtRes = mode.VtRes, fRefreshRate = mode.RefreshRate, BScanrate = mode.Interlaced ? 1u : 0u });
                }
                return (uint)list.Modes.Count;
            }

            /// <summary>The EDID product name; "" when the EDID has none.</summary>
            public string MonitorName()
            {
                return display == null ? "" : display.ProductName;
            }

            /// <summary>The EDID product name; " " when the EDID has none.</summary>
            public string GetName()
            {
                string name = MonitorName();
                return name.Length == 0 ? " " : name;
            }
        }
    }
}
