/*
 * Holds the hotkey options state as fifteen slots indexed by HOTKEYS value, each with a
 * resource-loaded display name, a default action text and a HotKeyCollection of editable per-slot
 * values. The global on/off flag is read from and written to the registry, with the current-user
 * key read first and the machine key as fallback. GetIsHotkeySupported decides which slots apply
 * on this system. It combines each slot's name resource with the detected display devices, the
 * rotation capabilities from CRotationInterface, a registry scaling option and the OS version.
 * Clone makes an independent copy for editing, and setting HKInstance notifies StatesChanged
 * subscribers.
 */
using GfxUIMetro.Options;
using Microsoft.Win32;
using ServiceLibrary;
using ServiceLibrary.HelperClasses;
using System;
using System.Collections.Generic;

namespace GfxUIMetro.Options
{
    /// <summary>
    /// ApplyVisibility is inherited from ApplyAnimationBase, so setting it on any instance raises
    /// the shared static AnimateApply event.
    /// </summary>
    public class HotKeySettings : FuncBaseClass, System.ICloneable
    {
        /// <summary>
        /// Clone copies this by reference, so a clone and its original point to the same window.
        /// </summary>
        public MainWindow parentWnd;

        /// <summary>
        /// Both lists are indexed by HOTKEYS value and filled once in the constructor; they are not
        /// refreshed if the resources change later.
        /// </summary>
        private string[] hotKeyStringList = new string[15];
        private string[] hotKeyActionList = new string[15];
        /// <summary>
        /// Holds one entry per slot, 15 after construction; Clone replaces each entry with its own
        /// copy.
        /// </summary>
        public HotKeyCollection[] HotKeys;

        private int _iHotkeysEnabled;
        /// <summary>
        /// This holds the int value of whether Hotkeys are enabled or disabled
        /// </summary>
        public int HotkeysEnabledInt
        {
            get { return _iHotkeysEnabled; }
            set { _iHotkeysEnabled = value; }
        }

        /// <summary>
        /// The constructor sets this before any registry read, so it holds 0 (the int default)
        /// until a caller or Clone assigns it.
        /// </summary>
        private int _iBackupHotkeysEnabled;
        /// <summary>
        /// This holds the int value of whether Hotkeys are enabled or disabled
        /// This is for resetting hotkeys to default only
        /// </summary>
        public int BackupHotkeysEnabledInt
        {
            get { return _iBackupHotkeysEnabled; }
            set { _iBackupHotkeysEnabled = value; }
        }

        private bool _bRotationEnabled;
        /// <summary>
        /// Returns if Rotation is enabled
        /// </summary>
        public bool IsRotationEnabled
        {
            get
            {
                // Each read queries CRotationInterface again; the field only keeps the latest
                // answer and nothing here reads it back.
                _bRotationEnabled = CRotationInterface.IsSupported();
                return _bRotationEnabled;
            }
        }

        private uint _uiSupRotations;
        /// <summary>
        /// Returns Rotations Supported
        /// </summary>
        public uint SupportedRotation
        {
            get
            {
                CRotationInterface.CDDCRotationOptions DDCRotationOptions = new CRotationInterface.CDDCRotationOptions();
                // The options are passed by ref, so the call may replace the object; the null
                // check below relies on that.
                CRotationInterface.GetDDCRotationSettings(ref DDCRotationOptions);

                if (DDCRotationOptions != null)
                {
                    // ORs the four displays' capability masks, so a rotation counts as supported
                    // if any display reports it; for example, masks 1 and 2 give 3, which enables
                    // the 90 and 180 hotkeys but not the 270 one.
                    _uiSupRotations = DDCRotationOptions.u32PrimaryRotationCaps |
                                        DDCRotationOptions.u32SecondaryRotationCaps |
                                        DDCRotationOptions.u32ThirdRotationCaps |
                                        DDCRotationOptions.u32FourthRotationCaps;
                }
                // If the query left the options null, the previous value is returned, which is 0
                // before any successful read.
                return _uiSupRotations;
            }
        }

       /// <summary>
       /// Constructor loads each hotkey's name and default action and creates an empty collection for each hotkey.
       /// </summary>
       public HotKeySettings()
       {
           // Fifteen slots, the same size as the two string lists; this loop can fill only HOTKEYS
           // values from 0 to 14.
           this.HotKeys = new HotKeyCollection[15];

           for (uint i = 0; i < 15; ++i)
           {
                // The loop index is compared to each HOTKEYS value, so a slot gets a name and an
                // action only when some listed enum member equals it; any other index gets null in
                // both lists.
                switch (i)
                {
                    case (uint)HOTKEYS.ENABLE_MONITOR:
                        hotKeyStringList[i] = ServiceLibrary.Utils.LoadResource("HotkeyEnableMonitor");
                        hotKeyActionList[i] = ServiceLibrary.Utils.LoadResource("HotkeyActionMonitorDefault");
                        break;
                    case (uint)HOTKEYS.ENABLE_TV:
                        hotKeyStringList[i] = ServiceLibrary.Utils.LoadResource("HotkeyEnableTV");
                        hotKeyActionList[i] = ServiceLibrary.Utils.LoadResource("HotkeyActionTVDefault");
                        break;
                    case (uint)HOTKEYS.ENABLE_LFP:
                         hotKeyStringList[i] = ServiceLibrary.Utils.LoadResource("HotkeyEnableLFP");
                         hotKeyActionList[i] = ServiceLibrary.Utils.LoadResource("HotkeyActionNotebookDefault");
                        break;
                    case (uint)HOTKEYS.ENABLE_DFP:
                         hotKeyStringList[i] = ServiceLibrary.Utils.LoadResource("HotkeyEnableDFP");
                         hotKeyActionList[i] = ServiceLibrary.Utils.LoadResource("HotkeyActionDFPDefault");  
                        break;
                    case (uint)HOTKEYS.ENABLE_PANELFITTING:
                         hotKeyStringList[i] = ServiceLibrary.Utils.LoadResource("HotkeyEnablePanelFitting"); 
                         hotKeyActionList[i] = ServiceLibrary.Utils.LoadResource("HotkeyActionPanelFittingDefault");
                       break;
                    case (uint)HOTKEYS.LAUNCH_UI:
                         hotKeyStringList[i] = ServiceLibrary.Utils.LoadResource("HotkeyLaunchUI");
                         hotKeyActionList[i] = ServiceLibrary.Utils.LoadResource("HotkeyActionUILaunchDefault");    
                       break;
                    case (uint)HOTKEYS.ROTATE_ZERO:
                         hotKeyStringList[i] = ServiceLibrary.Utils.LoadResource("HotkeyRotateZero");
                         hotKeyActionList[i] = ServiceLibrary.Utils.LoadResource("HotkeyActionRotateZeroDefault");  
                       break;
                    case (uint)HOTKEYS.ROTATE_90:
                         hotKeyStringList[i] = ServiceLibrary.Utils.LoadResource("HotkeyRotate90"); 
                         hotKeyActionList[i] = ServiceLibrary.Utils.LoadResource("HotkeyActionRotate90Default");    
                       break;
                    case (uint)HOTKEYS.ROTATE_180:
                         hotKeyStringList[i] = ServiceLibrary.Utils.LoadResource("HotkeyRotate180");   
                         hotKeyActionList[i] = ServiceLibrary.Utils.LoadResource("HotkeyActionRotate180Default");  
                       break;
                    case (uint)HOTKEYS.ROTATE_270:
                         hotKeyStringList[i] = ServiceLibrary.Utils.LoadResource("HotkeyRotate270");   
                         hotKeyActionList[i] = ServiceLibrary.Utils.LoadResource("HotkeyActionRotate270Default");
                       break;
                    case (uint)HOTKEYS.LAUNCH_TVWIZARD:
                         hotKeyStringList[i] = ServiceLibrary.Utils.LoadResource("HotkeyLaunchTVWizard"); 
                         hotKeyActionList[i] = ServiceLibrary.Utils.LoadResource("HotkeyActionLaunchTVWDefault");  
                       break;
                    case (uint)HOTKEYS.STATIC_DETECTION:
                         hotKeyStringList[i] = ServiceLibrary.Utils.LoadResource("HotkeyStaticDetection"); 
                         hotKeyActionList[i] = ServiceLibrary.Utils.LoadResource("HotkeyActionSDDefault");  
                       break;
                    case (uint)HOTKEYS.S3D:
                         hotKeyStringList[i] = ServiceLibrary.Utils.LoadResource("HotkeyEnableS3D");
                         hotKeyActionList[i] = ServiceLibrary.Utils.LoadResource("HotkeyActionS3DDefault");
                        break;
                    default:
                        hotKeyStringList[i] = null;
                        hotKeyActionList[i] = null;
                        break;
                }

               // Every slot gets an empty collection, even one with a null name, so no HotKeys
               // entry is null after construction and Clone can clone each one.
               HotKeys[i] = new HotKeyCollection();

           }
        
           // Backup to default hotkeys
           BackupHotkeysEnabledInt = this.HotkeysEnabledInt;
       }


        /// <summary>
        /// Compares the given display name with resource strings in turn, reloading each resource
        /// on every call, and returns a fixed code string for the first match. Names for the
        /// monitor, TV, TV wizard and S3D slots, and any unmatched name, give null.
        /// </summary>
        public string MapToCustomizationSupportedStrings(string hkeyString)
        {
            string ret = null;
            
            if (hkeyString == ServiceLibrary.Utils.LoadResource("HotkeyEnableLFP"))
            {
                ret = "3103";
            }
            else if (hkeyString == ServiceLibrary.Utils.LoadResource("HotkeyEnableDFP"))
            {
                ret = "3104";
            }
            else if (hkeyString == ServiceLibrary.Utils.LoadResource("HotkeyEnablePanelFitting"))
            {
                ret = "3105";
            }
            else if (hkeyString == ServiceLibrary.Utils.LoadResource("HotkeyLaunchUI"))
            {
                ret = "3106";
            }
            else if (hkeyString == ServiceLibrary.Utils.LoadResource("HotkeyRotateZero"))
            {
                ret = "3107";
            }
            else if (hkeyString == ServiceLibrary.Utils.LoadResource("HotkeyRotate90"))
            {
                ret = "3108";
            }
            else if (hkeyString == ServiceLibrary.Utils.LoadResource("HotkeyRotate180"))
            {
                ret = "3109";
            }
            else if (hkeyString == ServiceLibrary.Utils.LoadResource("HotkeyRotate270"))
            {
                ret = "3110";
            }
            else if (hkeyString == ServiceLibrary.Utils.LoadResource("HotkeyStaticDetection"))
            {
                ret = "9352";
            }

            return ret;
        }

        /// <summary>
        /// Sets HotkeysEnabledInt first, so the in-memory flag changes even when the registry write
        /// fails. Returns true only when the DWORD write succeeds; otherwise it shows the exception
        /// and returns false.
        /// </summary>
        public bool SaveHotKeyStatusToRegistry(bool hKeyStatus)
        {
            bool retVal = false;

            if (hKeyStatus == true)
            {
                HotkeysEnabledInt = 1;
            }
            else
            {
                HotkeysEnabledInt = 0;
            }

            try
            {
                // Registry.SetValue creates the key if it does not exist yet.
                Registry.SetValue("HKEY_CURRENT_USER\\Software\\Intel\\Display\\igfxcui\\HotKeys", "Enable", HotkeysEnabledInt, RegistryValueKind.DWord);
                retVal = true;
            }
            catch (Exception e)
            {
                retVal = false;
                Errors.ErrorMessageBox(e.ToString(), e);
            }
            return retVal;
        }

        /// <summary>
        /// Reads the flag from the current-user key, then from the local-machine key, and defaults
        /// to enabled (1) when neither has the value. Returns false only when the resulting flag is
        /// 0, so any other number, such as 2, counts as enabled.
        /// </summary>
        public bool GetHotKeyStatusFromRegistry()
        {
            bool retVal = true;
            try
            {
                // Registry.GetValue gives null here both when the key is missing and when the
                // value is missing, and either case starts the machine-key fallback.
                object value = Registry.GetValue("HKEY_CURRENT_USER\\Software\\Intel\\Display\\igfxcui\\HotKeys", "Enable", null);
                if (value != null)
                {
                    // The unboxing cast throws if the stored value is not a DWORD; the outer catch
                    // then shows the error, and HotkeysEnabledInt keeps whatever it held before.
                    HotkeysEnabledInt = (int)value;
                }
                else
                {
                    try
                    {
                        value = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Intel\\Display\\igfxcui\\HotKeys", "Enable", null);
                        if (value != null)
                        {
                            HotkeysEnabledInt = (int)value;
                        }
                        else
                        {
                            HotkeysEnabledInt = 1;
                        }
                    }
                    catch (Exception e)
                    {
                        // After a failure here the flag is left unchanged, and the return value
                        // follows its previous state.
                        Errors.ErrorMessageBox(e.ToString(), e);
                    }
                }
            }
            catch (Exception e1)
            {
                Errors.ErrorMessageBox(e1.ToString(), e1);
            }

            if (HotkeysEnabledInt == 0)
            {
                retVal = false;
            }

            return retVal;
        }


        /// <summary>
        /// Decides whether a slot should be offered: each listed case needs a non-empty name
        /// resource plus a hardware or system condition. Any other index, including the monitor,
        /// TV, TV wizard and S3D slots, returns false.
        /// </summary>
        public bool GetIsHotkeySupported(uint hKeyIndex, CDevice DetectedDevs)
        {
            bool retVal = false;
            string tStr;
            switch (hKeyIndex)
            {
                case(uint)HOTKEYS.ENABLE_LFP:
                    tStr = ServiceLibrary.Utils.LoadResource("HotkeyEnableLFP");
                    // The LFP and DFP slots are offered only when that device type is among the
                    // detected devices.
                    if ((tStr.Length > 0) && (DetectedDevs.IsLFP() == true))
                    {
                        retVal = true;
                    }
                    break;
                case (uint)HOTKEYS.ENABLE_DFP:
                    tStr = ServiceLibrary.Utils.LoadResource("HotkeyEnableDFP");
                    if ((tStr.Length > 0) && (DetectedDevs.IsDFP() == true))
                    {
                        retVal = true;
                    }
                    break;
                case (uint)HOTKEYS.ENABLE_PANELFITTING:
                    tStr = ServiceLibrary.Utils.LoadResource("HotkeyEnablePanelFitting");
                    if (tStr.Length > 0)
                    {
                        // When ExpansionAllDisplay is set, scaling is offered for CRT, LFP or TV
                        // devices; otherwise it is offered only with a DFP.
                        if (IsScalingHKeyMultiDisp() == true)
                        {
                           if ((DetectedDevs.IsCRT() == true) || (DetectedDevs.IsLFP()==true) || (DetectedDevs.IsTV()==true))
                           {
                               retVal = true;
                           }
                        }
                        else
                        {
                            if (DetectedDevs.IsDFP() == true)
                            {
                                retVal = true;
                            }
                        }
                    }
                    break;
                case (uint)HOTKEYS.LAUNCH_UI:
                    tStr = ServiceLibrary.Utils.LoadResource("HotkeyLaunchUI");
                    // The UI launch slot needs nothing beyond its name resource.
                    if (tStr.Length > 0)
                    {
                        retVal = true;   
                    }
                    break;
                case (uint)HOTKEYS.ROTATE_ZERO:
                    tStr = ServiceLibrary.Utils.LoadResource("HotkeyRotateZero");
                    // Zero rotation needs only rotation support, not a capability bit.
                    if ((tStr.Length > 0) && (IsRotationEnabled == true))
                    {
                        retVal = true;   
                    }
                    break;
                case (uint)HOTKEYS.ROTATE_90:
                    tStr = ServiceLibrary.Utils.LoadResource("HotkeyRotate90");
                    // Each use of SupportedRotation queries the capabilities again; the three
                    // rotate cases test bits 1, 2 and 4 for 90, 180 and 270.
                    if ((tStr.Length > 0) && (SupportedRotation & 1u) == 1u && (IsRotationEnabled == true))
                    {
                        retVal = true;   
                    }
                    break;
                case (uint)HOTKEYS.ROTATE_180:
                    tStr = ServiceLibrary.Utils.LoadResource("HotkeyRotate180");
                    if ((tStr.Length > 0) && (SupportedRotation & 2u) == 2u && (IsRotationEnabled == true) )
                    {
                        retVal = true;   
                    }
                    break;
                case (uint)HOTKEYS.ROTATE_270:
                    tStr = ServiceLibrary.Utils.LoadResource("HotkeyRotate270");
                    if ((tStr.Length > 0) && (SupportedRotation & 4u) == 4u && (IsRotationEnabled == true) )
                    {
                        retVal = true;   
                    }
                    break;
                case (uint)HOTKEYS.STATIC_DETECTION:
                    tStr = ServiceLibrary.Utils.LoadResource("HotkeyStaticDetection");
                    // True only when IsStaticDetectionSupported sees OS minor version 0 and the
                    // Settings query reports support.
                    if ((tStr.Length > 0) && (IsStaticDetectionSupported() == true))
                    {
                        retVal = true;
                    }
                    break;
                default:
                    break;
            }
            return retVal;    
        }


        /// <summary>
        /// The index must be below 15, or the array access throws IndexOutOfRangeException; slots
        /// with no HOTKEYS case return null.
        /// </summary>
        public string HotKeyStringName(uint hKeyIndex)
        {
            return this.hotKeyStringList[hKeyIndex];
        }

        /// <summary>
        /// Follows the same indexing rules as HotKeyStringName and returns the default action text
        /// loaded in the constructor.
        /// </summary>
        public string HotKeyActionID(uint hKeyIndex)
        {
            return hotKeyActionList[hKeyIndex];
        }

        /// <summary>
        /// Registry.GetValue returns i_Default (1) when the key exists but the value is missing,
        /// which gives true. When the key itself is missing it returns null, which gives false. A
        /// stored value gives true only when it is exactly 1.
        /// </summary>
        public bool IsScalingHKeyMultiDisp()
        {
            const int i_Default = 1;

            bool retVal = false;
            try
            {
                // For Expansion for all Displays
                object value = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Intel\\Display\\igfxcui\\hkcmd", "ExpansionAllDisplay", i_Default);
                if (value != null)
                {
                    // A value that is not a DWORD makes the cast throw; the error is shown and
                    // false is returned.
                    if (1 == (int)value)
                    {
                        retVal = true;
                    }
                    else
                    {
                        retVal = false;
                    }
                }
                
            }
            catch (Exception e)
            {
                Errors.ErrorMessageBox(e.ToString(), e);
            }
            return retVal;
        }

        /// <summary>
        /// Support is checked only when the OS minor version is 0; on any other minor version this
        /// returns false without calling Settings.
        /// </summary>
        public bool IsStaticDetectionSupported()
        {
            bool retVal = false;
            int iMinor = Environment.OSVersion.Version.Minor;

            if (0 == iMinor)
            {
               // GetStaticDetection fills retVal through ref, and whatever it leaves there is
               // returned.
               Settings.GetStaticDetection(ref retVal);

            }
            else
            {
                retVal = false;
            }


            return retVal;
        }

        /// <summary>
        /// Reads the current display configuration and returns true as soon as one display's S3D
        /// capability query succeeds. Returns false when the configuration read fails or when no
        /// display reports S3D.
        /// </summary>
        public bool IsS3DSupported()
        {
            bool bRet = false;
            CDisplayConfig cdc = new CDisplayConfig();
            CSystemConfig SysCfg = new CSystemConfig();

            if ( true == cdc.GetConfiguration(ref SysCfg) )
            {
                for (int i = 0; i < SysCfg.DispCfg.Length; i++)
                {
                    CDisplayConfig.CS3DCaps s3DCps = new CDisplayConfig.CS3DCaps();
                    // Only the device ID is set before the query, so it alone selects which
                    // display GetS3DCaps examines.
                    s3DCps.DisplayDev.U32DeviceID = SysCfg.DispCfg[i].DisplayDev.U32DeviceID;
                    if (true == cdc.GetS3DCaps(ref s3DCps))
                    {
                        bRet = true;
                        break;
                    }
                }
            }

            return bRet;
        }

        /// <summary>
        /// Holds editable state for one slot; the constructor creates each one with every string
        /// null and IsChanged false.
        /// </summary>
        public class HotKeyCollection : System.ICloneable
        {
            private bool bIsChanged;
            public bool IsChanged
            {
                get { return this.bIsChanged; }
                set { this.bIsChanged = value; }
            }

            private string defaultActionID;
            public string DefaultActionID
            {
                get { return this.defaultActionID; }
                set { this.defaultActionID = value; }
            }

            private string currentActionID;
            public string CurrentActionID
            {
                get { return this.currentActionID; }
                set { this.currentActionID = value; }
            }

            private string actionID;
            public string ActionID
            {
                get { return this.actionID; }
                set { this.actionID = value; }
            }

            private string stringID;
            public string StringID
            {
                get { return this.stringID; }
                set { this.stringID = value; }
            }

            /// <summary>
            /// MemberwiseClone copies the flag and the string references; strings are immutable, so
            /// a clone can be edited without affecting the original.
            /// </summary>
            public object Clone()
            {
                return this.MemberwiseClone();
            }

        }


        #region -------- EVENTS AND DELEGATES -----------

        public delegate void StateChangedDelegate(object aService);

        private StateChangedDelegate _StatesChanged;

        /// <summary>
        /// The custom add and remove update the backing delegate without a lock. Each builds a new
        /// combined delegate and retries if another thread swapped _StatesChanged between the read
        /// and the CompareExchange.
        /// </summary>
        public event StateChangedDelegate StatesChanged
        {
            add
            {
                StateChangedDelegate current;
                StateChangedDelegate target;
                do
                {
                    current = _StatesChanged;
                    // Combining with a null current returns value itself, so the first subscriber
                    // needs no special case.
                    target = (StateChangedDelegate)System.Delegate.Combine(current, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref _StatesChanged, target, current) != current);
            }
            remove
            {
                StateChangedDelegate current;
                StateChangedDelegate target;
                do
                {
                    current = _StatesChanged;
                    // Remove yields null once the last handler is gone, and the null-conditional
                    // raise in HKInstance handles that.
                    target = (StateChangedDelegate)System.Delegate.Remove(current, value);
                }

                while (System.Threading.Interlocked.CompareExchange(ref _StatesChanged, target, current) != current);
            }
        }

        #endregion

        #region PROPERTIES

        private object _hKeyInstance;
        /// <summary>
        /// Write-only: storing a value passes it to every StatesChanged subscriber, and the value
        /// is still stored when there are none.
        /// </summary>
        public object HKInstance
        {
            set
            {
                _hKeyInstance = value;
                // The delegate field is read once, so a handler removed on another thread cannot
                // turn this call into a null invocation.
                _StatesChanged?.Invoke(_hKeyInstance);
            }
        }
        #endregion


        /// <summary>
        /// The constructor reloads names and actions from resources and builds fresh collections;
        /// the enabled flags and the window reference are then copied. StatesChanged subscribers
        /// and the HKInstance value are not carried over to the copy.
        /// </summary>
        public object Clone()
        {
            HotKeySettings newHotKeySettings = new HotKeySettings() { HotkeysEnabledInt = this.HotkeysEnabledInt,
                BackupHotkeysEnabledInt = this.BackupHotkeysEnabledInt, parentWnd = this.parentWnd };
            for (int i = 0; i < this.HotKeys.Length; i++)
            {
                // Replaces the constructor's empty collections with copies of this object's, so
                // edits to the clone's hotkeys leave the original untouched.
                newHotKeySettings.HotKeys[i] = (HotKeyCollection)this.HotKeys[i].Clone();
            }

            return newHotKeySettings;
        }

    }

}
