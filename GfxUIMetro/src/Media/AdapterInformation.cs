/*
 * Gathers per-adapter details for the information panel by walking the display adapters that
 * Windows reports and keeping only those whose VEN_ field in the hardware ID reads 8086. For each
 * match it parses the vendor, device and revision IDs, copies the adapter name, records the driver
 * version, and reads the current resolution. If the current resolution can't be read, it falls
 * back to the graphics service's configuration. All work happens in the constructor, so the public
 * arrays are filled as soon as the object exists.
 */
namespace GfxUIMetro.Media
{
    using System;
    using System.Runtime.InteropServices;
    using GfxRes;
    using Microsoft.Win32;
    using System.Management;
    using ServiceLibrary;
    using ServiceLibrary.HelperClasses;

    /// <summary>
    /// Parallel arrays: index n in every array describes the same matching adapter, in enumeration
    /// order.
    /// </summary>
    public class AdapterInformation
    {
        #region Data
        public string[] strVendorID;
        public string[] strDeviceID;
        public string[] strHWRevisionID;
        public string[] strAdapterName;
        public string[] strCurrentGraphicsMode;
        public string[] strDriverFiles;
        public string[] strCurrentDriverVersion;
        public MainWindow wndParent;

        /// <summary>
        /// Counts matching adapters; the count minus one is the slot the current adapter writes to.
        /// </summary>
        int NumIntelAdapters;

        #endregion Data

        #region Constructor

        public AdapterInformation()
        {
            // Each array has four slots.
            strVendorID = new string[4];
            strDeviceID = new string[4];
            strHWRevisionID = new string[4];
            strAdapterName = new string[4];
            strCurrentGraphicsMode = new string[4];
            strDriverFiles = new string[4];
            strCurrentDriverVersion = new string[4];
            wndParent = (MainWindow)App.Current.MainWindow;
            Win32API.DISPLAY_DEVICE ddDevice = new Win32API.DISPLAY_DEVICE();
            // The structure size has to be set before the first EnumDisplayDevices call;
            // enumeration with a null device walks the adapters until the call returns false or
            // the four slots are filled.
            ddDevice.cb = Marshal.SizeOf(ddDevice);
            for (uint i = 0; NumIntelAdapters < strVendorID.Length && Win32API.EnumDisplayDevices(null, i, ref ddDevice, 0); ++i)
            {
                string DeviceID = ddDevice.DeviceID;
                string ValueString = null;
                int Position = 0;
                Position = DeviceID.IndexOf("VEN_");
                if ((Position + 7) <= DeviceID.Length)
                {
                    // The four characters after VEN_ are taken as the vendor code; for an ID
                    // containing VEN_8086&DEV_ABCD&REV_01, this gives vendor "8086", device "ABCD"
                    // and revision "01".
                    ValueString = DeviceID.Substring(Position + 4, 4);
                    if (ValueString.Equals("8086"))
                    {
                        NumIntelAdapters++;

                        if (-1 != Position)
                        {
                            strVendorID[NumIntelAdapters - 1] = DeviceID.Substring(Position + 4, 4);
                        }

                        Position = DeviceID.IndexOf("DEV_");
                        if (-1 != Position)
                        {
                            strDeviceID[NumIntelAdapters - 1] = DeviceID.Substring(Position + 4, 4);
                        }

                        Position = DeviceID.IndexOf("REV_");
                        if (-1 != Position)
                        {
                            // The revision keeps only two characters, unlike the four of the
                            // vendor and device fields.
                            strHWRevisionID[NumIntelAdapters - 1] = DeviceID.Substring(Position + 4, 2);
                        }

                        strAdapterName[NumIntelAdapters - 1] = ddDevice.DeviceString;

                        string strFileVersion = ServiceLibrary.Utils.GetFileVersion();
                        if (!strFileVersion.Equals(string.Empty))
                        {
                            // An empty version string is recorded as "Not Available" instead.
                            strCurrentDriverVersion[NumIntelAdapters - 1] = strFileVersion;
                        }
                        else
                        {
                            strCurrentDriverVersion[NumIntelAdapters - 1] = "Not Available";
                        }

                        Win32API.DEVMODE dm = new Win32API.DEVMODE();
                        dm.dmSize = (Int16)Marshal.SizeOf(dm);
                        string DevName = ddDevice.DeviceName;
                        // Mode index -1 asks for the current settings, stored as "width by
                        // height", for example "1920 by 1080".
                        if (Win32API.EnumDisplaySettings(DevName, -1, ref dm))
                        {
                            // Get resolution
                            strCurrentGraphicsMode[NumIntelAdapters - 1] = dm.dmPelsWidth + " by " + dm.dmPelsHeight;
                        }
                        //// If EnumDisplaySettings failed because the ATI driver is running...
                        else if (wndParent.m_gfxFunc.IsATIRendering())
                        {
                            CDisplayConfig gfxDispConfig = new CDisplayConfig();
                            CSystemConfig gfxSysConfig = new CSystemConfig();
                            bool bStatus = gfxDispConfig.GetConfiguration(ref gfxSysConfig);
                            if (bStatus)
                            {
                                // The adapter's position among the matching adapters is used as
                                // the index into the service's display configuration list.
                                strCurrentGraphicsMode[NumIntelAdapters - 1] = gfxSysConfig.DispCfg[NumIntelAdapters - 1].Resolution.U16HzRes + " by " + gfxSysConfig.DispCfg[NumIntelAdapters - 1].Resolution.U16VtRes;
                            }

                        }
                    }
                }
            }
        }


        #endregion

    }
}
