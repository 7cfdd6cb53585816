// Stand-in for the Bluetooth stack's managed API (wbtapiM): the configuration object for one paired device.
// There is no stack here: the stand-in knows the device only by the name it is given, keeps no device or
// local icon and no peer system, and reports the operations asked of the device on the debug output.
namespace wbtapiM
{
    using System;
    using System.Diagnostics;

    public class BTWConfig
    {
        private readonly string m_deviceName;

        public BTWConfig(string deviceName)
        {
            m_deviceName = deviceName;
        }

        // The stack's version is the version of this assembly.
        public static int BTIsVersionPresent(int major, int minor)
        {
            return typeof(BTWConfig).Assembly.GetName().Version >= new Version(major, minor) ? 1 : 0;
        }

        public void ODS(bool isError, string msg)
        {
            Trace.WriteLine(isError ? "ERROR " + msg : msg);
        }

        public string getDeviceName()
        {
            return m_deviceName;
        }

        public string GetDeviceIconFilename()
        {
            return "";
        }

        public int GetDeviceIconIndex()
        {
            return 0;
        }

        public string GetLocalDeviceIconFilename()
        {
            return "";
        }

        public int GetLocalDeviceIconIndex()
        {
            return 0;
        }

        public bool IsPeeriOS()
        {
            return false;
        }

        public void SynchronizePIM()
        {
            StartOperation("synchronize items");
        }

        public void BackupAddressBook()
        {
            StartOperation("back up the address book");
        }

        public void RestoreAddressBook()
        {
            StartOperation("restore the address book");
        }

        public void BrowseFiles()
        {
            StartOperation("browse files");
        }

        public void SendFiles()
        {
            StartOperation("send files");
        }

        private void StartOperation(string operation)
        {
            ODS(true, "wbtapiM: no Bluetooth stack to " + operation + " with " + m_deviceName);
        }
    }
}
