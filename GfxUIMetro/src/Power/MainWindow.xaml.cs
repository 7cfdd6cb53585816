/*
 * Lets the user switch CABC on or off through two radio buttons, backed by a CPower object whose
 * requests reach ServicePower through StatesChanged and callServiceLayer. InitPowerPlan sets a GET
 * request on that object, then snapshots the object and the CABC flag; the radio handlers track
 * the selection in bEnableCABC and enable Apply and Cancel. Apply sets a SET request and asks
 * through a message box whether to restart, go home or revert, and reverting restores the
 * snapshot. The grid layout is rebuilt on resize for tall or wide windows, and display change
 * messages go to the home window.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using ServiceLibrary;
using System.Windows.Interop;

namespace GfxUIMetro.Power
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Win32 display change message, handled in WndProc.
        /// </summary>
        private const int WM_DISPLAYCHANGE = 0x007E;

        /// <summary>
        /// CABC state last selected in the radios or read by a successful GET; a SET writes this
        /// value through SetCABC.
        /// </summary>
        private bool bEnableCABC;
        /// <summary>
        /// Value of bEnableCABC when InitPowerPlan ran; Cancel and the revert path return the
        /// radios to it, and nothing here retakes it.
        /// </summary>
        private bool bkupradiovalue;

        private bool _isActualCABCStateChanged = false;
        public bool IsActualCABCStateChanged
        {
            get
            {
                // Recomputed on every read: true when the selection differs from the snapshot,
                // e.g. a snapshot of false with Enable checked gives true.
                _isActualCABCStateChanged = !(bEnableCABC == bkupradiovalue);
                return _isActualCABCStateChanged;
            }
        }

        // CPower instance..
        public CPower.StateChangedDelegate powerDelegate;
        /// <summary>
        /// Carries the GET and SET requests; ApplyButtonClicked can replace it with a clone of the
        /// backup.
        /// </summary>
        private CPower instancePower;
        /// <summary>
        /// Clone taken once in InitPowerPlan; it is only cloned again, never changed here.
        /// </summary>
        private CPower bkupinstancePower;
        /// <summary>
        /// Kept so PowerSizeChanged can resize an open message box; null until Apply is first
        /// clicked.
        /// </summary>
        MetroMessageBox metroMsgBox = null;
        /// <summary>
        /// Counts size changes so the wide layout is not rebuilt on the first two.
        /// </summary>
        private int sizeChangedEventCount;
        /// <summary>
        /// Width over height from the last resize; GridLayoutChange reads it to choose its layout.
        /// </summary>
        private double ratio;
        public MainWindow()
        {
            InitializeComponent();

            if (System.Threading.Thread.CurrentThread.CurrentUICulture.Name == "ar-SA" || System.Threading.Thread.CurrentThread.CurrentUICulture.Name == "he-IL")
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                this.FlowDirection = FlowDirection.LeftToRight;
            }
            // Stored in a field so InitPowerPlan attaches this same delegate to the CPower object.
            powerDelegate = new CPower.StateChangedDelegate(StatesChanged);
            this.SizeChanged += new SizeChangedEventHandler(PowerSizeChanged);

            LoadAllStringsFromResource();
            InitPowerPlan();
        }

        private void InitPowerPlan()
        {
            instancePower = new CPower();
            // The request code and service are set before PowerInstance is assigned; ServicePower
            // reads both and resets the code to DEFAULT when done.
            instancePower.IsServiceReq = (uint)CPower.ServiceGetSet.CPOWERSERV_GET;
            instancePower.curService = CPower.Service.PowerPlan;
            instancePower.StatesChanged += powerDelegate;
            instancePower.PowerInstance = instancePower;

            // The snapshot is taken after the assignment, so the clone and bkupradiovalue hold the
            // state as it stands at that point.
            bkupinstancePower = instancePower.Clone() as CPower;
            bkupradiovalue = bEnableCABC;
        }
        public void StatesChanged(Object aService)
        {
            //Make call to service layer
            callServiceLayer(ref aService);
        }

        /// <summary>
        /// interface to service layer.
        /// </summary>
        /// <param name="aService"></param>
        /// <returns></returns>
        public Object callServiceLayer(ref Object aService)
        {
            // Only CPower objects are served; anything else is returned untouched.
            if (aService is CPower)
            {
                ServicePower(ref aService);
            }
            return aService;
        }

        /// <summary>
        /// Serves one request: SET writes bEnableCABC for the PowerPlan service, GET reads CABC
        /// into the radios or the chipset family into bIsChipsetMobile. The return value is true
        /// only when a GET call succeeded.
        /// </summary>
        public bool ServicePower(ref object obj)
        {
            bool bRetVal = false;
            bool bIsPowerEnabled = false;
            CPower cPower = (CPower)obj;

            // check if instance is passed.
            if ((uint)CPower.ServiceGetSet.CPOWERSERV_SET == cPower.IsServiceReq)
            {
                CPower.Service service = cPower.curService;

                // Call Panel Layer
                if (service == CPower.Service.PowerPlan)
                {
                    // The value written is the window's bEnableCABC, not a field of cPower.
                    cPower.powerInfo.SetCABC(bEnableCABC);
                }
            }
            else if ((uint)CPower.ServiceGetSet.CPOWERSERV_GET == cPower.IsServiceReq)
            {
                switch (cPower.curService)
                {
                    case CPower.Service.PowerPlan:

                        // On failure the radios and bEnableCABC keep their values.
                        bRetVal = cPower.powerInfo.GetCABC(ref bIsPowerEnabled);
                        if (!bRetVal)
                            break;

                        bEnableCABC = bIsPowerEnabled;

                        // Checking a radio can raise its Checked handler, which enables Apply and
                        // Cancel; they are disabled afterwards so a value just read does not count
                        // as a change.
                        if (bIsPowerEnabled)
                        {
                            enableCABC.IsChecked = true;
                        }
                        else 
                        {
                            disableCABC.IsChecked = true;
                        }
                        EnableDisableApplyCancel(false);
                        break;

                    case CPower.Service.ChipsetInfo:
                        GRAPHICS_FAMILY_NAME grpFamilyInfo = new GRAPHICS_FAMILY_NAME();
                        bRetVal = Settings.GetDisplayDriverInformation(ref grpFamilyInfo);
                        if (bRetVal == true)
                        {
                            // Five listed families set bIsChipsetMobile; any other family clears
                            // it, and a failed query leaves it as it was.
                            if (grpFamilyInfo.eFamilyName == GRAPHICS_FAMILY.GRAPHICS_FAMILY_CANTIGA ||
                                grpFamilyInfo.eFamilyName == GRAPHICS_FAMILY.GRAPHICS_FAMILY_BEARLAKE ||
                                grpFamilyInfo.eFamilyName == GRAPHICS_FAMILY.GRAPHICS_FAMILY_COLFAX ||
                                grpFamilyInfo.eFamilyName == GRAPHICS_FAMILY.GRAPHICS_FAMILY_CALPELLA ||
                                grpFamilyInfo.eFamilyName == GRAPHICS_FAMILY.GRAPHICS_FAMILY_PINEVIEW)
                            {
                                cPower.bIsChipsetMobile = true;
                            }
                            else
                            {
                                cPower.bIsChipsetMobile = false;
                            }
                        }
                        break;
                }
            }
            // Runs for every request, including an unrecognised code, so a later pass sees DEFAULT
            // until a caller sets GET or SET again.
            cPower.IsServiceReq = (uint)CPower.ServiceGetSet.CPOWERSERV_DEFAULT;
            return bRetVal;
        }

        private void PowerSizeChanged(object sender, SizeChangedEventArgs e)
        {
            double width = this.ActualWidth;
            double height = this.ActualHeight;

            // A zero height gives infinity (the wide branch) for a positive width, or NaN for zero
            // width, which matches neither branch and leaves the layout alone.
            ratio = (width / height);
            sizeChangedEventCount++;
            // An open message box keeps the window's width and a quarter of its height.
            if(metroMsgBox != null)
            {
                metroMsgBox.Width = this.Width;
                metroMsgBox.Height = this.Height / 4.0;
            }

            // Tall or square windows (ratio 1 or less, e.g. 800 by 1000 gives 0.8) get the
            // portrait layout at once; wide ones (e.g. 1366 by 768 gives about 1.78) are laid out
            // only from the third size change on.
            if (ratio <= 1)
            {
                double[] rows = new double[4] { 2, 0.8, 7, 3 };
                double[] cols = new double[5] { 2, 1.5, 3, 1.2, 1.5 };

                // RemoveRange throws unless gridPower holds at least five columns and four rows;
                // GridLayoutChange adds back exactly that many, keeping the count steady across
                // resizes.
                gridPower.ColumnDefinitions.RemoveRange(0, 5);
                gridPower.RowDefinitions.RemoveRange(0, 4);
                GridLayoutChange(rows, cols);
            }
            else if (ratio > 1 && sizeChangedEventCount > 2)
            {

                double[] rows = new double[4] { 1.5, 0.5, 6, 1 };
                double[] cols = new double[5] { 1, 1.5, 4, 1.5, 1 };

                gridPower.ColumnDefinitions.RemoveRange(0, 5);
                gridPower.RowDefinitions.RemoveRange(0, 4);
                GridLayoutChange(rows, cols);
            }
        }
        private void GridLayoutChange(double[] rows, double[] cols)
        {
            for (int i = 0; i < cols.Length; i++)
            {
                ColumnDefinition colDef = new ColumnDefinition();
                // Star sizes are shares: the portrait columns 2, 1.5, 3, 1.2 and 1.5 sum to 9.2,
                // so the first column gets 2/9.2, about 22% of the width.
                colDef.Width = new System.Windows.GridLength(cols[i], GridUnitType.Star);
                gridPower.ColumnDefinitions.Add(colDef);
            }

            for (int i = 0; i < rows.Length; i++)
            {
                RowDefinition rowDef = new RowDefinition();
                rowDef.Height = new System.Windows.GridLength(rows[i], GridUnitType.Star);
                gridPower.RowDefinitions.Add(rowDef);
            }

            if (ratio <= 1)
            {
                // The two image columns are added only when none exist, so repeated portrait
                // resizes don't stack more.
                if (imagesGrid.ColumnDefinitions.Count == 0)
                {
                    imagesGrid.ColumnDefinitions.Add(new ColumnDefinition());
                    imagesGrid.ColumnDefinitions.Add(new ColumnDefinition());
                }

                imagesGrid.VerticalAlignment = VerticalAlignment.Center;
                homeButton.Margin = new Thickness(0, 25, 0, 0);
                applyButton.Margin = new Thickness(0, 25, 0, 0);
                cancelButton.Margin = new Thickness(0, 25, 0, 0);
                closeButton.Margin = new Thickness(0, 25, 0, 0);

                // In portrait the power options span columns 1 to 3 and the images take column 4
                // across all four rows; the power options' row is not changed here.
                LogoColumn.Width = new GridLength(2, GridUnitType.Star);
                Grid.SetColumn(gBPowerSource, 1);
                Grid.SetColumnSpan(gBPowerSource, 3);
                Grid.SetColumn(imagesGrid, 4);
                Grid.SetRow(imagesGrid, 0);
                Grid.SetRowSpan(imagesGrid, 4);


                Grid.SetRow(titleGrid, 0);
                Grid.SetColumn(titleGrid, 0);
                Grid.SetColumnSpan(titleGrid, 5);
            }
            else if (ratio > 1)
            {
                // Image columns, alignment and button margins are reset only when coming from the
                // portrait layout, which set them.
                if (imagesGrid.ColumnDefinitions.Count != 0)
                {
                    imagesGrid.ColumnDefinitions.RemoveRange(0, 2);

                    imagesGrid.VerticalAlignment = VerticalAlignment.Stretch;
                    homeButton.Margin = new Thickness(0);
                    applyButton.Margin = new Thickness(0);
                    cancelButton.Margin = new Thickness(0);
                    closeButton.Margin = new Thickness(0);
                }

                LogoColumn.Width = new GridLength(1, GridUnitType.Star);
                // In landscape the power options sit alone in row 2, column 2, and the images take
                // column 4 in rows 1 and 2.
                Grid.SetRow(gBPowerSource, 2);
                Grid.SetColumn(gBPowerSource, 2);
                Grid.SetColumnSpan(gBPowerSource, 1);
                Grid.SetColumn(imagesGrid, 4);
                Grid.SetRow(imagesGrid, 1);
                Grid.SetRowSpan(imagesGrid, 2);


                // Both layouts keep the title across all five columns of row 0.
                Grid.SetRow(titleGrid, 0);
                Grid.SetColumn(titleGrid, 0);
                Grid.SetColumnSpan(titleGrid, 5);
            }
        }


        /// <summary>
        /// Loads all the string from Resource File and Set
        /// </summary>
        void LoadAllStringsFromResource()
        {
            // The title bar and heading share one string; an empty resource string collapses the
            // matching control rather than showing a blank caption.
            Title = tbPowerTitle.Text = Utils.LoadResource("MainWindowPower");

            if (tbPowerTitle.Text.Equals(""))
                tbPowerTitle.Visibility = Visibility.Collapsed;

            tbPowerPlans.Text = Utils.LoadResource("PowerFeatureCABC");
            if (tbPowerPlans.Text.Equals(""))
                tbPowerPlans.Visibility = Visibility.Collapsed;

            enableCABC.Content = Utils.LoadResource("EnableCABC");
            if (enableCABC.Content.Equals(""))
                enableCABC.Visibility = Visibility.Collapsed;

            disableCABC.Content = Utils.LoadResource("DisableCABC");
            if (disableCABC.Content.Equals(""))
                disableCABC.Visibility = Visibility.Collapsed;            
        }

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

        private void CancelButtonClicked(object sender, RoutedEventArgs e)
        {
            OnCancel();
        }

        private void OnCancel()
        {
            // Returns the radios to the snapshot; a Checked handler raised by this sets
            // bEnableCABC back and enables the buttons, which the next call disables again.
            if (bkupradiovalue)
            {
                enableCABC.IsChecked = true;
            }
            else
            {
                disableCABC.IsChecked = true;
            }
            EnableDisableApplyCancel(false);
        }
        /// <summary>
        /// Apply and Cancel are always enabled or disabled together.
        /// </summary>
        private void EnableDisableApplyCancel(bool flag)
        {
            applyButton.IsEnabled = flag;
            cancelButton.IsEnabled = flag;
        }

        private void ApplyButtonClicked(object sender, RoutedEventArgs e)
        {
            // Kept in metroMsgBox so later resizes can adjust it; it starts at the window's width
            // and 1/3.5 of its height.
            metroMsgBox = new MetroMessageBox();
            metroMsgBox.Owner = this;
            metroMsgBox.Width = this.Width;
            metroMsgBox.Height = this.Height /3.5;
            // instancePower becomes a SET request for the power plan before the dialog opens;
            // ServicePower takes the value to write from bEnableCABC.
            instancePower.IsServiceReq = (uint)CPower.ServiceGetSet.CPOWERSERV_SET;
            instancePower.curService = CPower.Service.PowerPlan;
            instancePower.PowerInstance = instancePower;

            // The message depends on whether the selection differs from the start snapshot, not
            // from the last applied value.
            string strMessage = IsActualCABCStateChanged ? Utils.LoadResource("PowerMessageBoxContent") : Utils.LoadResource("ApplyButtonConfirmationMessage");

            MessageBoxResult result = metroMsgBox.ShowDialog(Utils.LoadResource("AppmodeSelectionTitle"), strMessage, true, 15, Utils.LoadResource("ApplyButtonRevertMessage"));

            if (result == MessageBoxResult.Yes)
            {
                // Yes restarts Windows at once: /r restarts and /t 0 sets no delay.
                Process.Start("Shutdown.exe", "/r /t 0");
            }
            else if (result == MessageBoxResult.OK)
            {
                // OK opens a new home window through OnHome.
                OnHome();
            }
            else
            {
                //Restore the Previous status.
                bEnableCABC = bkupradiovalue;
                // Any other result restores the snapshot: bEnableCABC takes the start value and a
                // fresh clone of the backup becomes a new SET request.
                instancePower = bkupinstancePower.Clone() as CPower;
                instancePower.IsServiceReq = (uint)CPower.ServiceGetSet.CPOWERSERV_SET;
                instancePower.curService = CPower.Service.PowerPlan;
                instancePower.PowerInstance = instancePower;
                OnCancel();
            }
            // The buttons are disabled whichever result came back.
            EnableDisableApplyCancel(false);
        }

        private void CloseButtonClicked(object sender, RoutedEventArgs e)
        {
            App.homeWindow.CloseButtonClicked(sender, e);
            Close();
        }

        private void OnContentRendered(object sender, EventArgs e)
        {
            // Blocks the UI thread for 200 ms, then closes the home window, flagging the close as
            // coming from code first.
            System.Threading.Thread.Sleep(200);
            App.homeWindow.isClosedProgramatically = true;
            App.homeWindow.Close();
        }

        private void EnableCABCChecked(object sender, RoutedEventArgs e)
        {
            // The radio handlers only record the choice and enable the buttons; nothing is written
            // until Apply.
            bEnableCABC = true;
            EnableDisableApplyCancel(true);
        }

        private void DisableCABCChecked(object sender, RoutedEventArgs e)
        {
            bEnableCABC = false;
            EnableDisableApplyCancel(true);
        }
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                //handling display change event 
                case WM_DISPLAYCHANGE:
                    // Each display change is forwarded to the home window's OnDriverChange when
                    // one is held; handled stays false, so normal processing continues.
                    if (App.homeWindow != null)
                        App.homeWindow.OnDriverChange();
                    break;
            }
            return IntPtr.Zero;
        }
        private void PowerPageLoaded(object sender, RoutedEventArgs e)
        {
            // The HwndSource exists only once the window has loaded, so the hook is added here; a
            // null source leaves display changes unhandled.
            HwndSource hwndsource = PresentationSource.FromVisual(sender as System.Windows.Media.Visual) as HwndSource;
            if (hwndsource != null)
            {
                hwndsource.AddHook(WndProc);
            }
        }

    }
}
