/*
 * Builds the device-specific look of the main device window. It loads a bitmap for each service
 * action, works out which icon stands for the remote device from its type and the Windows version,
 * and fills in captions and clickable action links. UICustomizeIcons picks a resource file and
 * icon index, extracts that icon to a .bmp beside the executing assembly, shows it along with the
 * local computer's picture, saves an .ico copy, and sets the window icon from the loaded icon
 * handle. The three UICustomizefor methods fill the same text blocks and differ only in the
 * resource strings they use; each turns its action texts into links through SetHyperLinkText. All
 * of them read m_devType and m_btwConfig, so these must be set before any of them runs.
 */
namespace BTWUIExt
{
    using System;
    using System.Reflection;
    using System.Text;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.IO;
    using System.Windows.Interop;
    using System.Windows.Controls;
    using System.IO.Pipes;
    using System.Windows.Documents;
    using wbtapiM;
    using System.Windows.Media.Effects;
    using MSScriptControl;

    public partial class mainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {
        /// <summary>
        /// Assigns an image to each service icon element in the window. GetServiceBitmap is called
        /// with a service UUID and a name, and one bitmap may feed several elements: the PBAP image
        /// serves backup, restore and sync, and the OPP image serves browse and send. Proximity and
        /// SMS images come from their own helpers. Find-me, ActiveSync and remote HID are loaded
        /// directly from .ico files compiled into the application.
        /// </summary>
        private void ShowServiceIconsonUI()
        {
            // The + and - prefixed strings bracket this method's entry and exit in the ODS output,
            // with plain strings between them marking progress; every method here follows the same
            // pattern.
            m_btwConfig.ODS(false, "+MainWindow.ShowServiceIconsonUI");

            // Set PIM
            BitmapImage bmpPIM = GetServiceBitmap(BTW_SRVICE_UUID.BTW_SRVC_PBAP, "sync");
            iconBackupAddressBook.Source = bmpPIM;

            // Set OPP
            BitmapImage bmpOPP = GetServiceBitmap(BTW_SRVICE_UUID.BTW_SRVC_OPP, "FTP");
            iconBrowseFiles.Source = bmpOPP;

            // Set Audio Sink / Audio
            BitmapImage bmpAudSink = GetServiceBitmap(BTW_SRVICE_UUID.BTW_SRVC_AUDIO_SINK_SERVICE_UUID, "AudioSource");
            iconConnectDisconnectAudioSource.Source = bmpAudSink;

            // Set Audio Sink / Audio
            BitmapImage bmpAudSinkState = GetServiceBitmap(BTW_SRVICE_UUID.BTW_SRVC_AUDIO_SINK_SERVICE_UUID, "Audio");
            iconConnectDisconnectBTDevice.Source = bmpAudSinkState;

            // Set DUN
            BitmapImage bmpDUN = GetServiceBitmap(BTW_SRVICE_UUID.BTW_SRVC_DUN, "dialup");
            iconConnectDisconnectDialup.Source = bmpDUN;

            // Set SPEKAER / HFP
            BitmapImage bmpSPEAKER = GetServiceBitmap(BTW_SRVICE_UUID.BTW_SRVC_HFP, "btdevice");
            iconConnectDisconnectHeadset.Source = bmpSPEAKER;

            // Set PIM
            iconRestoreAddressBook.Source = bmpPIM;

            // Set OPP
            iconSendFiles.Source = bmpOPP;

            // Set COM PORTS / SPP
            BitmapImage bmpSPP = GetServiceBitmap(BTW_SRVICE_UUID.BTW_SRVC_SPP, "SPP");
            // The SPP image serves the COM port element only. Unlike PBAP and OPP, it is not
            // shared with any other element.
            iconSPP.Source = bmpSPP;

            // Set PIM
            iconsynctoComputer.Source = bmpPIM;

            m_btwConfig.ODS(false, "MainWindow.ShowServiceIconsonUI t");

             // Set DIALUP
            BitmapImage dialUp = GetServiceBitmap(BTW_SRVICE_UUID.BTW_SRVC_DIAL_MODEM, "DialModem");

            // Set PAN
            BitmapImage pan = GetServiceBitmap(BTW_SRVICE_UUID.BTW_SRVC_PAN, "PAN");
            // The PAN bitmap goes to the icontxtLAP element. The element name differs from the
            // service, but the assignment stands as written.
            icontxtLAP.Source = pan;

            // Set HFP
            BitmapImage hfp = GetServiceBitmap(BTW_SRVICE_UUID.BTW_SRVC_HFP, "speakerphone");
            icontxtspeakerPhone.Source = hfp;

            // Set VDP Source
            BitmapImage bmpVDPSource = GetServiceBitmap(BTW_SRVICE_UUID.BTW_SRVC_VDP, "videosource");
            icontxtVDPSource.Source = bmpVDPSource;

            // Set Proximity
            BitmapImage proximityBmp = GetProximityBmp();
            // GetProximityBmp and GetSMSBmp take no UUID, so their images do not go through
            // GetServiceBitmap and its service/name lookup.
            iconProximity.Source = proximityBmp;

            // Set SMS
            BitmapImage smsBmp = GetSMSBmp();
            iconSMS.Source = smsBmp;
				
				// Set findme
            BitmapImage bitmapImage = new BitmapImage();
            // An application pack URI resolves to a resource compiled into this assembly, not to a
            // file on disk. UriSource has to be set between BeginInit and EndInit, because
            // changing it after EndInit throws InvalidOperationException.
            bitmapImage.BeginInit();
            bitmapImage.UriSource = new Uri("pack://application:,,,/Resources/findme.ico", UriKind.RelativeOrAbsolute);
            bitmapImage.EndInit();
            iconFindMe.Source = bitmapImage;

            // Set ActiveSync
            BitmapImage bitmapImage1 = new BitmapImage();
            bitmapImage1.BeginInit();
            bitmapImage1.UriSource = new Uri("pack://application:,,,/Resources/activesync.ico", UriKind.RelativeOrAbsolute);
            bitmapImage1.EndInit();
            iconActiveSync.Source = bitmapImage1;

            // Set Remote HID
            m_btwConfig.ODS(false, "MainWindow.ShowServiceIconsonUI y");
            // Uses the same compiled-resource load pattern as find-me and ActiveSync, with a fresh
            // BitmapImage for each element.
            BitmapImage bitmapImageRemoteHID = new BitmapImage();
            bitmapImageRemoteHID.BeginInit();
            bitmapImageRemoteHID.UriSource = new Uri("pack://application:,,,/Resources/hid_reg.ico", UriKind.RelativeOrAbsolute);
            bitmapImageRemoteHID.EndInit();
            iconRemoteHid.Source = bitmapImageRemoteHID;

            m_btwConfig.ODS(false, "-MainWindow.ShowServiceIconsonUI");
        }

        /// <summary>
        /// Chooses and displays the icons for the remote device and the local computer. The switch
        /// derives a fallback file name, resource file and index from m_devType and the OS version.
        /// On 6.1 and later, the device icon reported by m_btwConfig overrides that fallback when
        /// its extraction succeeds. Extracted bitmaps go to a Resources folder next to the
        /// executing assembly and are read back through siteoforigin pack URIs, so each extraction
        /// step must finish before the BitmapImage that reads its file.
        /// </summary>
        private void UICustomizeIcons() {

            m_btwConfig.ODS(false, "+MainWindow.UICustomizeIcons");

            // The two arrays run in parallel: entry n of intStandardIcons is the fallback index
            // paired with the name at entry n, for example phone_reg with 159 and laptop_reg with
            // 160. Most entries are read from bthprops.cpl, but keyboard's 200 is read from
            // main.cpl. Entries 4 and 5 are both 172.
            string[] strStandardIconNames = { "unknown_reg", "phone_reg", "modem_reg", "computer_reg", "monoheadset_reg", "stereo_reg", "universal_reg", "pda_reg", "hifiAudio_reg", "Camera_reg" , "keyboard_reg","laptop_reg" };
            int[] intStandardIcons = { 151, 159, 154, 160, 172, 172, 173, 166, 171, 158, 200, 160 };

            // Starts as unknown_reg, index 0 and bthprops.cpl. Every switch branch, including the
            // default, overwrites the name and the index, and the branches that need another file
            // also replace resourcePath.
            string strIconFilename = strStandardIconNames[0];
            int unknownIconIndex = 0;
            // The system32 paths below are built by string concatenation onto the windir
            // environment value.
            string windowsDirectory = Environment.GetEnvironmentVariable("windir");
            string resourcePath = windowsDirectory + "\\system32\\bthprops.cpl";
            
            m_btwConfig.ODS(false, "MainWindow.UICustomizeIcons.  Device Type = " + m_devType.ToString());

            //
            //  Get the OS Version Information.  
            //
            System.OperatingSystem osInfo = System.Environment.OSVersion;
            m_btwConfig.ODS(false, "MainWindow.UICustomizeIcons.  OS Version details = " + osInfo.Version.Major + osInfo.Version.Minor);

            // If Win7 or higher, get device icon information
            string strFilenameDevIcon = "";
            int intIconIndex = 0;
            // On version 6.1 or higher, m_btwConfig supplies the remote device's icon file and
            // index. Below that, both stay empty and zero, which sends the code to the switch's
            // fallback unless the peer is iOS.
            if ( osInfo.Version.Major > 6 || (osInfo.Version.Major == 6 && osInfo.Version.Minor >= 1) )
            {
                strFilenameDevIcon = m_btwConfig.GetDeviceIconFilename();
                intIconIndex   =  m_btwConfig.GetDeviceIconIndex();
                m_btwConfig.ODS(false, "MainWindow.UICustomizeIcons.  WIN7 DEVICE:" + strFilenameDevIcon + " INDEX:" + intIconIndex );
            }

            //
            //  Figure out the correct icon
            //
            switch (m_devType)
            {
                // Phone: when the major version is exactly 6 with minor 1 or more, it uses
                // phone_reg with index 2035 from DDORes.dll. Any other version, including a major
                // above 6, keeps bthprops.cpl and takes 159 from the table.
                case BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_PHONE:
                    strIconFilename = strStandardIconNames[1];
                    if ( osInfo.Version.Major == 6 && osInfo.Version.Minor >= 1 ) // Win7
                    {
                        unknownIconIndex = 2035;
                        resourcePath =  windowsDirectory + "\\system32\\DDORes.dll";
                    }
                    else
                        unknownIconIndex = intStandardIcons[1];
                    break;

                //
                // Modem
                //
                case BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_MODEM:
                    // Modem: on the 6.1 check it uses 2371 from DDORes.dll; otherwise it uses
                    // table entry 2, which is 154, from bthprops.cpl.
                    strIconFilename = strStandardIconNames[2];
                    if ( osInfo.Version.Major == 6 && osInfo.Version.Minor >= 1 ) // Win7
                    {
                        unknownIconIndex = 2371;
                        resourcePath =  windowsDirectory + "\\system32\\DDORes.dll";
                    }
                    else
                        unknownIconIndex = intStandardIcons[2];
                    break;

                //
                //  COMPUTER Device type
                //
                case BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_COMPUTER:
                    // Computer: on the 6.1 check it uses 2076 from DDORes.dll; otherwise it uses
                    // table entry 3, which is 160, from bthprops.cpl.
                    strIconFilename = strStandardIconNames[3];
                    if ( osInfo.Version.Major == 6 && osInfo.Version.Minor >= 1 ) // Win7
                    {
                        unknownIconIndex = 2076;
                        resourcePath =  windowsDirectory + "\\system32\\DDORes.dll";
                    }
                    else
                        unknownIconIndex = intStandardIcons[3];
                    break;

                //
                // Laptop
                //
                case BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_LAPTOP:
                    // Laptop uses name entry 11, laptop_reg. On the 6.1 check it takes 2068 from
                    // DDORes.dll, the same index used below for desktop_reg; otherwise it takes
                    // 160 from bthprops.cpl.
                    strIconFilename = strStandardIconNames[11];
                    if (osInfo.Version.Major == 6 && osInfo.Version.Minor >= 1) // Win7
                    {
                        unknownIconIndex = 2068;
                        resourcePath = windowsDirectory + "\\system32\\DDORes.dll";
                    }
                    else
                        unknownIconIndex = intStandardIcons[11];
                    break;

                //
                // Keyboard
                //
                case BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_KEYBOARD:
                    // Keyboard has no version check. It always uses main.cpl with index 200, the
                    // same value LoadIconFromMainCPL receives further down.
                    strIconFilename = strStandardIconNames[10];
                    unknownIconIndex = intStandardIcons[10];
                    resourcePath = windowsDirectory + "\\system32\\main.cpl";
                    break;


                //
                //  MONOHEADSET and STEREO!! Device Type
                //
                case BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_MONOHEADSET:
                // Mono and stereo headsets share this case. On the 6.1 check both take 2033 from
                // DDORes.dll and differ only in file name, monoheadset_reg or stereo_reg, so each
                // type gets its own .bmp and .ico.
                case BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_STEREOHEADSET:
                    {
                        if ( osInfo.Version.Major == 6 && osInfo.Version.Minor >= 1 ) // Win7
                        {
                             if ( m_devType  ==  BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_MONOHEADSET )
                             {
                                 unknownIconIndex = 2033;
                                 strIconFilename = strStandardIconNames[4];
                             }
                             else
                             {
                                 unknownIconIndex = 2033;
                                 strIconFilename = strStandardIconNames[5];
                             }                             


                            resourcePath = windowsDirectory + "\\system32\\DDORes.dll";
                        }
                        else 
                        {
                            if ( m_devType  ==  BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_MONOHEADSET )
                                strIconFilename = strStandardIconNames[4];
                            else
                                strIconFilename = strStandardIconNames[5];


                            // Below the 6.1 check: if BTIsVersionPresent(2,1) returns zero, both
                            // headset types take table entry 5, which is 172, from bthprops.cpl.
                            // Any other return switches to index 110 in
                            // FunctionDiscoveryFolder.dll.
                            if ( BTWConfig.BTIsVersionPresent(2,1) == 0x00 )
                                unknownIconIndex = intStandardIcons[5];
                            else
                            {
                                unknownIconIndex = 110;
                                resourcePath =  windowsDirectory + "\\system32\\FunctionDiscoveryFolder.dll";
                            }
                        }

                    }
                        break;

                    //
                    //  UNIVERSAL Device Type
                    //
                    case BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_UNIVERSAL:
                        {
                            // Universal: on the 6.1 check it uses 2013 from DDORes.dll; otherwise
                            // it uses table entry 6, which is 173, from bthprops.cpl, with no
                            // BTIsVersionPresent test.
                            if ( osInfo.Version.Major == 6 && osInfo.Version.Minor >= 1 ) // Win7
                            {
                                unknownIconIndex = 2013;
                                strIconFilename = strStandardIconNames[6];

                                resourcePath = windowsDirectory + "\\system32\\DDORes.dll";
                            }
                            else
                            {
                                strIconFilename = strStandardIconNames[6];
                                unknownIconIndex = intStandardIcons[6];
                            }
                        }
                        break;

                    //
                    // PDA
                    //
                    case BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_PDA:
                        {
                            // PDA: on the 6.1 check it uses 2018 from DDORes.dll; otherwise it
                            // uses table entry 7, which is 166, from bthprops.cpl.
                            if ( osInfo.Version.Major == 6 && osInfo.Version.Minor >= 1 ) // Win7
                            {
                                unknownIconIndex = 2018;
                                strIconFilename = strStandardIconNames[7];

                                resourcePath = windowsDirectory + "\\system32\\DDORes.dll";
                            }
                            else 
                            {
                                strIconFilename = strStandardIconNames[7];
                                unknownIconIndex = intStandardIcons[7];
                            }
                        }
                        break;

                    //
                    // HIFI AUDIO
                    //
                    case BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_HIFI_AUDIO:
                        {
                            // HiFi audio: on the 6.1 check it uses 2011 from DDORes.dll. Otherwise
                            // a zero from BTIsVersionPresent(2,1) gives table entry 8, which is
                            // 171, and any other result gives 104 in FunctionDiscoveryFolder.dll.
                            if ( osInfo.Version.Major == 6 && osInfo.Version.Minor >= 1 ) // Win7
                            {
                                unknownIconIndex = 2011;
                                strIconFilename = strStandardIconNames[8];

                                resourcePath = windowsDirectory + "\\system32\\DDORes.dll";
                            }
                            else
                            {
                                strIconFilename = strStandardIconNames[8];
                                if ( BTWConfig.BTIsVersionPresent(2,1) == 0x00 )
                                    unknownIconIndex = intStandardIcons[8];
                                else
                                {
                                    unknownIconIndex = 104;
                                    resourcePath =  windowsDirectory + "\\system32\\FunctionDiscoveryFolder.dll";
                                }
                            }
                        }
                        break;

                     //
                    // Camera
                    //
                    case BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_IMAGING:
                        {
                            // Imaging: on the 6.1 check it uses 2553 from DDORes.dll. Otherwise it
                            // uses table entry 9, which is 158, or 105 in
                            // FunctionDiscoveryFolder.dll, decided by the same BTIsVersionPresent
                            // test.
                            if ( osInfo.Version.Major == 6 && osInfo.Version.Minor >= 1 ) // Win7
                            {
                                unknownIconIndex = 2553;
                                strIconFilename = strStandardIconNames[9];

                                resourcePath = windowsDirectory + "\\system32\\DDORes.dll";
                            }
                            else
                            {
                                strIconFilename = strStandardIconNames[9];
                                if ( BTWConfig.BTIsVersionPresent(2,1) == 0x00 )
                                    unknownIconIndex = intStandardIcons[9];
                                else
                                {
                                    unknownIconIndex = 105;
                                    resourcePath =  windowsDirectory + "\\system32\\FunctionDiscoveryFolder.dll";
                                }
                            }
                        }
                        break;

                    //
                    // UNKNOWN Device Type
                    //
                    case BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_UNKNOWN:
                    // Unknown and every type without its own case end here, including the
                    // proximity fob. On the 6.1 check they get unknown_reg with 2001 from
                    // DDORes.dll. Otherwise they get 151 or 119, the latter from
                    // FunctionDiscoveryFolder.dll. The fob's displayed image is replaced later
                    // anyway.
                    default:
                        {
                            if ( osInfo.Version.Major == 6 && osInfo.Version.Minor >= 1 ) // Win7
                            {
                                unknownIconIndex = 2001;
                                strIconFilename = strStandardIconNames[0];

                                resourcePath = windowsDirectory + "\\system32\\DDORes.dll";
                            }
                            else
                            {
                                strIconFilename = strStandardIconNames[0];
                                if ( BTWConfig.BTIsVersionPresent(2,1) == 0x00 )
                                    unknownIconIndex = intStandardIcons[0];
                                else
                                {
                                    unknownIconIndex = 119;
                                    resourcePath =  windowsDirectory + "\\system32\\FunctionDiscoveryFolder.dll";
                                }
                            }
                        }
                        break;
                }


            m_btwConfig.ODS(false, "MainWindow.UICustomizeIcons.  strResourcePath:" + resourcePath + " iconIndex:" + unknownIconIndex );

            //
            //  Get application assembly path
            //
            string applicationAssemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // appPath is the folder that holds the executing assembly. Its Resources subfolder
            // receives every extracted .bmp and .ico.
            string appPath = Path.GetDirectoryName(applicationAssemblyPath);

            //
            //  Create Resources beside the application if it doesnt exist
            //
            m_btwConfig.ODS(false, "MainWindow.UICustomizeIcons.  Creating Directory Resources");
            // DirectoryInfo.Create also builds any missing parent folders of this path, so the
            // extraction calls below always have a target folder.
            DirectoryInfo resourceDir = new DirectoryInfo(appPath + "\\Resources\\");
            IntPtr hIcon = IntPtr.Zero;
            resourceDir.Create();     // This will silently not create if directory exists
            m_btwConfig.ODS(false, "MainWindow.UICustomizeIcons.  Creating Directory Resources - created");

            bool bRetVal = false;

            //
            //  Get the desktop_reg icon
            //
            m_btwConfig.ODS(false, "MainWindow.UICustomizeIcons.  Extracting desktop_reg");
            // desktop_reg.bmp is the fallback picture of the local computer: index 2068 of
            // DDORes.dll on the 6.1 check, otherwise 160 of bthprops.cpl. Its result is only
            // traced, because the later desktop_reg2 attempt decides which file is shown.
            if (osInfo.Version.Major == 6 && osInfo.Version.Minor >= 1)
            {
                bRetVal = m_wbtosUtils.ExtractIconToBitmap(2068, windowsDirectory + "\\system32\\DDORes.dll", appPath + "\\Resources\\desktop_reg.bmp");
            }
            else
            {
                bRetVal = m_wbtosUtils.ExtractIconToBitmap(160, windowsDirectory + "\\system32\\bthprops.cpl", appPath + "\\Resources\\desktop_reg.bmp");
            }
            m_btwConfig.ODS(false, "MainWindow.UICustomizeIcons.  Completed extracting desktop_reg retVal = " + bRetVal);

            //
            // Extract our Device Icon from the Resource Path
            //
            m_btwConfig.ODS(false, "MainWindow.UICustomizeIcons.  Extracting device icon " + strIconFilename + " from " + resourcePath + " at index " + unknownIconIndex);
            // Reset so that if the reported-icon attempt below is skipped or fails, control falls
            // through to the switch's fallback.
            bRetVal = false;

            //  If the device has no icon index and the peer is iOS, use icon 2356 from DDORes
            if ( intIconIndex == 0 && m_btwConfig.IsPeeriOS() )
            {
                strFilenameDevIcon = windowsDirectory + "\\system32\\DDORes.dll";
                intIconIndex = 2356;
            }

            // This is empty only when no icon was reported and the iOS override did not apply. In
            // that case bRetVal stays false and the fallback runs.
            if ( strFilenameDevIcon.Length > 0 ) 
            {
                // The file is written under the switch's name, for example phone_reg.bmp, so the
                // display code further down reads the same path whichever source produced it.
                bRetVal = m_wbtosUtils.ExtractIconToBitmap(intIconIndex, strFilenameDevIcon, appPath + "\\Resources\\" + strIconFilename + ".bmp");
                if ( bRetVal == true )
                {
                    //  Set the Icon Filename and UnknownIconIndex for ICO Stuff later
                    resourcePath = strFilenameDevIcon;
                    // Overwriting resourcePath and unknownIconIndex keeps the traced values
                    // consistent with the bitmap. hIcon is loaded here, which makes the fallback
                    // icon-handle block below skip itself.
                    unknownIconIndex = intIconIndex;
                    hIcon = m_wbtosUtils.LoadIconFromPath(strFilenameDevIcon, (uint) intIconIndex);
                }

                m_btwConfig.ODS(false, "MainWindow.UICustomizeIcons.  Completed extracting device icon inside strFilenameDevIcon " + strFilenameDevIcon + "- retVal = " + bRetVal);
            }

            // Runs when no reported icon exists or its extraction failed. It writes the same file
            // name, using the switch's resource path and index.
            if ( bRetVal == false)
            {
                bRetVal = m_wbtosUtils.ExtractIconToBitmap(unknownIconIndex, resourcePath, appPath + "\\Resources\\" + strIconFilename + ".bmp");
                m_btwConfig.ODS(false, "MainWindow.UICustomizeIcons.  Completed extracting device icon " + resourcePath + "," + unknownIconIndex + "retVal = " + bRetVal);
            }

            //
            //  SET THE DESKTOP ICON
            //
            m_btwConfig.ODS(false, "MainWindow.UICustomizeIcons.  Setting desktop reg");

            // Reset so the choice between desktop_reg2 and desktop_reg depends only on the
            // local-icon extraction below. Below 6.1 it stays false, so desktop_reg.bmp is shown.
            bRetVal = false;
            // If Win7 or higher, get device icon information
            if (osInfo.Version.Major > 6 || (osInfo.Version.Major == 6 && osInfo.Version.Minor >= 1))
            {
                // On version 6.1 or higher, m_btwConfig supplies the local machine's icon file and
                // index. An empty file name skips extraction and leaves the earlier
                // desktop_reg.bmp in use.
                string strFilenameDevIconLocal = m_btwConfig.GetLocalDeviceIconFilename();
                int intIconIndexLocal = m_btwConfig.GetLocalDeviceIconIndex();
                m_btwConfig.ODS(false, "MainWindow.UICustomizeIcons.  WIN7 LOCAL DEVICE:" + strFilenameDevIconLocal + " INDEX:" + intIconIndexLocal);

                //  Extract the local device icon to use
                if (strFilenameDevIconLocal.Length > 0)
                {
                    bRetVal = m_wbtosUtils.ExtractIconToBitmap(intIconIndexLocal, strFilenameDevIconLocal, appPath + "\\Resources\\" + "desktop_reg2.bmp");
                }
            }

            // Replace the existing computer icon with desktop_reg
            try
            {
                //
                ////  Load the bitmap with the Local Device Icon if the bitmap extraction was ok
                //
                BitmapImage bitmapImageDevice = new BitmapImage();

                bitmapImageDevice.BeginInit();
                // True means desktop_reg2.bmp was written in this run; otherwise the
                // desktop_reg.bmp extracted earlier is used. Siteoforigin URIs read these loose
                // files, not compiled resources.
                if (bRetVal == true)
                    bitmapImageDevice.UriSource = new Uri("pack://siteoforigin:,,,/Resources/desktop_reg2.bmp", UriKind.RelativeOrAbsolute);
                else
                {
                        bitmapImageDevice.UriSource = new Uri("pack://siteoforigin:,,,/Resources/desktop_reg.bmp", UriKind.RelativeOrAbsolute);
                }

                bitmapImageDevice.EndInit();
                // imageComputer shows the local machine side of the window.
                this.imageComputer.Source = bitmapImageDevice;


                //
                //  SET THE DEVICE ICON
                //
                m_btwConfig.ODS(false, "MainWindow.UICustomizeIcons.  Setting device icon " + strIconFilename);
                bitmapImageDevice = new BitmapImage();

                bitmapImageDevice.BeginInit();
                // The proximity fob ignores the extracted bitmap and uses the compiled
                // Proximity_Fob_32x32.ico. Every other type shows the <name>.bmp written above.
                if (m_devType != BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_PROXIMITY_FOB)
                    bitmapImageDevice.UriSource = new Uri("pack://siteoforigin:,,," + "/Resources/" + strIconFilename + ".bmp", UriKind.RelativeOrAbsolute);
                else
                    bitmapImageDevice.UriSource = new Uri("pack://application:,,,/Resources/Proximity_Fob_32x32.ico", UriKind.RelativeOrAbsolute);

                bitmapImageDevice.EndInit();
                this.imageBTDevice.Source = bitmapImageDevice;
                // The same BitmapImage goes to the device image and the operations image, and the
                // device image element is also stored in App.m_imageDevice.
                App.m_imageDevice = this.imageBTDevice;
                this.imageDeviceOperations.Source = bitmapImageDevice;

                //
                //  Set the Config Settings
                //
                m_btwConfig.ODS(false, "MainWindow.UICustomizeIcons.  Setting config icon ");
                bitmapImageDevice = new BitmapImage();

                bitmapImageDevice.BeginInit();
                // The config icon always comes from the compiled resources, whatever the device
                // type.
                bitmapImageDevice.UriSource = new Uri("pack://application:,,,/Resources/config.ico", UriKind.RelativeOrAbsolute);
                bitmapImageDevice.EndInit();
                this.imageConfigSettings.Source = bitmapImageDevice;
            }
            catch ( Exception ex )
            {
                // Any exception raised while building these three images is passed to ODS with the
                // flag set to true. The method then carries on to the icon handle, so the window
                // icon can still be set.
                m_btwConfig.ODS(true, ex.ToString());
            }

            //
            //  Get our Icon to Use
            //
            if (hIcon == IntPtr.Zero)
            {
                //
                //  Load our desired Icon.  Get the device icon as described here
                //
                // 

                //
                //  if Phone - 2035
                //  
                //  if Modem - 2371
                //  
                //  if Computer - 2076
                //  
                //  if Monoheadset - 2033
                //  
                //  if Stereo - 2033
                //
                //  if Universal - 2013
                //
                //  if Unknown -2001
                //
                //  if PDA - 2018
                //  
                //  if HiFi - 2011
                //  
                //  if Camera - 2553
                //  
                //  if Keyboard - main.cpl: 200
                //  
                //  if Laptop - 2068
                if (m_devType == BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_HIFI_AUDIO ||
                     m_devType == BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_MONOHEADSET ||
                     m_devType == BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_STEREOHEADSET ||
                     m_devType == BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_UNIVERSAL ||
                     m_devType == BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_UNKNOWN ||
                     m_devType == BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_IMAGING ||
                     m_devType == BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_PDA)
                {
                    //
                    // Get our icons from the appropriate resource path - Win7 or WinXP
                    //
                    if ( osInfo.Version.Major == 6 && osInfo.Version.Minor >= 1 ) // Win7
                    {
                        // Reached only when hIcon is still zero. On the 6.1 check, headsets,
                        // universal and PDA load from DDORes with the switch index (2033, 2013 or
                        // 2018). HiFi, unknown and imaging test BTIsVersionPresent(2,1) again
                        // first.
                        if ( m_devType ==  BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_MONOHEADSET ||
                             m_devType ==  BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_STEREOHEADSET || 
                             m_devType == BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_UNIVERSAL ||
                             m_devType == BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_PDA
                             )
                        {
                            hIcon = m_wbtosUtils.LoadIconFromDDORes((uint) unknownIconIndex);
                            m_btwConfig.ODS(false, "MainWindow.UICustomizeIcons. Called LoadIconFromDDORes" + unknownIconIndex);
                        }
                        else
                        {
                            // For very early win7 systems, the icon will be in the system32\bthprops.cpl
                            if ( BTWConfig.BTIsVersionPresent(2,1) == 0x00 )
                            {
                                // A zero from BTIsVersionPresent selects the bthprops.cpl loader
                                // for the current unknownIconIndex; any other value selects the
                                // DDORes loader below.
                                hIcon = m_wbtosUtils.LoadIconFrombthProps((uint) unknownIconIndex);
                                m_btwConfig.ODS(false, "MainWindow.UICustomizeIcons. Called LoadIconFrombthProps" + unknownIconIndex);
                            }
                            else
                            {
                                hIcon = m_wbtosUtils.LoadIconFromDDORes((uint) unknownIconIndex);
                                m_btwConfig.ODS(false, "MainWindow.UICustomizeIcons. Called LoadIconFromDDORes" + unknownIconIndex);
                            }
                        }
                    } 
                    else
                    {                                
                        // Below the 6.1 check: a zero from BTIsVersionPresent means a table index
                        // read from bthprops.cpl. Otherwise LoadIconFromPath reads
                        // unknownIconIndex from the resourcePath the switch chose, for example
                        // FunctionDiscoveryFolder.dll index 110 for a headset.
                        if ( BTWConfig.BTIsVersionPresent(2,1) == 0x00 )
                        {
                            hIcon = m_wbtosUtils.LoadIconFrombthProps((uint) unknownIconIndex);
                            m_btwConfig.ODS(false, "MainWindow.UICustomizeIcons. Called LoadIconFrombthProps" + unknownIconIndex);
                        }
                        else
                        {
                            hIcon = m_wbtosUtils.LoadIconFromPath(resourcePath, (uint) unknownIconIndex);
                            m_btwConfig.ODS(false, "MainWindow.UICustomizeIcons. Called LoadIconFromPath " + resourcePath + "," + unknownIconIndex);
                        }
                    }
                }
                else if (m_devType == BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_KEYBOARD)
                {
                    //
                    //  We're looking for either connected or disconnected main.cpl icon
                    //
                    m_btwConfig.ODS(false, "MainWindow.UICustomizeIcons.  Getting device icon from main.cpl");
                    // For a keyboard, unknownIconIndex is 200 from the keyboard case, read through
                    // the main.cpl loader.
                    hIcon =   m_wbtosUtils.LoadIconFromMainCPL((uint) unknownIconIndex);
                }
                else
                {
                    m_btwConfig.ODS(false, "MainWindow.UICustomizeIcons.  Set Unknown icon (151)");
                    // Phone, modem, computer, laptop, proximity fob and any other type not named
                    // above arrive here when no reported icon loaded. They all get index 151 from
                    // bthprops.cpl, regardless of the switch's choice.
                    unknownIconIndex = 151;
                    hIcon = m_wbtosUtils.LoadIconFrombthProps((uint) unknownIconIndex);
                }
            }


            //
            //  Save these out for WMP usage.  Fairly simple now, just write the icon to our resources and get along with life
            //
            System.Drawing.Icon icon = System.Drawing.Icon.FromHandle(hIcon);
            // Writes the icon handle out as <name>.ico beside the .bmp of the same name; Icon.Save
            // emits ICO format. Any failure while creating or writing the file is passed to ODS
            // with the flag set to true.
            try { 
            FileStream fs = new FileStream(appPath + "\\Resources\\" + strIconFilename + ".ico", System.IO.FileMode.Create);
            icon.Save(fs);
            // Disposing an Icon made by FromHandle does not destroy the handle it wraps, so hIcon
            // stays usable for the window icon below.
            icon.Dispose();
            fs.Close(); 
            } catch ( Exception ex )
            {
                m_btwConfig.ODS(true, ex.ToString());
            }

            //
            //  SET THE WINDOW DEVICE ICON
            //

            if (m_devType == BTW_DEVICE_TYPE.BTW_DEVICE_TYPE_PROXIMITY_FOB)
            {
                // The proximity fob's window icon comes from the compiled .ico, matching the image
                // shown in the device element.
                Uri iconUri = new Uri("pack://application:,,,/Resources/Proximity_Fob_32x32.ico", UriKind.RelativeOrAbsolute);
                this.Icon = BitmapFrame.Create(iconUri);
            }
            else
            {
                Uri iconUri = new Uri("pack://siteoforigin:,,," + "/Resources/" + strIconFilename + ".ico", UriKind.RelativeOrAbsolute);
                // The WPF window icon is built directly from hIcon at the icon's own size, not
                // from the .ico file just written.
                using (var localIcon = System.Drawing.Icon.FromHandle(hIcon))
                {
                    // The Int32Rect covers the whole icon, from 0,0 to its width and height. Empty
                    // size options keep the source size.
                    ImageSource wpfIconFromHandle = Imaging.CreateBitmapSourceFromHIcon(localIcon.Handle,
                                                                                      new Int32Rect(0, 0, localIcon.Width, localIcon.Height),
                                                                                      BitmapSizeOptions.FromEmptyOptions());
                    this.Icon = wpfIconFromHandle;
                }
            }
            m_btwConfig.ODS(false, "-MainWindow.UICustomizeIcons");
        }

        /// <summary>
        /// Replaces the text block's content with sText and wraps the whole range in a new
        /// Hyperlink, which it returns so the caller can attach a Click handler. Text must be set
        /// first so that ContentStart and ContentEnd span the new text. Calling it again on the
        /// same block replaces the content, which removes the earlier link from the block.
        /// </summary>
        private Hyperlink SetHyperLinkText ( System.Windows.Controls.TextBlock t, string sText, System.Windows.Media.Brush b)
        {
            m_btwConfig.ODS(false, "+MainWindow.SetHyperLinkText");

            t.Text = sText;
            Hyperlink hyperLink = new Hyperlink(t.ContentStart, t.ContentEnd);                        
            // Null removes the default hyperlink underline. The MouseEnter and MouseLeave handlers
            // attached below react to hovering.
            hyperLink.TextDecorations = null;                                                         
            hyperLink.MouseEnter += new System.Windows.Input.MouseEventHandler(this.onMouseEnter_Hyperlink);
            hyperLink.MouseLeave += new System.Windows.Input.MouseEventHandler(this.onMouseLeave_Hyperlink);
            // The caller's brush replaces the default hyperlink color, so links match the caption
            // style chosen by the calling method.
            hyperLink.Foreground = b;                                                                 
                                                                                                            
            m_btwConfig.ODS(false, "-MainWindow.SetHyperLinkText");

            return hyperLink;
        }

        /// <summary>
        /// Fills the captions for a computer peer and turns five action texts into links. Each link
        /// text is a resource format string that receives the computer device-type word and the
        /// peer name as its two arguments. The click handlers are the same ones the headset
        /// versions attach.
        /// </summary>
        private void UICustomizeforComputer()
        {
            m_btwConfig.ODS(false, "+MainWindow.UICustomizeforComputer");

            //
            // Set the main window text
            //
            this.txtWindowMainTitle.Text = App.GetString(App.BTWUIExtResourceIDS.stringComputerMainWindowCaption);
            this.txtSummary.Text = App.GetString(App.BTWUIExtResourceIDS.stringComputerMainWindowSummary);
            this.txtOperationsCaption.Text = App.GetString(App.BTWUIExtResourceIDS.stringComputerMainWindowOperationsCaption);
            this.txtFTPFolderCaption.Text = App.GetString(App.BTWUIExtResourceIDS.stringFTPFolderCaptionComputer);

            // RGB 71,117,151. The same color is used for every link in this method and in both
            // headset methods.
            System.Windows.Media.Color myColor = System.Windows.Media.Color.FromRgb(71,117,151);
            SolidColorBrush myColorBrush = new SolidColorBrush(myColor);

            // Only this computer version sets the connect/disconnect text, using the disconnected
            // audio sink string.
            this.txtConnectDisconnectBTDevice.Text =  App.GetString(App.BTWUIExtResourceIDS.stringAudioSinkOperationDisconnected);

            // m_btwConfig.getDeviceName() is called once per link, so a change in the name between
            // calls would show up in the later links.
            string sItem = string.Format(App.GetString(App.BTWUIExtResourceIDS.stringSynchronizeItems), App.GetString(App.BTWUIExtResourceIDS.stringDeviceTypeComputer),m_btwConfig.getDeviceName());
            Hyperlink h = SetHyperLinkText(this.txtsynctoComputer, sItem, myColorBrush);
            // Click is attached to the link SetHyperLinkText returned. The handler runs the sync
            // action for the peer.
            h.Click += new RoutedEventHandler(this.onClicksynctoComputer);

            sItem = string.Format(App.GetString(App.BTWUIExtResourceIDS.stringBackupItems), App.GetString(App.BTWUIExtResourceIDS.stringDeviceTypeComputer),m_btwConfig.getDeviceName());
            h = SetHyperLinkText(this.txtBackupAddressBook, sItem, myColorBrush); 
            h.Click += new RoutedEventHandler(this.onClickBackup);

            sItem = string.Format(App.GetString(App.BTWUIExtResourceIDS.stringRestoreItems), App.GetString(App.BTWUIExtResourceIDS.stringDeviceTypeComputer),m_btwConfig.getDeviceName());
            h = SetHyperLinkText(this.txtRestoreAddressBook, sItem, myColorBrush);
            h.Click += new RoutedEventHandler(this.onClickRestore);

            sItem = string.Format(App.GetString(App.BTWUIExtResourceIDS.stringBrowseItems), App.GetString(App.BTWUIExtResourceIDS.stringDeviceTypeComputer),m_btwConfig.getDeviceName());
            h = SetHyperLinkText(this.txtBrowseFiles, sItem, myColorBrush);
            h.Click += new RoutedEventHandler(this.onClickBrowse);

            sItem = string.Format(App.GetString(App.BTWUIExtResourceIDS.stringSendFileItems), App.GetString(App.BTWUIExtResourceIDS.stringDeviceTypeComputer),m_btwConfig.getDeviceName());
            h = SetHyperLinkText(this.txtSendFiles, sItem, myColorBrush);
            h.Click += new RoutedEventHandler(this.onClickSend);

            m_btwConfig.ODS(false, "-MainWindow.UICustomizeforComputer");
        }


        /// <summary>
        /// Same layout as the computer version but with hands-free captions, the headset FTP
        /// caption and the headset device-type word in each link. The connect/disconnect text is
        /// left unchanged.
        /// </summary>
        private void UICustomizeforMonoHeadset()
        {
            m_btwConfig.ODS(false, "+MainWindow.UICustomizeforMonoHeadset");

            //
            // Set the main window text
            //
            this.txtWindowMainTitle.Text = App.GetString(App.BTWUIExtResourceIDS.stringHandsFreeMainWindowCaption);
            this.txtSummary.Text = App.GetString(App.BTWUIExtResourceIDS.stringHandsFreeMainWindowSummary);
            this.txtOperationsCaption.Text = App.GetString(App.BTWUIExtResourceIDS.stringHandsFreeMainWindowOperationsCaption);
            this.txtFTPFolderCaption.Text = App.GetString(App.BTWUIExtResourceIDS.stringFTPFolderCaptionHeadset);

            System.Windows.Media.Color myColor = System.Windows.Media.Color.FromRgb(71, 117, 151);
            SolidColorBrush myColorBrush = new SolidColorBrush(myColor);

            // The format arguments are the headset device-type word and the peer name, in the same
            // order the computer version uses.
            string sItem = string.Format(App.GetString(App.BTWUIExtResourceIDS.stringSynchronizeItems), App.GetString(App.BTWUIExtResourceIDS.stringDeviceTypeHeadset),m_btwConfig.getDeviceName());
            Hyperlink h = SetHyperLinkText(this.txtsynctoComputer, sItem, myColorBrush); 
            h.Click += new RoutedEventHandler(this.onClicksynctoComputer);

            sItem = string.Format(App.GetString(App.BTWUIExtResourceIDS.stringBackupItems),App.GetString(App.BTWUIExtResourceIDS.stringDeviceTypeHeadset),m_btwConfig.getDeviceName());
            h = SetHyperLinkText(this.txtBackupAddressBook, sItem,myColorBrush); 
            h.Click += new RoutedEventHandler(this.onClickBackup);

            sItem = string.Format(App.GetString(App.BTWUIExtResourceIDS.stringRestoreItems), App.GetString(App.BTWUIExtResourceIDS.stringDeviceTypeHeadset),m_btwConfig.getDeviceName());
            h = SetHyperLinkText(this.txtRestoreAddressBook, sItem,myColorBrush); 
            h.Click += new RoutedEventHandler(this.onClickRestore);

            sItem = string.Format(App.GetString(App.BTWUIExtResourceIDS.stringBrowseItems), App.GetString(App.BTWUIExtResourceIDS.stringDeviceTypeHeadset),m_btwConfig.getDeviceName());
            h = SetHyperLinkText(this.txtBrowseFiles, sItem,myColorBrush); 
            h.Click += new RoutedEventHandler(this.onClickBrowse);

            sItem = string.Format( App.GetString(App.BTWUIExtResourceIDS.stringSendFileItems), App.GetString(App.BTWUIExtResourceIDS.stringDeviceTypeHeadset),m_btwConfig.getDeviceName());
            h = SetHyperLinkText(this.txtSendFiles, sItem,myColorBrush);
            h.Click += new RoutedEventHandler(this.onClickSend);

            m_btwConfig.ODS(false, "-MainWindow.UICustomizeforMonoHeadset");
        }

        /// <summary>
        /// Differs from the mono version only in the title, which uses the general message caption,
        /// and in the stereo summary and operations captions. The links are built the same way.
        /// </summary>
        private void UICustomizeforStereoHeadset()
        {
            m_btwConfig.ODS(false, "+MainWindow.UICustomizeforStereoHeadset");

            //
            // Set the main window text
            //
            this.txtWindowMainTitle.Text = App.GetString(App.BTWUIExtResourceIDS.stringGeneralMessageCaption);
            this.txtSummary.Text = App.GetString(App.BTWUIExtResourceIDS.stringStereoHstMainWindowSummary);
            this.txtOperationsCaption.Text = App.GetString(App.BTWUIExtResourceIDS.stringStereoHstMainWindowOperationsCaption);
            // The FTP caption is the same headset string the mono version uses; only the captions
            // above differ.
            this.txtFTPFolderCaption.Text = App.GetString(App.BTWUIExtResourceIDS.stringFTPFolderCaptionHeadset);

            System.Windows.Media.Color myColor = System.Windows.Media.Color.FromRgb(71, 117, 151);
            SolidColorBrush myColorBrush = new SolidColorBrush(myColor);

             // Five links are built in the same order and with the same handlers as the other two
             // methods, so all three customizers leave the link set in the same shape.
             string sItem = string.Format(App.GetString(App.BTWUIExtResourceIDS.stringSynchronizeItems), App.GetString(App.BTWUIExtResourceIDS.stringDeviceTypeHeadset),m_btwConfig.getDeviceName());
            Hyperlink h = SetHyperLinkText(this.txtsynctoComputer, sItem, myColorBrush); 
            h.Click += new RoutedEventHandler(this.onClicksynctoComputer);

            sItem = string.Format(App.GetString(App.BTWUIExtResourceIDS.stringBackupItems),App.GetString(App.BTWUIExtResourceIDS.stringDeviceTypeHeadset),m_btwConfig.getDeviceName());
            h = SetHyperLinkText(this.txtBackupAddressBook, sItem,myColorBrush); 
            h.Click += new RoutedEventHandler(this.onClickBackup);

            sItem = string.Format(App.GetString(App.BTWUIExtResourceIDS.stringRestoreItems), App.GetString(App.BTWUIExtResourceIDS.stringDeviceTypeHeadset),m_btwConfig.getDeviceName());
            h = SetHyperLinkText(this.txtRestoreAddressBook, sItem,myColorBrush); 
            h.Click += new RoutedEventHandler(this.onClickRestore);

            sItem = string.Format(App.GetString(App.BTWUIExtResourceIDS.stringBrowseItems), App.GetString(App.BTWUIExtResourceIDS.stringDeviceTypeHeadset),m_btwConfig.getDeviceName());
            h = SetHyperLinkText(this.txtBrowseFiles, sItem,myColorBrush); 
            h.Click += new RoutedEventHandler(this.onClickBrowse);

            sItem = string.Format( App.GetString(App.BTWUIExtResourceIDS.stringSendFileItems), App.GetString(App.BTWUIExtResourceIDS.stringDeviceTypeHeadset),m_btwConfig.getDeviceName());
            h = SetHyperLinkText(this.txtSendFiles, sItem,myColorBrush);
            h.Click += new RoutedEventHandler(this.onClickSend);

            m_btwConfig.ODS(false, "-MainWindow.UICustomizeforStereoHeadset");
        }

    }


}
