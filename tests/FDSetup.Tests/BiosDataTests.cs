using System.IO;
using DASLProvider;
using FDSetup.Data;
using Xunit;

namespace FDSetup.Tests
{
    // The firmware settings stand-in takes its state from its settings file; BiosData hands on its codes.
    public class BiosDataTests
    {
        [Theory]
        [InlineData(null, 6)]
        [InlineData("Error=7", 7)]
        [InlineData("Setup Password=", 0)]
        public void LoadSettingsGivesTheProviderErrorCode(string settings, int expected)
        {
            File.Delete(Provider.SettingsFile);
            if (settings != null)
            {
                File.WriteAllText(Provider.SettingsFile, settings);
            }

            BiosData bios = new BiosData();
            bios.LoadSettings();

            Assert.Equal(expected, bios.LastErrorCode);
            Assert.False(bios.IsAdminPasswordSet);
        }

        [Fact]
        public void AdminPasswordIsSetAndChecked()
        {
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
