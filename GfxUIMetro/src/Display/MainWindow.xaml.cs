/*
 * Runs the Display page. The constructor reads a Topology, works out the window's grid cell size
 * and landscape or portrait layout, and builds a MonitorPanel that draws the display icons on
 * monitorCanvas and places their mode lists in featureUserControlGrid. The Clone, Extended and
 * Identify buttons are shown according to Monitor.CurrentSelectedOpMode. Apply sets the selected
 * configuration and offers a revert dialog; Cancel goes back to the current one. Display and
 * device change messages start RefreshTimer, whose tick calls UpdateUI again. GridWidth,
 * GridHeight and UILayout are static, so other controls read them.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection.Emit;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using ServiceLibrary;
using System.Windows.Input;

namespace GfxUIMetro.Display
{
    public partial class MainWindow
    {
        public const int MaxDevicesSupported = 16;
        /// <summary>
        /// The window is treated as a 9 by 12 grid: GridWidth is ActualWidth / 9 and GridHeight is
        /// ActualHeight / 12, and portrait layout makes imagesGrid span all 12 rows.
        /// </summary>
        private const int DisplayWindowColumns = 9;
        private const int DisplayWindowRows = 12;
        public static int MaxActiveDevices = 0;

        //used in monitor controls
        public static double GridWidth;
        /// <summary>
        /// Both are set only by UpdateActualSizeDependents; ImageTextViewModel.ImageMaxWidth
        /// multiplies GridWidth by its column share.
        /// </summary>
        public static double GridHeight;

        /// <summary>
        /// Created only by InitMonitorPanel on a first-time initialisation, so it is null until
        /// then; the size handler checks for that.
        /// </summary>
        private MonitorPanel monitorPanel;
        private readonly Topology displayTopology;
        /// <summary>
        /// Holds the layout from before the latest UpdateActualSizeDependents;
        /// OnElapsed_RefreshTimer compares it with UILayout.
        /// </summary>
        public static Utils.Layout previousUILayout;
        public static Utils.Layout UILayout;

        /// <summary>
        /// Set only by ApplyButtonClicked and kept afterwards, so later size changes keep resizing
        /// the dialog.
        /// </summary>
        private MetroMessageBox metroMsgBox = null;

        /// <summary>
        /// Set by Apply and cleared by OnDisplayorDeviceChange, so only the first change message
        /// after an Apply updates the panel in place instead of rebuilding it.
        /// </summary>
        private bool bApplied;
        public bool bInternalUpdate = false;

        /// <summary>
        /// Started by change messages and stopped in its own Tick handler, so each Start leads to
        /// one UpdateUI call.
        /// </summary>
        readonly DispatcherTimer RefreshTimer = new DispatcherTimer();
        /// <summary>
        /// Counts SizeChanged events; the landscape grid and margin settings are applied only from
        /// the third event on.
        /// </summary>
        private int sizeChangedEventCount = 0;

        /// <summary>
        /// True means a full rebuild: the canvas is cleared, mode lists are hidden and a new
        /// MonitorPanel is made.
        /// </summary>
        public bool bIsFirstTimeInitialize;

        /// <summary>
        /// One entry per connected device at construction; ApplyButtonClicked replaces it with the
        /// values to restore on revert.
        /// </summary>
        ColorUtils.CColor[] backupColor;
        DisplayColor dispcolor;
     

        public MainWindow()
        {
            // Created first, because backupColor's length comes from its NumberOfConnectedDevices.
            displayTopology = new Topology();

            backupColor = new ColorUtils.CColor[displayTopology.NumberOfConnectedDevices];
            for (int i = 0; i < displayTopology.NumberOfConnectedDevices; ++i)
            {
                backupColor[i] = new ColorUtils.CColor();
            }
            
            // Named elements such as title, DisplayWindow and the buttons exist only after this
            // call.
            InitializeComponent();

            // Set direction left to right or right to left
            if (System.Threading.Thread.CurrentThread.CurrentUICulture.Name == "ar-SA" ||
                System.Threading.Thread.CurrentThread.CurrentUICulture.Name == "he-IL")
            {
                // Only these two culture names switch to right-to-left; every other culture gets
                // left-to-right.
                this.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                this.FlowDirection = FlowDirection.LeftToRight;
            }

            Title = title.Text = ServiceLibrary.Utils.LoadResource("MainWindowDisplay");

            // Runs before UpdateUI so GridWidth, GridHeight and UILayout are set when the monitor
            // controls are built.
            UpdateActualSizeDependents();

            SetButtonTextsAndEvents();

            bIsFirstTimeInitialize = true;
            bApplied = false;

            // The first call builds the panel; if the configuration cannot be read, the
            // application shuts down.
            UpdateUI(bIsFirstTimeInitialize);

            DisplayWindow.SizeChanged += new System.Windows.SizeChangedEventHandler(this.DisplayWindowOnSizeChanged);
        }

        private void DisplayWindowOnSizeChanged(object sender, System.Windows.SizeChangedEventArgs sizeChangedEventArgs)
        {
            sizeChangedEventCount++;
            // Refreshed first, because the branches below read UILayout and the panel updates read
            // GridWidth.
            UpdateActualSizeDependents();
            if (metroMsgBox != null)
            {
                // The dialog follows the window: full width and a quarter of its height.
                metroMsgBox.Width = Width;
                metroMsgBox.Height = Height / 4;
            }

            if (UILayout == Utils.Layout.Landscape)
            {
                if(metroMsgBox != null) 
                {
                    metroMsgBox.firstCol.Width = new GridLength(1, GridUnitType.Star);
                }   
                if (sizeChangedEventCount > 2)//To avoid image grid getting extra padding when window is moved to secondary monitors
                {
                    // In landscape the images grid spans rows 2 through 9 and stretches.
                    Grid.SetRow(imagesGrid, 2);
                    Grid.SetRowSpan(imagesGrid, 8);

                    LogoColumn.Width = new GridLength(1, GridUnitType.Star);
                    imagesGrid.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;

                    homeButton.Margin = new Thickness(00, 00, 00, 00);
                    applyButton.Margin = new Thickness(00, 00, 00, 00);
                    cancelButton.Margin = new Thickness(00, 00, 00, 00);
                    closeButton.Margin = new Thickness(00, 00, 00, 00);
                }
            }

            else if (UILayout == Utils.Layout.Portrait)
            {
                if (metroMsgBox != null) 
                { 
                    metroMsgBox.firstCol.Width = new GridLength(0.5, GridUnitType.Star);
                }
                
                // In portrait the images grid spans all rows and is centred vertically.
                Grid.SetRow(imagesGrid, 0);
                Grid.SetRowSpan(imagesGrid, DisplayWindowRows);
              
                imagesGrid.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                LogoColumn.Width = new GridLength(2, GridUnitType.Star);
                homeButton.Margin = new Thickness(5, 25, 5, 0);
                applyButton.Margin = new Thickness(5, 25, 5, 0);
                cancelButton.Margin = new Thickness(5, 25, 5, 0);
                closeButton.Margin = new Thickness(5, 25, 5, 0);
            }
            if (monitorPanel != null)
            {
                // Skipped before the panel exists; afterwards the controls redo their colour
                // layout and image widths for the new grid size.
                monitorPanel.MonitorControlsInPanel.UpdateColorUILayout();
                monitorPanel.MonitorControlsInPanel.UpdateMaxWidth();
            }
        }

        #region apply black with color temp

        private void ApplyButtonClicked()
        {
            // The colour backup is taken before the new configuration is set, so a revert restores
            // the earlier colours.
            backupColor = monitorPanel.MonitorControlsInPanel.GetBackedupColorValue();

            // Built from the active topology before anything is applied; it is the configuration
            // reapplied when the user does not confirm.
            CSystemConfig DisplayActiveConfig = displayTopology.GetSelectedSystemConfig(displayTopology.ActiveTopology);
            CSystemConfig Config = displayTopology.GetSelectedSystemConfig();
            CallGfxSrvc gfx = new CallGfxSrvc();

            // used to check if apply is clicked
            bApplied = true;
            gfx.SetConfiguration(Config);

            // For revert changes feature
            metroMsgBox = new MetroMessageBox();
            metroMsgBox.Owner = this;
            metroMsgBox.Width = Width;
            metroMsgBox.Height = Height / 4;
            // ShowDialog blocks until the dialog closes; only OK keeps the new configuration.
            MessageBoxResult revertChanges = metroMsgBox.ShowDialog(ServiceLibrary.Utils.LoadResource("AppmodeSelectionTitle"), ServiceLibrary.Utils.LoadResource("ApplyButtonConfirmationMessage"), true, 15, ServiceLibrary.Utils.LoadResource("ApplyButtonRevertMessage"));

            // If the user doesn't want to revert changes, we launch the home window. Else we revert
            if (revertChanges == MessageBoxResult.OK)
            {
                CloseCurrentAndLaunchHome();
            }
            else
            {
                gfx.SetConfiguration(DisplayActiveConfig);

                monitorPanel.MonitorControlsInPanel.RevertColorSettings(backupColor);
            }

            // After either branch the current colours become the new backup, and Apply and Cancel
            // are disabled until the next change.
            monitorPanel.MonitorControlsInPanel.BackUpColorValues();
            EnableDisableApplyCancel(false);
            bInternalUpdate = false;
        }

        public void AnimateApply()
        {
            EnableDisableApplyCancel(true);
        }

        private void EnableDisableApplyCancel(bool flag)
        {
            applyButton.IsEnabled = flag;
            cancelButton.IsEnabled = flag;
        }

        private void CloseCurrentAndLaunchHome()
        {
            if (App.homeWindow != null)
            {
                // Replaces App.homeWindow with a new home window and shows it, but only when one
                // is already set; this window stays open.
                App.homeWindow = new GfxUIMetro.MainWindow();
                App.homeWindow.Show();
            }
        }
        #endregion

        #region cancel
        private void CancelButtonClicked()
        {
            InitScaleFactorAndPrimary();
            // Unlike OnCancel, this also makes the current topology the selected one again before
            // the controls drop their changes.
            displayTopology.SetSelectedTopologyAsCurrent();
            monitorPanel.MonitorControlsInPanel.CancelSettings();

            ShowOptionsForCurrentSelectedOpMode();

            EnableDisableApplyCancel(false);
            bInternalUpdate = false;
        }

        private void OnCancel()
        {
            InitScaleFactorAndPrimary();
            monitorPanel.MonitorControlsInPanel.CancelSettings();

            ShowOptionsForCurrentSelectedOpMode();

            EnableDisableApplyCancel(false);
            bInternalUpdate = false;
        }
        #endregion

        #region Other part
        private void InitScaleFactorAndPrimary()
        {
            // Resets MonitorControl's static scale and primary before the panel is rebuilt;
            // MonitorPositions later computes ScaleFactor and reads Primary.
            MonitorControl.ScaleFactor = 5;
            MonitorControl.Primary = null;
        }

        private void DisplayWindowLoaded(object sender, RoutedEventArgs e)
        {
            // WndProc needs the loaded window's HwndSource, which is why the hook is added here
            // and not in the constructor.
            HwndSource source = PresentationSource.FromVisual(sender as MainWindow) as HwndSource;
            if (source != null)
            {
                source.AddHook(WndProc);
            }

            // One million ticks of 100 ns each is 0.1 s; the timer is not started here, only by
            // OnDisplayorDeviceChange.
            RefreshTimer.Interval = new TimeSpan(1000000);
            RefreshTimer.Tick += OnElapsed_RefreshTimer;
        }

        private void OnElapsed_RefreshTimer(object sender, EventArgs eArgs)
        {
            try
            {
                RefreshTimer.Stop();
                // If the layout changed since the last size update, the panel is updated in place;
                // otherwise a first-time rebuild also empties the feature grid. Any exception is
                // swallowed.
                if (previousUILayout != UILayout)
                    bIsFirstTimeInitialize = false;
                else if (bIsFirstTimeInitialize)
                    featureUserControlGrid.Children.Clear();

                UpdateUI(bIsFirstTimeInitialize);
            }
            catch (Exception)
            {
            }
        }

        private void UpdateActualSizeDependents()
        {
            // A 1800 by 1200 window gives cells of 200 by 100 and landscape; equal width and
            // height give portrait.
            GridWidth = DisplayWindow.ActualWidth / DisplayWindowColumns;
            GridHeight = DisplayWindow.ActualHeight / DisplayWindowRows;

            // Saved before UILayout is overwritten, so the refresh tick can tell whether the
            // layout changed.
            previousUILayout = UILayout;
            UILayout = DisplayWindow.ActualWidth > DisplayWindow.ActualHeight ? Utils.Layout.Landscape : Utils.Layout.Portrait;
        }

        private void SetButtonTextsAndEvents()
        {
            cloneButton.Content = ServiceLibrary.Utils.LoadResource("DeviceConfigurationDDC");
            // An empty resource hides the button, though the ShowOptions methods may make it
            // visible again later.
            if (cloneButton.Content.Equals(""))
            {
                cloneButton.Visibility = System.Windows.Visibility.Collapsed;
            }

            identifyButton.Content = ServiceLibrary.Utils.LoadResource("DisplayPositionIdentify");
            if (identifyButton.Content.Equals(""))
            {
                identifyButton.Visibility = System.Windows.Visibility.Collapsed;
            }

            extendedButton.Content = ServiceLibrary.Utils.LoadResource("DeviceConfigurationExtended");
            if (extendedButton.Content.Equals(""))
            {
                extendedButton.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void IdentifyButtonClicked(object sender, RoutedEventArgs routedEventArgs)
        {
            IdentifyButtonClicked();
        }

        private void IdentifyButtonClicked()
        {
            Collection<IdentifyWindow> idWindows = new Collection<IdentifyWindow>();
            // The loop indexes both ActiveTopology and SelectedTopology with i, so both PathInfo
            // lists must be at least as long as the active one. A window is made only where the
            // selected path has a non-zero device ID and a defined ordinal.
            for (int i = 0; i < displayTopology.ActiveTopology.PathInfo.Count; i++)
            {
                CTopology SelectedTopology = displayTopology.SelectedTopology;
                if (SelectedTopology.PathInfo[i].TargetDevice.U32DeviceID != 0 && SelectedTopology.PathInfo[i].EImpOrdinal != Imp_Ordinal.ORDINAL_NOT_DEFINED)
                {
                    IdentifyWindow wnd = new IdentifyWindow();
                   
                    CTopology ActiveTopology = displayTopology.ActiveTopology;

                    // Each window covers its display: size from the active path's current mode,
                    // position from its desktop position.
                    wnd.Height = ActiveTopology.PathInfo[i].currentMode.U16VtRes;
                    wnd.Width = ActiveTopology.PathInfo[i].currentMode.U16HzRes;
                    wnd.Left = ActiveTopology.PathInfo[i].Position.ILeft;
                    wnd.Top = ActiveTopology.PathInfo[i].Position.ITop;
                    // The number comes from the ordinal of the active path with the same device
                    // ID, found by FindPathIndex.
                    wnd.Identity = Utils.GetIdentifyWindowString(ActiveTopology.PathInfo[ActiveTopology.FindPathIndex(ActiveTopology.PathInfo[i].TargetDevice.U32DeviceID)].EImpOrdinal);
                    wnd.Title = "IDWindow" + wnd.Identity;
                    
                    idWindows.Add(wnd);
                }
            }

            // All windows are built first and then shown together.
            foreach (IdentifyWindow wnd in idWindows)
            {
                wnd.Show();
            }

            // A one-shot timer closes every identify window after three seconds; the handler
            // captures idWindows.
            DispatcherTimer closeTimer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 3) };
            closeTimer.Tick += delegate
            {
                closeTimer.Stop();
                foreach (IdentifyWindow wnd in idWindows)
                {
                    wnd.Close();
                }
            };
            closeTimer.Start();
        }

        private void UpdateUI(bool bIsFirstTimeInitialize)
        {
            InitScaleFactorAndPrimary();
            bool bStatus = displayTopology.UpdateConfigData();
            if (bStatus == true)
            {
                InitMonitorPanel(bIsFirstTimeInitialize);
            }
            else
            {
                // Shutdown does not end this method, so the return keeps it from going on.
                System.Windows.Application.Current.Shutdown();
                return;
            }
        }

        private void InitMonitorPanel(bool bIsFirstTimeInitialize)
        {
            // The panel is replaced only on a first-time initialisation with a canvas present;
            // otherwise the existing panel is reinitialised.
            if (bIsFirstTimeInitialize && monitorCanvas != null)
            {
                monitorPanel = new MonitorPanel(monitorCanvas, mainGrid, displayTopology, this);
            }
            monitorPanel.Initialize(displayTopology, bIsFirstTimeInitialize);

            ShowOptionsForCurrentSelectedOpMode();
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case 0x007E:
                    // For 0x007E the home window is notified as well; both codes then start the
                    // refresh.
                    if (App.homeWindow != null) 
                    {
                        App.homeWindow.OnDriverChange();
                    }
                    OnDisplayorDeviceChange();
                    break;
                case 0x0219:
                    //WM_DEVICECHANGE
                    OnDisplayorDeviceChange();
                    break;
            }

            // handled stays false, so WPF still passes every message on to its default handling.
            return IntPtr.Zero;
        }

        #endregion

        private void OnDisplayorDeviceChange()
        {
            // Right after an Apply the refresh updates in place; any other change causes a full
            // rebuild.
            bIsFirstTimeInitialize = !bApplied;
            try
            {
                RefreshTimer.Start();
            }
            catch (Exception)
            {
            }

            bApplied = false;
        }

        private void CloneButtonClicked(object sender, RoutedEventArgs e)
        {
            monitorPanel.SelectedConfig(eViewType.DISPLAY_DESKTOP_DDC_CLONE);
            ShowOptionsForClone();
            // Cleared before the check, so picking Clone always enables Apply and Cancel; Extended
            // does so only while bInternalUpdate is false.
            bInternalUpdate = false;
            if (!bInternalUpdate)
            {
                AnimateApply();
            }
        }

        private void ExtendedButtonClicked(object sender, RoutedEventArgs e)
        {
            monitorPanel.SelectedConfig(eViewType.DISPLAY_DESKTOP_EXTENDED);
            ShowOptionsForExtended();
            if (!bInternalUpdate)
            {
                AnimateApply();
            }
        }

        public void ShowOptionsForCurrentSelectedOpMode()
        {
            // Three separate checks; a view type matching none of them leaves the buttons as they
            // are.
            if (eViewType.PRIMARY_ONLY == Monitor.CurrentSelectedOpMode.ViewType)
            {
                ShowOptionsForSingle();
            }
            if (eViewType.DISPLAY_DESKTOP_DDC_CLONE == Monitor.CurrentSelectedOpMode.ViewType)
            {
                ShowOptionsForClone();
            }
            if (eViewType.DISPLAY_DESKTOP_EXTENDED == Monitor.CurrentSelectedOpMode.ViewType)
            {
                ShowOptionsForExtended();
            }
        }

        private void ShowOptionsForSingle()
        {
            Grid.SetRow(cloneButton, 0);
            Grid.SetRow(extendedButton, 1);
            identifyButton.Visibility = System.Windows.Visibility.Collapsed;
            // Clone and Extended are offered only when more than one display is connected.
            if (1 < displayTopology.NumberOfConnectedDevices)
            {
                cloneButton.Visibility = System.Windows.Visibility.Visible;
                extendedButton.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                cloneButton.Visibility = System.Windows.Visibility.Collapsed;
                extendedButton.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void ShowOptionsForClone()
        {
            cloneButton.Visibility = System.Windows.Visibility.Collapsed;
            Grid.SetRow(extendedButton, 1);
            identifyButton.Visibility = System.Windows.Visibility.Collapsed;
            extendedButton.Visibility = System.Windows.Visibility.Visible;
        }

        private void ShowOptionsForExtended()
        {
            Grid.SetRow(identifyButton, 0);
            Grid.SetRow(cloneButton, 1);
            extendedButton.Visibility = System.Windows.Visibility.Collapsed;
            cloneButton.Visibility = System.Windows.Visibility.Visible;

            // Identify appears only when extended mode is active, not merely selected, since the
            // identify windows use the active topology.
            if (eViewType.DISPLAY_DESKTOP_EXTENDED == displayTopology.CurrentActiveOpMode)
            {
                identifyButton.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                identifyButton.Visibility = System.Windows.Visibility.Collapsed;
            }
        }


      
        #region Click Events

        private void HomeButtonClicked(object sender, RoutedEventArgs e)
        {
            CloseCurrentAndLaunchHome();
        }

        //Cancel Button
        private void CancelButtonClicked(object sender, RoutedEventArgs e)
        {
            CancelButtonClicked();
            EnableDisableApplyCancel(false);
        }

        // Close Button
        private void CloseButtonClicked(object sender, RoutedEventArgs e)
        {
            // The home window's close handling runs before this window closes.
            App.homeWindow.CloseButtonClicked(sender, e);
            this.Close();

        }
        private void ApplyButtonClicked(object sender, RoutedEventArgs e)
        {
            ApplyButtonClicked();
        }
        #endregion

        private void DisplayWindow_ContentRendered(object sender, EventArgs e)
        {
            // Blocks the UI thread for 800 ms, then closes the home window and marks it as closed
            // by code.
            System.Threading.Thread.Sleep(800);

            App.homeWindow.isClosedProgramatically = true;
            App.homeWindow.Close();
        }

        private void DisplayWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Colour changes that were not applied are cancelled whenever the window closes.
            monitorPanel.MonitorControlsInPanel.CancelColorSettings();

            if (App.homeWindow.isClosedProgramatically == false)
            {
                Thread.Sleep(200);
                // Only when the home window was not closed by code and the first argument is
                // "Metro" is Ctrl+Esc sent, after a 200 ms pause.
                if (App.args != null && App.args.Length > 0 && App.args[0].Equals("Metro"))
                {
                    System.Windows.Forms.SendKeys.SendWait("^{ESC}");
                }
            }
        }

        #region Event Handlers
        /* to prevent the user from moving through the buttons in this window with the arrow keys*/
        private void ButtonPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Right || e.Key == Key.Left || e.Key == Key.Down || e.Key == Key.Up)
                e.Handled = true;
        }
        #endregion
    }

  
    /// <summary>
    /// Ties the display canvas, the main grid and the parent window to the MonitorControlsInPanel
    /// it creates from the topology.
    /// </summary>
    public class MonitorPanel
    {
        public readonly System.Windows.Controls.Canvas MonitorCanvas;
        public readonly System.Windows.Controls.Grid MainGrid;
        internal MonitorControlsInPanel MonitorControlsInPanel;
        
        public MainWindow parent;

        public MonitorPanel(System.Windows.Controls.Canvas monitorCanvas, System.Windows.Controls.Grid mainGrid, Topology displayTopology, MainWindow mainWindow)
        {
            MonitorCanvas = monitorCanvas;
            MainGrid = mainGrid;
            parent = mainWindow;
            MonitorControlsInPanel = new MonitorControlsInPanel(this, displayTopology);
        }

        private void ClearModeLists()
        {
            for (int i = 0; i < parent.featureUserControlGrid.Children.Count; ++i)
            {
                // An exact type match, so only FeatureUserControl children are hidden; they are
                // collapsed, not removed.
                if (parent.featureUserControlGrid.Children[i].GetType().Equals(typeof(FeatureUserControl)))
                {
                    parent.featureUserControlGrid.Children[i].Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        public void Initialize(Topology displayTopology, bool bIsFirstTimeInitialize)
        {
            if (bIsFirstTimeInitialize)
            {
                // A full rebuild empties the canvas and hides the old mode lists before the
                // controls are initialised again.
                MonitorCanvas.Children.Clear();
                // Clear all modelists
                ClearModeLists();
            }
            // The controls get the new topology before their own Initialize runs.
            MonitorControlsInPanel.MonitorControlsInPanelInitialize(this, displayTopology, bIsFirstTimeInitialize);
            MonitorControlsInPanel.Initialize(bIsFirstTimeInitialize);
        }

        internal virtual void AddToMonitorCanvas(System.Windows.UIElement child)
        {
            MonitorCanvas.Children.Add(child);
        }

        public void AddToModeListCanvas(FeatureUserControl modeListControl)
        {
            parent.featureUserControlGrid.Children.Add(modeListControl);
        }

        public void SelectedConfig(eViewType selectedViewType)
        {
            MonitorControlsInPanel.SelectedConfig(selectedViewType);
        }

        public virtual void ShowOptionsForCurrentSelectedOpMode()
        {
            // The panel has no button logic of its own; it asks the window to redo the Clone,
            // Extended and Identify buttons.
            parent.ShowOptionsForCurrentSelectedOpMode();
        }
    }
}
