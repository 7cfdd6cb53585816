/*
 * Shows a home screen whose localized buttons open the Display, Media, Power and Options windows
 * or close the application. The constructor first reads a driver registry value that decides
 * whether the Power button is used, then checks the device family, sets the reading direction and
 * loads the strings. Every SizeChanged rebuilds the outer grid and rearranges the buttons into a
 * landscape or portrait pattern. A message hook added when the window loads rechecks the device
 * whenever the display mode changes. The public isClosedProgramatically flag is also set and read
 * by the page windows. Closing handlers use it to tell a deliberate close from a user close, and
 * on a user close in Metro mode they send Ctrl+Esc.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Forms;

namespace GfxUIMetro
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        const int WMDEVICECHANGE = 0x0219;
        /// <summary>
        /// Value of the Win32 WM_DISPLAYCHANGE message, the only message WndProc acts on.
        /// </summary>
        const int WMDISPLAYCHANGE = 0x007E; // 126

        /// <summary>
        /// Width divided by height from the last SizeChanged; GridLayoutChange uses the landscape
        /// pattern at 1 or more and the portrait pattern below 1.
        /// </summary>
        double ratio;
        /// <summary>
        /// Set to true just before this window or a page window is closed on purpose. The closing
        /// handlers here and in the Media window skip their user-close steps while it is true, and
        /// the handlers here reset it to false.
        /// </summary>
        public bool isClosedProgramatically = false;
        int sizeChangedEventCount = 0;
        /// <summary>
        /// Fixed at construction, so the Power button's layout and text depend on the registry
        /// value read at startup only.
        /// </summary>
        private bool bAddPowerPage;

        // Define window constructor
        public MainWindow()
        {
            // Startup initialization function
            InitializeComponent();

            // RegVal keeps 0 if the read fails, and the result flag is also checked, so a failed
            // read can't turn the Power page on.
            UInt32 RegVal = 0;
            bool bRtn = ServiceLibrary.Settings.GetDriverRegDWORD("AddPowerPage", ref RegVal, (uint)ServiceLibrary.FeatureVal.GfxValMax);
            // Only an exact value of 1 counts: a value of 2, a missing value or a failed read all
            // leave the Power button out of the layouts.
            bAddPowerPage = (bRtn == true && RegVal == 1);

            // Get Device name
            bool bRet = ServiceLibrary.Utils.DeviceDataFamilyName();

            // When the device family can't be determined, the application is asked to shut down.
            if (!bRet)
            {
                System.Windows.Application.Current.Shutdown();
            }

            // Only these two exact culture names switch to right-to-left; any other name,
            // including other Arabic or Hebrew cultures, uses left-to-right.
            if (Thread.CurrentThread.CurrentUICulture.Name == "ar-SA" || Thread.CurrentThread.CurrentUICulture.Name == "he-IL")
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            else
            {
                this.FlowDirection = System.Windows.FlowDirection.LeftToRight;
            }

            // Runs after bAddPowerPage is set, because the Power button text is loaded only when
            // that flag is true.
            LoadCurrentStrings();
            // No layout is built here; the grid is first arranged when the window gets its first
            // size.
            this.SizeChanged += new SizeChangedEventHandler(MainWindowOnSizeChanged);
        }

        /// <summary>
        /// Each button text comes from a resource, and a button whose text loads as empty is
        /// collapsed. When the Power page is off, btnPower's text and visibility are not touched
        /// here.
        /// </summary>
        public void LoadCurrentStrings()
        {
            // The window title and the heading text share one resource string.
            Title = titleText.Text = ServiceLibrary.Utils.LoadResource("AppmodeSelectionTitle");

            btnDisplay.Content = ServiceLibrary.Utils.LoadResource("MainWindowDisplay");
            // Content is an object, so Equals("") is true only when the loaded value is an empty
            // string.
            if (btnDisplay.Content.Equals(""))
            {
                btnDisplay.Visibility = Visibility.Collapsed;
            }
            btnMedia.Content = ServiceLibrary.Utils.LoadResource("MainWindowMedia");
            if (btnMedia.Content.Equals(""))
            {
                btnMedia.Visibility = Visibility.Collapsed;
            }
            if (bAddPowerPage)
            {
                btnPower.Content = ServiceLibrary.Utils.LoadResource("MainWindowPower");
                if (btnPower.Content.Equals(""))
                {
                    btnPower.Visibility = Visibility.Collapsed;
                }
            }
            btnOptions.Content = ServiceLibrary.Utils.LoadResource("ProfileMenuOptions");
            if (btnOptions.Content.Equals(""))
            {
                btnOptions.Visibility = Visibility.Collapsed;
            }
            closeButton.Content = ServiceLibrary.Utils.LoadResource("WizardExit");
            if (closeButton.Content.Equals(""))
            {
                closeButton.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The flag is set before OnClose so that the closing handlers treat this as a deliberate
        /// close and skip their own Ctrl+Esc step.
        /// </summary>
        public void CloseButtonClicked(object sender, RoutedEventArgs e)
        {
            isClosedProgramatically = true;
            OnClose();
        }

        // Define OnClose function
        public void OnClose()
        {
            // The first command-line argument "Metro" selects Metro mode. Only in that mode is
            // Ctrl+Esc sent, and SendWait waits until the keys are processed before the shutdown
            // request.
            if (App.args != null && App.args.Length > 0 &&
            App.args[0].Equals("Metro"))
            {
                SendKeys.SendWait("^{ESC}");
            }

            System.Windows.Application.Current.Shutdown();
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // The HwndSource for the window exists once it has loaded, so the hook is attached
            // here rather than in the constructor.
            HwndSource source = PresentationSource.FromVisual((Visual)sender) as HwndSource;
            if (source != null)
            {
                // After this call, every Win32 message for the window passes through WndProc
                // before WPF handles it.
                source.AddHook(WndProc);
            }
        }

        /// <summary>
        /// Always returns zero and never sets handled, so each message, including display changes,
        /// still reaches WPF's own processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // resolution change
                case WMDISPLAYCHANGE:
                    // Function to handle screen resolution change, or close the application if it's an unsupported resolution
                    OnDriverChange();
                    break;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Public so that the page windows' hooks can forward display changes to the home window.
        /// It repeats the startup device-family check and shuts down when the check fails.
        /// </summary>
        public void OnDriverChange()
        {
            // Get Device name
            bool bRet = ServiceLibrary.Utils.DeviceDataFamilyName();

            if (!bRet)
            {
                System.Windows.Application.Current.Shutdown();
            }
        }

        #region Pages

        /// <summary>
        /// Each click builds a new page window and stores it in a static field of App, where
        /// OnContentRendered of a later home window finds it and closes it.
        /// </summary>
        private void DisplayButtonClicked(object sender, RoutedEventArgs e)
        {
            App.displayWindow = new GfxUIMetro.Display.MainWindow();
            App.displayWindow.Show();
        }

             private void MediaButtonClicked(object sender, RoutedEventArgs e)
        {
            App.mediaWindow = new GfxUIMetro.Media.MainWindow();
            App.mediaWindow.Show();
        }

        private void PowerButtonClicked(object sender, RoutedEventArgs e)
        {
            App.powerWindow = new GfxUIMetro.Power.MainWindow();
            App.powerWindow.Show();
        }

        private void OptionsButtonClicked(object sender, RoutedEventArgs e)
        {
            App.optionsWindow = new GfxUIMetro.Options.MainWindow();
            App.optionsWindow.Show();
        }
        #endregion

        /// <summary>
        /// The outer layout is rebuilt on every size change with fixed star weights. Rows 2:6:2
        /// give the title, icon and bottom rows 20%, 60% and 20% of the grid height. Columns
        /// 1.5:7.5:1.5 give about 14%, 71% and 14% of the width.
        /// </summary>
        private void MainWindowOnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            double width = this.ActualWidth;
            double height = this.ActualHeight;
            // Example: 1920 by 1080 gives about 1.78, so the landscape pattern is used; 768 by
            // 1024 gives 0.75, so the portrait pattern is used. If both sizes are 0 the result is
            // NaN, and neither branch of GridLayoutChange runs.
            ratio = width / height;
            sizeChangedEventCount++;
            double[] rows = { 2, 6.0, 2 };
            double[] cols = { 1.5, 7.5, 1.5 };

            GridLayoutChange(rows, cols);

        }

        /// <summary>
        /// Replaces LayoutRoot's row and column definitions with the given star weights, places the
        /// title, icon and close grids, and refills iconsGrid with the button pattern that fits the
        /// current ratio.
        /// </summary>
        private void GridLayoutChange(double[] rows, double[] cols)
        {
            for (int column = 0; column < cols.Length; ++column)
            {
                ColumnDefinition col = new ColumnDefinition();
                col.Width = new GridLength(cols[column], GridUnitType.Star);
                LayoutRoot.ColumnDefinitions.Add(col);
            }

            for (int row = 0; row < rows.Length; ++row)
            {
                RowDefinition rowDef = new RowDefinition();
                rowDef.Height = new GridLength(rows[row], GridUnitType.Star);
                LayoutRoot.RowDefinitions.Add(rowDef);
            }

            // The new definitions are appended first and the three at the front are then removed.
            // When LayoutRoot starts with three of each, it keeps exactly three after every call.
            LayoutRoot.RowDefinitions.RemoveRange(0, 3);
            LayoutRoot.ColumnDefinitions.RemoveRange(0, 3);

            // The title spans all three columns of the top row; the icons take the centre cell and
            // the close button grid the right cell of the middle row.
            Grid.SetRow(titleGrid, 0);
            Grid.SetColumn(titleGrid, 0);
            Grid.SetColumnSpan(titleGrid, 3);

            Grid.SetRow(iconsGrid, 1);
            Grid.SetColumn(iconsGrid, 1);
            Grid.SetRow(closeGrid, 1);
            Grid.SetColumn(closeGrid, 2);

            // Landscape pattern: one row of buttons in the middle of three rows (1.5:2:1.5).
            // Columns alternate between narrow gaps and button cells, so the buttons sit in the
            // odd columns.
            if (ratio >= 1)
            {
                iconsGrid.RowDefinitions.Clear();
                iconsGrid.ColumnDefinitions.Clear();
                // Clearing and re-adding the children removes btnPower from the grid whenever the
                // Power page is off. The same buttons are reused on every call.
                iconsGrid.Children.Clear();
                iconsGrid.Children.Add(btnDisplay);
                iconsGrid.Children.Add(btnMedia);

                iconsGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1.5, GridUnitType.Star) });
                iconsGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2, GridUnitType.Star) });
                iconsGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1.5, GridUnitType.Star) });

                if (bAddPowerPage)
                {
                    // Nine columns with buttons at 1, 3, 5 and 7. The weights add up to 5 × 1 + 4
                    // × 1.5 = 11, so each button column gets 1.5 / 11, about 13.6% of the width.
                    iconsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    iconsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.5, GridUnitType.Star) });
                    iconsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    iconsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.5, GridUnitType.Star) });
                    iconsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    iconsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.5, GridUnitType.Star) });
                    iconsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    iconsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.5, GridUnitType.Star) });
                    iconsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

                    iconsGrid.Children.Add(btnPower);
                    btnPower.SetValue(Grid.RowProperty, 1);
                    btnPower.SetValue(Grid.ColumnProperty, 5);

                    btnOptions.SetValue(Grid.RowProperty, 1);
                    btnOptions.SetValue(Grid.ColumnProperty, 7);
                }
                else
                {
                    // Seven columns with buttons at 1, 3 and 5. The weights add up to 4 × 1 + 3 ×
                    // 1.8 = 9.4, so each button column gets about 19.1% of the width.
                    iconsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    iconsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.8, GridUnitType.Star) });
                    iconsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    iconsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.8, GridUnitType.Star) });
                    iconsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    iconsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.8, GridUnitType.Star) });
                    iconsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });


                    btnOptions.SetValue(Grid.RowProperty, 1);
                    btnOptions.SetValue(Grid.ColumnProperty, 5);
                }

                iconsGrid.Children.Add(btnOptions);

                btnDisplay.SetValue(Grid.RowProperty, 1);
                btnDisplay.SetValue(Grid.ColumnProperty, 1);
                btnMedia.SetValue(Grid.RowProperty, 1);
                btnMedia.SetValue(Grid.ColumnProperty, 3);
                // The landscape pattern removes the close button margin that the portrait pattern
                // adds and narrows the logo column back to one star.
                closeButton.Margin = new Thickness(0);
                LogoColumn.Width = new GridLength(1, GridUnitType.Star);
            }

            // This is a separate test, not an else branch. Exactly one of the two blocks runs for
            // any real ratio, and neither runs for NaN.
            if (ratio < 1)
            {
                LogoColumn.Width = new GridLength(2, GridUnitType.Star);
                closeButton.Margin = new Thickness(15, 10, 15, 10);
                iconsGrid.RowDefinitions.Clear();
                iconsGrid.ColumnDefinitions.Clear();
                iconsGrid.Children.Clear();
                iconsGrid.Children.Add(btnDisplay);
                iconsGrid.Children.Add(btnMedia);

                if (bAddPowerPage)
                {
                    // Portrait with Power: a 2 × 2 block of buttons. The row and column weights
                    // are 1.5:3:1:3:1.5, with Display at (1,1), Media at (1,3), Power at (3,1) and
                    // Options at (3,3).
                    iconsGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1.5, GridUnitType.Star) });
                    iconsGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(3, GridUnitType.Star) });
                    iconsGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                    iconsGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(3, GridUnitType.Star) });
                    iconsGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1.5, GridUnitType.Star) });

                    iconsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.5, GridUnitType.Star) });
                    iconsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(3, GridUnitType.Star) });
                    iconsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    iconsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(3, GridUnitType.Star) });
                    iconsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.5, GridUnitType.Star) });

                    iconsGrid.Children.Add(btnPower);
                    btnPower.SetValue(Grid.RowProperty, 3);
                    btnPower.SetValue(Grid.ColumnProperty, 1);

                    btnOptions.SetValue(Grid.RowProperty, 3);
                    btnOptions.SetValue(Grid.ColumnProperty, 3);
                }
                else
                {
                    // Portrait without Power keeps one row of three buttons with wider cells. The
                    // weights add up to 4 × 0.8 + 3 × 2 = 9.2, so each button column gets about
                    // 21.7% of the width.
                    iconsGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1.5, GridUnitType.Star) });
                    iconsGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2, GridUnitType.Star) });
                    iconsGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1.5, GridUnitType.Star) });

                    iconsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(.8, GridUnitType.Star) });
                    iconsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });
                    iconsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(.8, GridUnitType.Star) });
                    iconsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });
                    iconsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(.8, GridUnitType.Star) });
                    iconsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });
                    iconsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(.8, GridUnitType.Star) });

                    btnOptions.SetValue(Grid.RowProperty, 1);
                    btnOptions.SetValue(Grid.ColumnProperty, 5);
                }


                iconsGrid.Children.Add(btnOptions);

                btnDisplay.SetValue(Grid.RowProperty, 1);
                btnDisplay.SetValue(Grid.ColumnProperty, 1);
                btnMedia.SetValue(Grid.RowProperty, 1);
                btnMedia.SetValue(Grid.ColumnProperty, 3);
            }
        }

    

        //Meant to fix focus problems on mode change.
        private void OnContentRendered(object sender, EventArgs e)
        {
            // Blocks the UI thread for 200 ms after the first render, before any page windows are
            // closed.
            Thread.Sleep(200);

            // If mode changed close all DM forms 	
            if (null != App.displayWindow)
            {
                // The flag is set on whatever App.homeWindow refers to before each page window
                // closes. The Media window's closing handler checks this flag and skips its
                // revert, thread abort and Ctrl+Esc steps when it is true.
                App.homeWindow.isClosedProgramatically = true;

                App.displayWindow.Close();
            }

            // If mode changed close all Media forms 
            if (null != App.mediaWindow)
            {
                App.homeWindow.isClosedProgramatically = true;

                App.mediaWindow.Close();
            }

               // If mode changed close all Power forms 
            if (null != App.powerWindow)
            {
                App.homeWindow.isClosedProgramatically = true;

                App.powerWindow.Close();
            }

            // If mode changed close all Options forms 
            if (null != App.optionsWindow)
            {
                App.homeWindow.isClosedProgramatically = true;

                App.optionsWindow.Close();
            }
        }


            //Meant to fix focus problems on mode change.
            public void WindowClosed(object sender, EventArgs e)
            {

                // A close not marked as deliberate waits 200 ms and, in Metro mode, sends
                // Ctrl+Esc. A deliberate close instead clears the flag so that the next close
                // counts as a user close again.
                if (!isClosedProgramatically)
                {
                    Thread.Sleep(200);

                    if (App.args != null && App.args.Length > 0 &&
                    App.args[0].Equals("Metro"))
                    {
                        SendKeys.SendWait("^{ESC}");
                    }
                }
                if (isClosedProgramatically)
                {
                    isClosedProgramatically = false;
                }
            }

            //Meant to fix focus problems on mode change.
            private void HomePageClosing(object sender, System.ComponentModel.CancelEventArgs e)
            {
                // Runs the same check at the Closing stage. The event is never cancelled, so the
                // window always goes on to close.
                if (!isClosedProgramatically)
                {
                    Thread.Sleep(200);

                    if (App.args != null && App.args.Length > 0 &&
                    App.args[0].Equals("Metro"))
                    {
                        SendKeys.SendWait("^{ESC}");
                    }
                }
                if (isClosedProgramatically)
                {
                    isClosedProgramatically = false;
                }
            }



    }
}
