/*
 * Holds system and per-display information for a report, and reads the graphics family ID once.
 * ChipSetCheck queries the driver on first use and keeps the result for the life of the process.
 * CInformation pre-fills two 16-slot arrays of CDisplayInformation. Setting InfoInstance raises
 * StateChanged with the new object for handlers attached through StatesChanged.
 */
using System;
using Microsoft.Win32;
using ServiceLibrary;
using GfxUIMetro.Options;
using GfxUIMetro.Power;

namespace GfxUIMetro.Options
{
    public static class ChipSetCheck
    {
        public static ulong UlChipsetID
        {
            get { return _UlChipsetID; }
        }

        /// <summary>
        /// The static initializer runs GetChipsetID once, and later reads of UlChipsetID return the
        /// cached value.
        /// </summary>
        static ulong _UlChipsetID = GetChipsetID();

        static ulong GetChipsetID()
        {
            ulong ulChipsetID = 0;

            GRAPHICS_FAMILY_NAME gfxFamName = new GRAPHICS_FAMILY_NAME();
            // A failed query yields 0, so callers see 0 both when the query fails and when the
            // driver reports family 0.
            bool ret = Settings.GetDisplayDriverInformation(ref gfxFamName);
            if (!ret)
                ulChipsetID = 0;
            else
                ulChipsetID = (ulong)gfxFamName.eFamilyName;

            return ulChipsetID;
        }

    }
    public class CEdidInfo : ServiceLibrary.CEDID
    {
    }

    public class CDisplayInfo : ServiceLibrary.CDisplayConfig
    {
    }

    public class CSettings : ServiceLibrary.Settings
    {
    }

    /// <summary>
    /// One display's report fields; each stays null or zero until filled.
    /// </summary>
    public class CDisplayInformation
    {
        public Int32 i32Device;
        public bool bActive;
        public bool bIsSupported;
        public ServiceLibrary.Utils.DFP_TYPES eDFPDevType;
        public string strDisplayType;
        public string strIsDPMSStandbySupported;
        public string strIsDPMSSuspendSupported;
        public string strIsActiveOffModeSupported;
        public string strGamma;
        public string strSerialNumber;
        public string strIsDDC2Supported;
        public string strHorSize;
        public string strVerSize;
        public string strDisplayName;
        public string strDisplayModes;
        public string strConnectorInfo;
        public string strDeviceType;
    }
    public class CInformation : FuncBaseClass
    {
        public uint nDisplays;
        public string strReportTitle;
        public string strDriverVersion;
        public string strOEMDriverVersion;
        public string strOSVersion;
        public string strDefaultOSLanguage;
        public string strDirectXVersion;
        public string strPhysicalMemory;
        public string strInUseGraphicsMemory;
        public string strMinGraphicsMemory;
        public string strMaxGraphicsMemory;
        public string strProcessorType;
        public string strProcessorSpeed;
        public string strVBIOSVersion;
        public string stradapterName;
        public AdapterInformation AdapterInfo;
        /// <summary>
        /// Field initializers run before this body, so both arrays already exist and each of the 16
        /// slots gets its own object.
        /// </summary>
        public CInformation()
        {
            for(int i=0;i<16;i++) 
            {
                DisplayInfo[i] = new CDisplayInformation();
            }
            for (int i = 0; i < 16; i++)
            {
                ReportInfo[i] = new CDisplayInformation();
            }
        }
        public CDisplayInformation[] DisplayInfo = new CDisplayInformation[16];
        public CDisplayInformation[] ReportInfo = new CDisplayInformation[16];
        /// <summary>
        /// Each report owns its own driver helper objects, created along with it.
        /// </summary>
        public SDVO_ENCODER_DATA Encoder = new SDVO_ENCODER_DATA();
        public CDisplayInfo dispInfo = new CDisplayInfo();

        public CEdidInfo EdidInfo = new CEdidInfo();
        public CEDID.CEDID_V1_Block EdidData = new CEDID.CEDID_V1_Block();

        public CSettings Settings = new CSettings();
        public CDevice AvailableDevices = new CDevice();

        public delegate void StateChangedDelegate( object aService );
        event StateChangedDelegate StateChanged;
        public event StateChangedDelegate StatesChanged
        {
            // Same lock-free CompareExchange loop as in CPower: retry until the combined list is
            // published against an unchanged field.
            add
            {
                StateChangedDelegate expected;
                StateChangedDelegate current = StateChanged;
                do
                {
                    expected = current;
                    StateChangedDelegate updated = (StateChangedDelegate)System.Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<StateChangedDelegate>(ref StateChanged, updated, expected);
                }
                while ((object)current != (object)expected);
            }
            remove
            {
                StateChangedDelegate expected;
                StateChangedDelegate current = StateChanged;
                do
                {
                    expected = current;
                    StateChangedDelegate updated = (StateChangedDelegate)System.Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<StateChangedDelegate>(ref StateChanged, updated, expected);
                }
                while ((object)current != (object)expected);
            }
        }

        object _infoInstance;
        /// <summary>
        /// Write-only; stores the value and then raises StateChanged with it.
        /// </summary>
        public object InfoInstance
        {
            set
            {
                _infoInstance = value;
                StateChanged?.Invoke( _infoInstance );
            }
        }


    }
}
