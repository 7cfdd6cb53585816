/*
 * Runs the Media colour page, with brightness, contrast, hue and saturation sliders, an override
 * checkbox, a profile selector and a live preview image. The settings object is shared with
 * m_gfxFunc's builder, so assigning it to MediaInstance raises StatesChanged, and StatesChanged
 * hands the object to callServiceLayer with request code 1 to read or 2 to write. A snapshot taken
 * at load and after each confirmed Apply lets Cancel, Home and close put the colour values back. A
 * background thread waits on a reset event that a 1.2 s timer sets, then redraws the preview on
 * the UI thread.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using Microsoft.Win32;
using System.Threading;
using System.Xml.Serialization;
using System.Windows.Interop;
using ServiceLibrary;
using ServiceLibrary.HelperClasses;
using ServiceLibrary.DAL;
using System.Windows.Threading;
using System.Globalization;

namespace GfxUIMetro.Media
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// While true, the slider and checkbox handlers skip their writes, so loading values into
        /// controls does not send them back to the service.
        /// </summary>
        private bool _isInternalUpdate;
        /// <summary>
        /// Set to true in the constructor; the checkbox and restore routines refresh the preview
        /// only while it is true.
        /// </summary>
        private bool bShowLivePreviewWindow;
        /// <summary>
        /// If both size flags are set, SetWidthAndHeightForCModelAlgorithms uses 180 × 180.
        /// UpdateLivePreviewWindow sets only the 360 flag.
        /// </summary>
        private bool bLoad180x180Image;
        private bool bLoad360x360Image;
        /// <summary>
        /// Dimensions used by the loops in initStde and freeStde. UpdateMediaBitmap forces both to
        /// 360.
        /// </summary>
        private int video_width;
        private int video_height;

        public uint iCurrentTab;
        /// <summary>
        /// The landscape layout is applied only from the third SizeChanged onward; the portrait
        /// layout is applied on any call.
        /// </summary>
        int sizeChangedEventCount = 0; 
        double ratio;

        /// <summary>
        /// Each tick sets livePreviewResetEvent, which wakes the preview thread. Started by
        /// UpdateLivePreviewWindow and stopped only when the thread is aborted.
        /// </summary>
        DispatcherTimer dTimer;

        public Thread livePreviewThread;
        public ManualResetEvent livePreviewResetEvent;
        /// <summary>
        /// Kept in a field so that later size changes can keep the confirmation box at full window
        /// width and a quarter of the window height.
        /// </summary>
        MetroMessageBox metroMsgBox;

        public int iSelectedTab;
        public MediaFunc m_gfxFunc;
        /// <summary>
        /// After InitMedia this refers to the same object as
        /// m_gfxFunc.m_builder.mediaSettingsInstance, so edits made here are sent by the next
        /// request.
        /// </summary>
        public CMediaSettings m_MediaData ;
        /// <summary>
        /// Snapshot taken at load and after a confirmed Apply. OnCancel copies its cColor back into
        /// the live settings.
        /// </summary>
        public CMediaSettings m_bckMediaData;
        public MediaProfile Profile;
        public CProfilesData backupProfilesdata;

        public string LastAppliedMediaProfileName;
        private MediaColor m_Color;
        /// <summary>
        /// Static, so every instance shares one array; initStde fills it as video_width ×
        /// video_height and freeStde drops it.
        /// </summary>
        public static BitmapColor[,] m_STE_dec;
        /// <summary>
        /// Source image for the preview. It is disposed and reloaded on each
        /// UpdateLivePreviewWindow, and UpdateMediaBitmap works on a copy of it.
        /// </summary>
        private System.Drawing.Bitmap InColorbmp;
        private short languageid;
        private CultureInfo CurrentCulture;

        public static MainWindow Current;

        public delegate void MediaLivePreviewDelegate();

        public bool IsInternalUpdate
        {
            get { return _isInternalUpdate; }
            set { _isInternalUpdate = value; }
        }

        public MainWindow()
        {
            // Any exception in these steps is caught and dropped, so the window opens with only
            // the steps that completed before it.
            try
            {
                InitializeComponent();

                Current = this;
                m_gfxFunc = new MediaFunc();
                // Must run before InitMedia, because the read request is raised through
                // StatesChanged and only reaches the service once this window is subscribed.
                CreateDelegates();
                bShowLivePreviewWindow = true;
                iSelectedTab = 0;
                m_MediaData = new CMediaSettings();
                m_bckMediaData = new CMediaSettings();
                m_Color = new MediaColor();
                backupProfilesdata = new CProfilesData();
                iCurrentTab = 0;
                if (Thread.CurrentThread.CurrentUICulture.Name == "ar-SA" || Thread.CurrentThread.CurrentUICulture.Name == "he-IL")
                    this.FlowDirection = FlowDirection.RightToLeft;
                else
                    this.FlowDirection = FlowDirection.LeftToRight;

                // Culture from the system default language ID; the slider handlers use it to
                // format the value labels.
                languageid = Win32API.GetSystemDefaultLangID();
                CurrentCulture = new System.Globalization.CultureInfo(languageid);

                LoadMediaColorEnhancementStrings();               
                // Loads the current settings and the backup snapshot before PopulateProcAmp copies
                // them into the controls.
                InitMedia();               
                PopulateProcAmp();
                UpdateColorDefaultControl();
                livePreviewResetEvent = new ManualResetEvent(false);
                livePreviewThread = new Thread(UpdateLivePreviewThread);
                // The thread blocks on the reset event, which is not set until the timer created
                // below starts ticking.
                livePreviewThread.Start();
                dTimer = new DispatcherTimer();
                dTimer.Tick += new EventHandler(TimerCallBackRoutine);
                dTimer.Interval = TimeSpan.FromMilliseconds(1200);
                Profile = new MediaProfile();
                Profile.InitMediaProfiles(this);
                // Profile and dTimer must exist by now, because this call starts the timer and the
                // next one calls Profile.
                UpdateLivePreviewWindow();
                // Runs the checked routine once with IsInternalUpdate false. SetMediaData sends
                // the checkbox state as bEnabled, the routine calls
                // Profile.UpdateDirtyBitForMediaProfiles(true), and the preview starts.
                CheckboxMediaCEProcAmpChecked();
                SizeChanged += new SizeChangedEventHandler(MediaWindowOnSizeChanged);
            }
            catch (Exception) 
            { 
            }
        }

        /// <summary>
        /// Chooses a portrait or landscape arrangement from the width-to-height ratio and also
        /// resizes an open confirmation box. For example, 1280 × 720 (about 1.78) is landscape once
        /// the counter passes 2, and 768 × 1024 (0.75) is portrait.
        /// </summary>
        private void MediaWindowOnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            double actualWidth = this.ActualWidth;
            double actualHeight = this.ActualHeight;
            RowDefinition newRow2 = new RowDefinition();

            GridLengthConverter gridLengthConverter = new GridLengthConverter();

            sizeChangedEventCount++;

            ratio = actualWidth / actualHeight;

            // Fit the custom messagebox window
            if (metroMsgBox != null)
            {
                metroMsgBox.Width = this.Width;
                metroMsgBox.Height = this.Height / 4;
            }

            if (ratio <= 1)
            {
                Grid.SetRow(Appname, 0);
                Grid.SetColumn(Appname, 1);
                Grid.SetColumnSpan(Appname, 2);

                Grid.SetRow(ImageStack, 1);
                Grid.SetColumn(ImageStack, 1);
                Grid.SetColumnSpan(ImageStack, 2);

                Grid.SetRow(DisplaySettings, 2);
                Grid.SetColumn(DisplaySettings, 1);

                Grid.SetRow(grpBoxProfileSelector, 2);
                Grid.SetColumn(grpBoxProfileSelector, 2);

                Grid.SetRow(homepanel, 0);
                Grid.SetRowSpan(homepanel, 3);
                Grid.SetColumn(homepanel, 4);

                // The number of homepanel columns shows which layout is active: portrait adds two
                // columns, and landscape removes them. The one-time margin and alignment changes
                // therefore happen only on a switch.
                if (homepanel.ColumnDefinitions.Count == 0)
                {
                    homepanel.ColumnDefinitions.Add(new ColumnDefinition());
                    homepanel.ColumnDefinitions.Add(new ColumnDefinition());
                    column5.Width = new GridLength(2.5, GridUnitType.Star);
                    homepanel.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    homeButton.Margin = new System.Windows.Thickness(0, 25, 0, 0);
                    applyButton.Margin = new System.Windows.Thickness(0, 25, 0, 0);
                    cancelButton.Margin = new System.Windows.Thickness(0, 25, 0, 0);
                    closeButton.Margin = new System.Windows.Thickness(0, 25, 0, 0);
                }

                // Resize rows and cols 
                LogoColumn.Width = new GridLength(2, GridUnitType.Star);

                // Portrait rows 2:5:7 give the bottom row, which holds the settings and the
                // profile selector, half of the height.
                row1.Height = new GridLength(2, GridUnitType.Star);
                row2.Height = new GridLength(5, GridUnitType.Star);
                row3.Height = new GridLength(7, GridUnitType.Star);
                newRow2.Height = new GridLength(3, GridUnitType.Star);

                column1.Width = new GridLength(1, GridUnitType.Star);
                column2.Width = new GridLength(6, GridUnitType.Star);
                column3.Width = new GridLength(4, GridUnitType.Star);
                column4.Width = new GridLength(0, GridUnitType.Star);
                column5.Width = new GridLength(2.5, GridUnitType.Star);
            }
            else if (ratio > 1 && sizeChangedEventCount > 2)
            {
                // RemoveRange(0, 2) matches the two columns added by the portrait branch, and this
                // branch runs only when columns exist.
                if (homepanel.ColumnDefinitions.Count != 0)
                {
                    homepanel.ColumnDefinitions.RemoveRange(0, 2);
                    homepanel.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                    homeButton.Margin = new System.Windows.Thickness(0);
                    applyButton.Margin = new System.Windows.Thickness(0);
                    cancelButton.Margin = new System.Windows.Thickness(0);
                    closeButton.Margin = new System.Windows.Thickness(0);
                }

                Grid.SetRow(ImageStack, 1);
                Grid.SetColumn(ImageStack, 1);
                Grid.SetColumnSpan(ImageStack, 1);

                Grid.SetRow(DisplaySettings, 1);
                Grid.SetColumn(DisplaySettings, 2);

                Grid.SetRow(grpBoxProfileSelector, 1);
                Grid.SetColumn(grpBoxProfileSelector, 3);

                Grid.SetRow(homepanel, 1);
                Grid.SetColumn(homepanel, 4);
                Grid.SetRowSpan(homepanel, 1);

                // Resize rows and cols 
                LogoColumn.Width = new GridLength(1, GridUnitType.Star);

                // Landscape rows 3:12:2 give the middle row, which holds the preview, settings,
                // profiles and buttons, about 71% of the height.
                row1.Height = new GridLength(3, GridUnitType.Star);
                row2.Height = new GridLength(12, GridUnitType.Star);
                row3.Height = new GridLength(2, GridUnitType.Star);
                newRow2.Height = new GridLength(1, GridUnitType.Star);

                column1.Width = new GridLength(2, GridUnitType.Star);
                column2.Width = new GridLength(6, GridUnitType.Star);
                column3.Width = new GridLength(7, GridUnitType.Star);
                column4.Width = new GridLength(4, GridUnitType.Star);
                column5.Width = new GridLength(2, GridUnitType.Star);
            }
        }

        #region Click Events

        private void CancelButtonClicked(object sender, RoutedEventArgs e)
        {
            OnCancel();
        }

        /// <summary>
        /// Puts the colour settings back from the snapshot. The snapshot is cloned so that later
        /// edits can't change it. Assigning MediaInstance with request 2 sends the restored values
        /// through StatesChanged, then the controls reload and profile changes are cancelled.
        /// </summary>
        private void OnCancel()
        {
            EnableDisableApplyCancel(false);
            m_gfxFunc.m_builder.mediaSettingsInstance.cColor = (ServiceLibrary.SrvMediaData.videoColor)m_bckMediaData.cColor.Clone();
            m_gfxFunc.m_builder.mediaSettingsInstance.IsServiceReq = 2;
            m_gfxFunc.m_builder.mediaSettingsInstance.curService = CMediaSettings.Service.Color;
            m_gfxFunc.m_builder.mediaSettingsInstance.MediaInstance = m_gfxFunc.m_builder.mediaSettingsInstance;

            PopulateProcAmp();

            Profile.OnProfilesCancel();
        }

        private void EnableDisableApplyCancel(bool flag)
        {
            applyButton.IsEnabled = flag;
            cancelButton.IsEnabled = flag;
        }

        private void ApplyButtonClicked(object sender, RoutedEventArgs e)
        {
            OnApply();
        }

        /// <summary>
        /// Disables Apply and Cancel, then asks the user to confirm. OK takes a new snapshot,
        /// applies the profile changes and goes home; any other result reverts through OnCancel.
        /// </summary>
        private void OnApply()
        {
            EnableDisableApplyCancel(false);
            metroMsgBox = new MetroMessageBox();
            metroMsgBox.Owner = this;
            metroMsgBox.Width = this.Width;
            metroMsgBox.Height = this.Height / 4;
            MessageBoxResult rsltMessageBox = metroMsgBox.ShowDialog(Utils.LoadResource("AppmodeSelectionTitle"), Utils.LoadResource("ApplyButtonConfirmationMessage"), true, 15, Utils.LoadResource("ApplyButtonRevertMessage"));
            
            if (rsltMessageBox == MessageBoxResult.OK)
            {
                // CMediaSettings.Clone deep-copies cColor and assigns the other groups directly. A
                // later Cancel then restores the values confirmed here.
                m_bckMediaData = (CMediaSettings)m_MediaData.Clone();
                Profile.OnProfilesApply();
                OnHome();
            }
            else
            {
                OnCancel();
            }
        }

        private void HomeButtonClicked(object sender, RoutedEventArgs e)
        {
            OnHome();
        }

        /// <summary>
        /// Even after Apply, OnCancel runs here; at that point it resends the values just
        /// confirmed. A new home window is created only while App.homeWindow is not null.
        /// </summary>
        private void OnHome()
        {
            Profile.DetectMediaProfileChangesDuringAppClose();
            OnCancel();

            AbortMediaLivePreviewThread();
            try
            {
                if (App.homeWindow != null)
                {
                    // When the new home window renders, its OnContentRendered closes
                    // App.mediaWindow with the deliberate-close flag set.
                    App.homeWindow = new GfxUIMetro.MainWindow();
                    App.homeWindow.Show();
                }
            }
            catch (Exception)
            {
            }
        }

        private void CloseButtonClicked(object sender, RoutedEventArgs e)
        {
            // Profile changes are checked before the home window's close routine runs, because
            // that routine sets the flag and requests application shutdown.
            Profile.DetectMediaProfileChangesDuringAppClose();
            App.homeWindow.CloseButtonClicked(sender, e);
            OnClose();
        }

        private void OnClose()
        {
            OnCancel();            
            AbortMediaLivePreviewThread();
            Close();
        }

        #endregion Click Events

        #region Profile Selector

        private void PresetProfile_Click(object sender, RoutedEventArgs e)
        {
            string instr = profileSelector.Content.ToString();

            // Toggles the profile panel. The arrows in the button text are swapped, so for example
            // "Profiles >>" becomes "Profiles <<", and the settings group is narrowed or widened
            // to suit the layout.
            if (grpBoxProfileSelector.Visibility == Visibility.Hidden)
            {
                if (instr.Contains(">>"))
                {
                    profileSelector.Content = instr.Replace(">>", "<<");
                }

                if (ratio > 1)
                {
                    Grid.SetColumn(DisplaySettings, 2);
                    Grid.SetColumnSpan(DisplaySettings, 1);
                }
                else if (ratio <= 1)
                {
                    Grid.SetColumn(DisplaySettings, 1);
                    Grid.SetColumnSpan(DisplaySettings, 1);
                }
                grpBoxProfileSelector.Visibility = Visibility.Visible;
                radioButtonCurrentSettings.Content = Utils.LoadResource("ProfileComboDefault");

                if (radioButtonCurrentSettings.Content.Equals(""))
                {
                    radioButtonCurrentSettings.Visibility = Visibility.Collapsed;
                }
            }
            else if (grpBoxProfileSelector.Visibility == Visibility.Visible)
            {
                if (instr.Contains("<<"))
                {
                    profileSelector.Content = instr.Replace("<<", ">>");
                }

                if (ratio > 1)
                {
                    Grid.SetColumn(DisplaySettings, 2);
                    Grid.SetColumnSpan(DisplaySettings, 2);
                }
                else if (ratio <= 1)
                {
                    Grid.SetRow(DisplaySettings, 2);
                    Grid.SetColumn(DisplaySettings, 1);
                    Grid.SetColumnSpan(DisplaySettings, 2);
                }

                grpBoxProfileSelector.Visibility = Visibility.Hidden;
            }
        }

        private void ProfileRadioButtonChecked(object sender, RoutedEventArgs e)
        {
            Profile.RadioButtonSelectionChanged();
        }

        #endregion Profile Selector

       #region UI Related Functions

        private void LoadMediaColorEnhancementStrings()
        {
            Title = Appname.Text = Utils.LoadResource("MainWindowMedia");
            if (Appname.Text.Equals(""))
            {
                Appname.Visibility = Visibility.Collapsed;
            }

            cbMediaCEProcAmpOptions.Content = Utils.LoadResource("MediaOverrideAppSettings");
            if (cbMediaCEProcAmpOptions.Content.Equals(""))
            {
                cbMediaCEProcAmpOptions.Visibility = Visibility.Collapsed;
            }

            btnMediaColorEnhancementRestore.Content = Utils.LoadResource("MediaRestoreDefaults");
            if (btnMediaColorEnhancementRestore.Content.Equals(""))
            {
                btnMediaColorEnhancementRestore.Visibility = Visibility.Collapsed;
            }
            
            profileSelector.Content = Utils.LoadResource("MediaProfileButton") + " >>";
            // The suffix is always appended, so an empty resource leaves exactly " >>", and the
            // button is then collapsed.
            if (profileSelector.Content.Equals(" >>"))
            {
                profileSelector.Visibility = Visibility.Collapsed;
            }
            
            lbMediaBrightness.Text = Utils.LoadResource("MediaBrightness");

            // An empty label text hides the whole control row: the label, its slider and its value
            // label.
            if (lbMediaBrightness.Text.Equals(""))
            {
                lbMediaBrightness.Visibility = Visibility.Collapsed;
                sliderMediaColorBrightness.Visibility = Visibility.Collapsed;
                brightnessValueLabel.Visibility = Visibility.Collapsed;
            }

            lbMediaContrast.Text = Utils.LoadResource("MediaContrast");

            if (lbMediaContrast.Text.Equals(""))
            {
                lbMediaContrast.Visibility = Visibility.Collapsed;
                sliderMediaColorContrast.Visibility = Visibility.Collapsed;
                contrastValueLabel.Visibility = Visibility.Collapsed;
            }

            lbMediaHue.Text = Utils.LoadResource("MediaHue");

            if (lbMediaHue.Text.Equals(""))
            {
                lbMediaHue.Visibility = Visibility.Collapsed;
                hueValueLabel.Visibility = Visibility.Collapsed;
                sliderMediaColorHue.Visibility = Visibility.Collapsed;
            }

            lbMediaSaturation.Text = Utils.LoadResource("MediaSaturation");
            if (lbMediaSaturation.Text.Equals(""))
            {
                lbMediaSaturation.Visibility = Visibility.Collapsed;
                sliderMediaColorSaturation.Visibility = Visibility.Collapsed;
                saturationValueLabel.Visibility = Visibility.Collapsed;
            }
        }
        
        private void ColorProcAmpGrayout(bool bGrayout)
        {
            if (bGrayout)
            {
                // Disable sliders
                sliderMediaColorBrightness.IsEnabled = false;
                brightnessValueLabel.IsEnabled = false;
                lbMediaBrightness.IsEnabled = false;

                sliderMediaColorContrast.IsEnabled = false;
                contrastValueLabel.IsEnabled = false;
                lbMediaContrast.IsEnabled = false;

                sliderMediaColorHue.IsEnabled = false;
                hueValueLabel.IsEnabled = false;
                lbMediaHue.IsEnabled = false;

                sliderMediaColorSaturation.IsEnabled = false;
                saturationValueLabel.IsEnabled = false;
                lbMediaSaturation.IsEnabled = false;
            }
            else
            {
                // Enable sliders
                sliderMediaColorBrightness.IsEnabled = true;
                brightnessValueLabel.IsEnabled = true;
                lbMediaBrightness.IsEnabled = true;

                sliderMediaColorContrast.IsEnabled = true;
                contrastValueLabel.IsEnabled = true;
                lbMediaContrast.IsEnabled = true;

                sliderMediaColorHue.IsEnabled = true;
                hueValueLabel.IsEnabled = true;
                lbMediaHue.IsEnabled = true;

                sliderMediaColorSaturation.IsEnabled = true;
                saturationValueLabel.IsEnabled = true;
                lbMediaSaturation.IsEnabled = true;
            }
        }

        /// <summary>
        /// Copies the stored values and ranges into the checkbox and the four sliders. Each slider
        /// snaps to steps of fStep, and each value label shows two decimals, for example 50 as
        /// "50.00". IsInternalUpdate stays true throughout, so the change handlers do nothing.
        /// </summary>
        private void PopulateProcAmp()
        {
            IsInternalUpdate = true;
            if (m_MediaData.cColor.cbVideoColor.bEnabled)
                cbMediaCEProcAmpOptions.IsChecked = true;
            else
                cbMediaCEProcAmpOptions.IsChecked = false;

            // Brightness
            sliderMediaColorBrightness.Value = m_MediaData.cColor.sdBrightness.fValue;
            sliderMediaColorBrightness.Minimum = m_MediaData.cColor.sdBrightness.fMin;
            sliderMediaColorBrightness.Maximum = m_MediaData.cColor.sdBrightness.fMax;
            sliderMediaColorBrightness.TickFrequency = m_MediaData.cColor.sdBrightness.fStep;
            sliderMediaColorBrightness.IsSnapToTickEnabled = true;
            sliderMediaColorBrightness.LargeChange = m_MediaData.cColor.sdBrightness.fStep;
            sliderMediaColorBrightness.SmallChange = m_MediaData.cColor.sdBrightness.fStep;
            brightnessValueLabel.Content = m_MediaData.cColor.sdBrightness.fValue.ToString("n2");

            // Contrast
            sliderMediaColorContrast.Value = m_MediaData.cColor.sdContrast.fValue;
            sliderMediaColorContrast.Minimum = m_MediaData.cColor.sdContrast.fMin;
            sliderMediaColorContrast.Maximum = m_MediaData.cColor.sdContrast.fMax;
            sliderMediaColorContrast.TickFrequency = m_MediaData.cColor.sdContrast.fStep;
            sliderMediaColorContrast.IsSnapToTickEnabled = true;
            sliderMediaColorContrast.LargeChange = m_MediaData.cColor.sdContrast.fStep;
            sliderMediaColorContrast.SmallChange = m_MediaData.cColor.sdContrast.fStep;
            contrastValueLabel.Content = m_MediaData.cColor.sdContrast.fValue.ToString("n2");

            // Hue
            sliderMediaColorHue.Value = m_MediaData.cColor.sdHue.fValue;
            sliderMediaColorHue.Minimum = m_MediaData.cColor.sdHue.fMin;
            sliderMediaColorHue.Maximum = m_MediaData.cColor.sdHue.fMax;
            sliderMediaColorHue.TickFrequency = m_MediaData.cColor.sdHue.fStep;
            sliderMediaColorHue.IsSnapToTickEnabled = true;
            sliderMediaColorHue.LargeChange = m_MediaData.cColor.sdHue.fStep;
            sliderMediaColorHue.SmallChange = m_MediaData.cColor.sdHue.fStep;
            hueValueLabel.Content = m_MediaData.cColor.sdHue.fValue.ToString("n2");

            // Saturation
            sliderMediaColorSaturation.Value = m_MediaData.cColor.sdSaturation.fValue;
            sliderMediaColorSaturation.Minimum = m_MediaData.cColor.sdSaturation.fMin;
            sliderMediaColorSaturation.Maximum = m_MediaData.cColor.sdSaturation.fMax;
            sliderMediaColorSaturation.TickFrequency = m_MediaData.cColor.sdSaturation.fStep;
            sliderMediaColorSaturation.LargeChange = m_MediaData.cColor.sdSaturation.fStep;
            sliderMediaColorSaturation.SmallChange = m_MediaData.cColor.sdSaturation.fStep;
            saturationValueLabel.Content = m_MediaData.cColor.sdSaturation.fValue.ToString("n2");
            sliderMediaColorSaturation.IsSnapToTickEnabled = true;

            IsInternalUpdate = false;
        }

        /// <summary>
        /// A user move re-enables Apply and Cancel. If the value really changed, the handler turns
        /// on the override checkbox, stores and sends the value, calls the profile dirty-bit update
        /// and refreshes the preview. Focus returns to the slider in every case.
        /// </summary>
        private void SliderMediaColorBrightnessValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (IsInternalUpdate == false)
            {
                AnimateApply();
                iCurrentTab = 0;
                float curValue = (float)m_MediaData.cColor.sdBrightness.fValue;
                float curSliderValue = (float)(sliderMediaColorBrightness.Value);
                // Both values are compared as floats, so differences smaller than float precision,
                // such as 0.5 against 0.5000000001, count as no change.
                if (curValue != curSliderValue)
                {
                    cbMediaCEProcAmpOptions.IsChecked = true;
                    brightnessValueLabel.Content = sliderMediaColorBrightness.Value.ToString("n2", CurrentCulture);
                    m_MediaData.cColor.sdBrightness.fValue = sliderMediaColorBrightness.Value;
                    SetMediaData();
                    Profile.UpdateDirtyBitForMediaProfiles(true);
                    UpdateLivePreviewWindow();
                }
            }
            Keyboard.Focus((sender as Slider));
        }

        private void AnimateApply()
        {
            EnableDisableApplyCancel(true);
        }

        private void SliderMediaColorContrastValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (IsInternalUpdate == false)
            {
                AnimateApply();
                iCurrentTab = 0;
                float curValue = (float)m_MediaData.cColor.sdContrast.fValue;
                float curSliderValue = (float)(sliderMediaColorContrast.Value);
                if (curValue != curSliderValue)
                {
                    cbMediaCEProcAmpOptions.IsChecked = true;

                    contrastValueLabel.Content = sliderMediaColorContrast.Value.ToString("n2", CurrentCulture);
                    m_MediaData.cColor.sdContrast.fValue = sliderMediaColorContrast.Value;
                    SetMediaData();
                    Profile.UpdateDirtyBitForMediaProfiles(true);
                    UpdateLivePreviewWindow();
                }
            }
            Keyboard.Focus((sender as Slider));
        }

        private void SliderMediaColorHueValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (IsInternalUpdate == false)
            {
                AnimateApply();
                iCurrentTab = 0;
                float curValue = (float)m_MediaData.cColor.sdHue.fValue;
                float curSliderValue = (float)(sliderMediaColorHue.Value);
                if (curValue != curSliderValue)
                {
                    cbMediaCEProcAmpOptions.IsChecked = true;

                    hueValueLabel.Content = sliderMediaColorHue.Value.ToString("n2", CurrentCulture);
                    m_MediaData.cColor.sdHue.fValue = sliderMediaColorHue.Value;
                    SetMediaData();
                    Profile.UpdateDirtyBitForMediaProfiles(true);
                    UpdateLivePreviewWindow();
                }
            }
            Keyboard.Focus((sender as Slider));
        }

        private void SliderMediaColorSaturationValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (IsInternalUpdate == false)
            {
                AnimateApply();
                iCurrentTab = 0;
                float curValue = (float)m_MediaData.cColor.sdSaturation.fValue;
                float curSliderValue = (float)(sliderMediaColorSaturation.Value);
                if (curValue != curSliderValue)
                {
                    cbMediaCEProcAmpOptions.IsChecked = true;

                    saturationValueLabel.Content = sliderMediaColorSaturation.Value.ToString("n2", CurrentCulture);
                    m_MediaData.cColor.sdSaturation.fValue = sliderMediaColorSaturation.Value;
                    SetMediaData();
                    Profile.UpdateDirtyBitForMediaProfiles(true);
                    UpdateLivePreviewWindow();
                }
            }
            Keyboard.Focus((sender as Slider));
        }

        private void ColorEnhancementRestoreClicked(object sender, RoutedEventArgs e)
        {
            serviceColorRestoreDefault();
        }
        
        private void CheckboxMediaCEProcAmpChecked(object sender, RoutedEventArgs e)
        {
            if (IsInternalUpdate == false)
                AnimateApply();
            CheckboxMediaCEProcAmpChecked();
        }

        private void CheckboxMediaCEProcAmpUnChecked(object sender, RoutedEventArgs e)
        {
            CheckboxMediaCEProcAmpUnChecked();
        }

        #endregion UI Related Functions

        #region Media Functions

        private void CreateDelegates()
        {
            // All three request objects route their StatesChanged events to the same handler,
            // which passes the object to the service layer.
            m_gfxFunc.m_builder.mediaSettingsInstance.StatesChanged += new CMediaSettings.StateChangedDelegate(StatesChanged);
            m_gfxFunc.m_builder.profilesList.StatesChanged += new CProfilesList.StateChangedDelegate(StatesChanged);
            m_gfxFunc.m_builder.profilesData.StatesChanged += new CProfilesData.StateChangedDelegate(StatesChanged);
        }

        public void StatesChanged(object aService)
        {
            m_gfxFunc.callServiceLayer(ref aService);
        }

        private void InitMedia()
        {
            try
            {
                m_MediaData = m_gfxFunc.m_builder.mediaSettingsInstance;
                GetMediaData();
                m_bckMediaData = (CMediaSettings)m_MediaData.Clone();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Request code 1 asks the service to fill the shared settings object. A true result means
        /// only that no exception was thrown while raising the request.
        /// </summary>
        private bool GetMediaData()
        {
            bool bRet = false;

            try
            {
                m_gfxFunc.m_builder.mediaSettingsInstance.IsServiceReq = 1;
                m_gfxFunc.m_builder.mediaSettingsInstance.curService = CMediaSettings.Service.Color;
                m_gfxFunc.m_builder.mediaSettingsInstance.MediaInstance = m_gfxFunc.m_builder.mediaSettingsInstance;
                bRet = true;
            }
            catch (Exception)
            {

            }

            return bRet;
        }

        public bool SetMediaData()
        {
            bool bRet = false;

            try
            {
                // IsChecked is a nullable bool, so an indeterminate checkbox (null) is sent as
                // disabled.
                if (cbMediaCEProcAmpOptions.IsChecked == true)
                {
                    m_MediaData.cColor.cbVideoColor.bEnabled = true;
                }
                else
                {
                    m_MediaData.cColor.cbVideoColor.bEnabled = false;
                }
                // fill up our global data structures
                m_gfxFunc.m_builder.mediaSettingsInstance.IsServiceReq = 2;
                m_gfxFunc.m_builder.mediaSettingsInstance.curService = CMediaSettings.Service.Color;
                m_gfxFunc.m_builder.mediaSettingsInstance.MediaInstance = m_gfxFunc.m_builder.mediaSettingsInstance;
                bRet = true;
            }
            catch (Exception)
            {

            }

            return bRet;
        }

        #endregion Media Functions

        #region LivePreview

        private void TimerCallBackRoutine(object sender, EventArgs e)
        {
            if (livePreviewResetEvent != null)
            {
                livePreviewResetEvent.Set();
            }
        }

        private void SetWidthAndHeightForCModelAlgorithms()
        {
            if (bLoad180x180Image)
            {
                m_Color.video_width = 180;
                m_Color.video_height = 180;
                MediaUtils.SetWidthAndHeight(180, 180);
                video_width = 180;
                video_height = 180;
            }
            else if (bLoad360x360Image)
            {
                m_Color.video_width = 360;
                m_Color.video_height = 360;
                MediaUtils.SetWidthAndHeight(360, 360);
                video_width = 360;
                video_height = 360;
            }

        }

        private void AbortMediaLivePreviewThread()
        {
            if (livePreviewThread != null && livePreviewThread.IsAlive == true)
            {
                livePreviewThread.Abort();
                dTimer.Stop();
            }
        }

        /// <summary>
        /// Reloads the source image, selects the 360 × 360 size for the colour routines and starts
        /// the timer. The redraw itself happens on the next tick, up to 1.2 s later.
        /// </summary>
        private void UpdateLivePreviewWindow()
        {            
            if (livePreviewResetEvent != null)
            {
                if (InColorbmp != null)
                    InColorbmp.Dispose();
                InColorbmp = GetPreviewBitmapForPage(0);

                bLoad360x360Image = true;
                SetWidthAndHeightForCModelAlgorithms();
                dTimer.Start();
            }
        }

        /// <summary>
        /// Encodes a packed BMP resource into memory and builds a System.Drawing bitmap from it.
        /// Page 0 and page 1 pick different images; any other page number returns null.
        /// </summary>
        public System.Drawing.Bitmap GetPreviewBitmapForPage(uint pageNumber)
        {
            System.Drawing.Bitmap wallPaper = null;
            MemoryStream ms = new MemoryStream();
            BmpBitmapEncoder encoder = new BmpBitmapEncoder();

            switch (pageNumber)
            {
                case 0:
                    encoder.Frames.Add(BitmapFrame.Create(new Uri("pack://application:,,,/GfxRes;component/Resources/Images/360x360_balloons.bmp"), BitmapCreateOptions.None, BitmapCacheOption.None));
                    encoder.Save(ms);
                    wallPaper = new System.Drawing.Bitmap(ms);
                    break;
                case 1:
                    encoder.Frames.Add(BitmapFrame.Create(new Uri("pack://application:,,,/GfxRes;component/Resources/Images/360x360_girl.bmp"), BitmapCreateOptions.None, BitmapCacheOption.None));
                    encoder.Save(ms);
                    wallPaper = new System.Drawing.Bitmap(ms);
                    break;
            }
            return wallPaper;
        }

        /// <summary>
        /// WaitOne with no timeout only returns true, so the loop runs until the thread is aborted.
        /// Each wake-up posts one redraw to the UI thread at Send priority and resets the event.
        /// </summary>
        private void UpdateLivePreviewThread()
        {
            if (livePreviewResetEvent != null)
            {
                bool bRes = livePreviewResetEvent.WaitOne();
                while (bRes)
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new MediaLivePreviewDelegate(this.UpdateMediaBitmap));
                    livePreviewResetEvent.Reset();
                    bRes = livePreviewResetEvent.WaitOne();
                }
            }
        }

        /// <summary>
        /// Works on a clone of the current colour settings and a copy of the source image, so the
        /// service data and the cached bitmap are not changed. Any failure leaves the previous
        /// preview on screen.
        /// </summary>
        private void UpdateMediaBitmap()
        {
            try
            {
                m_Color.m_videoColor = (ServiceLibrary.SrvMediaData.videoColor)m_MediaData.cColor.Clone();
                video_height = 360; 
                video_width = 360;           
                m_Color.Inbitmap = new System.Drawing.Bitmap(InColorbmp);
                m_Color.ModifyBitmap();
                freeStde();

                BitmapSource source = GetWPFBitmapImageSource(m_Color.Outbitmap);
                livePreviewWindow.Source = source;
            }
            catch (Exception)
            {
                bool bLog = Utils.bShowException;
            }
        }
        
        private void initStde()
        {
            m_STE_dec = new BitmapColor[video_width,video_height];

            for (int x = 0; x < video_width; x++)
            {
                for (int y = 0; y < video_height; y++)
                {
                    m_STE_dec[x,y] = new BitmapColor();
                }
            }
        }

        private void freeStde()
        {
            if (m_STE_dec != null)
            {
                for (int x = 0; x < video_width; x++)
                {
                    for (int y = 0; y < video_height; y++)
                    {
                        m_STE_dec[x, y] = new BitmapColor();
                    }
                }
                m_STE_dec = null;
            }
        }

        /// <summary>
        /// Converts through a GDI bitmap handle. CreateBitmapSourceFromHBitmap copies the pixels,
        /// so the handle is deleted afterwards, and a forced generation-0 collection follows.
        /// </summary>
        private static BitmapSource GetWPFBitmapImageSource(System.Drawing.Bitmap source)
        {
            BitmapSource resImageSource = null;

            if (source != null)
            {
                IntPtr ip = source.GetHbitmap();
                try
                {
                    resImageSource = Imaging.CreateBitmapSourceFromHBitmap(ip, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                }
                catch (Exception) { }
                finally
                {
                    if (resImageSource != null)
                    {
                        RemoteDesktopPreview.DeleteObject(ip);
                    }
                    GC.Collect(0, GCCollectionMode.Forced);
                }
            }
            return resImageSource;
        }

        #endregion LivePreview

        #region Reset and Multi-selection helper functions

        /// <summary>
        /// Restore Defaults is enabled only while at least one of the four slider values or the
        /// override flag differs from its default.
        /// </summary>
        private void UpdateColorDefaultControl()
        {
            btnMediaColorEnhancementRestore.IsEnabled = false;          
            if (m_MediaData.cColor.sdHue.fValue != m_MediaData.cColor.sdHue.fDefault || 
                m_MediaData.cColor.sdBrightness.fValue != m_MediaData.cColor.sdBrightness.fDefault ||
                m_MediaData.cColor.sdSaturation.fValue != m_MediaData.cColor.sdSaturation.fDefault ||
                m_MediaData.cColor.sdContrast.fValue != m_MediaData.cColor.sdContrast.fDefault ||
                m_MediaData.cColor.cbVideoColor.bEnabled != m_MediaData.cColor.cbVideoColor.bDefault)
            {
                btnMediaColorEnhancementRestore.IsEnabled = true;
            }
        }

        public void CheckboxMediaCEProcAmpUnChecked()
        {
            iCurrentTab = 0;
            if (IsInternalUpdate == false)
            {
                AnimateApply();
                m_MediaData.cColor.cbVideoColor.bEnabled = false;
                SetMediaData();                
                Profile.UpdateDirtyBitForMediaProfiles(true);
                if (bShowLivePreviewWindow)
                {
                    UpdateLivePreviewWindow();
                }
                UpdateColorDefaultControl();
            }
        }

        public void CheckboxMediaCEProcAmpChecked()
        {
            ColorProcAmpGrayout(false);

            if (IsInternalUpdate == false)
            {
                m_MediaData.cColor.cbVideoColor.bEnabled = true;
                SetMediaData();
                Profile.UpdateDirtyBitForMediaProfiles(true);
                if (bShowLivePreviewWindow)
                {
                    UpdateLivePreviewWindow();
                }
            }
            UpdateColorDefaultControl();
        }
        /// <summary>
        /// Sets every colour value and the override flag to its default, sends them, selects the
        /// default profile radio button and reloads the controls. The checkbox is set to its
        /// default state last.
        /// </summary>
        private void serviceColorRestoreDefault()
        {
            iCurrentTab = 0;
            m_MediaData.cColor.cbVideoColor.bEnabled = m_MediaData.cColor.cbVideoColor.bDefault;
            m_MediaData.cColor.sdHue.fValue = m_MediaData.cColor.sdHue.fDefault;
            m_MediaData.cColor.sdBrightness.fValue = m_MediaData.cColor.sdBrightness.fDefault;
            m_MediaData.cColor.sdSaturation.fValue = m_MediaData.cColor.sdSaturation.fDefault;
            m_MediaData.cColor.sdContrast.fValue = m_MediaData.cColor.sdContrast.fDefault;
            SetMediaData();

            radioButtonDefaultProfile.IsChecked = true;

            PopulateProcAmp();
            if (bShowLivePreviewWindow)
            {
                UpdateLivePreviewWindow();
            }
            cbMediaCEProcAmpOptions.IsChecked = m_MediaData.cColor.cbVideoColor.bDefault;
            UpdateColorDefaultControl();
        }

        #endregion Reset and Multi-selection helper functions

        #region Respond to Driver Change
        /// <summary>
        /// After a 200 ms pause, closes the home window with the deliberate-close flag set, so that
        /// only this page stays open.
        /// </summary>
        private void OnContentRendered(object sender, EventArgs e)
        {
            System.Threading.Thread.Sleep(200);         
            App.homeWindow.isClosedProgramatically = true;
            App.homeWindow.Close();
        }

        private void MediaSettingsClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only a user close reverts unapplied changes, stops the preview thread and, in Metro
            // mode, sends Ctrl+Esc. A close marked as deliberate on the home window skips all of
            // these steps.
            if (App.homeWindow.isClosedProgramatically == false)
            {
                Profile.DetectMediaProfileChangesDuringAppClose();
                OnCancel();
                AbortMediaLivePreviewThread();
                System.Threading.Thread.Sleep(200);
                if (App.args != null && App.args.Length > 0 && App.args[0].Equals("Metro"))
                    System.Windows.Forms.SendKeys.SendWait("^{ESC}");
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // Display-change messages are passed to the home window's device check, which may
                // shut the application down.
                case 0x7E:
                    if (App.homeWindow != null)
                    {                        
                        App.homeWindow.OnDriverChange();
                    }
                    break;
            }
            return IntPtr.Zero;
        }

        private void MediaPageLoaded(object sender, RoutedEventArgs e)
        {
            HwndSource source = PresentationSource.FromVisual((Visual)sender) as HwndSource;
            if (source != null)
            {
                source.AddHook(new HwndSourceHook(WndProc));
            }
        }

        #endregion Respond to Driver Change

        private void ButtonPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking the arrow keys as handled in the preview phase stops them from reaching the
            // button, so they neither act on it nor move focus.
            if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down)
            {
                e.Handled = true;
            }
        }
    }
}
