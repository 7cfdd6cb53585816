// Stand-in for the graphics driver that ServiceLibrary talks to: one small machine kept in memory.
// It has a built-in panel (0x1000), an HDMI monitor (0x0100) and a DisplayPort monitor (0x0200), at
// most three active at once; at start the panel (primary) and the HDMI monitor form an extended
// desktop and the DisplayPort monitor is connected but off. Every ServiceLibrary class reads and
// writes this state, so what one call sets the next call reads back. Reset() restores the start
// state (for tests).
using System.Collections.Generic;

namespace ServiceLibrary
{
    public static class FakeDriver
    {
        public const uint Panel = 0x1000;
        public const uint HdmiMonitor = 0x0100;
        public const uint DpMonitor = 0x0200;
        internal const int MaxActiveDevices = 3;

        /// <summary>Bit mask of the connected displays (CRT bits 0-3, TV 4-7, DFP 8-11, LFP 12-15).</summary>
        internal static uint ConnectedDevices;
        /// <summary>The driver's registry values read by Settings.GetDriverRegDWORD.</summary>
        internal static readonly Dictionary<string, uint> Registry = new Dictionary<string, uint>();

        internal static readonly List<FakeDisplay> Displays = new List<FakeDisplay>();
        internal static CTopology Active;
        internal static bool Cabc;
        internal static GRAPHICS_FAMILY Family;
        internal static SrvMediaData Media;
        internal static readonly string[] SystemProfileNames = { "Brighten Movie", "Darken Movie", "Default Profile", "Vivid Colors" };
        internal static readonly List<string> UserProfileNames = new List<string>();
        internal static readonly Dictionary<string, SrvMediaData> Profiles = new Dictionary<string, SrvMediaData>();

        static FakeDriver()
        {
            Reset();
        }

        public static void Reset()
        {
            ConnectedDevices = Panel | HdmiMonitor | DpMonitor;
            Registry.Clear();
            Registry["AddPowerPage"] = 1;
            Family = GRAPHICS_FAMILY.GRAPHICS_FAMILY_CALPELLA;
            Cabc = true;

            Displays.Clear();
            Displays.Add(new FakeDisplay(Panel, "", "", 7.6, 13.5, 0x000, Utils.CUI_CONNECTOR_TYPE_EMBEDDED_DISPLAY_PORT, 0x47, 0x40,
                new FakeMode(1920, 1080, 60, false), "800x600@60 1024x768@60 1280x720@60 1366x768@60 1600x900@60 1920x1080@60 1920x1080@40"));
            Displays.Add(new FakeDisplay(HdmiMonitor, "Monitor A", "MA0001", 11.8, 20.9, 0x111, Utils.CUI_CONNECTOR_TYPE_HDMI, 0x07, 0x04,
                new FakeMode(1920, 1080, 60, false), "800x600@60 1024x768@60 1280x720@60 1280x720@50 1920x1080@60 1920x1080@50 1920x1080@30 1920x1080@60i") { IsHdmi = true });
            Displays.Add(new FakeDisplay(DpMonitor, "Monitor B", "MB0001", 13.2, 23.5, 0x111, Utils.CUI_CONNECTOR_TYPE_DISPLAY_PORT, 0x07, 0x04,
                new FakeMode(2560, 1440, 60, false), "1024x768@60 1280x720@60 1920x1080@60 2560x1440@60") { IsDp = true });

            Active = new CTopology { OpMode = { ViewType = eViewType.DISPLAY_DESKTOP_EXTENDED, U16NActiveDevices = 2 } };
            Active.PathInfo.Add(NewPath(Displays[0], Imp_Ordinal.IMP_PRIMARY, 0));
            Active.PathInfo.Add(NewPath(Displays[1], Imp_Ordinal.IMP_SECONDARY, 1920));
            Active.U32NumOfPaths = 2;

            Media = new SrvMediaData();
            UserProfileNames.Clear();
            Profiles.Clear();
            foreach (string name in SystemProfileNames)
            {
                SrvMediaData preset = new SrvMediaData();
                preset.cColor.cbVideoColor.bEnabled = true;
                if (name == "Brighten Movie")
                    preset.cColor.sdBrightness.fValue = 20;
                else if (name == "Darken Movie")
                    preset.cColor.sdBrightness.fValue = -20;
                else if (name == "Vivid Colors")
                {
                    preset.cColor.sdContrast.fValue = 1.2;
                    preset.cColor.sdSaturation.fValue = 1.5;
                }
                Profiles[name] = preset;
            }
        }

        /// <summary>A path showing the display at its optimal mode and preferred scaling.</summary>
        static CPathInfo NewPath(FakeDisplay display, Imp_Ordinal ordinal, int left)
        {
            FakeMode mode = display.Optimal;
            CPathInfo path = new CPathInfo { TargetDevice = new CDevice(display.Id), EImpOrdinal = ordinal };
            path.CurrentHzRes = mode.HzRes;
            path.CurrentVtRes = mode.VtRes;
            path.CurrentRefreshRate = mode.RefreshRate;
            path.CurrentInterlacedFlag = mode.Interlaced;
            path.CurrentCompensation = display.PreferredCompensation;
            path.Position.ILeft = left;
            path.Position.IRight = left + mode.HzRes;
            path.Position.IBottom = mode.VtRes;
            return path;
        }

        /// <summary>The connected display with this single-bit id, or null.</summary>
        internal static FakeDisplay Find(uint device)
        {
            if ((ConnectedDevices & device) == 0)
                return null;
            return Displays.Find(d => d.Id == device);
        }
    }

    internal struct FakeMode
    {
        internal ushort HzRes, VtRes, RefreshRate;
        internal bool Interlaced;

        internal FakeMode(ushort hzRes, ushort vtRes, ushort refreshRate, bool interlaced)
        {
            HzRes = hzRes;
            VtRes = vtRes;
            RefreshRate = refreshRate;
            Interlaced = interlaced;
        }
    }

    /// <summary>One display of the fake machine: its EDID data, mode table and colour state.</summary>
    internal sealed class FakeDisplay
    {
        internal readonly uint Id;
        internal readonly string ProductName, Serial;
        internal readonly double HeightInches, WidthInches;
        internal readonly uint DpmsCaps, Connector;
        internal readonly ushort Compensation, PreferredCompensation;
        internal readonly uint Rotations = 0x7;
        internal readonly FakeMode Optimal;
        internal readonly List<FakeMode> Modes = new List<FakeMode>();
        internal bool IsHdmi, IsDp;
        internal readonly int[] Gamma = { 100, 100, 100 };
        internal readonly int[] Brightness = { 0, 0, 0 };
        internal readonly int[] Contrast = { 50, 50, 50 };

        /// <param name="modes">"WxH@R" entries, "i" after the rate for interlaced, ascending.</param>
        internal FakeDisplay(uint id, string productName, string serial, double heightInches, double widthInches, uint dpmsCaps,
            int connector, ushort compensation, ushort preferredCompensation, FakeMode optimal, string modes)
        {
            Id = id;
            ProductName = productName;
            Serial = serial;
            HeightInches = heightInches;
            WidthInches = widthInches;
            DpmsCaps = dpmsCaps;
            Connector = (uint)connector;
            Compensation = compensation;
            PreferredCompensation = preferredCompensation;
            Optimal = optimal;
            foreach (string mode in modes.Split(' '))
            {
                string[] parts = mode.Split('x', '@');
                bool interlaced = parts[2].EndsWith("i");
                Modes.Add(new FakeMode(ushort.Parse(parts[0]), ushort.Parse(parts[1]), ushort.Parse(parts[2].TrimEnd('i')), interlaced));
            }
        }
    }
}
