/*
 * Prepares what the post-restart check needs: values under the FDSetup key in HKLM, a Run value
 * that starts the notifier at logon, copies of the check files in VerifyToolsFolder, an automatic
 * service, and access rights on the folders and the key. Each public method goes through Run, so
 * it logs any exception and returns false instead of throwing. ConfigureVerifyToolsFolderSecurity
 * fails unless CopyVerifyFiles has created the folder. ConfigureRegistrySecurity fails unless
 * SaveFDSetupExecutionMode or SetVerifyInProgressValue has created the key.
 */
using System;
using System.IO;
using System.Management;
using System.Security.AccessControl;
using Microsoft.Win32;

namespace FDSetup
{
    // Prepares the check that runs after the restart: the check service (FDVerifySvc.exe), the notifier
    // (FDNotifier.exe, started by the Run key in interactive mode), their files, registry values and access rights.
    public class Verify
    {
        private const string FDSetupKey = "Software\\MellaDor\\FDSetup";
        private const string RunKey = "Software\\Microsoft\\Windows\\CurrentVersion\\Run";
        private const string NotifierValue = "FDNotifier";
        private const string ServiceName = "FDVerifySvc";
        /// <summary>
        /// This is Win32_Service.Create's code for an already existing service. InstallVerifySvc
        /// treats it like success, so a repeated run keeps the installed service.
        /// </summary>
        private const uint SERVICE_EXISTS = 23;

        // SYSTEM and Administrators: full control; Users: read (and execute).
        private const string FolderSddl = "D:PAI(A;OICI;FA;;;SY)(A;OICI;FA;;;BA)(A;OICI;0x1200a9;;;BU)";
        /// <summary>
        /// Both SDDL strings begin with a protected DACL, so entries inherited from the parent are
        /// not applied. CI lets each entry pass on to subkeys.
        /// </summary>
        private const string RegistrySddl = "D:PAI(A;CI;KA;;;SY)(A;CI;KA;;;BA)(A;CI;KR;;;BU)";

        /// <summary>
        /// Supplies AppPath and the relative file names; its constructor reads the application's
        /// base directory.
        /// </summary>
        private readonly RequiredComponents components = new RequiredComponents();

        public bool SaveFDSetupExecutionMode(bool silentMode)
        {
            return SetFDSetupValue("ExecutionMode", silentMode ? "Silent" : "Interactive");
        }

        public bool SetVerifyInProgressValue(string value)
        {
            return SetFDSetupValue("VerifyInProgress", value);
        }

        public bool CreateFDNotifierRunKey()
        {
            return Run(() =>
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RunKey))
                {
                    // The path is quoted because it lies under Program Files, whose name contains
                    // a space; unquoted, it could be split when Windows starts it at logon.
                    key.SetValue(NotifierValue, "\"" + Path.Combine(RequiredComponents.VerifyToolsFolder, components.FDNotifierFilePath) + "\"");
                }
            });
        }

        public bool DeleteFDSetupRunKey()
        {
            return Run(() =>
            {
                // OpenSubKey returns null when the Run key is missing, leaving nothing to delete.
                // DeleteValue with false does not throw for an absent value, so repeated calls
                // still return true.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RunKey, true))
                {
                    if (key != null)
                    {
                        key.DeleteValue(NotifierValue, false);
                    }
                }
            });
        }

        // Copies the check service, the update manifest and, in interactive mode, the notifier.
        public bool CopyVerifyFiles(bool silentMode)
        {
            return Run(() =>
            {
                // CreateDirectory does nothing if the folder exists. It is needed because
                // File.Copy does not create the target folder.
                Directory.CreateDirectory(RequiredComponents.VerifyToolsFolder);
                CopyToVerifyToolsFolder(components.FDVerifySvcFilePath);
                CopyToVerifyToolsFolder(components.UpdateManifestFilePath);
                if (!silentMode)
                {
                    CopyToVerifyToolsFolder(components.FDNotifierFilePath);
                }
            });
        }

        public bool DeleteFDSetupFolder()
        {
            return Run(() =>
            {
                // A missing folder counts as success. The recursive delete removes the copied
                // files as well.
                if (Directory.Exists(RequiredComponents.VerifyToolsFolder))
                {
                    Directory.Delete(RequiredComponents.VerifyToolsFolder, true);
                }
            });
        }

        // Installs the check service to start automatically (at the next restart); an installed one is kept.
        public bool InstallVerifySvc()
        {
            Global.log.TraceIn();

            // A return code other than 0 or SERVICE_EXISTS throws inside the action; Run catches
            // it, logs it and returns false.
            bool isSucceeded = Run(() =>
            {
                using (ManagementClass services = new ManagementClass(@"\\.\root\cimv2:Win32_Service"))
                using (ManagementBaseObject inParams = services.GetMethodParameters("Create"))
                {
                    inParams["Name"] = ServiceName;
                    inParams["DisplayName"] = ServiceName;
                    // The path is quoted for the same reason as the Run value: the Program Files
                    // path contains a space.
                    inParams["PathName"] = "\"" + Path.Combine(RequiredComponents.VerifyToolsFolder, components.FDVerifySvcFilePath) + "\"";
                    inParams["ServiceType"] = (byte)16;        // own process
                    inParams["ErrorControl"] = (byte)1;        // normal
                    inParams["StartMode"] = "Automatic";
                    inParams["DesktopInteract"] = false;

                    using (ManagementBaseObject outParams = services.InvokeMethod("Create", inParams, null))
                    {
                        uint result = Convert.ToUInt32(outParams["ReturnValue"]);
                        Global.log.Information("Create service {0} returned {1}", ServiceName, result);
                        // For example, 0 means a new service was created, and 23 means the
                        // existing one is kept with its settings unchanged. Any other code, such
                        // as 2, throws and ends as false.
                        if (result != 0 && result != SERVICE_EXISTS)
                        {
                            throw new InvalidOperationException("Win32_Service.Create returned " + result);
                        }
                    }
                }
            });

            Global.log.TraceOut("isSucceeded = " + isSucceeded.ToString());

            return isSucceeded;
        }

        // The access rights are given in SDDL; "" gives the default ones.
        public bool ConfigureRegistrySecurity(string sddl)
        {
            return Run(() =>
            {
                // OpenSubKey only opens an existing key. If the key is missing it returns null,
                // SetAccessControl then throws, and Run returns false. ChangePermissions is the
                // right SetAccessControl needs.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(FDSetupKey, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.ChangePermissions | RegistryRights.ReadKey))
                {
                    RegistrySecurity security = new RegistrySecurity();
                    // Only the access part of the SDDL is read and written, so the key's owner
                    // stays unchanged. A null or empty argument selects RegistrySddl.
                    security.SetSecurityDescriptorSddlForm(string.IsNullOrEmpty(sddl) ? RegistrySddl : sddl, AccessControlSections.Access);
                    key.SetAccessControl(security);
                }
            });
        }

        public bool ConfigureVerifyToolsFolderSecurity(string sddl)
        {
            return ConfigureFolderSecurity(RequiredComponents.VerifyToolsFolder, sddl);
        }

        public bool ConfigureHpProgramFilesFolderSecurity(string sddl)
        {
            return ConfigureFolderSecurity(RequiredComponents.ProgramFolder, sddl);
        }

        // folder null: the folder of the installed version file.
        public bool ConfigureHpFdiFolderSecurity(string sddl, string folder)
        {
            // Only null selects FdiFolder; any other string, even empty, is passed on as the
            // folder.
            return ConfigureFolderSecurity(folder ?? RequiredComponents.FdiFolder, sddl);
        }

        private bool ConfigureFolderSecurity(string folder, string sddl)
        {
            return Run(() =>
            {
                DirectorySecurity security = new DirectorySecurity();
                // A fresh DirectorySecurity replaces the folder's whole access list instead of
                // adding to it. Directory.SetAccessControl throws for a missing folder, which Run
                // turns into false.
                security.SetSecurityDescriptorSddlForm(string.IsNullOrEmpty(sddl) ? FolderSddl : sddl, AccessControlSections.Access);
                Directory.SetAccessControl(folder, security);
            });
        }

        private void CopyToVerifyToolsFolder(string file)
        {
            // Overwrite is on, so a rerun replaces older copies. The source is AppPath plus the
            // name, and the target keeps the same name.
            File.Copy(components.AppPath + file, Path.Combine(RequiredComponents.VerifyToolsFolder, file), true);
        }

        private bool SetFDSetupValue(string name, string value)
        {
            return Run(() =>
            {
                // CreateSubKey opens the key or creates it, so the first call creates the FDSetup
                // key. Values are stored as plain strings.
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(FDSetupKey))
                {
                    key.SetValue(name, value, RegistryValueKind.String);
                }
            });
        }

        /// <summary>
        /// Shared wrapper for every step: it catches exceptions of any type, logs only the message
        /// and maps the outcome to true or false.
        /// </summary>
        private static bool Run(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception ex)
            {
                Global.log.Error("Exception occurred while preparing the verify tools. Error : " + ex.Message);
                return false;
            }
        }
    }
}
