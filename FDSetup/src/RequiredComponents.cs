/*
 * Describes where the setup package's parts lie: fixed install folders under Program Files, and
 * file paths relative to the folder the program runs from. The constructor sets each relative path
 * once. Each Exists property joins AppPath with one of those paths and asks the file system on
 * every read, so no result is cached.
 */
using System;
using System.IO;

namespace FDSetup
{
    // Where the package's parts are. AppPath ends with a separator; the other paths are relative to it.
    public class RequiredComponents
    {
        // Folders of the company's program files: the version file copy and the post-restart check tools.
        public static readonly string ProgramFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "MellaDor");
        /// <summary>
        /// Static and read-only, so both are computed once, when the type is first used. Both are
        /// subfolders of ProgramFolder, which comes from the Program Files folder as the running
        /// process sees it.
        /// </summary>
        public static readonly string FdiFolder = Path.Combine(ProgramFolder, "FDI");
        public static readonly string VerifyToolsFolder = Path.Combine(ProgramFolder, "FDSetup");

        public string AppPath { get; private set; }
        public string TemporaryPath { get; private set; }

        public string SystemBIOSPath { get; private set; }
        public string HpqFlashExePath { get; private set; }
        public string PackagePath { get; private set; }
        public string IntelSetupExePath { get; private set; }
        public string ConfigXMLPath { get; private set; }
        public string FDIVersionFilePath { get; private set; }
        public string FDVerifySvcFilePath { get; private set; }
        public string FDManifestFilePath { get; private set; }
        public string FDNotifierFilePath { get; private set; }
        public string UpdateManifestFilePath { get; private set; }

        public RequiredComponents()
        {
            // AppPath is joined with the relative paths by plain concatenation here and in Verify.
            // Without the trailing separator, "C:\Pkg" + "Drivers\Setup.exe" would give
            // "C:\PkgDrivers\Setup.exe" instead of "C:\Pkg\Drivers\Setup.exe".
            AppPath = AppDomain.CurrentDomain.BaseDirectory;
            if (!AppPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                AppPath += Path.DirectorySeparatorChar;
            }
            TemporaryPath = Path.GetTempPath();

            // The folder paths end with a separator so file names can be appended directly:
            // "BIOS\" + "HpqFlash.exe" gives "BIOS\HpqFlash.exe".
            SystemBIOSPath = "BIOS" + Path.DirectorySeparatorChar;
            HpqFlashExePath = SystemBIOSPath + "HpqFlash.exe";
            PackagePath = "Drivers" + Path.DirectorySeparatorChar;
            IntelSetupExePath = PackagePath + "Setup.exe";
            ConfigXMLPath = PackagePath + "Config.xml";
            // These names carry no folder, so they lie directly in AppPath; Verify copies some of
            // them into VerifyToolsFolder under the same name.
            FDIVersionFilePath = "FDIVersion.dll";
            FDVerifySvcFilePath = "FDVerifySvc.exe";
            FDManifestFilePath = "FDManifest.exe";
            FDNotifierFilePath = "FDNotifier.exe";
            UpdateManifestFilePath = "UpdateManifest.xml";
        }

        /// <summary>
        /// File.Exists returns false rather than throwing for a missing file, an invalid path or
        /// refused access, so all of these read as "absent".
        /// </summary>
        public bool IntelSetupExeExists { get { return File.Exists(AppPath + IntelSetupExePath); } }
        public bool IntelConfigXMLExists { get { return File.Exists(AppPath + ConfigXMLPath); } }
        public bool HpqFlashExeExists { get { return File.Exists(AppPath + HpqFlashExePath); } }
        public bool FDIVersionFileExists { get { return File.Exists(AppPath + FDIVersionFilePath); } }
        public bool FDVerifySvcFileExists { get { return File.Exists(AppPath + FDVerifySvcFilePath); } }
        public bool FDManifestFileExists { get { return File.Exists(AppPath + FDManifestFilePath); } }
        public bool FDNotifierFileExists { get { return File.Exists(AppPath + FDNotifierFilePath); } }
    }
}
