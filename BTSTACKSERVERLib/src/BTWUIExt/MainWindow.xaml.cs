/*
 * Builds the device window and routes its link clicks to the BTWConfig it was given. The
 * constructor stores the config, the type and a new WBTOSUtils, loads the XAML, sets the service
 * icons, then picks a layout. Only computer, mono-headset and stereo-headset get a layout; any
 * other type is logged through ODS and the window is shown without one. Bitmaps are .bmp files
 * packed under Resources in the application assembly. Each click handler makes a single call on
 * the config.
 */
namespace BTWUIExt
{
    using System;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using wbtapiM;

    public partial class mainWindow
    {
        private BTWConfig m_btwConfig;
        private WBTOSUtils m_wbtosUtils;
        private BTW_DEVICE_TYPE m_devType;

        public mainWindow(BTWConfig btwConfig, BTW_DEVICE_TYPE devType)
        {
            m_btwConfig = btwConfig;
            m_wbtosUtils = new WBTOSUtils();
            m_devType = devType;

            InitializeComponent();

            ShowServiceIconsonUI();
            UICustomizeIcons();

            switch (m_devType)
            {
                case BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_COMPUTER:
                    UICustomizeforComputer();
                    break;
                case BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_MONOHEADSET:
                    UICustomizeforMonoHeadset();
                    break;
                case BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_STEREOHEADSET:
                    UICustomizeforStereoHeadset();
                    break;
                default:
                    // Unmatched types are not an error: the constructor finishes and the window
                    // opens with only the common icon setup.
                    m_btwConfig.ODS(false, "MainWindow. No layout for device type " + m_devType.ToString());
                    break;
            }
        }

        // No style in MainWindow.xaml holds an event, so there is nothing to connect.
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target)
        {
        }

        /// <summary>
        /// service is used only in the log line; the bitmap is chosen by name alone.
        /// </summary>
        private BitmapImage GetServiceBitmap(BTW_SRVICE_UUID service, string name)
        {
            m_btwConfig.ODS(false, "MainWindow.GetServiceBitmap " + service.ToString() + " " + name);
            return LoadBitmap(name);
        }

        private BitmapImage GetProximityBmp()
        {
            return LoadBitmap("proximity");
        }

        private BitmapImage GetSMSBmp()
        {
            return LoadBitmap("sms");
        }

        private static BitmapImage LoadBitmap(string name)
        {
            BitmapImage bitmapImage = new BitmapImage();
            // UriSource must be set between BeginInit and EndInit for the image to load from it.
            bitmapImage.BeginInit();
            // For name "sms" this resolves to Resources/sms.bmp in the application's own assembly.
            bitmapImage.UriSource = new Uri("pack://application:,,,/Resources/" + name + ".bmp", UriKind.RelativeOrAbsolute);
            bitmapImage.EndInit();
            return bitmapImage;
        }

        /// <summary>
        /// Underlines a hyperlink while the pointer is over it; the leave handler undoes this.
        /// </summary>
        private void onMouseEnter_Hyperlink(object sender, MouseEventArgs e)
        {
            ((Hyperlink)sender).TextDecorations = TextDecorations.Underline;
        }

        /// <summary>
        /// Null clears every decoration, including any that the XAML style set on the link.
        /// </summary>
        private void onMouseLeave_Hyperlink(object sender, MouseEventArgs e)
        {
            ((Hyperlink)sender).TextDecorations = null;
        }

        /// <summary>
        /// This handler and the four below it pass no arguments; what is synchronised, backed up or
        /// sent is left to BTWConfig.
        /// </summary>
        private void onClicksynctoComputer(object sender, RoutedEventArgs e)
        {
            m_btwConfig.SynchronizePIM();
        }

        private void onClickBackup(object sender, RoutedEventArgs e)
        {
            m_btwConfig.BackupAddressBook();
        }

        private void onClickRestore(object sender, RoutedEventArgs e)
        {
            m_btwConfig.RestoreAddressBook();
        }

        private void onClickBrowse(object sender, RoutedEventArgs e)
        {
            m_btwConfig.BrowseFiles();
        }

        private void onClickSend(object sender, RoutedEventArgs e)
        {
            m_btwConfig.SendFiles();
        }
    }
}
