// Stand-in for the graphics driver library's power, rotation and hot-key types (ServiceLibrary):
// the built-in panel's CABC power saving, the rotation capabilities of the active displays and the
// hot-key slots, all answered from the fake machine in FakeDriver.
using System;

namespace ServiceLibrary
{
    /// <summary>CABC (content adaptive backlight control) of the built-in panel.</summary>
    public class PowerInfo : ICloneable
    {
        /// <summary>False when no built-in panel is connected.</summary>
        public bool GetCABC(ref bool enabled)
        {
            if (FakeDriver.Find(FakeDriver.Panel) == null)
                return false;
            enabled = FakeDriver.Cabc;
            return true;
        }

        public bool SetCABC(bool enabled)
        {
            if (FakeDriver.Find(FakeDriver.Panel) == null)
                return false;
            FakeDriver.Cabc = enabled;
            return true;
        }

        public object Clone()
        {
            return new PowerInfo();
        }
    }

    public static class CRotationInterface
    {
        public static bool IsSupported()
        {
            CDDCRotationOptions options = new CDDCRotationOptions();
            return GetDDCRotationSettings(ref options) && (options.u32PrimaryRotationCaps | options.u32SecondaryRotationCaps | options.u32ThirdRotationCaps) != 0;
        }

        /// <summary>Rotation bits (1 = 90, 2 = 180, 4 = 270) of the active displays by ordinal.</summary>
        public static bool GetDDCRotationSettings(ref CDDCRotationOptions options)
        {
            uint[] caps = new uint[4];
            foreach (CPathInfo path in FakeDriver.Active.PathInfo)
            {
                FakeDisplay display = FakeDriver.Find(path.TargetDevice.U32DeviceID);
                if (display != null)
                    caps[(int)path.EImpOrdinal - 1] = display.Rotations;
            }
            options.u32PrimaryRotationCaps = caps[0];
            options.u32SecondaryRotationCaps = caps[1];
            options.u32ThirdRotationCaps = caps[2];
            options.u32FourthRotationCaps = caps[3];
            return true;
        }

        public class CDDCRotationOptions
        {
            public uint u32PrimaryRotationCaps;
            public uint u32SecondaryRotationCaps;
            public uint u32ThirdRotationCaps;
            public uint u32FourthRotationCaps;
        }
    }

    /// <summary>Hot-key slots (indexes into the 15 slots of the hot-key settings).</summary>
    public enum HOTKEYS
    {
        ENABLE_MONITOR,
        ENABLE_TV,
        ENABLE_LFP,
        ENABLE_DFP,
        ENABLE_PANELFITTING,
        LAUNCH_UI,
        ROTATE_ZERO,
        ROTATE_90,
        ROTATE_180,
        ROTATE_270,
        LAUNCH_TVWIZARD,
        STATIC_DETECTION,
        S3D
    }

    /// <summary>Data of an SDVO encoder; the machine has none.</summary>
    public class SDVO_ENCODER_DATA
    {
    }
}
