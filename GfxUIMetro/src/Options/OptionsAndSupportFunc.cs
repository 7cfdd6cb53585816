/*
 * Builds a display and system report into a CInformation object, and loads or saves hotkey
 * assignments for a HotKeySettings object. callServiceLayer checks the runtime type of the object
 * it is given and sends it to the matching service method, which changes the object in place. Each
 * service path acts only when a request code in IsServiceReq asks for it, and sets that code back
 * to 0 when done. The information path probes 16 device bits for EDID data and fills matching
 * DisplayInfo (screen text) and ReportInfo (report text) entries. It then adds adapter, driver,
 * OS, memory, processor and VBIOS fields. The hotkey path either writes changed assignments to the
 * registry and notifies a helper window, or reads assignments back, using the hkeySettings held in
 * m_builder across calls.
 */
using System;
using System.Management;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using ServiceLibrary;
using ServiceLibrary.HelperClasses;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Globalization;

namespace GfxUIMetro.Options
{
    ///***************************************************
    ///<remarks>
    ///Class which deals with the  InformationSupport section,hotkeys section 
    ///</remarks>
    ///***************************************************
    public class OptionsAndSupportFunc
    {
        /// <summary>
        /// Number of device-ID bits probed in the scan: bit i gives the mask 1 &lt;&lt; i, so the
        /// masks run from 0x1 to 0x8000.
        /// </summary>
        private const int MAX_DISPLAYS = 16;
        /// <summary>
        /// Every hotkey loop walks indexes 0 to 14, so the HotKeys array and the HotKeyStringName
        /// and HotKeyActionID lookups must cover at least 15 entries.
        /// </summary>
        private const uint HOTKEY_COUNT = 15;
        /// <summary>
        /// Base of the private window-message range; the hotkey helper is sent messages as fixed
        /// offsets from this value.
        /// </summary>
        private const int WM_USER = 0x0400;

        //Builder object is used for maintaining the Back up data
        //while "Apply Button" is pressed,it will going to set the 
        //corresponding data in Driver or system with respect Backup data.
        public Builder m_builder;
        /// <summary>
        /// Passed to AdapterInformation each time the information report is rebuilt.
        /// </summary>
        private MainWindow wndParent;
        /// <summary>
        /// While true, callServiceLayer returns its argument without servicing it; it starts false.
        /// </summary>
        private bool bApplyInProgress = false;
        public CBackUpDisplayData BackUpDisplayData = new CBackUpDisplayData();

        /// <summary>
        /// Stores the window for later AdapterInformation construction and creates the Builder
        /// whose hkeySettings carries hotkey state between ServiceHotkeys calls.
        /// </summary>
        public OptionsAndSupportFunc(MainWindow optionsWindow)
        {
            new Builder();
            m_builder = new Builder();
            wndParent = optionsWindow;

        }
        /// <summary>
        /// Method for BackUp Configuration
        /// </summary>
        /// <returns>Boolean Value</returns>
        public Boolean BackUpConfig()
        {
            // Does no work, so callers always receive true.
            return true;
        }

        /// <summary>
        /// Returns true only when the driver DWORD SGHide3DandMediaTabs exists and holds 1. A
        /// missing key, any other value, or an exception from the lookup all give false.
        /// </summary>
        public bool IsATIRendering()
        {
            bool bHide = false;
            try
            {
                uint reg = 0;//dummy flag to check reg key exists or not
                bool getKeyExist = Settings.GetDriverRegDWORD("SGHide3DandMediaTabs", ref reg, (uint)FeatureVal.GfxValMax);
                // Both conditions are needed because reg keeps its initial 0 when the key is
                // absent, and 0 already fails the value test.
                if (true == getKeyExist && 1 == reg)
                {
                    bHide = true;
                }
            }
            catch (Exception)
            {
                //Do Nothing
            }

            return bHide;
        }

        #region "Method for Call ServiceLayer based on object type"
        /// <summary>
        /// Method for Call ServiceLayer based on object type
        /// </summary>
        /// <param name="aService"></param>
        /// <returns>object</returns>
        public object callServiceLayer(ref object aService)
        {
            // Skips all servicing and hands back the same object unchanged.
            if (bApplyInProgress)
            {
                return aService;
            }
            // The object is changed in place through the ref parameter, and the same reference is
            // returned. An object of any other type passes through untouched.
            if (aService is CInformation) ServiceInformation(ref aService);
            if (aService is HotKeySettings) ServiceHotkeys(ref aService);
            return aService;
        }
        #endregion

        #region "Information Section"
        /// <summary>
        /// This Method is for Updating the Information Section
        /// </summary>
        /// <param name="aService"></param>
        private void ServiceInformation(ref object aService)
        {
            // This cast cannot fail here, because the only caller runs this method after an is
            // CInformation check.
            CInformation information = (CInformation)aService;
            CDevice availableDevices = new CDevice();
            CSystemConfig systemcfg = new CSystemConfig();
            CDeviceInfo deviceInfo = new CDeviceInfo();
            // Receives the device bitmask of every available display, and is later handed
            // unchanged to Utils.SetALL_DEV_IDs.
            uint allDevID;
            // These three hold the most recent device bit classified as DisplayPort, HDMI or DVI.
            // They start at 0, so the Utils setters receive 0 for a kind not yet seen.
            uint usbid = 0;
            uint hdmiid = 0;
            uint dfpid = 0;
            // One connector object is reused for every device; only its DisplayDev ID is reset
            // before each query.
            CDisplayConfig.CConnectorInfo connector = new CDisplayConfig.CConnectorInfo(); 
            try
            {
                // Loaded once per call. The plain key is used for on-screen text and the Report
                // key for report text, and this split is kept for every field below.
                string strNotAvailable = Utils.LoadResource("NotAvailable");
                string strReportNotAvailable = Utils.LoadResource("ReportNotAvailable");
                // Holds the single-bit device mask of the current loop step.
                int deviceBit = 1;



                // Zeroed before the request check, so even a call with no request leaves nDisplays
                // at 0. During the scan it counts successful EDID reads and is also the index of
                // the next free slot.
                information.nDisplays = 0;

                // Runs the whole report only for request code 1. The code is cleared at the end of
                // the report, so a repeat call has to set it again.
                if (1 == information.IsServiceReq)
                {
                    //-----------------
                    // Get Various Information related to Display
                    //-----------------

                    bool gotAvailableDevices = information.dispInfo.GetAvailableDevices(ref availableDevices);

                    allDevID = availableDevices.U32DeviceID;

                    // The system configuration supplies DispCfg[0] and DispCfg[1], whose device
                    // IDs decide which displays are marked active.
                    bool getConfiguration = information.dispInfo.GetConfiguration(ref systemcfg);

                    // If either query fails, the per-display scan is skipped and nDisplays stays
                    // 0. The adapter, OS, memory and BIOS sections after the scan still run.
                    if (gotAvailableDevices && getConfiguration)
                    {
                    for (int i = 0; i < MAX_DISPLAYS; i++)
                    {
                        // Example: at i = 3 deviceBit becomes 8. With an available mask of 0x0B (bits
                        // 0, 1 and 3) the test below passes, while i = 2 (mask 4) is skipped.
                        deviceBit = (1 << i);

                        if (0 != (availableDevices.U32DeviceID & deviceBit))
                        {
                            // EdidData is shared by all devices. Its device ID is set and its
                            // block index reset to 0 before each read, so the data from the
                            // previous device is overwritten.
                            information.EdidData.DsiplayDev.U32DeviceID = (uint)deviceBit;
                            information.EdidData.U32EDIDBlock = 0;

                            bool getEDIDBlock = information.EdidInfo.GetEDIDBlock(ref information.EdidData);

                            if (getEDIDBlock)
                            {
                                // DisplayInfo and ReportInfo are parallel arrays indexed by
                                // nDisplays. nDisplays grows at most once per bit, so the index
                                // never passes 15.
                                information.DisplayInfo[information.nDisplays].i32Device = deviceBit;
                                information.ReportInfo[information.nDisplays].i32Device = deviceBit;

                                // A display is active when its bit equals the device ID of either
                                // of the first two configuration entries. For example, deviceBit 2
                                // with DispCfg[1] holding device 2 marks it active.
                                if (deviceBit == systemcfg.DispCfg[0].DisplayDev.U32DeviceID || deviceBit == systemcfg.DispCfg[1].DisplayDev.U32DeviceID)
                                {
                                    information.ReportInfo[information.nDisplays].bActive = true;
                                }
                                else
                                {
                                    information.ReportInfo[information.nDisplays].bActive = false;
                                }

                                // Used here only for the DFP test that sets eDFPDevType; the
                                // device is classified again further down for the device-type
                                // text.
                                CDevice dev = new CDevice((uint)deviceBit);

                                if (dev.IsDFP())
                                {
                                    deviceInfo.DisplayDev.U32DeviceID = (uint)deviceBit;
                                    bool getDisplayDeviceInfo = information.dispInfo.GetDisplayDeviceInfo(ref deviceInfo);
                                    // Standard DFP is the default and changes only if the
                                    // device-info query succeeds. bIsDisplayLinkDevice is checked
                                    // before bIsHDMIDevice, so a device with both flags set gets
                                    // DISPLAY_LINK_DEVICE.
                                    information.ReportInfo[information.nDisplays].eDFPDevType = Utils.DFP_TYPES.DFP_STANDARD_DFP;
                                    if (getDisplayDeviceInfo)
                                    {
                                        if (deviceInfo.bIsDisplayLinkDevice)
                                        {
                                            information.ReportInfo[information.nDisplays].eDFPDevType = Utils.DFP_TYPES.DISPLAY_LINK_DEVICE;
                                        }

                                        else if (deviceInfo.bIsHDMIDevice)
                                        {
                                            information.ReportInfo[information.nDisplays].eDFPDevType = Utils.DFP_TYPES.HDMI_DEVICE;
                                        }
                                    }
                                }
                                else
                                {
                                    // Every device that is not a DFP is reported as UNKNOWN,
                                    // whatever its other kind.
                                    information.ReportInfo[information.nDisplays].eDFPDevType = Utils.DFP_TYPES.UNKNOWN;
                                }

                                // The digital or analog choice comes from the EDID data just read,
                                // not from the device bit.
                                if (information.EdidData.IsDigitalDisplayType())
                                {
                                    information.ReportInfo[information.nDisplays].strDisplayType = Utils.LoadResource("ReportDigital");
                                    information.DisplayInfo[information.nDisplays].strDisplayType = Utils.LoadResource("Digital");
                                }
                                else
                                {
                                    information.ReportInfo[information.nDisplays].strDisplayType = Utils.LoadResource("ReportAnalog");
                                    information.DisplayInfo[information.nDisplays].strDisplayType = Utils.LoadResource("Analog");
                                }


                                //nDisplays field in information comtains the number of displays connected
                                string serial = information.EdidData.MonitorSerial();
                                information.DisplayInfo[information.nDisplays].strSerialNumber = serial;
                                information.ReportInfo[information.nDisplays].strSerialNumber = serial;

                                // DDC2 is always shown as supported for any device whose EDID
                                // block was read.
                                information.DisplayInfo[information.nDisplays].strIsDDC2Supported = Utils.LoadResource("Supported");

                                information.ReportInfo[information.nDisplays].strIsDDC2Supported = Utils.LoadResource("ReportSupported");

                                double gamma = information.EdidData.GetGamma();

                                // Gamma uses a culture built from the system default language ID
                                // for both screen and report, so the decimal separator follows the
                                // OS locale: 2.2 appears as "2,2" under a comma-decimal culture.
                                short LangID = Win32API.GetSystemDefaultLangID();
                                // Building a CultureInfo from an unsupported language ID throws,
                                // and the outer catch then drops the rest of the report.
                                CultureInfo ci = new CultureInfo(LangID);

                                information.DisplayInfo[information.nDisplays].strGamma = gamma.ToString(ci);
                                information.ReportInfo[information.nDisplays].strGamma = gamma.ToString(ci); ;

                                // Preset before the connector query; the text chosen by the query
                                // then replaces this value.
                                information.ReportInfo[information.nDisplays].strConnectorInfo = strReportNotAvailable;
                                information.DisplayInfo[information.nDisplays].strConnectorInfo = strNotAvailable;
                                // The connector query is keyed by the same single-bit device ID.
                                connector.DisplayDev.U32DeviceID = (uint)deviceBit;
                                bool connect = information.dispInfo.GetConnectorInfo(ref connector);
                                string ConnectorString = "";
                                string ReportConnString = "";
                                if (connect)
                                {
                                    // Connector bits are tested in a fixed order and the first
                                    // match wins, so a mask with both the VGA and HDMI bits
                                    // reports VGA.
                                    if ((connector.u32AttachedConnector & (uint)Utils.CUI_CONNECTOR_TYPE_VGA) != 0)
                                    {
                                        ConnectorString = Utils.LoadResource("ConnectorVGA");
                                        ReportConnString = Utils.LoadResource("ReportConnectorVGA");
                                    }
                                    else if ((connector.u32AttachedConnector & (uint)Utils.CUI_CONNECTOR_TYPE_LVDS) != 0)
                                    {
                                        ConnectorString = Utils.LoadResource("ConnectorLVDS");
                                        ReportConnString = Utils.LoadResource("ReportConnectorLVDS");
                                    }
                                    else if ((connector.u32AttachedConnector & (uint)Utils.CUI_CONNECTOR_TYPE_DVI) != 0)
                                    {
                                        ConnectorString = Utils.LoadResource("ConnectorDVI");
                                        ReportConnString = Utils.LoadResource("ReportConnectorDVI");
                                    }
                                    else if ((connector.u32AttachedConnector & (uint)Utils.CUI_CONNECTOR_TYPE_HDMI) != 0)
                                    {
                                        ConnectorString = Utils.LoadResource("ConnectorHDMI");
                                        ReportConnString = Utils.LoadResource("ReportConnectorHDMI");
                                    }
                                    else if ((connector.u32AttachedConnector & (uint)Utils.CUI_CONNECTOR_TYPE_MIPI) != 0)
                                    {
                                        ConnectorString = Utils.LoadResource("ConnectorMIPI");
                                        ReportConnString = Utils.LoadResource("ReportConnectorMIPI");
                                    }
                                    else if ((connector.u32AttachedConnector & (uint)Utils.CUI_CONNECTOR_TYPE_SVIDEO) != 0)
                                    {
                                        ConnectorString = Utils.LoadResource("ConnectorSVideo");
                                        ReportConnString = Utils.LoadResource("ReportConnectorSVideo");
                                    }
                                    else if ((connector.u32AttachedConnector & (uint)Utils.CUI_CONNECTOR_TYPE_COMPOSITE_VIDEO) != 0)
                                    {
                                        ConnectorString = Utils.LoadResource("ConnectorComposite");
                                        ReportConnString = Utils.LoadResource("ReportConnectorComposite");
                                    }
                                    else if ((connector.u32AttachedConnector & (uint)Utils.CUI_CONNECTOR_TYPE_COMPONENT_VIDEO) != 0)
                                    {
                                        ConnectorString = Utils.LoadResource("ConnectorComponent");
                                        ReportConnString = Utils.LoadResource("ReportConnectorComponent");
                                    }
                                    else if ((connector.u32AttachedConnector & (uint)Utils.CUI_CONNECTOR_TYPE_SECAM_VIDEO) != 0)
                                    {
                                        ConnectorString = Utils.LoadResource("ConnectorSecam");
                                        ReportConnString = Utils.LoadResource("ReportConnectorSecam");
                                    }
                                    else if ((connector.u32AttachedConnector & (uint)Utils.CUI_CONNECTOR_TYPE_DISPLAY_PORT) != 0)
                                    {
                                        ConnectorString = Utils.LoadResource("ConnectorDisplayPort");
                                        ReportConnString = Utils.LoadResource("ReportConnectorDisplayPort");
                                    }
                                    else if ((connector.u32AttachedConnector & (uint)Utils.CUI_CONNECTOR_TYPE_EMBEDDED_DISPLAY_PORT) != 0)
                                    {
                                        ConnectorString = Utils.LoadResource("ConnectorEmbeddedDisplayPort");
                                        ReportConnString = Utils.LoadResource("ReportConnectorEmbeddedDisplayPort");
                                    }

                                }
                                else
                                {
                                    // A failed connector query gives the Unknown text for both
                                    // screen and report.
                                    ConnectorString = Utils.LoadResource("Unknown");
                                    ReportConnString = Utils.LoadResource("ReportUnknown");
                                }
                                // If the query succeeds but no listed connector bit is set, both
                                // strings stay empty and empty text is stored for this display.
                                if (!ConnectorString.Equals(null))
                                {
                                    information.ReportInfo[information.nDisplays].strConnectorInfo = ReportConnString;
                                    information.DisplayInfo[information.nDisplays].strConnectorInfo = ConnectorString;
                                }

                                // A second classification chooses the device-type text. Its order
                                // is DFP, then LFP, then CRT, then TV, and a device matching none
                                // keeps the Unknown text.
                                CDevice cDev = new CDevice((uint)deviceBit);
                                string deviceType = Utils.LoadResource("Unknown");
                                string reportDeviceType = Utils.LoadResource("ReportUnknown");
                                if (cDev.IsDFP())
                                {
                                    deviceInfo.DisplayDev.U32DeviceID = (uint)deviceBit;
                                    // The device-info query is repeated for the same device,
                                    // because deviceInfo may have been left from another device.
                                    bool getDfpDeviceInfo = information.dispInfo.GetDisplayDeviceInfo(ref deviceInfo);
                                    if (getDfpDeviceInfo)
                                    {
                                        // A DFP is labelled HDMI or DVI from bIsHDMIDevice.
                                        // bIsDPDevice is then checked, and if set it replaces that
                                        // label with the DisplayPort text and records the bit in
                                        // usbid. A device with both flags therefore has its bit
                                        // stored in hdmiid or dfpid and also in usbid.
                                        if (deviceInfo.bIsHDMIDevice)
                                        {
                                            deviceType = Utils.LoadResource("DeviceHDMI");
                                            reportDeviceType = Utils.LoadResource("ReportDeviceHDMI");
                                            hdmiid = (uint)deviceBit;
                                        }
                                        else
                                        {
                                            deviceType = Utils.LoadResource("DeviceDVI");
                                            reportDeviceType = Utils.LoadResource("ReportDeviceDVI");
                                            dfpid = (uint)deviceBit;
                                        }

                                        if (deviceInfo.bIsDPDevice)
                                        {
                                            deviceType = Utils.LoadResource("ConnectorDisplayPort");
                                            reportDeviceType = Utils.LoadResource("ReportConnectorDisplayPort");
                                            usbid = (uint)deviceBit;
                                        }
                                    }

                                    // The Utils setters run after every DFP device, so they end up
                                    // holding the last HDMI, DVI or DisplayPort bit seen. They are
                                    // never called when no DFP device is present.
                                    Utils.SetALL_DEV_IDs(allDevID);
                                    Utils.SetHDMIIDs(hdmiid);
                                    Utils.SetUSBIDs(usbid);
                                    Utils.SetDFPIDs(dfpid);
                                }
                                else if (cDev.IsLFP())
                                {
                                    deviceType = Utils.LoadResource("DeviceLFP");
                                    reportDeviceType = Utils.LoadResource("ReportDeviceLFP");
                                }
                                else if (cDev.IsCRT())
                                {
                                    deviceType = Utils.LoadResource("DeviceCRT");
                                    reportDeviceType = Utils.LoadResource("ReportDeviceCRT");
                                }
                                else if (cDev.IsTV())
                                {
                                    deviceType = Utils.LoadResource("DeviceTV");
                                    reportDeviceType = Utils.LoadResource("ReportDeviceTV");
                                }

                                if (!deviceType.Equals(null))
                                {
                                    information.ReportInfo[information.nDisplays].strDeviceType = reportDeviceType;
                                    information.DisplayInfo[information.nDisplays].strDeviceType = deviceType;
                                }

                                // Both sizes start at 0, and a zero in either one counts as no
                                // size.
                                double dHorz = 0;
                                double dVert = 0;
                                bool getDisplaySize = false;

                                // The vertical size is the first argument and the horizontal size
                                // the second.
                                getDisplaySize = information.EdidData.GetDisplaySize(ref dVert, ref dHorz);

                                if (getDisplaySize && dHorz != 0 && dVert != 0)
                                {
                                    // The report uses the invariant culture and the screen uses
                                    // the OS-language culture ci. For example, 13.3 appears as
                                    // "13.3" in the report and "13,3" on screen under a
                                    // comma-decimal culture, each inserted into its inch format
                                    // resource.
                                    information.ReportInfo[information.nDisplays].strHorSize = String.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                Utils.LoadResource("ReportInfoInches"), dHorz);
                                    information.DisplayInfo[information.nDisplays].strHorSize = String.Format(ci,
                                                Utils.LoadResource("DisplayInfoInches"), dHorz);

                                    information.ReportInfo[information.nDisplays].strVerSize = String.Format(System.Globalization.CultureInfo.InvariantCulture,
                                            Utils.LoadResource("ReportInfoInches"), dVert);

                                    information.DisplayInfo[information.nDisplays].strVerSize = String.Format(ci,
                                                Utils.LoadResource("DisplayInfoInches"), dVert);
                                }
                                else
                                {
                                    information.ReportInfo[information.nDisplays].strHorSize = strReportNotAvailable;
                                    information.DisplayInfo[information.nDisplays].strHorSize = strNotAvailable;

                                    information.ReportInfo[information.nDisplays].strVerSize = strReportNotAvailable;
                                    information.DisplayInfo[information.nDisplays].strVerSize = strNotAvailable;
                                }

                                // DPMS Support/Not supported
                                uint dpmsCaps = information.EdidData.GetDisplayCapabilities();

                                if ((dpmsCaps & 0x001) != 0)
                                {
                                    information.DisplayInfo[information.nDisplays].strIsDPMSStandbySupported = Utils.LoadResource("InformationSupported");
                                    information.ReportInfo[information.nDisplays].strIsDPMSStandbySupported = Utils.LoadResource("ReportInformationSupported");

                                }
                                else
                                {
                                    information.DisplayInfo[information.nDisplays].strIsDPMSStandbySupported = Utils.LoadResource("InformationNotSupported");
                                    information.ReportInfo[information.nDisplays].strIsDPMSStandbySupported = Utils.LoadResource("ReportInformationNotSupported");
                                }

                                if ((dpmsCaps & 0x010) != 0)
                                {
                                    {
                                        information.ReportInfo[information.nDisplays].strIsDPMSSuspendSupported = Utils.LoadResource("ReportInformationSupported");
                                        information.DisplayInfo[information.nDisplays].strIsDPMSSuspendSupported = Utils.LoadResource("InformationSupported");
                                    }
                                }
                                else
                                {
                                    information.ReportInfo[information.nDisplays].strIsDPMSSuspendSupported = Utils.LoadResource("ReportInformationNotSupported");
                                    information.DisplayInfo[information.nDisplays].strIsDPMSSuspendSupported = Utils.LoadResource("InformationNotSupported");
                                }


                                if ((dpmsCaps & 0x100) != 0)
                                {
                                    information.ReportInfo[information.nDisplays].strIsActiveOffModeSupported = Utils.LoadResource("ReportInformationSupported");
                                    information.DisplayInfo[information.nDisplays].strIsActiveOffModeSupported = Utils.LoadResource("InformationSupported");
                                }
                                else
                                {
                                    information.ReportInfo[information.nDisplays].strIsActiveOffModeSupported = Utils.LoadResource("ReportInformationNotSupported");
                                    information.DisplayInfo[information.nDisplays].strIsActiveOffModeSupported = Utils.LoadResource("InformationNotSupported");
                                }


                                // A fresh mode list is made for each device, so modes never carry
                                // over between displays.
                                CDisplayConfig.CEdidModeList modeList = new CDisplayConfig.CEdidModeList();

                                // The returned count only decides whether a mode list is built;
                                // the loop below walks modeList.Modes.Count.
                                uint modeCount = information.EdidData.GetEDIDModes(ref modeList, information.EdidData.DsiplayDev.U32DeviceID);

                                if (0 != modeCount)
                                {
                                    // The strings start as null, and += on a null string appends
                                    // as if it were empty. Each mode adds one line in the form "H
                                    // by V (R<scan> Hz)\n", with no space between the rate and the
                                    // scan text.
                                    string displayModes = null;
                                    string reportDisplayModes = null;

                                    String strmodeInfoBy = Utils.LoadResource("InformationModeInfoBy");
                                    String reportModeInfoBy = Utils.LoadResource("ReportInformationModeInfoBy");
                                    String strmodeInfoHz = Utils.LoadResource("InformationModeInfoHz");
                                    String reportModeInfoHz = Utils.LoadResource("ReportInformationModeInfoHz");

                                    for (int modeIndex = 0; modeIndex < modeList.Modes.Count; modeIndex++)
                                    {
                                        string strScanRate = null;

                                        // A BScanrate of 1 means interlaced; any other value is
                                        // treated as progressive.
                                        if (1 == modeList.Modes[modeIndex].BScanrate)
                                        {
                                            strScanRate = Utils.LoadResource("Interlaced");
                                        }
                                        else
                                        {
                                            strScanRate = Utils.LoadResource("Progressive");
                                        }

                                        // The "n0" format rounds the refresh rate to a whole
                                        // number with group separators. For example, 1920, 1080
                                        // and 59.94 progressive become "1920 <by> 1080
                                        // (60<Progressive> <Hz>)".
                                        displayModes += modeList.Modes[modeIndex].U16HzRes.ToString(CultureInfo.InvariantCulture) + " " + strmodeInfoBy + " " +
                                        modeList.Modes[modeIndex].U16VtRes.ToString(CultureInfo.InvariantCulture) + " (" + modeList.Modes[modeIndex].fRefreshRate.ToString("n0",
                                        CultureInfo.InvariantCulture) + strScanRate + " " + strmodeInfoHz + ")\n";

                                        reportDisplayModes += modeList.Modes[modeIndex].U16HzRes.ToString(CultureInfo.InvariantCulture) + " " + reportModeInfoBy + " " +
                                        modeList.Modes[modeIndex].U16VtRes.ToString(CultureInfo.InvariantCulture) + " (" + modeList.Modes[modeIndex].fRefreshRate.ToString("n0",
                                        CultureInfo.InvariantCulture) + strScanRate + " " + reportModeInfoHz + ")\n";

                                    }

                                    information.ReportInfo[information.nDisplays].strDisplayModes = reportDisplayModes;
                                    information.DisplayInfo[information.nDisplays].strDisplayModes = displayModes;
                                }
                                else
                                {
                                    information.DisplayInfo[information.nDisplays].strDisplayModes = strNotAvailable;
                                    information.ReportInfo[information.nDisplays].strDisplayModes = strReportNotAvailable;
                                }

                                // Names default to a single space and are replaced only when the
                                // EDID name is something other than that single space.
                                information.DisplayInfo[information.nDisplays].strDisplayName = " ";

                                information.ReportInfo[information.nDisplays].strDisplayName = " ";


                                //In ReportInfo structure Display Name member added
                                string strDispName;
                                strDispName = information.EdidData.GetName();

                                if (!strDispName.Equals(" "))
                                {
                                    information.DisplayInfo[information.nDisplays].strDisplayName = strDispName;
                                    information.ReportInfo[information.nDisplays].strDisplayName = strDispName;
                                    //strDispName is retrieved from EDID
                                }

                                // nDisplays is incremented only after every field of the slot has
                                // been filled, so a device that fails its EDID read never takes up
                                // a slot.
                                information.nDisplays++;
                            }
                            else
                            {
                                // A failed EDID read writes not-available text into the slot at
                                // the current nDisplays without advancing it. The next successful
                                // device overwrites that slot, so these values survive only when
                                // no later device succeeds.
                                information.DisplayInfo[information.nDisplays].strDisplayType = strNotAvailable;
                                information.ReportInfo[information.nDisplays].strDisplayType = strReportNotAvailable;
                                information.DisplayInfo[information.nDisplays].strSerialNumber = strNotAvailable;
                                information.ReportInfo[information.nDisplays].strSerialNumber = strReportNotAvailable;
                                information.DisplayInfo[information.nDisplays].strIsDDC2Supported = strNotAvailable;
                                information.ReportInfo[information.nDisplays].strIsDDC2Supported = strReportNotAvailable;
                                information.DisplayInfo[information.nDisplays].strGamma = strNotAvailable;
                                information.ReportInfo[information.nDisplays].strGamma = strReportNotAvailable;
                            }
                        }
                    }
                    }
                    // A new AdapterInformation is built on every report request, using the parent
                    // window kept by the constructor.
                    information.AdapterInfo = new AdapterInformation(wndParent);

                    // This default is replaced by tabHeading further down, unless tabHeading stays
                    // null because the driver-family query fails.
                    information.strReportTitle = strNotAvailable;

                    GRAPHICS_FAMILY_NAME driverFamName = new GRAPHICS_FAMILY_NAME();

                    bool getDispDriverInfo = Settings.GetDisplayDriverInformation(ref driverFamName);

                    string tabHeading = null;


                    if (getDispDriverInfo)
                    {
                        // This relies on enum order: families up to GRAPHICS_FAMILY_FULL_SUPPORT
                        // get a fixed heading from the switch, and later families build their
                        // heading from brand information.
                        if (driverFamName.eFamilyName <= GRAPHICS_FAMILY.GRAPHICS_FAMILY_FULL_SUPPORT)
                        {
                            switch (driverFamName.eFamilyName)
                            {
                                case GRAPHICS_FAMILY.GRAPHICS_FAMILY_INTEL_EXTREME_G:
                                    tabHeading = Utils.LoadResource("IntelExtremeGfx2M");
                                    break;

                                case GRAPHICS_FAMILY.GRAPHICS_FAMILY_INTEL_GRAPHICS_MEDIA_ACCELERATOR_900:
                                case GRAPHICS_FAMILY.GRAPHICS_FAMILY_INTEL_GRAPHICS_MEDIA_ACCELERATOR_3000:
                                case GRAPHICS_FAMILY.GRAPHICS_FAMILY_INTEL_GRAPHICS_MEDIA_ACCELERATOR_X3000:
                                case GRAPHICS_FAMILY.GRAPHICS_FAMILY_INTEL_GRAPHICS_MEDIA_ACCELERATOR_X3100:
                                    tabHeading = Utils.LoadResource("IntelGfxMediaAcceleratorM");
                                    break;

                                case GRAPHICS_FAMILY.GRAPHICS_FAMILY_INTEL_EXTREME_G_2:
                                    tabHeading = Utils.LoadResource("IntelExtremeGfx2");

                                    break;
                                case GRAPHICS_FAMILY.GRAPHICS_FAMILY_INTEL_GRAPHICS_MEDIA_ACCELERATOR_4500:
                                case GRAPHICS_FAMILY.GRAPHICS_FAMILY_INTEL_GRAPHICS_MEDIA_ACCELERATOR_X4500:
                                case GRAPHICS_FAMILY.GRAPHICS_FAMILY_INTEL_GRAPHICS_MEDIA_ACCELERATOR_X4500_HD:
                                case GRAPHICS_FAMILY.GRAPHICS_FAMILY_INTEL_GMA_3150_G45:
                                case GRAPHICS_FAMILY.GRAPHICS_FAMILY_FULL_SUPPORT:
                                    tabHeading = Utils.LoadResource("IntelGfxMediaAccelerator");

                                    break;

                                // Used for families inside the fixed range that are not listed
                                // above.
                                default:
                                    tabHeading = Utils.LoadResource("IntelExtremeGfx");
                                    break;

                            }
                        }
                        else
                        {
                            // For families past the fixed range, the heading is the
                            // InformationTextHeader resource, with " (board)" added when the board
                            // report string is not empty. For example, board "X" gives "<header>
                            // (X)".
                            string boardReportString = string.Empty;
                            string adapterName = string.Empty;

                            Settings.GetBrandNameInfo(ref boardReportString, ref adapterName);

                            tabHeading = Utils.LoadResource("InformationTextHeader");

                            if (string.Empty != boardReportString)
                            {
                                tabHeading = tabHeading + " (" + boardReportString + ")";
                            }

                            // stradapterName is set only when a name comes back; otherwise it
                            // keeps its previous value.
                            if (string.Empty != adapterName)
                            {
                                information.stradapterName = adapterName;
                            }
                        }
                    }

                    information.strReportTitle = tabHeading ?? strNotAvailable;

                    information.strOEMDriverVersion = strNotAvailable;

                    String strOEMDriverVersion = null;

                    // The driver version text is used only when the lookup succeeds; otherwise the
                    // not-available text stays.
                    bool OEMDriverVersion = Utils.GetOEMDriverVersion(ref strOEMDriverVersion);

                    if (OEMDriverVersion)
                    {
                        information.strOEMDriverVersion = strOEMDriverVersion;
                    }
                    else
                    {
                        information.strOEMDriverVersion = strNotAvailable;
                    }

                    information.strOSVersion = strNotAvailable;

                    string strOSInformation = null;

                    // Queries WMI Win32_OperatingSystem and appends "Caption(Version)" for each
                    // returned instance with no separator. If no instance comes back,
                    // strOSInformation stays null and replaces the not-available default.
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
                    using (ManagementObjectCollection osInfos = searcher.Get())
                    {
                        foreach (ManagementObject win32OsInfo in osInfos)
                        {
                            Object dataCaption = win32OsInfo["Caption"];
                            Object dataVersion = win32OsInfo["Version"];
                            strOSInformation = strOSInformation + dataCaption.ToString().ToString(CultureInfo.InvariantCulture) + "(" +
                                                          dataVersion.ToString().ToString(CultureInfo.InvariantCulture) + ")";
                            win32OsInfo.Dispose();
                        }
                    }

                    information.strOSVersion = strOSInformation;

                    // The OS language is shown by its English culture name, so ID 1033 gives
                    // "English (United States)".
                    Int16 osLangID = Win32API.GetSystemDefaultLangID();
                    CultureInfo osCulture = new CultureInfo(osLangID);
                    information.strDefaultOSLanguage = osCulture.EnglishName;

                    string strDXVersion = Utils.GetDirectXVersion();

                    information.strDirectXVersion = strDXVersion;

                    //Physical Memory stays strNotAvailable if it cannot be retrieved.
                    information.strPhysicalMemory = strNotAvailable;

                    // dwLength must hold the structure size before GlobalMemoryStatusEx is called.
                    // The call's result is not checked, so if it fails ullTotalPhys stays 0 and
                    // memory remains not available.
                    Win32API.MEMORYSTATUSEX statEx = new Win32API.MEMORYSTATUSEX();
                    statEx.dwLength = Marshal.SizeOf(statEx);
                    Win32API.GlobalMemoryStatusEx(ref statEx);

                    Int64 physical = (Int64)statEx.ullTotalPhys;

                    if (0 != physical)
                    {
                        // Bytes are converted to MB by integer division, which truncates:
                        // 8,589,934,592 bytes gives "8192 MB".
                        physical = physical / (1024 * 1024);
                        information.strPhysicalMemory = physical.ToString(CultureInfo.InvariantCulture) + " MB";
                    }

                    //Graphics memory in use i.e. current memory allocated for the graphics/display hardware is initialized to 
                    //strNotAvailable.
                    //This value remains unchanged if retrieval of this value fails.
                    information.strInUseGraphicsMemory = strNotAvailable;

                    //Max Graphics memory that can be allocated for the graphics/display hardware is initialized to 
                    //strNotAvailable.
                    //This value remains unchanged if retrieval of this value fails.
                    information.strMaxGraphicsMemory = strNotAvailable;

                    //Min Graphics memory that can be allocated for the graphics/display hardware is initialized to 
                    //strNotAvailable.
                    //This value remains unchanged if retrieval of this value fails.

                    information.strMinGraphicsMemory = strNotAvailable;

                    uint maxValue = 0;
                    uint minValue = 0;
                    uint curValue = 0;

                    // All three graphics-memory values come from one query, and they are formatted
                    // only when it succeeds.
                    bool getDvmtInfo = Settings.GetDVMTInfo(ref maxValue, ref minValue, ref curValue);
                    if (getDvmtInfo)
                    {
                        // strDVMT is passed by ref and is reset to empty before each formatting
                        // call, so each value is formatted from a fresh string.
                        string strDVMT = string.Empty;

                        Utils.FormatBytesAsMB(curValue, ref strDVMT);
                        information.strInUseGraphicsMemory = strDVMT;

                        strDVMT = string.Empty;
                        Utils.FormatBytesAsMB(maxValue, ref strDVMT);
                        information.strMaxGraphicsMemory = strDVMT;

                        strDVMT = string.Empty;
                        Utils.FormatBytesAsMB(minValue, ref strDVMT);
                        information.strMinGraphicsMemory = strDVMT;
                    }

                    string processorInfo = string.Empty;
                    // Processor type and speed are fetched separately, and each falls back to the
                    // not-available text if its own lookup fails.
                    bool getProcessorInfo = Utils.GetProcessorInfo(ref processorInfo);
                    if (getProcessorInfo)
                    {
                        information.strProcessorType = processorInfo;
                    }
                    else
                    {
                        information.strProcessorType = strNotAvailable;
                    }


                    string processorSpeed = string.Empty;
                    bool getProcessorSpeed = Utils.GetProcessorSpeed(ref processorSpeed);
                    if (getProcessorSpeed)
                    {
                        information.strProcessorSpeed = processorSpeed;
                    }
                    else
                    {
                        information.strProcessorSpeed = strNotAvailable;
                    }

                    uint majorVer = 0;
                    uint minorVer = 0;

                    bool getDisplayHWinfo = Settings.GetDisplayHWInformation(ref majorVer, ref minorVer);

                    if (getDisplayHWinfo)
                    {
                        // The VBIOS version is shown as major.minor with no zero padding, so 2 and
                        // 15 give "2.15" and 2 and 5 give "2.5".
                        information.strVBIOSVersion = majorVer.ToString(CultureInfo.InvariantCulture) + "." + minorVer.ToString(CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        information.strVBIOSVersion = strNotAvailable;
                    }

                    SDVO_ENCODER_DATA encData = new SDVO_ENCODER_DATA();

                    // The encoder field is cleared on every report request.
                    information.Encoder = null;

                    // Setting the request code back to 0 makes a later call skip the report until
                    // a new request is set.
                    information.IsServiceReq = 0;//!<Disable the service Request
                }
            }
            catch (Exception)
            {
                //Do Nothing
            }
        }
        #endregion

        #region "Hotkey Customization"
        /// <summary>
        /// This Method is for Updating the Hotkeys Section
        /// </summary>
        /// <param name="objHotkeys"></param>
        public void ServiceHotkeys(ref object objHotkeys)
        {
            // Unlike the information path, this method is public; a direct caller passing any
            // other type gets an InvalidCastException.
            HotKeySettings userSettings = (HotKeySettings)objHotkeys;
            bool isHotKeysChanged = false;
            // The top four bits of the user object's request code mark keyboard events. When any
            // are set, XOR flips the same bits in the builder's code. For example, 0xF002 becomes
            // 0x0002 and takes the save path, while a builder code of 0x0002 becomes 0xF002 and
            // matches neither path below.
            uint dwKeyBoardEvents = userSettings.IsServiceReq & 0xF000;
            if (0 != dwKeyBoardEvents)
            {
                isHotKeysChanged = true;
                m_builder.hkeySettings.IsServiceReq = m_builder.hkeySettings.IsServiceReq ^ 0xF000;
            }
            // Code 2 saves and code 1 loads. Saving sets the code to 0, so one call never both
            // saves and loads.
            if (2 == m_builder.hkeySettings.IsServiceReq)
            {
                // Finds the hotkey helper by window class and title; the handle is IntPtr.Zero
                // when no such window exists.
                IntPtr hotkeyHandle = Win32API.NativeMethods.FindWindowW("HkClass", "HkWndName");

                // When the helper window exists, a message is sent when the builder's enabled state
                // differs from the user object's backup, or when keyboard-event bits were present.
                // Which message is sent depends on the user object's current enabled value: 1
                // posts WM_USER + 14, anything else posts WM_USER + 15.
                if (IntPtr.Zero != hotkeyHandle && (m_builder.hkeySettings.HotkeysEnabledInt != userSettings.BackupHotkeysEnabledInt || isHotKeysChanged))
                {
                    if (1 == userSettings.HotkeysEnabledInt)
                    {
                        Win32API.NativeMethods.PostMessageW((int)hotkeyHandle, WM_USER + 14, 0, 0);
                    }
                    else
                    {
                        Win32API.NativeMethods.PostMessageW((int)hotkeyHandle, WM_USER + 15, 0, 0);
                    }
                }
                // Only entries flagged IsChanged are written, so unchanged hotkeys keep their
                // stored values.
                for (uint i = 0; i < HOTKEY_COUNT; i++)
                {
                    if (m_builder.hkeySettings.HotKeys[i].IsChanged)
                    {
                        // The registry value name is the mapped form of the hotkey's StringID.
                        string strValueName = userSettings.MapToCustomizationSupportedStrings(m_builder.hkeySettings.HotKeys[i].StringID);

                        // An assignment equal to the default is stored by deleting the custom
                        // value. The false argument means a missing value is not an error, and
                        // nothing happens if the key does not exist.
                        if (m_builder.hkeySettings.HotKeys[i].CurrentActionID == m_builder.hkeySettings.HotKeys[i].DefaultActionID)
                        {
                            try
                            {
                                string subkeyPath = @"Software\Intel\Display\igfxcui\hkcmd\resources";

                                RegistryKey subkey = null;
                                subkey = Registry.CurrentUser.OpenSubKey(subkeyPath, true);

                                if (null != subkey && null != strValueName)
                                {
                                    subkey.DeleteValue(strValueName, false);
                                }
                                if (null != subkey)
                                {
                                    subkey.Close();
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any error is shown in a message box and the loop carries on with
                                // the next hotkey.
                                MessageBox.Show("GfxFunc::ServiceHotKeys" + ex.ToString());
                            }
                        }
                        else
                        {
                            try
                            {
                                // Registry.SetValue creates the key if it does not exist, and
                                // stores the current action ID as a string value.
                                Registry.SetValue(@"HKEY_CURRENT_USER\Software\Intel\Display\igfxcui\hkcmd\resources",
                                                     strValueName,
                                                     m_builder.hkeySettings.HotKeys[i].CurrentActionID,
                                                     RegistryValueKind.String);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show("GfxFunc::ServiceHotKeys:" + ex.ToString());
                            }

                        }
                        // The helper window is looked up again for every changed hotkey, and
                        // WM_USER + 12 is posted only when it is found. Three changed hotkeys
                        // therefore give three posts.
                        hotkeyHandle = Win32API.NativeMethods.FindWindowW("HkClass", "HkWndName");

                        if (hotkeyHandle != IntPtr.Zero)
                        {
                            Win32API.NativeMethods.PostMessageW((int)hotkeyHandle, WM_USER + 12, 0, 0);
                        }

                        // Clearing the flag stops a later save from writing this entry again.
                        m_builder.hkeySettings.HotKeys[i].IsChanged = false;
                    }
                }
                // Resetting the request code ends the save, so the load branch below does not run
                // in the same call.
                m_builder.hkeySettings.IsServiceReq = 0;
            }
            if (1 == m_builder.hkeySettings.IsServiceReq)
            {
                // The load first rebuilds the identity of each hotkey. When both lookups are null
                // both fields become null; otherwise both are copied, even if one of them is null.
                // DefaultActionID is always set from HotKeyActionID.
                for (uint i = 0; i < HOTKEY_COUNT; i++)
                {
                    if ((m_builder.hkeySettings.HotKeyStringName(i) == null) && (m_builder.hkeySettings.HotKeyActionID(i) == null))
                    {
                        m_builder.hkeySettings.HotKeys[i].StringID = null;
                        m_builder.hkeySettings.HotKeys[i].ActionID = null;
                    }
                    else
                    {
                        m_builder.hkeySettings.HotKeys[i].StringID = m_builder.hkeySettings.HotKeyStringName(i);
                        m_builder.hkeySettings.HotKeys[i].ActionID = m_builder.hkeySettings.HotKeyActionID(i);
                    }

                    m_builder.hkeySettings.HotKeys[i].DefaultActionID = m_builder.hkeySettings.HotKeyActionID(i);
                    m_builder.hkeySettings.HotKeys[i].IsChanged = false;
                }


                RegistryKey userReadSubkey = null;
                RegistryKey systemReadSubkey = null;

                // The same path is opened read-only under the current user and the local machine.
                // If neither key exists, every hotkey falls back to its default.
                userReadSubkey = Registry.CurrentUser.OpenSubKey(@"Software\Intel\Display\igfxcui\hkcmd\resources");
                systemReadSubkey = Registry.LocalMachine.OpenSubKey(@"Software\Intel\Display\igfxcui\hkcmd\resources");

                if (((null != userReadSubkey) || (null != systemReadSubkey)))
                {
                    for (uint i = 0; i < HOTKEY_COUNT; i++)
                    {
                        // For each entry the current-user value wins, then the machine value, and
                        // then the default. The (String) cast throws for a value of another type,
                        // and nothing in this method catches it.
                        string strValueName = userSettings.MapToCustomizationSupportedStrings(userSettings.HotKeyStringName(i));
                        object objValue = (null != userReadSubkey) ? userReadSubkey.GetValue(strValueName) : null;

                        if (objValue != null)
                        {
                            m_builder.hkeySettings.HotKeys[i].CurrentActionID = (String)objValue;
                        }
                        else
                        {
                            objValue = (null != systemReadSubkey) ? systemReadSubkey.GetValue(strValueName) : null;

                            if (objValue != null)
                            {
                                m_builder.hkeySettings.HotKeys[i].CurrentActionID = (String)objValue;
                            }
                            else
                            {
                                m_builder.hkeySettings.HotKeys[i].CurrentActionID = m_builder.hkeySettings.HotKeys[i].DefaultActionID;
                            }
                        }
                    }
                }
                else
                {
                    for (uint i = 0; i < HOTKEY_COUNT; i++)
                    {
                        m_builder.hkeySettings.HotKeys[i].CurrentActionID = m_builder.hkeySettings.HotKeys[i].DefaultActionID;
                    }
                }
                if (null != userReadSubkey)
                {
                    userReadSubkey.Close();
                }
                if (null != systemReadSubkey)
                {
                    systemReadSubkey.Close();
                }

                // The enabled state read from the registry becomes the backup that the save path
                // later compares with the builder's enabled state.
                if (userSettings.GetHotKeyStatusFromRegistry())
                {
                    userSettings.BackupHotkeysEnabledInt = 1;
                }
                else
                {
                    userSettings.BackupHotkeysEnabledInt = 0;
                }

                // Resetting the request code makes the next call skip the load until a new request
                // is set.
                m_builder.hkeySettings.IsServiceReq = 0;
            }
        }
        #endregion
    }
}
