/*
 * Opens a window for one device named on the command line. AppStartup needs exactly two arguments,
 * a device name and a device-type word, and otherwise shows a usage message and exits with code 1.
 * The word gets the BTW_DEVICE_TYPE_ prefix and is matched ignoring case, so "computer" becomes
 * BTW_DEVICE_TYPE_COMPUTER. A BTWConfig built from the name and the parsed type are passed to
 * mainWindow, which is then shown. GetString reads UI text from the Strings resources.
 */
namespace BTWUIExt
{
    using System;
    using System.Resources;
    using System.Windows;
    using wbtapiM;

    /// <summary>
    /// Opens the device window for the device named on the command line:
    /// BTWUIExt "device name" device-type (computer, monoheadset, stereoheadset, phone, ...)
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// GetString uses each member's name as the resource key, so renaming a member means
        /// renaming its key in the Strings resources.
        /// </summary>
        public enum BTWUIExtResourceIDS
        {
            stringComputerMainWindowCaption,
            stringComputerMainWindowSummary,
            stringComputerMainWindowOperationsCaption,
            stringFTPFolderCaptionComputer,
            stringAudioSinkOperationDisconnected,
            stringSynchronizeItems,
            stringBackupItems,
            stringRestoreItems,
            stringBrowseItems,
            stringSendFileItems,
            stringDeviceTypeComputer,
            stringDeviceTypeHeadset,
            stringHandsFreeMainWindowCaption,
            stringHandsFreeMainWindowSummary,
            stringHandsFreeMainWindowOperationsCaption,
            stringFTPFolderCaptionHeadset,
            stringGeneralMessageCaption,
            stringStereoHstMainWindowSummary,
            stringStereoHstMainWindowOperationsCaption
        }

        public static System.Windows.Controls.Image m_imageDevice;

        /// <summary>
        /// The base name must match the embedded resource's name, or lookups fail when GetString
        /// first runs.
        /// </summary>
        private static readonly ResourceManager m_strings = new ResourceManager("BTWUIExt.Strings", typeof(App).Assembly);

        public static string GetString(BTWUIExtResourceIDS id)
        {
            // ResourceManager.GetString returns null when no resource has this key.
            return m_strings.GetString(id.ToString());
        }

        private void AppStartup(object sender, StartupEventArgs e)
        {
            BTW_DEVICE_TYPE devType;
            if (e.Args.Length != 2 || !Enum.TryParse("BTW_DEVICE_TYPE_" + e.Args[1], true, out devType))
            {
                MessageBox.Show("Usage: BTWUIExt \"device name\" computer|monoheadset|stereoheadset|phone|...", "BTWUIExt");
                Shutdown(1);
                return;
            }

            new mainWindow(new BTWConfig(e.Args[0]), devType).Show();
        }
    }
}
