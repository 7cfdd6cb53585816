/*
 * Checks Verify.CopyVerifyFiles. It copies the check service and manifest from the package folder
 * into RequiredComponents.VerifyToolsFolder, adds the notifier only when not silent, and returns
 * false when a required file is missing. DeleteFDSetupFolder then succeeds.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace FDSetup.Tests
{
    // The post-restart check set-up copies its tools from the package into the check tools folder.
    public class VerifyTests
    {
        [Fact]
        public void CheckFilesAreCopiedAndTheNotifierOnlyWhenNotSilent()
        {
            string appPath = new RequiredComponents().AppPath;
            foreach (string file in new[] { "FDVerifySvc.exe", "UpdateManifest.xml", "FDNotifier.exe" })
            {
                // Each file holds its own name, so a copied file can be identified by reading it
                // back.
                File.WriteAllText(appPath + file, file);
            }
            Verify verify = new Verify();

            Assert.True(verify.CopyVerifyFiles(true));
            // In silent mode the notifier is left out.
            Assert.Equal(new[] { "FDVerifySvc.exe", "UpdateManifest.xml" }, Directory.GetFiles(RequiredComponents.VerifyToolsFolder).Select(Path.GetFileName).OrderBy(f => f));

            Assert.True(verify.CopyVerifyFiles(false));
            Assert.Equal("FDNotifier.exe", File.ReadAllText(Path.Combine(RequiredComponents.VerifyToolsFolder, "FDNotifier.exe")));

            File.Delete(appPath + "FDVerifySvc.exe");
            // Without the service file the copy reports failure.
            Assert.False(verify.CopyVerifyFiles(true));
            Assert.True(verify.DeleteFDSetupFolder());
        }
    }
}
