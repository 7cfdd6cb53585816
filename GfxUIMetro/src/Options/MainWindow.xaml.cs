/*
 * Builds the options window with two tabs: hot key rows and a read-only system information list,
 * both filled from the settings objects of one OptionsAndSupportFunc. The constructor wires the
 * StatesChanged events of those objects to StatesChanged, which hands each object to
 * callServiceLayer, and then loads resource strings, hot keys and information in that order. Hot
 * key edits live only in the text boxes until Apply copies them into the settings and rereads
 * them, while Cancel rereads without copying. Once rendered, the window closes the home window,
 * and while open it forwards display change messages to whichever home window App holds.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using ServiceLibrary;

namespace GfxUIMetro.Options
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml: the hot keys and the system information.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Win32 message sent to top-level windows when the display resolution changes; WndProc
        /// reacts to it.
        /// </summary>
        private const int WM_DISPLAYCHANGE = 0x007E;

        /// <summary>
        /// Owner of the hot key and information settings objects; every read or write below goes
        /// through m_gfxFunc.m_builder.
        /// </summary>
        public OptionsAndSupportFunc m_gfxFunc;
        /// <summary>
        /// Last constructed options window, so the static SetErrorMessage and SetDefaultStyle can
        /// reach its error text without a window reference; it stays null until a window is built.
        /// </summary>
        private static MainWindow current;
        /// <summary>
        /// True while LoadHotKeys rebuilds the tab, so the change handlers don't treat values set
        /// by code as user edits that need Apply.
        /// </summary>
        private bool isLoading;

        public MainWindow()
        {
            InitializeComponent();

            current = this;
            // Arabic (Saudi Arabia) and Hebrew (Israel) UI cultures get a right-to-left layout;
            // every other culture, including other Arabic or Hebrew cultures, gets left-to-right.
            if (System.Threading.Thread.CurrentThread.CurrentUICulture.Name == "ar-SA" || System.Threading.Thread.CurrentThread.CurrentUICulture.Name == "he-IL")
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                this.FlowDirection = FlowDirection.LeftToRight;
            }

            m_gfxFunc = new OptionsAndSupportFunc(this);
            // The handlers are attached before LoadHotKeys and LoadInformation set their request
            // codes and instances, so any StatesChanged raised by those steps already reaches the
            // service layer.
            m_gfxFunc.m_builder.infoSettings.StatesChanged += new CInformation.StateChangedDelegate(StatesChanged);
            m_gfxFunc.m_builder.hkeySettings.StatesChanged += new HotKeySettings.StateChangedDelegate(StatesChanged);
            // AnimateApply is a static event, so this subscription outlives the window unless
            // OptionsClosing removes it.
            ApplyAnimationBase.AnimateApply += new ApplyAnimationBase.ApplyAnimationDelegate(AnimateApply);

            LoadAllStringsFromResource();
            LoadHotKeys();
            LoadInformation();
        }

        /// <summary>
        /// Shared handler for both settings objects; the object raised is passed on by reference to
        /// callServiceLayer unchanged.
        /// </summary>
        public void StatesChanged(Object aService)
        {
            //Make call to service layer
            m_gfxFunc.callServiceLayer(ref aService);
        }

        private void AnimateApply(Visibility VisibilityState)
        {
            // Apply and Cancel always appear and disappear together.
            applyButton.Visibility = VisibilityState;
            cancelButton.Visibility = VisibilityState;
        }

        /// <summary>
        /// Shows the invalid hot key message (a key the hot key box refuses).
        /// </summary>
        public static void SetErrorMessage(KeyEventArgs e)
        {
            // Does nothing before the first window is constructed.
            if (current != null)
                current.tbHotKeyError.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hides the invalid hot key message when a hot key box is left unchanged.
        /// </summary>
        public static void SetDefaultStyle(KeyboardFocusChangedEventArgs e)
        {
            if (current != null)
                current.tbHotKeyError.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Loads all the string from Resource File and Set
        /// </summary>
        void LoadAllStringsFromResource()
        {
            // The window title and the heading share one string; an empty resource string
            // collapses the heading, and below, the matching tab, instead of leaving a blank
            // caption.
            Title = tbOptionsTitle.Text = Utils.LoadResource("ProfileMenuOptions");
            if (tbOptionsTitle.Text.Equals(""))
                tbOptionsTitle.Visibility = Visibility.Collapsed;

            tabHotKeys.Header = Utils.LoadResource("OptionsTabHotKeys");
            if (tabHotKeys.Header.Equals(""))
                tabHotKeys.Visibility = Visibility.Collapsed;

            tabInformation.Header = Utils.LoadResource("OptionsTabInformation");
            if (tabInformation.Header.Equals(""))
                tabInformation.Visibility = Visibility.Collapsed;

            cbEnableHotKeys.Content = Utils.LoadResource("HotkeyEnableAll");
            tbHotKeyError.Text = Utils.LoadResource("HotkeyInvalid");
            btnRestoreDefaults.Content = Utils.LoadResource("HotkeyRestoreDefaults");
            homeButton.Content = Utils.LoadResource("OptionsButtonHome");
            applyButton.Content = Utils.LoadResource("OptionsButtonApply");
            cancelButton.Content = Utils.LoadResource("Cancel");
            closeButton.Content = Utils.LoadResource("WizardExit");
        }

        #region Hot keys

        /// <summary>
        /// Reads the hot keys and their on/off state, and shows one row for each hot key the
        /// attached displays support.
        /// </summary>
        private void LoadHotKeys()
        {
            HotKeySettings hotKeys = m_gfxFunc.m_builder.hkeySettings;
            CInformation info = m_gfxFunc.m_builder.infoSettings;

            // Set before any control is touched, so EnableHotKeysChanged, if the check box change
            // below reaches it, does not show Apply.
            isLoading = true;
            // Request code 1 is set before HKInstance is assigned; ApplyButtonClicked sets the
            // same pair with code 2.
            hotKeys.IsServiceReq = 1;
            hotKeys.HKInstance = hotKeys;

            cbEnableHotKeys.IsChecked = hotKeys.GetHotKeyStatusFromRegistry();
            // The rows stay disabled while hot keys are off; a null IsChecked also counts as off.
            hotKeyGrid.IsEnabled = (cbEnableHotKeys.IsChecked == true);
            tbHotKeyError.Visibility = Visibility.Hidden;

            // The attached device list is refreshed first, since GetIsHotkeySupported filters on
            // it.
            info.dispInfo.GetAvailableDevices(ref info.AvailableDevices);
            // LoadHotKeys also runs after Apply and Cancel, so the old rows and row definitions
            // are removed first; otherwise each reload would append a second set.
            hotKeyGrid.Children.Clear();
            hotKeyGrid.RowDefinitions.Clear();
            // Every hot key is checked but only supported ones get a row, so grid rows and hot key
            // indexes differ; for example, if key 1 is unsupported, key 2 lands in the second row.
            for (uint i = 0; i < hotKeys.HotKeys.Length; i++)
            {
                if (hotKeys.GetIsHotkeySupported(i, info.AvailableDevices))
                {
                    HotKeyTextBox hotKeyBox = new HotKeyTextBox();
                    // Text is set before the handler is attached, so filling the box doesn't run
                    // HotKeyTextChanged.
                    hotKeyBox.Text = hotKeys.HotKeys[i].CurrentActionID;
                    // The hot key index is stored as a boxed uint; every reader unboxes it with
                    // (uint), which throws if any other type is stored here.
                    hotKeyBox.Tag = i;
                    hotKeyBox.TextChanged += new TextChangedEventHandler(HotKeyTextChanged);
                    AddRow(hotKeyGrid, hotKeys.HotKeyStringName(i), hotKeyBox);
                }
            }

            // Freshly loaded values match the settings, so Apply starts hidden.
            hotKeys.ApplyVisibility = Visibility.Hidden;
            isLoading = false;
        }

        private void HotKeyTextChanged(object sender, TextChangedEventArgs e)
        {
            HotKeyTextBox hotKeyBox = (HotKeyTextBox)sender;
            // Ignores changes made while loading and a box text equal to the HotkeyEnter resource
            // string.
            if (isLoading || hotKeyBox.Text.Equals(Utils.LoadResource("HotkeyEnter")))
                return;

            tbHotKeyError.Visibility = Visibility.Hidden;
            // Apply shows only when the text differs from the stored action; returning to the
            // stored value does not hide it again.
            if (!hotKeyBox.Text.Equals(m_gfxFunc.m_builder.hkeySettings.HotKeys[(uint)hotKeyBox.Tag].CurrentActionID))
                m_gfxFunc.m_builder.hkeySettings.ApplyVisibility = Visibility.Visible;
        }

        private void EnableHotKeysChanged(object sender, RoutedEventArgs e)
        {
            // The grid follows the check box either way; Apply shows unless the change came from
            // LoadHotKeys.
            hotKeyGrid.IsEnabled = (cbEnableHotKeys.IsChecked == true);
            if (!isLoading)
                m_gfxFunc.m_builder.hkeySettings.ApplyVisibility = Visibility.Visible;
        }

        private void RestoreDefaultsClicked(object sender, RoutedEventArgs e)
        {
            // Only the boxes change here; each new text goes through HotKeyTextChanged, which
            // shows Apply where a default differs from the stored action, and nothing is saved
            // until Apply.
            foreach (HotKeyTextBox hotKeyBox in hotKeyGrid.Children.OfType<HotKeyTextBox>())
            {
                hotKeyBox.Text = m_gfxFunc.m_builder.hkeySettings.HotKeys[(uint)hotKeyBox.Tag].DefaultActionID;
            }
        }

        #endregion

        #region Information

        /// <summary>
        /// Requests the display and system information and shows it.
        /// </summary>
        private void LoadInformation()
        {
            CInformation info = m_gfxFunc.m_builder.infoSettings;
            // Request code 1 is set before InfoInstance is assigned, the same order LoadHotKeys
            // uses; the fields below are read as they stand after that assignment.
            info.IsServiceReq = 1;
            info.InfoInstance = info;

            tbInformationTitle.Text = info.strReportTitle;
            // Each display adds thirteen rows, minus any whose caption resource is empty, since
            // AddRow drops those.
            for (int i = 0; i < info.nDisplays; i++)
            {
                CDisplayInformation display = info.DisplayInfo[i];
                AddInfoRow("InformationDisplayName", display.strDisplayName);
                AddInfoRow("InformationDeviceType", display.strDeviceType);
                AddInfoRow("InformationConnector", display.strConnectorInfo);
                AddInfoRow("InformationDisplayType", display.strDisplayType);
                AddInfoRow("InformationSerialNumber", display.strSerialNumber);
                AddInfoRow("InformationDDC2", display.strIsDDC2Supported);
                AddInfoRow("InformationGamma", display.strGamma);
                AddInfoRow("InformationHorSize", display.strHorSize);
                AddInfoRow("InformationVerSize", display.strVerSize);
                AddInfoRow("InformationDPMSStandby", display.strIsDPMSStandbySupported);
                AddInfoRow("InformationDPMSSuspend", display.strIsDPMSSuspendSupported);
                AddInfoRow("InformationActiveOff", display.strIsActiveOffModeSupported);
                AddInfoRow("InformationModes", display.strDisplayModes);
            }

            AdapterInformation adapter = info.AdapterInfo;
            // The adapter arrays are read in parallel by the same index, so each must be at least
            // as long as strAdapterName; a null AdapterInfo skips the loop and a null name skips
            // that slot, e.g. names {"A", null} give six rows for the first adapter only.
            for (int i = 0; adapter != null && i < adapter.strAdapterName.Length; i++)
            {
                if (adapter.strAdapterName[i] == null)
                    continue;
                AddInfoRow("InformationAdapterName", adapter.strAdapterName[i]);
                AddInfoRow("InformationVendorID", adapter.strVendorID[i]);
                AddInfoRow("InformationDeviceID", adapter.strDeviceID[i]);
                AddInfoRow("InformationRevisionID", adapter.strHWRevisionID[i]);
                AddInfoRow("InformationDriverVersion", adapter.strCurrentDriverVersion[i]);
                AddInfoRow("InformationCurrentMode", adapter.strCurrentGraphicsMode[i]);
            }

            // These summary rows are added once, after all display and adapter rows, whatever
            // their counts.
            AddInfoRow("InformationAdapterName", info.stradapterName);
            AddInfoRow("InformationOEMDriverVersion", info.strOEMDriverVersion);
            AddInfoRow("InformationOSVersion", info.strOSVersion);
            AddInfoRow("InformationOSLanguage", info.strDefaultOSLanguage);
            AddInfoRow("InformationDirectX", info.strDirectXVersion);
            AddInfoRow("InformationPhysicalMemory", info.strPhysicalMemory);
            AddInfoRow("InformationMemoryInUse", info.strInUseGraphicsMemory);
            AddInfoRow("InformationMemoryMax", info.strMaxGraphicsMemory);
            AddInfoRow("InformationMemoryMin", info.strMinGraphicsMemory);
            AddInfoRow("InformationProcessor", info.strProcessorType);
            AddInfoRow("InformationProcessorSpeed", info.strProcessorSpeed);
            AddInfoRow("InformationVBIOS", info.strVBIOSVersion);
        }

        private void AddInfoRow(string key, string value)
        {
            // Values wrap so long entries stay inside the value column.
            TextBlock valueText = new TextBlock();
            valueText.Text = value;
            valueText.TextWrapping = TextWrapping.Wrap;
            AddRow(infoGrid, Utils.LoadResource(key), valueText);
        }

        /// <summary>
        /// Adds a caption and its element as a new row of the grid; an empty caption hides the row.
        /// </summary>
        private static void AddRow(Grid grid, string caption, UIElement element)
        {
            // An empty or null caption drops the whole row, value included, which is how a blank
            // resource string hides an entry.
            if (caption == null || caption.Equals(""))
                return;

            TextBlock captionText = new TextBlock();
            captionText.Text = caption;
            captionText.Margin = new Thickness(0, 0, 10, 5);
            // Each call adds one auto-height row and places both elements on it; with three rows
            // already defined, both go to row index 3, the caption in column 0 by default and the
            // element in column 1.
            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            Grid.SetRow(captionText, grid.RowDefinitions.Count - 1);
            Grid.SetRow(element, grid.RowDefinitions.Count - 1);
            Grid.SetColumn(element, 1);
            grid.Children.Add(captionText);
            grid.Children.Add(element);
        }

        #endregion

        #region Click Events

        private void HomeButtonClicked(object sender, RoutedEventArgs e)
        {
            OnHome();
        }

        private static void OnHome()
        {
            // The home window is replaced by a new instance only when App already holds one; with
            // none held, nothing opens.
            if (App.homeWindow != null)
            {
                App.homeWindow = new GfxUIMetro.MainWindow();
                App.homeWindow.Show();
            }
        }

        /// <summary>
        /// Saves the changed hot keys and the on/off state, then reads them back.
        /// </summary>
        private void ApplyButtonClicked(object sender, RoutedEventArgs e)
        {
            HotKeySettings hotKeys = m_gfxFunc.m_builder.hkeySettings;
            // Only supported keys have boxes, so unsupported keys keep their stored action.
            foreach (HotKeyTextBox hotKeyBox in hotKeyGrid.Children.OfType<HotKeyTextBox>())
            {
                HotKeySettings.HotKeyCollection hotKey = hotKeys.HotKeys[(uint)hotKeyBox.Tag];
                // Unchanged boxes leave IsChanged as it was, so only edited keys get marked.
                if (!hotKeyBox.Text.Equals(hotKey.CurrentActionID))
                {
                    hotKey.CurrentActionID = hotKeyBox.Text;
                    hotKey.IsChanged = true;
                }
            }

            // The on/off state is written whether or not it changed.
            hotKeys.SaveHotKeyStatusToRegistry(cbEnableHotKeys.IsChecked == true);
            // Request code 2 with HKInstance assigned, mirroring code 1 in LoadHotKeys.
            hotKeys.IsServiceReq = 2;
            hotKeys.HKInstance = hotKeys;

            // Rereads and rebuilds the tab, which also hides Apply again.
            LoadHotKeys();
        }

        private void CancelButtonClicked(object sender, RoutedEventArgs e)
        {
            // Discards edits by rebuilding every box from the stored actions and the check box
            // from the registry.
            LoadHotKeys();
        }

        private void CloseButtonClicked(object sender, RoutedEventArgs e)
        {
            // The home window's own close handler runs before this window closes.
            App.homeWindow.CloseButtonClicked(sender, e);
            Close();
        }

        #endregion

        #region Respond to Driver Change

        private void OnContentRendered(object sender, EventArgs e)
        {
            // Blocks the UI thread for 200 ms, then closes the home window; the flag is set first
            // so the home window sees the close as coming from code, and OptionsClosing checks it
            // later.
            System.Threading.Thread.Sleep(200);
            App.homeWindow.isClosedProgramatically = true;
            App.homeWindow.Close();
        }

        private void OptionsClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Removes the static subscription made in the constructor; delegates compare by target
            // and method, so a new delegate removes the original.
            ApplyAnimationBase.AnimateApply -= new ApplyAnimationBase.ApplyAnimationDelegate(AnimateApply);
            // Only when the home window was not closed by code: after a 200 ms pause, Ctrl+Esc is
            // sent if the arguments are non-null, non-empty and the first one is exactly "Metro".
            if (App.homeWindow.isClosedProgramatically == false)
            {
                System.Threading.Thread.Sleep(200);
                if (App.args != null && App.args.Length > 0 && App.args[0].Equals("Metro"))
                    System.Windows.Forms.SendKeys.SendWait("^{ESC}");
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                //handling display change event
                case WM_DISPLAYCHANGE:
                    // Each display change is forwarded to the home window's OnDriverChange when
                    // one is held.
                    if (App.homeWindow != null)
                        App.homeWindow.OnDriverChange();
                    break;
            }
            // handled is left false, so the message still reaches the window's normal processing.
            return IntPtr.Zero;
        }

        private void OptionsPageLoaded(object sender, RoutedEventArgs e)
        {
            // The HwndSource exists only once the window has loaded, so the hook is added here
            // rather than in the constructor; a null source leaves display changes unhandled.
            HwndSource hwndsource = PresentationSource.FromVisual(sender as System.Windows.Media.Visual) as HwndSource;
            if (hwndsource != null)
            {
                hwndsource.AddHook(WndProc);
            }
        }

        #endregion
    }
}
