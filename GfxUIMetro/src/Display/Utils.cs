/*
 * Turns driver device bit IDs, scaling flags and rotation codes into display names, localized
 * strings and image paths for the control panel. Init must run first: it walks every bit of the
 * available device mask, sorts digital devices into USB, HDMI and other groups, and stores EDID
 * monitor names in DevSerialList. GetDeviceDisplayStrings then reads those static masks and that
 * list to build a name from a device kind, an index within its group and a product name. Rotation
 * and scaling choices travel as CIntStringPair flag and text pairs, whose IsSupported tests them
 * against a driver's supported mask.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Management;
using ServiceLibrary;
using System.Linq;
using System.Windows.Resources;
using Microsoft.Win32;
using System.Windows.Controls;
using System.Globalization;

namespace GfxUIMetro.Display
{
    public class Utils
    {
        public class CEdidInfo : CEDID
        {
        }
        public enum Features
        {
            Display,
            color
        }

        //  AvailableScalingMethods
        private const int AS_CENTER = 0x00000001; // The image is displayed at the size specified in native resolution, centered on the screen.
        private const int AS_FULLSCREEN = 0x00000002;  //Utilize entire panel, full scale image
        private const int AS_MAS = 0x00000004;    //Maintain Aspect ratio Scale, full scale, black bars
        private const int AS_CUSTOM = 0x00000008;   //Customize aspect ratio
        public const int AS_MDS = 0x00000040; //Maintain display scaling
        /// <summary>
        /// Rotation codes: landscape is 0, so IsSupported treats it as always available, while the
        /// other three are separate bits.
        /// </summary>
        private const int R_LANDSCAPE = 0x00000000;
        public const int R_PORTRAIT = 0x00000001;
        private const int R_LANDSCAPE_FLIPPED = 0x00000002;
        public const int R_PORTRAIT_FLIPPED = 0x00000004;
        /// <summary>
        /// Builds the scaling choices in the order center, full screen, aspect ratio, display
        /// scaling, custom; the texts use the same resource keys as GetScalingText.
        /// </summary>
        internal static CIntStringPair[] GetScalingStrings()
        {
            return new CIntStringPair[]{
                //  AvailableScalingMethods
                new CIntStringPair(Utils.AS_CENTER, ServiceLibrary.Utils.LoadResource("CenterImage")),
                new CIntStringPair(Utils.AS_FULLSCREEN, ServiceLibrary.Utils.LoadResource("DisplayFullScreen")),
                new CIntStringPair(Utils.AS_MAS, ServiceLibrary.Utils.LoadResource("MaintainAspectRatio")),
                new CIntStringPair(Utils.AS_MDS, ServiceLibrary.Utils.LoadResource("MaintainDisplayScaling")),
                new CIntStringPair(Utils.AS_CUSTOM, ServiceLibrary.Utils.LoadResource("CustomizeAspectRatio"))
            };
        }

        /// <summary>
        /// Sum of the absolute X and Y moves; for example (3, -4) gives 7.
        /// </summary>
        public double GetDeltaDistance(Point move)
        {
            return Math.Abs(move.X) + Math.Abs(move.Y);
        }

        /// <summary>
        /// Returns true when the value is less than 0.01 away from zero, so 0.005 gives true and
        /// 0.5 gives false.
        /// </summary>
        public static bool IsZero(double value)
        {
            return Math.Abs(0.0 - value) < 0.01;
        }

        /// <summary>
        /// The first matching class wins in the order DFP, LFP, CRT, TV; a device matching none
        /// gets an empty string.
        /// </summary>
        public static string GetDeviceName(UInt32 deviceID)
        {
            string DeviceName = "";
            CDevice device = new CDevice(deviceID);
            if (device.IsDFP())
            {
                DeviceName = ServiceLibrary.Utils.LoadResource("DeviceNameDigitalTV");
            }
            else if (device.IsLFP())
            {
                DeviceName = ServiceLibrary.Utils.LoadResource("DeviceNameNotebook");
            }
            else if (device.IsCRT())
            {
                DeviceName = ServiceLibrary.Utils.LoadResource("DeviceNameMonitor");
            }
            else if (device.IsTV())
            {
                DeviceName = ServiceLibrary.Utils.LoadResource("DeviceTV");
            }

            return DeviceName;
        }

        /// <summary>
        /// Builds, for example, 60 followed by the progressive or interlaced text, a space and the
        /// Hz text; the number uses the current culture.
        /// </summary>
        public virtual string RefreshRateText(int rr, bool interlaced)
        {
            string interlacedText = interlaced ? ServiceLibrary.Utils.LoadResource("Interlaced") : ServiceLibrary.Utils.LoadResource("Progressive");
            return rr.ToString() + interlacedText + " " + ServiceLibrary.Utils.LoadResource("CustomModeHz");
        }

        /// ''' sets image for all panning controls
        public static string GetScalingImageSource(CIntStringPair scaling)
        {
            string scalingIcon = "";
            // Unknown values, including the combined value 3, leave the path empty.
            switch(scaling.U32Value )
            {
                case Utils.AS_CENTER:
                    scalingIcon = "/GfxRes;component/Resources/Images/centerScreen.png";
                    break;
                case Utils.AS_CUSTOM:
                    scalingIcon = "/GfxRes;component/Resources/Images/customizeAspectRatio.png";
                    break;
                case Utils.AS_FULLSCREEN:
                    scalingIcon = "/GfxRes;component/Resources/Images/fullScreen.png";
                    break;
                case Utils.AS_MDS:
                    scalingIcon = "/GfxRes;component/Resources/Images/MDS.png";
                    break;
                case Utils.AS_MAS:
                    scalingIcon = "/GfxRes;component/Resources/Images/maintainAspectRatio.png";
                    break;
                case 0x00000003:
                    break;
            }
            return scalingIcon;
        }

        /// ''' sets image for all rotation controls
        public static string GetRotationImageSource(CIntStringPair rotation)
        {
            string rotationIcon = "";
            // Codes other than 0, 1, 2 and 4 return an empty path.
            switch(rotation.U32Value)
            {
                case Utils.R_LANDSCAPE:
                    rotationIcon = "/GfxRes;component/Resources/Images/landscape.png";
                    break;
                case Utils.R_PORTRAIT:
                    rotationIcon = "/GfxRes;component/Resources/Images/portrait.png";
                    break;
                case Utils.R_LANDSCAPE_FLIPPED:
                    rotationIcon = "/GfxRes;component/Resources/Images/landscapeFlipped.png";
                    break;
                case Utils.R_PORTRAIT_FLIPPED:
                    rotationIcon = "/GfxRes;component/Resources/Images/portraitFlipped.png";
                    break;
            }
            return rotationIcon;
        }

        public static string GetScalingText(CIntStringPair scaling)
        {
            string scalingText = "";
            switch (scaling.U32Value)
            {
                case Utils.AS_CENTER:
                    scalingText = ServiceLibrary.Utils.LoadResource("CenterImage");
                    break;
                case Utils.AS_CUSTOM:
                    scalingText = ServiceLibrary.Utils.LoadResource("CustomizeAspectRatio");
                    break;
                case Utils.AS_FULLSCREEN:
                    scalingText = ServiceLibrary.Utils.LoadResource("DisplayFullScreen");
                    break;
                case Utils.AS_MDS:
                    scalingText = ServiceLibrary.Utils.LoadResource("MaintainDisplayScaling");
                    break;
                case Utils.AS_MAS:
                    scalingText = ServiceLibrary.Utils.LoadResource("MaintainAspectRatio");
                    break;
                case 0x00000003:
                    break;
            }
            return scalingText;
        }

        /// <summary>
        /// With only two features, previous and next both toggle between Display and color; any
        /// other value maps to Display.
        /// </summary>
        public static Features GetPrevFeature(Features feature)
        {
            if (feature == Features.Display)
            {
                return Features.color;
            }
            else if (feature == Features.color)
            {
                return Features.Display;
            }
            return Features.Display;
        }
        public static Features GetNextFeature(Features feature)
        {
            if (feature == Features.Display)
            {
                return Features.color;
            }
            else if (feature == Features.color)
            {
                return Features.Display;
            }
            return Features.Display;
        }
        public enum Layout
        {
            Landscape,
            Portrait
        }

        /// <summary>
        /// Maps the first three ordinals to 1, 2 and 3 for the identify window; any other ordinal
        /// gives an empty string.
        /// </summary>
        public static string GetIdentifyWindowString(Imp_Ordinal eImpOrdinal)
        {
            string strOrdinal = "";
            switch(eImpOrdinal)
            {
                case Imp_Ordinal.IMP_PRIMARY:
                    strOrdinal = "1";
                    break;
                case Imp_Ordinal.IMP_SECONDARY:
                    strOrdinal = "2";
                    break;
                case Imp_Ordinal.IMP_THIRD:
                    strOrdinal = "3";
                    break;
            }
            return strOrdinal;

        }

        /// <summary>
        /// True only when rotation is the flipped counterpart of u16Rotation: 0 with 2, 1 with 4, 2
        /// with 0, 4 with 1. For example (1, 4) is true and (1, 2) is false; any other u16Rotation
        /// is always false.
        /// </summary>
        public static bool IsIndependentRotation(ushort u16Rotation, ushort rotation)
        {
            bool IsAvailable=false;
            switch(u16Rotation)
            {
                case Utils.R_LANDSCAPE:
                    if (Utils.R_LANDSCAPE_FLIPPED == rotation)
                    {
                        IsAvailable = true;
                    }
                break ;
            case Utils.R_PORTRAIT:
                if(Utils.R_PORTRAIT_FLIPPED == rotation)
                {
                    IsAvailable = true;
                }
                break;
            case Utils.R_LANDSCAPE_FLIPPED:
                if (rotation == Utils.R_LANDSCAPE)
                {
                    IsAvailable = true;
                }
                break;
            case Utils.R_PORTRAIT_FLIPPED:
                if (Utils.R_PORTRAIT == rotation)
                {
                    IsAvailable = true;
                }
                break;
            }
            return IsAvailable;
        }

        /// <summary>
        /// Skips landscape at index 0 and returns the first supported of portrait, landscape
        /// flipped and portrait flipped. For example supported 0x6 fails portrait (1 &amp; 6 is 0)
        /// and returns 2; with none supported the result is 0.
        /// </summary>
        public static ushort GetNonZeroDefaultRotationFor(ushort supportedRotations)
        {
            ushort rotation = 0;
            if (RotationStrings[1].IsSupported(supportedRotations))
                rotation = (ushort)RotationStrings[1].U32Value;
            else if (RotationStrings[2].IsSupported(supportedRotations))
                rotation = (ushort)RotationStrings[2].U32Value;
            else if (RotationStrings[3].IsSupported(supportedRotations))
                rotation = (ushort)RotationStrings[3].U32Value;
            return rotation;
        }

        /// <summary>
        /// Places the target to the right of the source: left is source left plus source width, top
        /// matches the source, right is source right plus target width, and bottom is top plus
        /// target height. A source at left 0 and width 1920 puts the target's left at 1920.
        /// </summary>
        public static void PositionTargetPathNextToSource(CPathInfo targetPath, CPathInfo sourcePath)
        {
            targetPath.Position.ILeft = sourcePath.Position.ILeft + sourcePath.currentMode.U16HzRes;
            targetPath.Position.ITop = sourcePath.Position.ITop;
            targetPath.Position.IRight = sourcePath.Position.IRight + targetPath.currentMode.U16HzRes;
            targetPath.Position.IBottom = targetPath.Position.ITop + targetPath.currentMode.U16VtRes;
        }

        /// <summary>
        /// The resource format receives width then height, formatted with the current UI culture.
        /// </summary>
        internal static string ResolutionText(ushort u16HzRes, ushort u16VtRes)
        {
            return string.Format(System.Globalization.CultureInfo.CurrentUICulture, ServiceLibrary.Utils.LoadResource("ResolutionFormat"), u16HzRes, u16VtRes);
        }

        /// <summary>
        /// Linear search by string equality; returns the first matching index, or -1 when the item
        /// is absent or the list is empty.
        /// </summary>
        public static int FindIndexIn(ObservableCollection<string> list, string item)
        {
            int index = -1;
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i].Equals(item))
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

       
        /// <summary>
        /// Two passes over the same filter: the first counts monitors with a valid path so the
        /// array is sized exactly, and the second fills it in input order.
        /// </summary>
        public static MonitorModeList[] GetActiveMonitorsFrom(MonitorModeList[] monitorArray)
        {
            uint numberOfActiveMonitors = 0;
            foreach (MonitorModeList monitor in monitorArray.Where(t => t.MonitorControl.IsPathValid))
            {
                numberOfActiveMonitors++;
            }
            MonitorModeList[] activeMonitors = new MonitorModeList[numberOfActiveMonitors];
            int ndx = 0;
            foreach (MonitorModeList monitor in monitorArray.Where(t => t.MonitorControl.IsPathValid))
            {
                activeMonitors[ndx++] = monitor;
            }
            return activeMonitors;
        }

        /// <summary>
        /// Mirror of GetActiveMonitorsFrom for monitors whose path is not valid.
        /// </summary>
        public static MonitorModeList[] GetInactiveMonitorsFrom(MonitorModeList[] monitorArray)
        {
            uint numberOfInactiveMonitors = 0;
            foreach (MonitorModeList monitor in monitorArray.Where(t => !t.MonitorControl.IsPathValid))
            {
                numberOfInactiveMonitors++;
            }
            MonitorModeList[] inactiveMonitors = new MonitorModeList[numberOfInactiveMonitors];
            int ndx = 0;
            foreach (MonitorModeList monitor in monitorArray.Where(t => !t.MonitorControl.IsPathValid ))
            {
                inactiveMonitors[ndx++] = monitor;
            }
            return inactiveMonitors;
        }
        
    
        /// <summary>
        /// Reads the masks and DevSerialList set by Init; before Init every mask is 0.
        /// </summary>
        public static string GetDeviceDisplayStrings(UInt32 DeviceID)
        {
             bool bIsMultiple = false;
             System.String onlyDevice_Str = "";
            int devNumber = 0;
            CDevice device = new CDevice(DeviceID);
            // The class checks are not exclusive: each matching block overwrites the name and
            // number, so a later match wins.
            if (device.IsCRT())
            {
                onlyDevice_Str = ServiceLibrary.Utils.LoadResource("DeviceNameMonitor");
                // For example device 0x2 gives 2 and device 0x1 gives 1.
                devNumber = GetBitPosition(DeviceID);
                if ((0x2u & _ALL_DEV_IDs) != 0x0)
                    bIsMultiple = true;
            }
            if (device.IsTV())
            {
                onlyDevice_Str = ServiceLibrary.Utils.LoadResource("DeviceNameTV");
                devNumber = GetBitPosition(DeviceID);
                if ((0x20u & _ALL_DEV_IDs) != 0x0)
                    bIsMultiple = true;
            }

            // Within DFP the HDMI, USB and generic masks are checked in that order, and the last
            // one containing the device sets the name; the number is the device's rank inside that
            // mask.
            if (device.IsDFP())
            {
                //  DFP (hdmi/usb/dfp) name
                if ((_HDMIIDs & DeviceID) != 0x0)
                {
                    onlyDevice_Str = ServiceLibrary.Utils.LoadResource("DeviceNameDigitalTV");
                    devNumber = GetBitPosition(DeviceID, _HDMIIDs);
                    if (IsMultiBitSet(_HDMIIDs))
                        bIsMultiple = true;
                }

                if ((_USBIDs & DeviceID) != 0x0)
                {
                    onlyDevice_Str = ServiceLibrary.Utils.LoadResource("DeviceNameUSBDisplay");
                    devNumber = GetBitPosition(DeviceID, _USBIDs);
                    if (IsMultiBitSet(_USBIDs))
                        bIsMultiple = true;
                }

                if ((_DFPIDs & DeviceID) != 0x0)
                {
                    onlyDevice_Str = ServiceLibrary.Utils.LoadResource("DeviceNameDigitalDisplay");
                    devNumber = GetBitPosition(DeviceID, _DFPIDs);
                    if (IsMultiBitSet(_DFPIDs))
                        bIsMultiple = true;
                }
            }
            if (device.IsLFP())
            {
                onlyDevice_Str = ServiceLibrary.Utils.LoadResource("DeviceNameNotebook");
                devNumber = GetBitPosition(DeviceID);
                if ((0x2000u & _ALL_DEV_IDs) != 0x0)
                    bIsMultiple = true;
            }
            // A number of 1 or -1 is not shown, so the first device of a kind keeps the bare name,
            // while a second HDMI device gets " 2".
            if ((-1 != devNumber) && (1 != devNumber))
                onlyDevice_Str += " " + devNumber.ToString(CultureInfo.InvariantCulture);

            //PSR feature, PNP name only support on LFP device
            if (device.IsLFP() && !ServiceLibrary.Utils.IsFeatureCustomized("LFPPNPName"))
            {
                //if the variant does not support psr, show "Panel" instead.
                bIsMultiple = false;
            }
            else
            {
                // This replaces the flag computed above: only an LFP device without the LFPPNPName
                // customization skips the product name, and every other device gets it when one
                // was found.
                bIsMultiple = true;
            }

            if (bIsMultiple)
            {
                // The product name comes from the EDID names Init stored by device bit; a device
                // without an entry keeps its name as is.
                int index = DevSerialList.FindIndex(SerialData => SerialData.U32Value == DeviceID);
                if(( index>=0 )&& (index<DevSerialList.Count))
                   onlyDevice_Str += " " + DevSerialList[index].ToString();
            }
                

            return onlyDevice_Str;
        }

        /// <summary>
        /// Mask &amp; (Mask - 1) clears the lowest set bit, so a nonzero result means at least two
        /// bits; 0x6 gives true, 0x4 gives false and 0 gives false.
        /// </summary>
        public static bool IsMultiBitSet(UInt32 Mask)
        {
            bool bIsMultiple = false;
            if ((Mask & (Mask - 0x1)) != 0x0)
                    bIsMultiple = true;
           return bIsMultiple;
        }
        /// <summary>
        /// Tests the device against 0x1111 shifted left 0 to 3 times and returns the shift count
        /// plus 1 at the first overlap. Device 0x2 misses 0x1111 and hits 0x2222, giving 2; with no
        /// overlap the result is -1.
        /// </summary>
        public static int GetBitPosition(UInt32 dwDevice)
        {
            int i, dwMask;
            i = 0;
            dwMask = 0x1111;
            for (i = 0; i < 4; i++, dwMask <<= 1)
            {
                if (0 != (dwDevice & (UInt32)dwMask))
                {
                    return (i + 1);
                }
            }

            return -1;
        }

        /// <summary>
        /// Ranks the device among the set bits of dwDeviceList, counting from the lowest: each pass
        /// clears the lowest remaining bit and stops once the device no longer overlaps what is
        /// left. List 0xA gives 1 for device 0x2 and 2 for device 0x8; only four bits are ranked,
        /// and beyond that the result is -1.
        /// </summary>
        public static int GetBitPosition(UInt32 dwDevice, UInt32 dwDeviceList)
        {
            int i;
            for (i = 0; i < 4 && dwDeviceList != 0; i++)
            {
                dwDeviceList &= (dwDeviceList - 0x1);

                if ((dwDevice & dwDeviceList) == 0x0)
                    return (i + 1);
            }
            return -1;
        }

        /// <summary>
        /// Written only through the setters, which Init calls; they hold the full device mask and
        /// the per-kind DFP masks used for naming.
        /// </summary>
        private static UInt32 _ALL_DEV_IDs = 0x0;
        private static UInt32 _HDMIIDs = 0x0;
        private static UInt32 _USBIDs = 0x0;
        private static UInt32 _DFPIDs = 0x0;

        public static void SetALL_DEV_IDs(UInt32 ALL_DEV_IDs)
        {
            _ALL_DEV_IDs = ALL_DEV_IDs;
        }
        public static void SetHDMIIDs(UInt32 HDMIIDs)
        {
            _HDMIIDs = HDMIIDs;
        }
        public static void SetUSBIDs(UInt32 USBIDs)
        {
            _USBIDs = USBIDs;
        }
        public static void SetDFPIDs(UInt32 DFPIDs)
        {
            _DFPIDs = DFPIDs;
        }

        /// <summary>
        /// Device bit to EDID product name pairs, rebuilt by Init.
        /// </summary>
        public static List<CIntStringPair> DevSerialList = new List<CIntStringPair>();
        /// <summary>
        /// Index order matters: GetNonZeroDefaultRotationFor reads indexes 1 to 3 as the
        /// non-landscape rotations.
        /// </summary>
        public static CIntStringPair[] RotationStrings = new CIntStringPair[] {
                new CIntStringPair(R_LANDSCAPE, "Landscape"),new CIntStringPair(R_PORTRAIT, "Portrait"),new CIntStringPair(R_LANDSCAPE_FLIPPED, "Landscape (flipped)"),new CIntStringPair(R_PORTRAIT_FLIPPED, "Portrait (flipped)")
        };
        /// <summary>
        /// Clears and rebuilds the name list, then classifies each set device bit; the masks are
        /// published only after the loop.
        /// </summary>
        public static void Init(uint availableDevices)
        {
            DevSerialList.Clear();
            CDeviceInfo deviceInfo = new CDeviceInfo();
            UInt32 USBids = 0x0;
            UInt32 HDMIids = 0x0;
            UInt32 DFPids = 0x0;

            Utils.CEdidInfo EdidInfo = new Utils.CEdidInfo();
            for (int i = 0; i < 32; i++)
            {
                if (0 != (availableDevices & (0x1 << i)))
                {
                    // One CDeviceInfo is reused for every bit, so its ID is set here and its flags
                    // are cleared after each DFP query.
                    deviceInfo.DisplayDev.U32DeviceID = (uint)(0x1 << i);
                    if (deviceInfo.DisplayDev.IsDFP())
                    {
                        if (new CDisplayConfig().GetDisplayDeviceInfo(ref deviceInfo))
                        {
                            if (deviceInfo.bIsDisplayLinkDevice)
                                USBids |= (1U << i);// as displaylink is true , sdvo deviceType is DVOB , so this need to be first
                            else if (deviceInfo.bIsHDMIDevice)
                                HDMIids |= (1U << i);
                            else
                                DFPids |= (1U << i);// other dfp device types like DP,DVI
                        }
                        // Cleared so a later device, or one whose query fails, does not inherit
                        // this device's USB or HDMI flag.
                        deviceInfo.bIsDisplayLinkDevice = false;
                        deviceInfo.bIsHDMIDevice = false;
                    }

                    //doing it for all devices including USB and HDMI
                    CEDID.CEDID_V1_Block EdidData = new CEDID.CEDID_V1_Block();
                    EdidData.DsiplayDev.U32DeviceID = (uint)(0x1 << i);
                    if (EdidInfo.GetEDIDBlock(ref EdidData))
                    {
                        string strDisplayProductName = EdidData.MonitorName();
                        // Devices whose EDID has no monitor name get no entry, so their display
                        // string has no product name.
                        if(string.Empty!=strDisplayProductName)
                        {
                            CIntStringPair SerialData = new CIntStringPair((UInt32)(0x1 << i), strDisplayProductName);
                            DevSerialList.Add(SerialData);
                        }
                    }
                }
            }

            SetALL_DEV_IDs(availableDevices);
            SetHDMIIDs(HDMIids);
            SetUSBIDs(USBids);
            SetDFPIDs(DFPids);
        }
    }

    /// <summary>
    /// A numeric flag paired with its display text; ToString returns the text, so the pair can be
    /// shown directly.
    /// </summary>
    public class CIntStringPair
    {
        public uint U32Value;
        string _StdString;
        public CIntStringPair(uint u32Std, string stdString)
        {
            U32Value = u32Std;
            _StdString = stdString;
        }
        public override string ToString()
        {
            return _StdString;
        }
        /// <summary>
        /// A value of 0 is always supported; otherwise any overlap counts, so value 4 with mask 0x5
        /// is supported and value 2 is not.
        /// </summary>
        public bool IsSupported(uint u32SupportedStd)
        {
            if (0 == U32Value)
                return true;
            return ((u32SupportedStd & U32Value) != 0);
        }
    }
}
