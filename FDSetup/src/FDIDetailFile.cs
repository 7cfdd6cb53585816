/*
 * Decides whether this run is an upgrade, downgrade, reinstall or new install. It compares the
 * four-part file version of the package's version file with that of the installed copy under
 * RequiredComponents.FdiFolder. The comparison runs once in the constructor, so InstallMode and
 * both version strings stay fixed for the object's life; MainWindow reads them to choose a page or
 * to refuse a silent update. CopyVersionFile later installs the package copy, so the next run
 * compares against this one.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace FDSetup.Data
{
    // Compares the detailed file version of the package's version file with the copy a previous run installed.
    public class FDIDetailFile
    {
        public enum InstallModeType
        {
            Upgrade,
            Downgrade,
            ReInstall,
            NewInstall,
            UnKnown,
        }

        private readonly string _newFile;
        private readonly string _currentFile;

        public InstallModeType InstallMode { get; private set; }
        public string NewDetailedFileVersion { get; private set; }
        public string CurrentDetailedFileVersion { get; private set; }

        public FDIDetailFile() : this(new RequiredComponents())
        {
        }

        /// <summary>
        /// The package copy is found under AppPath, and the installed copy under the same relative
        /// path inside FdiFolder.
        /// </summary>
        private FDIDetailFile(RequiredComponents components)
            : this(components.AppPath + components.FDIVersionFilePath, Path.Combine(RequiredComponents.FdiFolder, components.FDIVersionFilePath))
        {
        }

        public FDIDetailFile(string newFile, string currentFile)
        {
            _newFile = newFile;
            _currentFile = currentFile;

            Version newVersion = ReadVersion(newFile);
            Version currentVersion = ReadVersion(currentFile);
            NewDetailedFileVersion = newVersion == null ? string.Empty : newVersion.ToString();
            CurrentDetailedFileVersion = currentVersion == null ? string.Empty : currentVersion.ToString();

            // A missing or all-zero new version gives UnKnown. So does an installed file that
            // exists but has no usable version, whereas an installed file that is missing means
            // NewInstall.
            if (newVersion == null || (currentVersion == null && File.Exists(currentFile)))
            {
                InstallMode = InstallModeType.UnKnown;
            }
            else if (currentVersion == null)
            {
                InstallMode = InstallModeType.NewInstall;
            }
            else
            {
                int cmp = newVersion.CompareTo(currentVersion);
                InstallMode = cmp > 0 ? InstallModeType.Upgrade : (cmp < 0 ? InstallModeType.Downgrade : InstallModeType.ReInstall);
            }

            Global.log.Information("Detailed file version: new {0}, current {1}, install mode {2}", NewDetailedFileVersion, CurrentDetailedFileVersion, InstallMode.ToString());
        }

        // Installs the package's version file as the current one.
        public bool CopyVersionFile()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_currentFile));
                // Overwriting is allowed, so a reinstall or downgrade replaces the installed copy.
                // Any failure is logged and returned as false rather than thrown.
                File.Copy(_newFile, _currentFile, true);
                return true;
            }
            catch (Exception ex)
            {
                Global.log.Error("Exception occurred while copying the version file. Error : " + ex.Message);
                return false;
            }
        }

        private static Version ReadVersion(string file)
        {
            if (!File.Exists(file))
            {
                return null;
            }

            FileVersionInfo info = FileVersionInfo.GetVersionInfo(file);
            if (info.FileMajorPart == 0 && info.FileMinorPart == 0 && info.FileBuildPart == 0 && info.FilePrivatePart == 0)
            {
                return null;
            }
            return new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
        }
    }
}
