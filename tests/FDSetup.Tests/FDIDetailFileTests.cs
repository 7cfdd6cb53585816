/*
 * Checks that FDIDetailFile compares the file versions of a new and a current version file to pick
 * the install mode, and reports each version as text. It also checks that copying the new file to
 * the current path turns the next comparison into a reinstall. The version files are small
 * assemblies carrying an AssemblyFileVersion, written into a temporary folder that Dispose
 * deletes.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using FDSetup.Data;
using Xunit;

namespace FDSetup.Tests
{
    // The install mode comes from the file versions of the package's version file and of the installed copy.
    public class FDIDetailFileTests : IDisposable
    {
        private readonly string dir = Directory.CreateTempSubdirectory().FullName;

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private string VersionFile(string name, string version)
        {
            string path = Path.Combine(dir, name);
            // A null version leaves no file at the path, which stands for a missing new or current
            // copy.
            if (version != null)
            {
                // The saved assembly carries the given string as its AssemblyFileVersion.
                PersistedAssemblyBuilder ab = new PersistedAssemblyBuilder(new AssemblyName("FDIVersion"), typeof(object).Assembly);
                ab.SetCustomAttribute(new CustomAttributeBuilder(typeof(AssemblyFileVersionAttribute).GetConstructor(new[] { typeof(string) }), new object[] { version }));
                ab.DefineDynamicModule("FDIVersion");
                ab.Save(path);
            }
            return path;
        }

        [Theory]
        [InlineData("2.0.1.0", "2.0.0.5", FDIDetailFile.InstallModeType.Upgrade)]
        [InlineData("2.0.0.0", "10.0.0.0", FDIDetailFile.InstallModeType.Downgrade)]
        [InlineData("2.0.0.0", "2.0.0.0", FDIDetailFile.InstallModeType.ReInstall)]
        [InlineData("2.0.0.0", null, FDIDetailFile.InstallModeType.NewInstall)]
        [InlineData(null, "2.0.0.0", FDIDetailFile.InstallModeType.UnKnown)]
        public void InstallModeFromVersions(string newVersion, string currentVersion, FDIDetailFile.InstallModeType expected)
        {
            FDIDetailFile detail = new FDIDetailFile(VersionFile("new.dll", newVersion), VersionFile("current.dll", currentVersion));

            Assert.Equal(expected, detail.InstallMode);
            // A missing file is reported as an empty version string.
            Assert.Equal(newVersion ?? "", detail.NewDetailedFileVersion);
            Assert.Equal(currentVersion ?? "", detail.CurrentDetailedFileVersion);
        }

        [Fact]
        public void CopiedVersionFileMakesTheNextRunAReinstall()
        {
            string newFile = VersionFile("new.dll", "3.1.0.0");
            // The "FDI" folder does not exist yet, so the copy succeeds only if the folder is
            // created on the way.
            string current = Path.Combine(dir, "FDI", "FDIVersion.dll");

            Assert.True(new FDIDetailFile(newFile, current).CopyVersionFile());

            Assert.Equal(FDIDetailFile.InstallModeType.ReInstall, new FDIDetailFile(newFile, current).InstallMode);
        }
    }
}
