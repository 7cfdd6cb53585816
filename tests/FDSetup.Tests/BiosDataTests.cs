/*
 * Checks that BiosData, after LoadSettings reads a settings file holding a setup password, reports
 * error code 0, says an admin password is set and accepts only that password.
 */
using System.IO;
using DASLProvider;
using FDSetup.Data;
using Xunit;

namespace FDSetup.Tests
{
    // The firmware settings stand-in takes its state from its settings file.
    public class BiosDataTests
    {
        [Fact]
        public void AdminPasswordIsSetAndChecked()
        {
            // The settings file is overwritten, so the state comes only from this line.
            File.WriteAllText(Provider.SettingsFile, "Setup Password=s3cret\n");

            BiosData bios = new BiosData();
            bios.LoadSettings();

            Assert.Equal(0, bios.LastErrorCode);
            Assert.True(bios.IsAdminPasswordSet);
            Assert.True(bios.ValidateAdminPassword("s3cret"));
            Assert.False(bios.ValidateAdminPassword("wrong"));
        }
    }
}
