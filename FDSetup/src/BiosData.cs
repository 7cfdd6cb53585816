using FDSetup.Dasl;

namespace FDSetup.Data
{
    // The firmware settings FDSetup needs, read through the firmware settings provider.
    // LastErrorCode: 0 = success, 6 = provider missing, 7 = not supported on this machine, other = provider error.
    public class BiosData
    {
        private const string AdminPasswordSetting = "Setup Password";

        public int LastErrorCode { get; private set; }
        public bool IsAdminPasswordSet { get; private set; }

        public void LoadSettings()
        {
            bool isSet;
            LastErrorCode = DASLWrapper.IsPasswordSet(AdminPasswordSetting, out isSet);
            IsAdminPasswordSet = isSet;
            Global.log.Information("Firmware settings loaded, error code {0}", LastErrorCode);
        }

        public bool ValidateAdminPassword(string password)
        {
            return DASLWrapper.CheckPassword(AdminPasswordSetting, password) == 0;
        }
    }
}
