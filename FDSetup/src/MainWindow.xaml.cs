/*
 * Drives the whole setup. The constructor checks preconditions, and in silent mode it runs the
 * firmware flash, the driver setup and the verify-service preparation on the spot, then ends the
 * process. Otherwise the window walks the user through the welcome, versions and password pages
 * and runs the same steps on a background thread. That thread reports progress through the static
 * _showUpdate event, whose UpdateUI handler moves each change onto the UI thread with the
 * dispatcher. The static _exitCode is overwritten by each external tool's exit code and by
 * failures, and SetFinalExitCode folds detailed codes into a few public ones before the process
 * ends.
 */
using System;
using System.Windows;
using System.Management;
using System.Diagnostics;
using System.Security.Principal;
using System.IO;
using System.Security.Cryptography;
using System.Xml.XPath;
using System.Threading;
using System.Timers;
using System.Media;
using System.Reflection;
using FDSetup.Resources;
using hpUIFramework;
using System.Security;
using System.Windows.Controls;
using FDSetup.Data;
using Microsoft.Win32;
using System.Diagnostics.CodeAnalysis;

namespace FDSetup
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : StyleWindow
    {
        #region Variables

        #region Enums
        /// <summary>
        /// These values serve both as this program's exit codes and as the exit codes of the flash
        /// tool and driver setup that UpdateBIOS and UpdateDrivers compare against. Before exit,
        /// SetFinalExitCode maps several detailed values to MissingComponent,
        /// MissingOrInvalidPassword or FDSetup_Error.
        /// </summary>
        public enum ReturnCode
        {
            Success                         = 0,

            SystemNotSupported              = 1,
            FailedToMakeWMICall             = 2,
            FirmwareUpdateException         = 3,
            DriverUpdateException           = 4,
            MissingComponent                = 5,
            TimeOut                         = 6,
            NeedPasswordFile                = 7,
            InvalidPassword                 = 8,
            FailedToCreatePasswordFile      = 9,
            PasswordFileNotFound            = 10,
            MissingComponentSetup           = 11,
            MissingComponentHpqFlash        = 12,
            MissingComponentConfigXml       = 13,
            MissingOrInvalidPassword        = 14,
            MissingDASLProviderInstaller    = 15,
            MissingPackageVersion           = 16,
            ACPowerRequired                 = 17,
            BadDetailedFileVersion          = 18,
            FDSetup_Error                   = 19,
            MissingVerifyTool               = 20,
            MissingUpdateManifestTool       = 21,
            FDSetupInternalError            = 22,
            MissingNotifierFile             = 23,

            /// <summary>
            /// Codes from 128 upward are compared with the external tools' exit codes; the checks
            /// in this class do not produce them.
            /// </summary>
            Flash_InvalidPassword           = 128,
            Flash_Error                     = 259,

            Driver_Reboot_Pending           = 350,
            Verify_In_Progress              = 351,

            Flash_SuccessRollback           = 3011,
            Flash_FailedRollback            = 3012,
            Flash_OlderThanCurrent          = 273,
            Flash_SameAsCurrent             = 282,
            Flash_BitLockerEnabled          = 290,
            RC_Verify_Failed                = 500,

            /// <summary>
            /// Besides meaning the user backed out, 1602 returned by the driver setup is read in
            /// UpdateDrivers as "drivers already current".
            /// </summary>
            UserCancelled                   = 1602,

            Driver_Fatalerror               = 1603,

            SuccessRebootRequired           = 3010,
        }

        /// <summary>
        /// Carried in UpdateStateEventArgs from the update thread to UpdateUI. UpdateUI handles
        /// NotStart, but OnRunUpdateThread never raises it.
        /// </summary>
        public enum UpdateState
        {
            NotStart        = 1,
            Updating        = 2,
            DonePassed      = 3,
            DoneFailed      = 4,
        }

        /// <summary>
        /// Selects the flash tool switches in BuildUpdateBiosArgs: Update adds -a and passes the
        /// live password file, while Revert adds -z and passes the saved copy.
        /// </summary>
        public enum UpdateBIOSType
        {
            Update          = 0,
            Revert          = 1,
        }

         /// <summary>
         /// Passed as the sender of _showUpdate so UpdateUI knows which progress row or failure
         /// text to change; FDSetup stands for the verify-service preparation step.
         /// </summary>
         public enum Component
        {
            Firmware        = 0,
            Driver          = 1,
            FDSetup = 2,
        }
        #endregion

        #region Public Vars
        /// <summary>
        /// Starts as UserCancelled, so a window closed before any step ran exits with 1602.
        /// App.OnExit hands the final value to the process.
        /// </summary>
        public static int       _exitCode           = (int)ReturnCode.UserCancelled;
        /// <summary>
        /// Set only from the Done page's restart checkbox; App.OnExit restarts the computer when it
        /// is true.
        /// </summary>
        public static bool      _rebootRequired     = false;
        public static UpdateState appState          = UpdateState.NotStart;

        #endregion

        #region Private Vars
        private string _pswdString            = string.Empty;
        private bool        _isPasswordSet      = false;
        /// <summary>
        /// Runs OnRunUpdateThread in loud mode; StyleWindow_Closed waits briefly for it and then
        /// aborts it.
        /// </summary>
        private Thread      _runSetupThread;
        private BiosData    _biosData           = new BiosData();
        /// <summary>
        /// Field initializers run before the constructor body, so the version comparison and its
        /// log line happen even when only the usage text is shown.
        /// </summary>
        private FDIDetailFile   detailedFile    = new FDIDetailFile();

        public delegate void EventHandler(object sender, UpdateStateEventArgs e);

        /// <summary>
        /// Static, with UpdateUI added by UpdateInLoudMode. It is raised only from the update
        /// thread, which does not check it for null, so a handler must be attached before that
        /// thread starts.
        /// </summary>
        public static event EventHandler _showUpdate = null;
       
        #endregion
        /// <summary>
        /// Counts password attempts. ValidatePassword increments it before checking, so the third
        /// wrong entry ends on the failure page.
        /// </summary>
        private int         _numRetries         = 0;
        /// <summary>
        /// Set by UpdateDrivers after a failed driver step when the firmware was restored or never
        /// changed; it selects the driver failure message.
        /// </summary>
        public bool _rollbackFirmwareSucceeded  = false;
        #endregion Variables

        #region Constructors

        private RequiredComponents  components;
        private CommandLine cmd;
        /// <summary>
        /// True when the flash tool reported the firmware already current (282). UpdateDrivers then
        /// skips the rollback, and SetFinalExitCode uses the flag to choose between 0 and 3010.
        /// </summary>
        private bool _sameBiosVersion = false;
        /// <summary>
        /// True when the driver setup returned 1602, read as drivers already current. Together with
        /// _sameBiosVersion it selects the no-update page.
        /// </summary>
        private bool _sameDriversVersion = false;
        
        /// <summary>
        /// Every check runs before the window is shown, so silent mode and usage end the process
        /// here through Environment.Exit without the window ever appearing.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            components = new RequiredComponents();
            cmd = new CommandLine();

            // Usage is shown instead of any check, and the exit below follows with _exitCode still
            // at its UserCancelled default.
            if (cmd.ShowUsages)
            {
                ShowUsages();
            }
            else
            {
                ReturnCode rc = CheckRequirements();

                if (rc == ReturnCode.Success)
                {
                    Global.log.Information("Check requirements passed.");

                    // Made only after every requirement passes and before any change to firmware
                    // or drivers. A failure is logged but does not stop the setup.
                    RestorePoint restorePoint = new RestorePoint();
                    bool createRestorePoint = restorePoint.CreateRestorePoint();

                    Global.log.Information("Create Restore point return {0} ", createRestorePoint? "passed" : "failed");

                    if (cmd.SilentMode)
                    {
                        // The whole update runs synchronously on this thread. Its result becomes
                        // the exit code, which the exit path below still folds.
                        _exitCode = UpdateInSilentMode();
                    }
                }
                else
                {
                    _exitCode = (int)rc;

                    // In silent mode no page is shown, so only the failure code reaches the exit
                    // below.
                    if (!cmd.SilentMode)
                    {
                        if (_exitCode == (int)ReturnCode.UserCancelled)
                        {
                            SetErrorCodeAndExitApp();
                        }
                        else
                        {
                            // Loud-mode failures leave the window open on this page. Its OK button
                            // closes the window, and StyleWindow_Closed then sets the exit code.
                            ShowRequirementFailPage(rc);
                        }
                    }
                }
            }

            if (cmd.ShowUsages || cmd.SilentMode)
            {
                if (cmd.SilentMode)
                {
                    // Deletes any password file, including one the caller supplied with /p,
                    // together with its rollback copy.
                    DeletePasswordFile();
                }
                
                // The window has not been shown on this path, so the process ends here with the
                // folded code.
                SetErrorCodeAndExitApp();
                return;
            }

            Global.log.Information("Exit app.  Exit code = {0}", _exitCode.ToString());
        }

        private void SetErrorCodeAndExitApp()
        {
            // The code must be folded first, because Environment.Exit ends the process with
            // exactly the value passed to it.
            SetFinalExitCode();

            Global.log.Information("Exit app.  Exit code = {0}", _exitCode.ToString());
            Environment.Exit(_exitCode);
        }

        /// <summary>
        /// Passes on AC power, or on battery with at least 25 percent left. For example,
        /// BatteryLifePercent 0.3 becomes 30 and passes, while 0.2 becomes 20 and yields
        /// ACPowerRequired.
        /// </summary>
        private ReturnCode CheckPowerStatus()
        {
            ReturnCode rc = ReturnCode.ACPowerRequired;

            if (System.Windows.Forms.SystemInformation.PowerStatus.PowerLineStatus == System.Windows.Forms.PowerLineStatus.Online)
            {
                rc = ReturnCode.Success;
            }
            else  // Running on batteries
            {
                float batt = 0f;
                batt = System.Windows.Forms.SystemInformation.PowerStatus.BatteryLifePercent * 100;
                if (batt >= 25)
                {
                    rc = ReturnCode.Success;
                }
            }

            return rc;
        }

        private void ShowUsages()
        {
            MessageBox.Show(Resource.Usage, Resource.Title_App, MessageBoxButton.OK);
        }

        /// <summary>
        /// Shows the failure text for rc and hides Cancel, so only OK remains; OK then reaches the
        /// last branch of ButtonOK_Click and closes. Codes without a case keep whatever text the
        /// page already holds.
        /// </summary>
        private void ShowRequirementFailPage(ReturnCode rc)
        {
            PanelWelcome.Visibility = Visibility.Collapsed;
            PanelRequirementFail.Visibility = Visibility.Visible;

            ButtonCancel.Visibility = Visibility.Collapsed;

            switch (rc)
            {
                case ReturnCode.MissingComponentSetup:
                    TextBlockRequireFailed.Text = string.Format(Resource.Error_Component_Missing, "Setup.exe");
                    break;
                case ReturnCode.MissingComponentConfigXml:
                    TextBlockRequireFailed.Text = string.Format(Resource.Error_Component_Missing, "Config.xml");
                    break;
                case ReturnCode.MissingComponentHpqFlash:
                    TextBlockRequireFailed.Text = string.Format(Resource.Error_Component_Missing, "HpqFlash.exe");
                    break;
                case ReturnCode.FailedToMakeWMICall:
                    TextBlockRequireFailed.Text = Resource.Error_Getting_System_Info;
                    break;
                case ReturnCode.MissingDASLProviderInstaller:
                    TextBlockRequireFailed.Text = string.Format(Resource.Error_Component_Missing, "InstallDASLProvider.exe");
                    break;
                case ReturnCode.MissingPackageVersion:
                    TextBlockRequireFailed.Text = string.Format(Resource.Error_Component_Missing, "FDIVersion.dll");
                    break;
                case ReturnCode.MissingVerifyTool:
                    TextBlockRequireFailed.Text = string.Format(Resource.Error_Component_Missing, "FDVerifySvc.exe");
                    break;
                case ReturnCode.MissingUpdateManifestTool:
                    TextBlockRequireFailed.Text = string.Format(Resource.Error_Component_Missing, "FDManifest.exe");
                    break;
                case ReturnCode.MissingNotifierFile:
                    TextBlockRequireFailed.Text = string.Format(Resource.Error_Component_Missing, "FDNotifier.exe");
                    break;
                case ReturnCode.SystemNotSupported:
                    TextBlockRequireFailed.Text = Resource.Error_System_Not_Supported;
                    break;
                // This page is reached only in loud mode, where NeedPasswordFile cannot arise, so
                // that code has no case here.
                case ReturnCode.PasswordFileNotFound:
                    TextBlockRequireFailed.Text = string.Format(Resource.Error_Password_File_Not_Found, cmd.PasswordFile);
                    break;
                case ReturnCode.ACPowerRequired:
                    TextBlockRequireFailed.Text = Resource.Error_No_AC;
                    break;
                // Pending restart and verify-in-progress also replace the page title, because they
                // ask the user to wait or restart rather than report a missing part.
                case ReturnCode.Driver_Reboot_Pending:
                    TextBlockRequireFailed.Text = Resource.Error_Rerun_Pending_Restart;
                    LabelRequirementFailTitle.Content = Resource.Reboot_Pending_Title;
                    break;
                case ReturnCode.Verify_In_Progress:
                    TextBlockRequireFailed.Text = Resource.Error_Verify_In_Progress;
                    LabelRequirementFailTitle.Content = Resource.Title_Setup_Error;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// _isPasswordSet is updated only on a successful read, so it stays false when the provider
        /// fails. CheckRequirements reads LastErrorCode afterwards rather than using the return
        /// value.
        /// </summary>
        private int GetBiosData()
        {
            Global.log.TraceIn();

            _biosData.LoadSettings();
            if (_biosData.LastErrorCode == 0)
            {
                _isPasswordSet = _biosData.IsAdminPasswordSet;
            }

            Global.log.TraceOut("_biosData.LastErrorCode = " + _biosData.LastErrorCode.ToString());

            return _biosData.LastErrorCode;
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure wins: pending restart, verify in
        /// progress (skipped with /f), firmware settings, package and password files, then power.
        /// For example, with both the restart key present and a low battery, the result is
        /// Driver_Reboot_Pending.
        /// </summary>
        private ReturnCode CheckRequirements()
        {
            Global.log.TraceIn();

            ReturnCode rc = ReturnCode.Success;
            if (PendingRestartKeyExists())
            {
                rc = ReturnCode.Driver_Reboot_Pending;
            }

            if (rc == ReturnCode.Success && !(cmd.ForceInstallMode) && IsVerifyInProgress())
            {
                rc = ReturnCode.Verify_In_Progress;
            }

            if (rc == ReturnCode.Success)
            {
                // Must run before AllRequiredFilesExisted, which depends on the _isPasswordSet
                // value set here.
                GetBiosData();

                // BiosData's codes: 7 means the machine is unsupported and 6 means the provider is
                // missing; any other nonzero code maps to FailedToMakeWMICall.
                if (_biosData.LastErrorCode != 0)
                {
                    // If BIOS Adaptation is not supported on the system, display Fail page..
                    if (_biosData.LastErrorCode == 7)
                    {
                        rc = ReturnCode.SystemNotSupported;
                    }
                    else if (_biosData.LastErrorCode == 6)
                    {
                        rc = ReturnCode.MissingDASLProviderInstaller;
                    }
                    else
                    {
                        rc = ReturnCode.FailedToMakeWMICall;  // For now this is just a catch all for any error forwarded from the dll..
                    }
                }

                // Check required component
                if (rc == ReturnCode.Success)
                {
                    rc = AllRequiredFilesExisted();
                }

                if (rc == ReturnCode.Success)
                {
                    rc = CheckPowerStatus();
                }
            }

            Global.log.TraceOut("Return code rc = " + rc.ToString());

            return rc;
        }

        /// <summary>
        /// Stops at the first missing component, checking the driver setup, config, flash tool,
        /// version file, verify tool, manifest tool and notifier in that order.
        /// </summary>
        private ReturnCode AllRequiredFilesExisted()
        {
            Global.log.TraceIn();

            ReturnCode rc = ReturnCode.Success;

            rc = components.IntelSetupExeExists ? ReturnCode.Success : ReturnCode.MissingComponentSetup;
            if (rc == ReturnCode.Success)
            {
                rc = components.IntelConfigXMLExists ? ReturnCode.Success : ReturnCode.MissingComponentConfigXml;
            }
            if (rc == ReturnCode.Success)
            {
                rc = components.HpqFlashExeExists ? ReturnCode.Success : ReturnCode.MissingComponentHpqFlash;
            }
            if (rc == ReturnCode.Success)
            {
                rc = components.FDIVersionFileExists ? ReturnCode.Success : ReturnCode.MissingPackageVersion;
            }
            if (rc == ReturnCode.Success)
            {
                rc = components.FDVerifySvcFileExists ? ReturnCode.Success : ReturnCode.MissingVerifyTool;
            }
            if (rc == ReturnCode.Success)
            {
                rc = components.FDManifestFileExists ? ReturnCode.Success : ReturnCode.MissingUpdateManifestTool;
            }
            if (rc == ReturnCode.Success)
            {
                rc = components.FDNotifierFileExists ? ReturnCode.Success : ReturnCode.MissingNotifierFile;
            }

            // If System is Password protected, check provided credentials
            if (rc == ReturnCode.Success && _isPasswordSet)
            {
                // Silent mode cannot prompt, so a password-protected machine needs /p naming a
                // file that exists.
                if (cmd.SilentMode)
                {
                    if (string.IsNullOrEmpty(cmd.PasswordFile))
                    {
                        rc = ReturnCode.NeedPasswordFile;
                    }
                    else if (!CheckFile(cmd.PasswordFile))
                    {
                        rc = ReturnCode.PasswordFileNotFound;
                    }
                }
                else if (!string.IsNullOrEmpty(cmd.PasswordFile) && !CheckFile(cmd.PasswordFile)) 
                {
                    // In loud mode /p is optional: only a file that is named but missing fails,
                    // and without /p the password page asks later.
                    rc = ReturnCode.PasswordFileNotFound;
                }
            }

            Global.log.TraceOut("rc = " + rc.ToString());

            return rc;
        }

        private bool CheckFile(string fullFileName)
        {
            bool isSucceeded = true;

            if (!File.Exists(fullFileName))
            {
                Global.log.Verbose("Missing file {0}", fullFileName);
                isSucceeded = false;
            }

            return isSucceeded;
        }
        #endregion

        /// <summary>
        /// Body of the background update thread: firmware first, drivers only if the flash passed,
        /// then verify preparation. Each step is announced through _showUpdate with its Component
        /// as the sender.
        /// </summary>
        private void OnRunUpdateThread()
        {
            bool updated = false;
            UpdateState state = UpdateState.NotStart;

            // Run BIOS updated in a separate thread
            _showUpdate(Component.Firmware, new UpdateStateEventArgs(UpdateState.Updating));

            // Run BIOS Flash
            updated = UpdateBIOS();
            state = (updated) ? UpdateState.DonePassed : UpdateState.DoneFailed;
            _showUpdate(Component.Firmware, new UpdateStateEventArgs(state));

            // Run Driver updated in a separate thread
            if (updated)
            {
                // Run Driver Updated
                _showUpdate(Component.Driver, new UpdateStateEventArgs(UpdateState.Updating));

                // On failure, UpdateDrivers has already tried the firmware rollback before it
                // returns.
                updated = UpdateDrivers();

                if (updated)
                {
                    bool verifyReady = SetupToLaunchVerifyTool();
                    // Written whether or not verify preparation succeeded, so later runs report a
                    // pending restart until the computer restarts.
                    CreatePendingRestartKey();

                    if (!verifyReady)
                    {
                        // Reports the preparation failure and returns early, so the driver row
                        // never gets its final state. UpdateUIOnFailed shows the generic setup
                        // text for FDSetup_Error.
                        _showUpdate(Component.FDSetup, new UpdateStateEventArgs(UpdateState.DoneFailed));
                        return;
                    }
                }

                state = (updated) ? UpdateState.DonePassed : UpdateState.DoneFailed;
                _showUpdate(Component.Driver, new UpdateStateEventArgs(state));
            }
        }

        #region Helper methods
        /// <summary>
        /// Runs the flash tool with the revert switches and the saved password copy, waiting up to
        /// two minutes; only exit code 3011 counts as success. Unlike UpdateBIOS it leaves
        /// _exitCode alone, so the driver failure code survives for the message and the process
        /// exit.
        /// </summary>
        private bool RevertBIOSUpdate()
        {
            Global.log.TraceIn();

             bool                isSucceeded = true;
            bool                createNoWindow = true;
            string              applicationPath = string.Empty;
            int                 waitDelayMills = 120000;             // wait delay mills to BIOS verification social in case got hung
            bool                ignoreError = false;
            string              fileName = null;
            string              arguments = null;
            bool                useShellExecute = false;
            string              initialDirectory = null;


            ignoreError = true;
            waitDelayMills = 120000;        // 2 minutes

            fileName = Path.Combine(components.AppPath + components.HpqFlashExePath);
            initialDirectory = Path.Combine(components.AppPath + components.SystemBIOSPath);
            // Depends on BuildUpdateBiosArgs(Update) having run earlier, since that call is what
            // gives SavedPasswordFile its value.
            arguments = BuildUpdateBiosArgs(UpdateBIOSType.Revert);

            ProcessStartInfo startInfo = new ProcessStartInfo(fileName, arguments ?? string.Empty)
            {
                UseShellExecute = useShellExecute,
                CreateNoWindow = !createNoWindow,
                Verb = applicationPath ?? string.Empty,
                WorkingDirectory = initialDirectory
            };

            Global.log.Information("Launching process {0}, Arguments: {1}", fileName, arguments ?? string.Empty);

            try
            {
                using (Process process = Process.Start(startInfo))
                {
                    bool hasExited = process.WaitForExit(waitDelayMills);

                    if (hasExited)
                    {
                        Global.log.Information("Process has exited with code {0}", process.ExitCode);

                        int   exitCode = process.ExitCode;

                        // 3011 is Flash_SuccessRollback; 3012 or any other value counts as a
                        // failed rollback.
                        if (exitCode != (int)ReturnCode.Flash_SuccessRollback)
                        {
                            isSucceeded = false;
                        }
                    }
                    else
                    {
                        Global.log.Information("Process has not exited after {0} ms", waitDelayMills.ToString());

                        if (ignoreError)
                        {
                            Global.log.Verbose("Killing rogue process");
                            process.Kill();
                        }
                        isSucceeded = false;
                    }
                }
            }
            // Catch all errno
            catch (FileNotFoundException ex)
            {
                Global.log.Error("Exception occurred while updating BIOS. Error : " + ex.Message);
                isSucceeded = false;
            }
            catch (Exception ex)
            {
                Global.log.Error("Exception occurred while updating BIOS. Error : " + ex.Message);
                isSucceeded = false;
            }

            Global.log.TraceOut("isSucceeded = " + isSucceeded.ToString());

            return isSucceeded;
        }

        /// <summary>
        /// Runs the flash tool with the update switches from its package folder, waiting up to two
        /// minutes. Success means exit code 0, 3010 or 282. A hang, a missing file or any other
        /// exception sets _exitCode to TimeOut, MissingComponent or FirmwareUpdateException
        /// respectively.
        /// </summary>
        private bool UpdateBIOS()
        {
            Global.log.TraceIn();

            bool                isSucceeded = true;
            bool                createNoWindow = true;
            string              applicationPath = string.Empty;
            int                 waitDelayMills = 120000;             // wait delay mills to BIOS verification social in case got hung
            bool                ignoreError = false;                 // killing process when detected any unexpected hung
            string              fileName = null;
            string              arguments = null;
            bool                useShellExecute = false;

            ignoreError = true;                 // killing process when detected any unexpected hung
            waitDelayMills = 120000;            // 2 minutes

            fileName = Path.Combine(components.AppPath + components.HpqFlashExePath);
            string initialDirectory = Path.Combine(components.AppPath + components.SystemBIOSPath);
            // Building the update arguments also copies the password file for a later rollback.
            arguments = BuildUpdateBiosArgs(UpdateBIOSType.Update);

            ProcessStartInfo startInfo = new ProcessStartInfo(fileName, arguments ?? string.Empty)
            {
                UseShellExecute = useShellExecute,
                CreateNoWindow = !createNoWindow,
                Verb = applicationPath ?? string.Empty,
                WorkingDirectory = initialDirectory
            };
       
            Global.log.Information("Launching BIOS update process {0}, Arguments: {1}", fileName, arguments ?? string.Empty);

            try
            {
                //  Fix HpqFlash.exe hung issue.  It requied to create directory here though it's only for temporary
                startInfo.EnvironmentVariables.Add("TempPath", @"C:\Temp");

                using (Process process = Process.Start(startInfo))
                {
                    bool hasExited = process.WaitForExit(waitDelayMills);

                    if (hasExited)
                    {
                        Global.log.Information("BIOS update process has exited with code {0}", process.ExitCode);
                        int exitCode = process.ExitCode;
                        // _exitCode takes the raw flash code, for example 128 for a wrong
                        // password, which UpdateUIOnFailed and SetFinalExitCode interpret later.
                        _exitCode = exitCode;

                        if (exitCode != (int)ReturnCode.SuccessRebootRequired && exitCode != (int)ReturnCode.Success)
                        {
                            // 282 means the firmware is already current: the step counts as
                            // passed, and the flag later skips the rollback and shapes the final
                            // exit code.
                            if (exitCode == (int)ReturnCode.Flash_SameAsCurrent)          //  282
                            _sameBiosVersion = true;
                            else
                            {
                                isSucceeded = false;
                            }
                        }
                    }
                    else
                    {
                        Global.log.Information("BIOS update process has not exited after {0} ms", waitDelayMills.ToString());

                        if (ignoreError)
                        {
                            Global.log.Verbose("Killing rogue BIOS update process");
                            process.Kill();
                        }

                        isSucceeded = false;
                        // TimeOut (6) leads UpdateUIOnFailed to show the timeout message.
                        _exitCode = (int)ReturnCode.TimeOut;
                    }
                }
            }
            // Catch all errno
            catch (FileNotFoundException ex)
            {
                Global.log.Error("Exception occurred while updating BIOS. Error : " + ex.Message);
                isSucceeded = false;
                _exitCode = (int)ReturnCode.MissingComponent;
            }
            catch (Exception ex)
            {
                Global.log.Error("Exception occurred while updating BIOS. Error : " + ex.Message);
                isSucceeded = false;
                _exitCode = (int)ReturnCode.FirmwareUpdateException;
            }

            Global.log.TraceOut("isSucceeded = " + isSucceeded.ToString());

            return isSucceeded;
        }

        /// <summary>
        /// Runs the driver setup silently with -s -fo from the package folder and waits up to ten
        /// minutes. 3010, 350 and 1602 count as success, with 1602 meaning the drivers were already
        /// current. Any other code, a hang or an exception fails the step and triggers the firmware
        /// rollback below.
        /// </summary>
        private bool UpdateDrivers()
        {
            Global.log.TraceIn();

            bool                isSucceeded = true;
            bool                createNoWindow = true;
            string              applicationPath = string.Empty;
            int                 waitDelayMills = 0;             // wait delay mills to BIOS verification social in case got hung
            bool                ignoreError = false;                 // killing process when detected any unexpected hung
            string              fileName = null;
            string              arguments = null;
            bool                useShellExecute = false;

            fileName = Path.Combine(components.AppPath + components.IntelSetupExePath);
            arguments = "-s -fo";
            string initialDirectory = Path.Combine(components.AppPath + components.PackagePath);

            waitDelayMills = 600000;            // 10 minutes            
            ignoreError = true;

            ProcessStartInfo startInfo = new ProcessStartInfo(fileName, arguments ?? string.Empty)
            {
                UseShellExecute = useShellExecute,
                CreateNoWindow = !createNoWindow,
                Verb = applicationPath ?? string.Empty,
                WorkingDirectory = initialDirectory
            };

            Global.log.Information("Launching Intel Setup process {0}, Arguments: {1}", fileName, arguments ?? string.Empty);

            try
            {
                using (Process process = Process.Start(startInfo))
                {
                    bool hasExited = process.WaitForExit(waitDelayMills);

                    if (hasExited)
                    {
                        Global.log.Information("Intel Setup process has exited with code {0}", process.ExitCode);
                        int exitCode = process.ExitCode;
                        // Overwrites the flash tool's code, so after this method _exitCode holds
                        // the driver setup's code or the failure code set by this method.
                        _exitCode = exitCode;
                        if (exitCode != (int)ReturnCode.SuccessRebootRequired && exitCode != (int)ReturnCode.Driver_Reboot_Pending && exitCode != (int)ReturnCode.UserCancelled)
                        {
                            isSucceeded = false;
                        }
                        else if (exitCode == (int)ReturnCode.UserCancelled)
                        {
                            _sameDriversVersion = true;
                        }
                    }
                    else
                    {
                        Global.log.Information("Intel Setup process has not exited after {0} ms", waitDelayMills.ToString());

                        if (ignoreError)
                        {
                            Global.log.Verbose("Killing Intel Setup process");
                            process.Kill();
                        }
                        isSucceeded = false;
                        _exitCode = (int)ReturnCode.TimeOut;
                    }
                }
            }
            catch (FileNotFoundException ex)
            {
                Global.log.Error("Exception occurred while updating driver. Error : " + ex.Message);
                isSucceeded = false;
                _exitCode = (int)ReturnCode.MissingComponent;
            }
            // Catch all errno
            catch (Exception ex)
            {
                Global.log.Error("Exception occurred while updating driver. Error : " + ex.Message);
                isSucceeded = false;
                _exitCode = (int)ReturnCode.DriverUpdateException;
            }
             
            // On failure, roll back the firmware update unless the firmware was already current.
            if (!isSucceeded)
            {
                // Firmware that was already current was never changed, so there is nothing to undo
                // and the rollback counts as done. For example, if the flash returned 282 and the
                // driver setup failed with 1603, the message says the revert passed.
                if (!_sameBiosVersion)
                {
                    if (RevertBIOSUpdate())
                    {
                        _rollbackFirmwareSucceeded = true;
                    }
                    else
                    {
                        Global.log.Error("Rollback BIOS Update failed");
                    }
                }
                else
                {
                    _rollbackFirmwareSucceeded = true;
                }
            }

            Global.log.TraceOut("isSucceeded = " + isSucceeded.ToString());
            return isSucceeded;
        }

        /// <summary>
        /// Switches to the failure page and builds its text from _exitCode, which each message
        /// receives as {0}. Must run on the UI thread: UpdateUI calls it through the dispatcher,
        /// and PanelWelcomeOK calls it directly from a click.
        /// </summary>
        private void UpdateUIOnFailed(Component component)
        {
            PanelButtons.Visibility = Visibility.Visible;
            PanelProgress.Visibility = Visibility.Collapsed;
            PanelVersions.Visibility = Visibility.Collapsed;
            ButtonCancel.Visibility = Visibility.Collapsed;
            appState = UpdateState.DoneFailed;
            PanelFailed.Visibility = Visibility.Visible;
            String msg;

            if (component == Component.Firmware)
            {
                string errMsg = Resource.Error_UpdateBIOS_Generic;
                // For example, a flash exit code of 290 shows the BitLocker text with "290" filled
                // in; codes without their own text fall back to the generic message.
                if (_exitCode == (int)ReturnCode.TimeOut)             // 6
                {
                    errMsg = Resource.Error_UpdateBIOS_Timeout;
                }
                else if (_exitCode == (int)ReturnCode.Flash_InvalidPassword)        // 128
                {
                    errMsg = Resource.Error_UpdateBIOS_InvalidPW;
                }
                else if (_exitCode == (int)ReturnCode.Flash_OlderThanCurrent)       // 273
                {
                    errMsg = Resource.Error_UpdateBIOS_CannotDowngrade;
                }
                else if (_exitCode == (int)ReturnCode.Flash_BitLockerEnabled)       // 290
                {
                    errMsg = Resource.Error_UpdateBIOS_BitLockerEnabled;
                }

                msg = string.Format(errMsg, _exitCode.ToString());
                TextBlockFailed.Text = msg;
            }
            else if (component == Component.Driver)
            {
                string errMsg;
                // The message depends on whether the firmware is back at its previous state and on
                // whether the driver setup hung.
                if (_rollbackFirmwareSucceeded)
                {
                    errMsg = Resource.Error_UpdateDriver_RevertPassed;
                    if (_exitCode == (int)ReturnCode.TimeOut)
                    {
                        errMsg = Resource.Error_UpdateDriver_Timeout_RevertPassed;
                    }
                }
                else
                {
                    errMsg = Resource.Error_UpdateDriver_RevertFailed;
                    if (_exitCode == (int)ReturnCode.TimeOut)
                    {
                        errMsg = Resource.Error_UpdateDriver_Timeout_RevertFailed;
                    }
                }
                msg = string.Format(errMsg, _exitCode.ToString());
                TextBlockFailed.Text = msg;
            }
            else if (component == Component.FDSetup)
            {
                string errMsg;
                if (_exitCode == (int)ReturnCode.BadDetailedFileVersion)
                {
                    errMsg = Resource.Error_FDSetupFailed_VersionFile;
                }
                else
                {
                    errMsg = Resource.Error_FDSetupFailed_Generic;
                }
                msg = string.Format(errMsg, _exitCode.ToString());
                TextBlockFailed.Text = msg;
            }
        }

        /// <summary>
        /// Handler for _showUpdate, raised on the update thread, with a boxed Component as the
        /// sender. Each change is queued with BeginInvoke, so the update thread never waits for the
        /// UI, and queued changes run in the order they were raised.
        /// </summary>
        private void UpdateUI(object sender, UpdateStateEventArgs e)
        {
            try
            {
                // A sender that is not a Component throws InvalidCastException, which the catch
                // below logs, leaving the UI unchanged.
                Component component = (Component)sender;
                UpdateState state = e.State;

                // Update BIOS thread
                if (component == Component.Firmware)
                {
                    // The delegate captures state and component, so each queued action keeps the
                    // values of the event that raised it.
                    Dispatcher.BeginInvoke((ThreadStart)delegate()
                        {
                            if (state == UpdateState.NotStart)
                            {
                                imageBiosChecked.Visibility = Visibility.Collapsed;
                                rectInstallBios.Visibility = Visibility.Collapsed;
                            }
                            else if (state == UpdateState.Updating)
                            {
                                textboxBIOSDescription.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
                                textboxBIOSDescription.Visibility = Visibility.Visible;

                                imageBiosChecked.Visibility = Visibility.Collapsed;
                                rectInstallBios.Visibility = Visibility.Visible;
                            }
                            else if (state == UpdateState.DonePassed)
                            {
                                imageBiosChecked.Visibility = Visibility.Visible;
                                rectInstallBios.Visibility = Visibility.Collapsed;
                                imageBiosChecked.Visibility = Visibility.Visible;
                                textboxBIOSDescription.SetValue(TextBlock.FontWeightProperty, FontWeights.Normal);
                            }
                            else if (state == UpdateState.DoneFailed)
                            {
                                UpdateUIOnFailed(component);
                            }
                        });
        }

                // Update Driver thread
                if (component == Component.Driver)
                {
                    Dispatcher.BeginInvoke((ThreadStart)delegate()
                        {
                            if (state == UpdateState.NotStart)
                            {
                                imageDriverChecked.Visibility = Visibility.Collapsed;
                                rectInstallDrivers.Visibility = Visibility.Collapsed;
                            }
                            else if (state == UpdateState.Updating)
                            {
                                textboxDriverDescription.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
                                textboxDriverDescription.Visibility = Visibility.Visible;

                                imageDriverChecked.Visibility = Visibility.Collapsed;
                                rectInstallDrivers.Visibility = Visibility.Visible;
                            }
                            else if (state == UpdateState.DonePassed)
                            {
                                // The driver row reaching DonePassed is the final success signal,
                                // so the Done page or the no-update page is shown here.
                                UpdateUIOnSuccess();
                                imageDriverChecked.Visibility = Visibility.Visible;
                                rectInstallDrivers.Visibility = Visibility.Collapsed;
                            }
                            else if (state == UpdateState.DoneFailed)
                            {
                                UpdateUIOnFailed(component);
                            }
                        });
                }

            //Update FDSetup thread
            if (component == Component.FDSetup)
            {
                // FDSetup is raised only for a failure, so the state is not inspected.
                Dispatcher.BeginInvoke((ThreadStart)delegate()
                {
                    UpdateUIOnFailed(component);
                });
            }
        }
            catch (InvalidCastException ex)
            {
                Global.log.Error(ex.ToString());
            }
        }

        /// <summary>
        /// When both the firmware and the drivers were already current, the no-update page replaces
        /// the Done page. In either case OK is relabelled Restart and Cancel is hidden.
        /// </summary>
        private void UpdateUIOnSuccess()
        {
            PanelProgress.Visibility = Visibility.Collapsed;
            if (_sameBiosVersion && _sameDriversVersion)
            {
                PanelCancel.Visibility = Visibility.Visible;
            }
            else
            {
                PanelDone.Visibility = Visibility.Visible;
            }
            PanelButtons.Visibility = Visibility.Visible;
            ButtonOK.Content = Resource.Restart;
            ButtonCancel.Visibility = Visibility.Collapsed;
            appState = UpdateState.DonePassed;
        }

        /// <summary>
        /// One OK button serves every page, so the handler acts on whichever panel is visible,
        /// tested in this order; the final branch covers the requirement failure page.
        /// </summary>
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            Global.log.TraceIn();

            if (PanelWelcome.Visibility == Visibility.Visible)
            {
                PanelWelcomeOK();
                
            }
            else if (PanelVersions.Visibility == Visibility.Visible)
            {
                PanelVersionsOK();
            }
                
            else if ( PanelPassword.Visibility == Visibility.Visible)
            {
                PanelPasswordOK();
            }
            // Just going to hide away cancel page
            else if (PanelCancel.Visibility == Visibility.Visible)
            {
                Global.log.Verbose("No update needed.  BIOS and drivers already installed");
                // Nothing was changed, so _exitCode stays at the driver setup's 1602, which
                // StyleWindow_Closed then folds to 0 or 3010.
                Close();
            }

            else if (PanelDone.Visibility == Visibility.Visible)
            {
                Global.log.Verbose("User has selected the OK/Reboot button from the Done Panel.");
                // This is the only path that can set the restart flag; App.OnExit reads it after
                // the window closes.
                _rebootRequired = checkRestart.IsChecked == true;
                Close();
            }

            else if (PanelFailed.Visibility == Visibility.Visible)
            {
                Global.log.Verbose("User has selected the OK button from the Failed Panel.");
                Close();
            }
            
            else
            {
                Global.log.Verbose("Requirements failed !!!");
                Close();
            }

            Global.log.TraceOut();
        }

        /// <summary>
        /// Checks the typed password with the firmware, writes it to an encrypted file that becomes
        /// cmd.PasswordFile, clears the box and starts the update. A wrong password clears the box
        /// and shows the retry hint until the attempt limit is reached.
        /// </summary>
        private void PanelPasswordOK()
        {
            Global.log.TraceIn();

            bool isSucceeded = ValidatePassword();

            if (isSucceeded)
            {
                isSucceeded = CreatePasswordFile();

                pwPassword.Password = string.Empty;
                PanelPassword.Visibility = Visibility.Collapsed;

                if (isSucceeded)
                {
                    PanelProgress.Visibility = Visibility.Visible;

                    appState = UpdateState.Updating;
                    // The password file exists now, so the flash arguments will include it.
                    isSucceeded = UpdateInLoudMode();
                } 
                else  // can't save password file
                {
                    Global.log.Verbose("Failed to create password file");

                    PanelPassword.Visibility = Visibility.Collapsed;
                    PanelFailed.Visibility = Visibility.Visible;
                    ButtonCancel.Visibility = Visibility.Collapsed;

                    TextBlockFailed.Text = Resource.Error_CreatePWFile;
                    _exitCode = (int)ReturnCode.FailedToCreatePasswordFile;
                }
            }
            else  // Bad password
            {
                pwPassword.Password = string.Empty;
                pwPassword.Focus();

                // Trace: the first and second wrong entries leave _numRetries at 1 and 2 and show
                // the hint; the third brings it to 3 and ends on the failure page with
                // InvalidPassword.
                if (_numRetries < 3)
                {
                    textblockPasswordError.Visibility = Visibility.Visible;
                }
                else // alredy retried 3 times, exit app
                {
                    PanelPassword.Visibility = Visibility.Collapsed;
                    PanelFailed.Visibility = Visibility.Visible;
                    ButtonCancel.Visibility = Visibility.Collapsed;

                    TextBlockFailed.Text = Resource.Password_Error_Exceed;
                    _exitCode = (int)ReturnCode.InvalidPassword;
                }
            }

            Global.log.TraceOut();
        }

        /// <summary>
        /// Fills the versions page from detailedFile and shows the text that matches the install
        /// mode. Unlike silent mode, a downgrade is offered here and runs if the user confirms.
        /// </summary>
        private void PanelWelcomeOK()
        {
            PanelWelcome.Visibility = Visibility.Collapsed;
            PanelVersions.Visibility = Visibility.Visible;
            textNewVersion.Text = detailedFile.NewDetailedFileVersion;
            textCurrentVersion.Text = detailedFile.CurrentDetailedFileVersion;

            switch (detailedFile.InstallMode)
            {
                case FDIDetailFile.InstallModeType.Upgrade:
                    TextBlockVersionsUpgrade.Visibility = Visibility.Visible;
                    break;
                case FDIDetailFile.InstallModeType.Downgrade:
                    TextBlockVersionsDowngrade.Visibility = Visibility.Visible;
                    break;
                case FDIDetailFile.InstallModeType.ReInstall:
                    TextBlockVersionsRepair.Visibility = Visibility.Visible;
                    break;
                case FDIDetailFile.InstallModeType.NewInstall:                  // Continue install without showing detailed version screen.
                    // New installs skip the versions page and go straight to the password or
                    // progress step.
                    PanelVersionsOK();
                    break;
                case FDIDetailFile.InstallModeType.UnKnown:
                     Global.log.Information("Cannot obtain detailed version information. No update is performed.");
                    _exitCode = (int)ReturnCode.BadDetailedFileVersion;
                    // The failure page appears at once; PanelVersions was made visible above, and
                    // UpdateUIOnFailed collapses it again.
                    UpdateUIOnFailed(Component.FDSetup);
                    break;
                default:
                    break;
            }
 
        }

        /// <summary>
        /// The password page appears only when the firmware has a password and no /p file was
        /// given. Otherwise the update starts at once, using the command-line file if there is one.
        /// </summary>
        private void PanelVersionsOK()
        {
            PanelVersions.Visibility = Visibility.Collapsed;

            if (_isPasswordSet && string.IsNullOrEmpty(cmd.PasswordFile))              // Combine "EnterPassword" and "updating" screen
            {
                PanelPassword.Visibility = Visibility.Visible;
                pwPassword.Focus();
            }
            else  // Combine "EnterPassword" and "updating" screen
            {
                PanelProgress.Visibility = Visibility.Visible;

                appState = UpdateState.Updating;
                UpdateInLoudMode();
            }
        }

        /// <summary>
        /// Writes the encrypted password to Data.bin under TemporaryPath and points
        /// cmd.PasswordFile at it, so BuildUpdateBiosArgs passes it to the flash tool and the close
        /// handler deletes it.
        /// </summary>
        private bool CreatePasswordFile()
        {
            bool isSucceeded = true;

            string dataFile = Path.Combine(components.TemporaryPath, "Data.bin");

            try
            {
                Password.EncryptAndSavePswdStr(pwPassword.SecurePassword, dataFile);                 // Encrypt pswdBox's SecureString and write encoded data to the file system
                cmd.PasswordFile = dataFile;
            }
            catch (Exception ex)
            {
                Global.log.Error("Exception occurred while encrypt password.  Error : " + ex.Message);
                isSucceeded = false;
            }

            return isSucceeded;
        }

        /// <summary>
        /// Copies the password file into TemporaryPath with "2" appended to its name; for example,
        /// Data.bin becomes Data.bin2, and RevertBIOSUpdate passes that copy. Returns false when
        /// there is no file to copy or the copy throws.
        /// </summary>
        private bool SavePasswordFile()
        {
            bool isSucceeded = true;

            if (!string.IsNullOrEmpty(cmd.PasswordFile) && CheckFile(cmd.PasswordFile))
            {
                try
                {
                    string passwordInFileName = Path.GetFileName(cmd.PasswordFile);
                    string passwordInSavedFileName = Path.Combine(components.TemporaryPath, passwordInFileName);
                    cmd.SavedPasswordFile = passwordInSavedFileName + "2";

                    File.Copy(cmd.PasswordFile, cmd.SavedPasswordFile);
                }
                catch (Exception ex)
                {
                    Global.log.Error("Exception occurred while making a copy of data file.  Error : " + ex.Message);
                    isSucceeded = false;
                }
            }
            else  // can't save password file
            {
                isSucceeded = false;
                Global.log.Error("Cannot find this file : " + cmd.PasswordFile);
            }

            return isSucceeded;
        }

        /// <summary>
        /// Deletes the password file and its rollback copy and clears both paths. The first path
        /// may name a file given with /p, which is removed too. An exception stops the method, so a
        /// failure on the first file leaves the copy in place.
        /// </summary>
        private bool DeletePasswordFile()
        {
            bool isSucceeded = true;

            try
            {
                if (File.Exists(cmd.PasswordFile))
                {
                    File.Delete(cmd.PasswordFile);
                    cmd.PasswordFile = null;
                }

                if (File.Exists(cmd.SavedPasswordFile))
                {
                    File.Delete(cmd.SavedPasswordFile);
                    cmd.SavedPasswordFile = null;
                }
            }
            catch (Exception ex)
            {
                Global.log.Verbose("Exception occurred while delete file.  Error : " + ex.Message);
                isSucceeded = false;
            }

            return isSucceeded;
        }

        /// <summary>
        /// The attempt is counted before the firmware is asked, so every check, right or wrong,
        /// adds one.
        /// </summary>
        private bool ValidatePassword()
        {
            _numRetries++;

            return _biosData.ValidateAdminPassword(pwPassword.Password);
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Global.log.TraceIn();

            // StyleWindow_Closing still blocks this close while the progress panel is visible.
            _exitCode = (int)ReturnCode.UserCancelled;
            Close();

            Global.log.TraceOut();
        }

        /// <summary>
        /// Cancelling the close keeps the window and process alive until UpdateUIOnSuccess or
        /// UpdateUIOnFailed collapses the progress panel.
        /// </summary>
        private void StyleWindow_Closing(object sender , System.ComponentModel.CancelEventArgs e)
        {
            Global.log.TraceIn();

            // Don't close while updating
            if (PanelProgress.Visibility == Visibility.Visible)
            {
                Global.log.Verbose("ignore close command while update is in progress");
                e.Cancel = true;
            }

            Global.log.TraceOut();
        }

        /// <summary>
        /// Runs after the window closes: turns a plain 0 into 3010, gives the update thread 250 ms
        /// before aborting it, removes the password files and folds the exit code. For example,
        /// flash 282 followed by driver 1602 leaves _exitCode at 1602, which SetFinalExitCode turns
        /// into 0.
        /// </summary>
        private void StyleWindow_Closed(object sender, EventArgs e)
        {
            if (_exitCode == (int)ReturnCode.Success)       // Exit code is 0 after done "Update".  
            {
                _exitCode = (int)ReturnCode.SuccessRebootRequired;
            }

            if ((_runSetupThread != null) && !_runSetupThread.Join(250))
            {
                _runSetupThread.Abort();
            }

            DeletePasswordFile();

            SetFinalExitCode();

            Global.log.Information("Exit code = {0}", _exitCode.ToString());
        }
        #endregion

        #region Registry
        //  Will be used by SCCM installer
        private static void CreatePendingRestartKey()
        {
            // Volatile keys last only until the next restart, so PendingRestartKeyExists blocks
            // new runs until the computer restarts.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey("Software\\MellaDor\\FDSetupPending", RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryOptions.Volatile))
            {
                if (key != null)
                {
                    key.SetValue("PendingRestart", "true");
                }
            }
        }

        //  Will be used by SCCM installer
        private static bool PendingRestartKeyExists()
        {
            // Only the key's presence matters; none of its values are read.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\MellaDor\\FDSetupPending"))
            {
                if (key != null)
                {
                    return true;
                }
            }

            return false;
        }

        //  Will be used by SCCM installer
        private static bool IsVerifyInProgress()
        {
            bool  isVerifyInProgress = false;

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\MellaDor\\FDSetup"))
            {
                if (key != null)
                {
                    // A missing value reads as "false", and a non-string value becomes null
                    // through as; only a case-insensitive "True" counts as in progress.
                    string strval = key.GetValue("VerifyInProgress", "false") as string;

                    if (strval != null)
                    {
                        isVerifyInProgress = Boolean.TrueString.Equals(strval, StringComparison.InvariantCultureIgnoreCase);
                    }
                }
            }

            return isVerifyInProgress;
        }
        #endregion

        private bool SetupToLaunchVerifyTool()
        {
            Global.log.TraceIn();

            // Prepares the background verify service as a chain: manifest, execution mode,
            // notifier Run key (loud mode only), in-progress flag, files, version file, service
            // install, then access settings. Each step runs only if every step before it
            // succeeded, and any failure sets FDSetup_Error.
            bool bSuccess = true;

            bSuccess = GenerateUpdateManifestFile();
            if (bSuccess)
            {
                Verify verify = new Verify();
                bSuccess = verify.SaveFDSetupExecutionMode(cmd.SilentMode);
                if (bSuccess && !cmd.SilentMode)
                {
                    //Create Run key here.  Background verify service will launch FDNotifier
                    bSuccess = verify.CreateFDNotifierRunKey();
                }
                if (bSuccess)
                {
                   bSuccess = verify.SetVerifyInProgressValue(Boolean.TrueString);
                }
                if (bSuccess)
                {
                    bSuccess = verify.CopyVerifyFiles(cmd.SilentMode);
                }
                if (bSuccess)
                {
                    bSuccess = detailedFile.CopyVersionFile();
                }
                if (bSuccess)
                {
                    bSuccess = verify.InstallVerifySvc();
                }
                if (bSuccess)
                {
                    // Only the registry and tools-folder results count; the other two folder
                    // settings run without affecting the result.
                    bSuccess = verify.ConfigureRegistrySecurity("");
                    bSuccess &= verify.ConfigureVerifyToolsFolderSecurity("");
                    verify.ConfigureHpProgramFilesFolderSecurity("");
                    verify.ConfigureHpFdiFolderSecurity("", null);
                }
                else
                {
                    // Cleanup runs when a step up to the service install fails; a failure in the
                    // access settings above leaves everything installed.
                    Global.log.Information("Failed to install verify service.  Delete Run registry and verifying files.");

                    // Delete Run registry and verifying files if the service failed to install.
                    verify.DeleteFDSetupRunKey();
                    verify.DeleteFDSetupFolder();
                    verify.SetVerifyInProgressValue(Boolean.FalseString);
                }
                
            }
            else
            {
                Global.log.Error("Failed to generate Update Manifest file.");
            }

            if (!bSuccess)
            {
                Global.log.Information("Prepare for verifying process failed.");
                _exitCode = (int)ReturnCode.FDSetup_Error;
            }
            else
            {
                Global.log.Information("Prepare for verifying process completed successfully.");
            }

            Global.log.TraceOut("bSuccess = " + bSuccess.ToString());

            return bSuccess;
        }

        #region Updates
        private bool UpdateInLoudMode()
        {
            Global.log.TraceIn();

            bool isSuccess = true;

            // Hides the OK and Cancel buttons for the whole run. UpdateUI is added to _showUpdate
            // before the thread starts, so the first Updating event already has a handler; the
            // method returns at once, and results arrive later through the event.
            PanelButtons.Visibility = Visibility.Collapsed;

            // Register event handler
            _showUpdate += new EventHandler(UpdateUI);

            // Start thread to perform update
            _runSetupThread = new System.Threading.Thread(new System.Threading.ThreadStart(OnRunUpdateThread));
            // A background thread does not keep the process alive after the window's thread ends.
            _runSetupThread.IsBackground = true;
            _runSetupThread.Start();         

             Global.log.TraceOut("isSuccess = " + isSuccess.ToString());

            return isSuccess;
        }

        private int UpdateInSilentMode()
        {
            Global.log.TraceIn();

            int return_Code = 0;

            // Silent runs go ahead for new installs, reinstalls and upgrades, or for any mode with
            // /f. A downgrade without /f ends with UserCancelled, and an unreadable version ends
            // with BadDetailedFileVersion.
            if (cmd.ForceInstallMode || detailedFile.InstallMode == FDIDetailFile.InstallModeType.NewInstall
                || detailedFile.InstallMode == FDIDetailFile.InstallModeType.ReInstall
                || detailedFile.InstallMode == FDIDetailFile.InstallModeType.Upgrade)
            {
                if (UpdateBIOS())
                {
                    if (UpdateDrivers())
                    {
                        // Its result is not checked here; a failure still surfaces because it sets
                        // _exitCode to FDSetup_Error.
                        SetupToLaunchVerifyTool();
                        CreatePendingRestartKey();
                    }
                }
                else
                {
                    Global.log.Verbose("Update BIOS failed");
                }
            }

            else if (detailedFile.InstallMode == FDIDetailFile.InstallModeType.UnKnown)
            {
                Global.log.Information("Cannot obtain detailed version information. No update is performed.");
                _exitCode = (int)ReturnCode.BadDetailedFileVersion;
            }
            else
            {
                Global.log.Information("Same or older version. No update is performed.");
                _exitCode = (int)ReturnCode.UserCancelled;
            }

            // Returns whatever the last step left in _exitCode, for example 3010 from the driver
            // setup after a full run.
            return_Code = _exitCode;

            Global.log.TraceOut("Return code = {0}", return_Code.ToString());

            return return_Code;
        }

        /// <summary>
        /// Both forms run silently and log to a file in TemporaryPath, with the quoted path
        /// directly after -l and no space. An update with a password therefore reads -s -a
        /// -l"&lt;log&gt;" -p"&lt;password file&gt;".
        /// </summary>
        public string BuildUpdateBiosArgs(UpdateBIOSType type)
        {
            string logFile = Path.Combine(components.TemporaryPath, "HpqFlash.log");

            string arguments = "-s -l" + "\"" + logFile + "\"";

            if (type == UpdateBIOSType.Revert)
            {
                 arguments = "-s -z -l" + "\"" + logFile + "\"";
            }
            else if(type == UpdateBIOSType.Update)
            {
                arguments = "-s -a -l" + "\"" + logFile + "\"";
            }

            if (_isPasswordSet && !string.IsNullOrEmpty(cmd.PasswordFile))
            {
                 if (type == UpdateBIOSType.Update)
                 {
                     SavePasswordFile();  // Make a copy of password file for rollback process.  it needs to new password file name

                     arguments = arguments + " -p" + "\"" + cmd.PasswordFile + "\"";
                 }
                 if (type == UpdateBIOSType.Revert)
                 {
                         // SavedPasswordFile is set only by the Update branch above, so a revert
                         // depends on an earlier update call.
                         arguments = arguments + " -p" + "\"" + cmd.SavedPasswordFile + "\"";
                 }
            }

            return arguments;
        }

        /// <summary>
        /// First treats 1602 with current drivers as success: 0 when the firmware was also current,
        /// 3010 otherwise. It then folds detailed codes into groups; for example, 12 and 20 become
        /// MissingComponent (5), 128 becomes MissingOrInvalidPassword (14) and 18 becomes
        /// FDSetup_Error (19). Other codes, including tool exit codes, pass unchanged.
        /// </summary>
        private void SetFinalExitCode()
        {
            if (_exitCode == (int)ReturnCode.UserCancelled && _sameDriversVersion)
            {
                if (_sameBiosVersion)
                {
                    _exitCode = (int)ReturnCode.Success;
                }
                else
                {
                    _exitCode = (int)ReturnCode.SuccessRebootRequired;
                }
            }

            switch (_exitCode)
            {
                case (int)ReturnCode.MissingComponentSetup:
                case (int)ReturnCode.MissingComponentHpqFlash:
                case (int)ReturnCode.MissingComponentConfigXml:
                case (int)ReturnCode.MissingDASLProviderInstaller:
                case (int)ReturnCode.MissingPackageVersion:
                case (int)ReturnCode.MissingVerifyTool:
                case (int)ReturnCode.MissingUpdateManifestTool:
                case (int)ReturnCode.MissingNotifierFile:
                    _exitCode = (int)ReturnCode.MissingComponent;
                    break;

                case (int)ReturnCode.NeedPasswordFile:
                case (int)ReturnCode.InvalidPassword:
                case (int)ReturnCode.PasswordFileNotFound:
                case (int)ReturnCode.Flash_InvalidPassword:                                     // 128
                    _exitCode = (int)ReturnCode.MissingOrInvalidPassword;
                    break;
                
                case (int)ReturnCode.FirmwareUpdateException:
                case (int)ReturnCode.DriverUpdateException:
                case (int)ReturnCode.FailedToCreatePasswordFile:
                case (int)ReturnCode.BadDetailedFileVersion:
                    _exitCode = (int)ReturnCode.FDSetup_Error;
                    break;               

                default:
                    break;
            }

            Environment.ExitCode = _exitCode;
        }

        // Launch FDManifest.exe to generate UpdateManifest.xml file to verfiy service tool
        private bool GenerateUpdateManifestFile()
        {
            Global.log.TraceIn();

            // Runs the manifest tool without arguments from the package folder and waits ten
            // seconds. Only exit code 0 counts as success, and a tool still running after the wait
            // is killed.
            bool isSucceeded = true;
            bool createNoWindow = true;
            string applicationPath = string.Empty;
            int waitDelayMills = 0;
            bool ignoreError = true;
            string fileName = null;
            string arguments = null;
            bool useShellExecute = false;

            fileName = Path.Combine(components.AppPath + components.FDManifestFilePath);
            //   FDManifest.exe has no paramteter
            arguments = "";
            string initialDirectory = components.AppPath;
            waitDelayMills = 10000;        // 10 seconds           

            ProcessStartInfo startInfo = new ProcessStartInfo(fileName, arguments ?? string.Empty)
            {
                UseShellExecute = useShellExecute,
                CreateNoWindow = !createNoWindow,
                Verb = applicationPath ?? string.Empty,
                WorkingDirectory = initialDirectory
            };

            Global.log.Information("Launching FDManifest process {0}, Arguments: {1}", fileName, arguments ?? string.Empty);

            //  Fix HpqFlash.exe hung issue.  It requied to create directory here though it's only for temporary
            startInfo.EnvironmentVariables.Add("TempPath", @"C:\Temp");

            try
            {
                using (Process process = Process.Start(startInfo))
                {
                    bool hasExited = process.WaitForExit(waitDelayMills);

                    if (hasExited)
                    {
                        Global.log.Information("FDManifest Process has exited with code {0}", process.ExitCode);

                        int exitCode = process.ExitCode;
 
                        if (exitCode != 0)
                        {
                            isSucceeded = false;
                        }
                    }
                    else
                    {
                        Global.log.Information("FDManifest Process has not exited after {0} ms", waitDelayMills.ToString());

                        if (ignoreError)
                        {
                            Global.log.Verbose("Killing FDManifest process");
                            process.Kill();
                        }

                        isSucceeded = false;
                    }
                }

            }
            // Catch all errno
            catch (FileNotFoundException ex)
            {
                Global.log.Error("Exception occurred while creating UpdateManifest.xml. Error : " + ex.Message);
                isSucceeded = false;
            }
            catch (Exception ex)
            {
                Global.log.Error("Exception occurred while UpdateManifest.xml. Error : " + ex.Message);
                isSucceeded = false;
            }

            Global.log.TraceOut("isSucceeded = " + isSucceeded.ToString());

            return isSucceeded;
        }
        #endregion
    }                   // end of class MainWindow

}                       // end of namespace FDSetup
