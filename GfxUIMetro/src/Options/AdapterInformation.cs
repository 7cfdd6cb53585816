/*
 * Collects identifying data for up to four display adapters whose hardware ID carries vendor code
 * 8086, storing each field in parallel arrays indexed by match order. The constructor does all the
 * work. It enumerates display devices, parses the VEN_, DEV_ and REV_ parts of each DeviceID, and
 * records the device string and a version string. It reads the current resolution from
 * EnumDisplaySettings. If that call fails and the parent window's m_gfxFunc reports
 * IsATIRendering, it falls back to a CDisplayConfig query. Array slots that are never filled stay
 * null.
 */
using System;
using System.Runtime.InteropServices;
using ServiceLibrary.HelperClasses;
using ServiceLibrary;

namespace GfxUIMetro.Options
{
    public class AdapterInformation
    {
        public MainWindow wndParent;
        public string[] strVendorID;
        public string[] strDeviceID;
        public string[] strHWRevisionID;
        public string[] strAdapterName;
        public string[] strCurrentGraphicsMode;
        public string[] strDriverFiles;
        public string[] strCurrentDriverVersion;
        /// <summary>
        /// Counts matched adapters; the current adapter's slot in every array is this count minus
        /// one.
        /// </summary>
        private int NumIntelAdapters;

        public AdapterInformation(MainWindow optionsWindow)
        {
            // Every array has four slots, and the loop stops once four adapters match.
            this.strVendorID = new string[4];
            this.strDeviceID = new string[4];
            this.strHWRevisionID = new string[4];
            this.strAdapterName = new string[4];
            this.strCurrentGraphicsMode = new string[4];
            this.strDriverFiles = new string[4];
            this.strCurrentDriverVersion = new string[4];

            wndParent = optionsWindow;
            Win32API.DISPLAY_DEVICE ddAdapter;
            ddAdapter = new Win32API.DISPLAY_DEVICE();
            // The Win32 call requires cb to hold the structure size before enumeration; the same
            // structure is reused for each device index.
            ddAdapter.cb = Marshal.SizeOf(ddAdapter);
            for (uint i = 0; NumIntelAdapters < strVendorID.Length && Win32API.EnumDisplayDevices(null, i, ref ddAdapter, 0); i++)
            {
                // We only count Intel adapters.
                string hardwareId = ddAdapter.DeviceID;
                string strValue = null;
                int position = 0;


                // For "PCI\VEN_8086&DEV_1234&REV_05", IndexOf gives 4 and Substring(8, 4) yields
                // "8086", which counts as a match.
                position = hardwareId.IndexOf("VEN_");
                if ((position + 7) <= hardwareId.Length)
                {
                    strValue = hardwareId.Substring(position + 4, 4);
                    if (strValue.Equals("8086"))
                    {
                        // Incremented before the writes below, so the first match fills index 0.
                        this.NumIntelAdapters++;
                        if (position != -1)
                        {
                            strVendorID[NumIntelAdapters - 1] = hardwareId.Substring(position + 4, 4);
                        }
                        position = hardwareId.IndexOf("DEV_");
                        if (position != -1)
                        {
                            strDeviceID[NumIntelAdapters - 1] = hardwareId.Substring(position + 4, 4);
                        }
                        position = hardwareId.IndexOf("REV_");
                        if (position != -1)
                        {
                            // The revision keeps two characters, while vendor and device keep
                            // four; for "REV_05" this stores "05".
                            strHWRevisionID[NumIntelAdapters - 1] = hardwareId.Substring(position + 4, 2);
                        }
                        strAdapterName[NumIntelAdapters - 1] = ddAdapter.DeviceString;
                        // GetFileVersion takes no adapter argument, so every matched adapter
                        // receives the same string, or "Not Available" when it is empty.
                        string strFileVersion = ServiceLibrary.Utils.GetFileVersion();
                        if (!strFileVersion.Equals(string.Empty))
                        {
                            strCurrentDriverVersion[NumIntelAdapters - 1] = strFileVersion;
                        }
                        else
                        {
                            strCurrentDriverVersion[NumIntelAdapters - 1] = "Not Available";
                        }

                        //Get the current mode
                        Win32API.DEVMODE dm;
                        dm = new Win32API.DEVMODE();
                        dm.dmSize = (short)Marshal.SizeOf(dm);
                        string deviceName = ddAdapter.DeviceName;
                        // A mode number of -1 asks Win32 for the current settings; a 1920×1080
                        // mode is stored as "1920 by 1080".
                        if (Win32API.EnumDisplaySettings(deviceName, -1, ref dm))
                        {
                            strCurrentGraphicsMode[NumIntelAdapters - 1] = dm.dmPelsWidth + " by " + dm.dmPelsHeight;
                        }
                        else if (wndParent.m_gfxFunc.IsATIRendering())
                        {
                            // The nth matched adapter reads entry n−1 of DispCfg; if
                            // GetConfiguration returns false, the mode slot stays null.
                            var displayConfig = new CDisplayConfig();
                            var systemConfig = new CSystemConfig();
                            bool returnStat = displayConfig.GetConfiguration(ref systemConfig);
                            if (returnStat == true)
                            {
                                strCurrentGraphicsMode[NumIntelAdapters - 1] =  systemConfig.DispCfg[NumIntelAdapters-1].Resolution.U16HzRes + " by "  + systemConfig.DispCfg[NumIntelAdapters-1].Resolution.U16VtRes;
                            }
                        }
                    }
                }
            }
        }
    }
}
