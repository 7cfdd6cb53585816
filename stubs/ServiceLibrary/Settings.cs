// Stand-in for the graphics driver library's settings and utility classes (ServiceLibrary): driver
// registry values, driver and system information of the fake machine in FakeDriver, and the
// localised strings, which come from the GfxRes string table.
using System;
using System.Globalization;

namespace ServiceLibrary
{
    public enum GRAPHICS_FAMILY
    {
        GRAPHICS_FAMILY_INTEL_EXTREME_G = 1,
        GRAPHICS_FAMILY_INTEL_EXTREME_G_2,
        GRAPHICS_FAMILY_INTEL_GRAPHICS_MEDIA_ACCELERATOR_900,
        GRAPHICS_FAMILY_INTEL_GRAPHICS_MEDIA_ACCELERATOR_3000,
        GRAPHICS_FAMILY_INTEL_GRAPHICS_MEDIA_ACCELERATOR_X3000,
        GRAPHICS_FAMILY_INTEL_GRAPHICS_MEDIA_ACCELERATOR_X3100,
        GRAPHICS_FAMILY_INTEL_GRAPHICS_MEDIA_ACCELERATOR_4500,
        GRAPHICS_FAMILY_INTEL_GRAPHICS_MEDIA_ACCELERATOR_X4500,
        GRAPHICS_FAMILY_INTEL_GRAPHICS_MEDIA_ACCELERATOR_X4500_HD,
        GRAPHICS_FAMILY_INTEL_GMA_3150_G45,
        GRAPHICS_FAMILY_FULL_SUPPORT,
        GRAPHICS_FAMILY_CANTIGA,
        GRAPHICS_FAMILY_BEARLAKE,
        GRAPHICS_FAMILY_COLFAX,
        GRAPHICS_FAMILY_CALPELLA,
        GRAPHICS_FAMILY_PINEVIEW
    }

    public class GRAPHICS_FAMILY_NAME
    {
        public GRAPHICS_FAMILY eFamilyName;
    }

    public class Settings
    {
        /// <summary>Reads a DWORD of the driver's registry; false when the value does not exist.</summary>
        public static bool GetDriverRegDWORD(string name, ref uint value, uint feature)
        {
            uint stored;
            if (!FakeDriver.Registry.TryGetValue(name, out stored))
                return false;
            value = stored;
            return true;
        }

        public static bool GetDisplayDriverInformation(ref GRAPHICS_FAMILY_NAME familyName)
        {
            familyName.eFamilyName = FakeDriver.Family;
            return true;
        }

        public static bool GetBrandNameInfo(ref string boardReport, ref string adapterName)
        {
            boardReport = string.Empty;
            adapterName = "Integrated Graphics Adapter";
            return true;
        }

        /// <summary>Graphics memory in bytes: maximum, minimum and in use.</summary>
        public static bool GetDVMTInfo(ref uint max, ref uint min, ref uint current)
        {
            max = 1024u << 20;
            min = 32u << 20;
            current = 128u << 20;
            return true;
        }

        /// <summary>Video BIOS version.</summary>
        public static bool GetDisplayHWInformation(ref uint major, ref uint minor)
        {
            major = 1;
            minor = 0;
            return true;
        }

        /// <summary>The machine has no static display detection.</summary>
        public static bool GetStaticDetection(ref bool supported)
        {
            supported = false;
            return true;
        }
    }

    public class Utils
    {
        public const int CUI_CONNECTOR_TYPE_VGA = 0x001;
        public const int CUI_CONNECTOR_TYPE_LVDS = 0x002;
        public const int CUI_CONNECTOR_TYPE_DVI = 0x004;
        public const int CUI_CONNECTOR_TYPE_HDMI = 0x008;
        public const int CUI_CONNECTOR_TYPE_SVIDEO = 0x010;
        public const int CUI_CONNECTOR_TYPE_COMPOSITE_VIDEO = 0x020;
        public const int CUI_CONNECTOR_TYPE_COMPONENT_VIDEO = 0x040;
        public const int CUI_CONNECTOR_TYPE_SECAM_VIDEO = 0x080;
        public const int CUI_CONNECTOR_TYPE_DISPLAY_PORT = 0x100;
        public const int CUI_CONNECTOR_TYPE_EMBEDDED_DISPLAY_PORT = 0x200;
        public const int CUI_CONNECTOR_TYPE_MIPI = 0x400;

        public enum CUI_PROFILE_CATEGORY
        {
            PROF_CATEGORY_MEDIA = 1
        }

        public enum CUI_PROFILE_OPS
        {
            PROF_OPS_GET = 1,
            PROF_OPS_SET,
            PROF_OPS_NEW,
            PROF_OPS_RENAME,
            PROF_OPS_DELETE
        }

        public enum CUI_PROFILE_PREFERENCE
        {
            PROF_PREF_GFX_DEF = 1,
            PROF_PREF_USER_DEFINED
        }

        public enum DFP_TYPES
        {
            UNKNOWN,
            DFP_STANDARD_DFP,
            HDMI_DEVICE,
            DISPLAY_LINK_DEVICE
        }

        const string DriverVersion = "1.0.0.1";

        public static bool bShowException;

        /// <summary>The text of the GfxRes string table for key; "" when the table has none.</summary>
        public static string LoadResource(string key)
        {
            return GfxRes.Strings.ResourceManager.GetString(key, CultureInfo.CurrentUICulture) ?? string.Empty;
        }

        /// <summary>True when the driver reports a graphics family this program supports.</summary>
        public static bool DeviceDataFamilyName()
        {
            GRAPHICS_FAMILY_NAME familyName = new GRAPHICS_FAMILY_NAME();
            return Settings.GetDisplayDriverInformation(ref familyName) && Enum.IsDefined(typeof(GRAPHICS_FAMILY), familyName.eFamilyName);
        }

        /// <summary>Whether the machine's maker customised a feature; this machine customises none.</summary>
        public static bool IsFeatureCustomized(string feature)
        {
            uint value = 0;
            return Settings.GetDriverRegDWORD(feature, ref value, (uint)FeatureVal.GfxValMax) && value == 1;
        }

        public static string GetFileVersion()
        {
            return DriverVersion;
        }

        public static bool GetOEMDriverVersion(ref string version)
        {
            version = DriverVersion;
            return true;
        }

        public static string GetDirectXVersion()
        {
            return "DirectX 11";
        }

        public static bool GetProcessorInfo(ref string processor)
        {
            processor = "Dual-core mobile processor";
            return true;
        }

        public static bool GetProcessorSpeed(ref string speed)
        {
            speed = "2.40 GHz";
            return true;
        }

        public static void FormatBytesAsMB(uint bytes, ref string text)
        {
            text = (bytes >> 20).ToString(CultureInfo.InvariantCulture) + " MB";
        }

        // The device masks the information page found; the driver side names no device from them here.
        public static void SetALL_DEV_IDs(uint ids) { }
        public static void SetHDMIIDs(uint ids) { }
        public static void SetUSBIDs(uint ids) { }
        public static void SetDFPIDs(uint ids) { }
    }
}
