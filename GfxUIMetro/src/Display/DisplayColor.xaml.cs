/*
 * Provides a per-display colour panel whose brightness, contrast and gamma sliders edit one CColor
 * for the device, either for all three channels together or for red, green or blue alone. The
 * constructor reads the device's current colour, sets the slider ranges, picks All or Red mode
 * depending on whether the channels already match, and takes two snapshots. Each slider or button
 * edit writes into instanceColor, raises IsServiceReq to 2 on both instanceColor and colorData,
 * and then assigns DisplayInstance on the settings object. ServiceDisplaySettings, reached through
 * the StatesChanged handler, applies the colour to the device and clears the flags. The parent's
 * bInternalUpdate flag separates slider moves made from code from moves made by the user, so that
 * only user moves start the apply animation from within a slider handler.
 */
#region Namespaces
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Globalization;

using static GfxUIMetro.Display.ColorUtils;
using ServiceLibrary;
using GfxUIEL;

#endregion

namespace GfxUIMetro.Display
{
    /// <summary>
    /// Interaction logic for DisplayColor.xaml
    /// </summary>
    public partial class DisplayColor : System.Windows.Controls.UserControl
    {
        #region variables
        /// <summary>
        /// Same object as dspSettings.colorData; it is taken in the constructor and taken again at
        /// the start of each ServiceDisplaySettings call.
        /// </summary>
        private ColorUtils.CColorData colorData;
        /// <summary>
        /// Settings object whose StatesChanged event this control handles; assigning its
        /// DisplayInstance is the last step of every edit made here.
        /// </summary>
        private ColorUtils.DisplaySettings dspSettings;
        /// <summary>
        /// Read-only access to the settings object; there is no setter, so it stays the one built
        /// in the constructor.
        /// </summary>
        public ColorUtils.DisplaySettings DspSettings
        {
            get { return dspSettings; }
        }
        /// <summary>
        /// The working colour for the device. For each property, I32CurrentValues holds red at
        /// index 0, green at 1 and blue at 2. Gamma is stored scaled by 100, so a gamma of 2.2 is
        /// held as 220. Cancel and Revert replace this object with a clone.
        /// </summary>
        private ColorUtils.CColor instanceColor = null;
        public FeatureUserControl ColorUserControl;
        /// <summary>
        /// Which channel the sliders edit. Red, Green and Blue are one above their I32CurrentValues
        /// index, and All writes indices 0 to 2 together. NumColors is only a count, used as the
        /// loop bound over colorData.colors.
        /// </summary>
        public enum EnumUIColorIndex
        {
            All = 0,
            Red = 1,
            Green = 2,
            Blue = 3,
            NumColors = 4,
        }
        public ServiceLibrary.CDevice device;
        /// <summary>
        /// Current EnumUIColorIndex as an int. Each colour button handler sets it first, because
        /// the slider handlers use it to decide which channel a new slider value is written to.
        /// </summary>
        private int SelectedIndex = 0;
        private MonitorModeList mmlParent = null;
        /// <summary>
        /// mcipParent.parent.parent holds the shared bInternalUpdate flag and the AnimateApply
        /// method that every slider and button handler here uses.
        /// </summary>
        public MonitorControlsInPanel mcipParent = null;
        /// <summary>
        /// Snapshot that Cancel restores; it is taken in the constructor and again in BackUpValues.
        /// </summary>
        private ColorUtils.CColor backupInstanceColor;
        /// <summary>
        /// Second snapshot, taken at the same moments and returned by GetBackedupColor; Revert
        /// accepts any CColor to restore.
        /// </summary>
        public ColorUtils.CColor backupAppliedInstanceColor;
        #endregion

        #region constructors
        /// <summary>
        /// The order of steps matters. The colour object must be filled before
        /// SetSliderMinMaxValues and LoadRedOrAllColorValues read it, and the backups are cloned
        /// only after that. monitorControlsInPanel and its parent chain must already exist, because
        /// selecting the initial channel touches mcipParent.parent.parent.
        /// </summary>
        public DisplayColor(MonitorModeList monitorModeList, ServiceLibrary.CDevice device, MonitorControlsInPanel monitorControlsInPanel)
        {
            InitializeComponent();

            this.device = device;
            this.mmlParent = monitorModeList;
            this.mcipParent = monitorControlsInPanel;
            this.dspSettings = new ColorUtils.DisplaySettings();
            this.colorData = this.dspSettings.colorData;
            // StatesChanged is this control's only route into ServiceDisplaySettings, via
            // CallServiceLayer.
            this.dspSettings.StatesChanged += new ColorUtils.DisplaySettings.StateChangedDelegate(StatesChanged);

            ColorUserControl = new FeatureUserControl(this, this.mmlParent);
            // Strings are loaded before the colour is read, so any control whose resource text is
            // empty is collapsed from the start.
            LoadCurrentStrings();

            this.instanceColor = new ColorUtils.CColor();
            this.instanceColor.device = device;
            // Must run before SetSliderMinMaxValues, which reads the ranges this object holds.
            this.instanceColor.FillColorInfo();
            SetSliderMinMaxValues();

            LoadRedOrAllColorValues();

            // Clone() is cast with as, so a backup would be null if Clone returned something other
            // than a CColor.
            backupInstanceColor = instanceColor.Clone() as ColorUtils.CColor;
            backupAppliedInstanceColor = instanceColor.Clone() as ColorUtils.CColor;

            UpdateUILayout();
        }
        #endregion

        #region private functions
        /// <summary>
        /// Gamma bounds are divided by 100 because the slider shows gamma as a decimal; for
        /// example, stored bounds of 30 and 300 become 0.30 and 3.00. Brightness and contrast use
        /// their stored integers directly. If any property is missing, the sliders keep whatever
        /// ranges they already had.
        /// </summary>
        private void SetSliderMinMaxValues()
        {
            if (this.instanceColor != null && this.instanceColor.Gamma != null && this.instanceColor.Brightness != null && this.instanceColor.Contrast != null)
            {
                this.sliderDisplayGamma.Minimum = this.instanceColor.Gamma.I32MinValue / 100f;
                this.sliderDisplayGamma.Maximum = this.instanceColor.Gamma.I32MaxValue / 100f;
                this.sliderDisplayBrightness.Minimum = this.instanceColor.Brightness.I32MinValue;
                this.sliderDisplayBrightness.Maximum = this.instanceColor.Brightness.I32MaxValue;
                this.sliderDisplayContrast.Minimum = this.instanceColor.Contrast.I32MinValue;
                this.sliderDisplayContrast.Maximum = this.instanceColor.Contrast.I32MaxValue;
            }
        }

        /// <summary>
        /// Landscape arrangement: the range group fills rows 1 to 6 across columns 0 to 5, the
        /// colour selection and the restore button share row 0, and the preview group takes columns
        /// 6 to 8 over all seven rows. These spans need a grid of at least nine columns and seven
        /// rows.
        /// </summary>
        public void LandscapeLayout()
        {
            row1.Height = new GridLength(1.3, GridUnitType.Star);

            gBColorRange.SetValue(Grid.RowProperty, 1);
            gBColorRange.SetValue(Grid.RowSpanProperty, 6);
            gBColorRange.SetValue(Grid.ColumnProperty, 0);
            gBColorRange.SetValue(Grid.ColumnSpanProperty, 6);

            gridRestoreDefaults.SetValue(Grid.RowProperty, 0);
            gridRestoreDefaults.SetValue(Grid.RowSpanProperty, 1);
            gridRestoreDefaults.SetValue(Grid.ColumnProperty, 4);
            gridRestoreDefaults.SetValue(Grid.ColumnSpanProperty, 2);

            gridColorSelection.SetValue(Grid.RowProperty, 0);
            gridColorSelection.SetValue(Grid.RowSpanProperty, 1);
            gridColorSelection.SetValue(Grid.ColumnProperty, 0);
            gridColorSelection.SetValue(Grid.ColumnSpanProperty, 4);

            gbPreviewImages.SetValue(Grid.RowProperty, 0);
            gbPreviewImages.SetValue(Grid.RowSpanProperty, 7);
            gbPreviewImages.SetValue(Grid.ColumnProperty, 6);
            gbPreviewImages.SetValue(Grid.ColumnSpanProperty, 3);
        }

        /// <summary>
        /// Portrait arrangement stacks the groups instead. Selection and restore share row 0, the
        /// range group spans rows 1 to 3 at the full nine-column width, and the preview sits below
        /// it in rows 4 to 7, columns 1 to 7.
        /// </summary>
        public void PortraitLayout()
        {
            row1.Height = new GridLength(1, GridUnitType.Star);

            gBColorRange.SetValue(Grid.RowProperty, 1);
            gBColorRange.SetValue(Grid.RowSpanProperty, 3);
            gBColorRange.SetValue(Grid.ColumnProperty, 0);
            gBColorRange.SetValue(Grid.ColumnSpanProperty, 9);

            gridRestoreDefaults.SetValue(Grid.RowProperty, 0);
            gridRestoreDefaults.SetValue(Grid.RowSpanProperty, 1);
            gridRestoreDefaults.SetValue(Grid.ColumnProperty, 6);
            gridRestoreDefaults.SetValue(Grid.ColumnSpanProperty, 3);

            gridColorSelection.SetValue(Grid.RowProperty, 0);
            gridColorSelection.SetValue(Grid.RowSpanProperty, 1);
            gridColorSelection.SetValue(Grid.ColumnProperty, 0);
            gridColorSelection.SetValue(Grid.ColumnSpanProperty, 6);

            gbPreviewImages.SetValue(Grid.RowProperty, 4);
            gbPreviewImages.SetValue(Grid.RowSpanProperty, 4);
            gbPreviewImages.SetValue(Grid.ColumnProperty, 1);
            gbPreviewImages.SetValue(Grid.ColumnSpanProperty, 7);
        }

        /// <summary>
        /// Hides the channel selector when its label text is empty or the colour reports no gamma
        /// support, and asks the mode list to collapse its arrows as well. It relies on
        /// LoadCurrentStrings and the constructor having filled lblColor and instanceColor.
        /// </summary>
        public void DisableColorIfNotSupported()
        {
            if (lblColor.Content.Equals(string.Empty) || this.instanceColor.bGammaSupport == false)
            {
                this.lblColor.Visibility = System.Windows.Visibility.Collapsed;
                this.gbColorAll.Visibility = System.Windows.Visibility.Collapsed;
                this.mmlParent.CollapseArrows();
            }
        }

        /// <summary>
        /// Each control whose resource text comes back empty is collapsed rather than shown blank.
        /// lblColor is not collapsed here; DisableColorIfNotSupported handles it.
        /// </summary>
        public void LoadCurrentStrings()
        {
            lblColor.Content = ServiceLibrary.Utils.LoadResource("ColorSelect");
            btnColorRestoreDefaults.Content = ServiceLibrary.Utils.LoadResource("ColorRestoreDefaults");
            if (btnColorRestoreDefaults.Content.Equals(string.Empty))
            {
                btnColorRestoreDefaults.Visibility = Visibility.Collapsed;
            }
            lblColorBrightness.Content = ServiceLibrary.Utils.LoadResource("ColorBrightness");
            if (lblColorBrightness.Content.Equals(string.Empty))
            {
                lblColorBrightness.Visibility = Visibility.Collapsed;
            }
            lblColorContrast.Content = ServiceLibrary.Utils.LoadResource("ColorContrast");
            if (lblColorContrast.Content.Equals(string.Empty))
            {
                lblColorContrast.Visibility = Visibility.Collapsed;
            }
            lblColorGamma.Content = ServiceLibrary.Utils.LoadResource("ColorGamma");
            if (lblColorGamma.Content.Equals(string.Empty))
            {
                lblColorGamma.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Picks the channel mode. If gamma, brightness and contrast each have equal red, green and
        /// blue values, the panel opens in All mode; otherwise it opens in Red mode. For example,
        /// brightness 50/50/50 with contrast 40/45/40 opens on Red. The handlers are called
        /// directly with a null sender and null event args, which they do not read.
        /// </summary>
        public void LoadRedOrAllColorValues()
        {
            object sender = null; RoutedEventArgs e = null;
            if (this.instanceColor != null && this.instanceColor.Gamma != null && this.instanceColor.Brightness != null && this.instanceColor.Contrast != null)
            {
                if (this.instanceColor.Gamma.IsAllColorChannelsValueSame() &&
                    this.instanceColor.Brightness.IsAllColorChannelsValueSame() &&
                    this.instanceColor.Contrast.IsAllColorChannelsValueSame())
                {
                    BtnWhiteClick(sender, e);
                }
                else
                {
                    BtnRedClick(sender, e);
                }
            }
        }
        #endregion

        #region UI Event Handlers
        #region display settings services
        #region Service Layer
        /// <summary>
        /// Copies the argument to a local so it can be passed by ref to CallServiceLayer.
        /// </summary>
        public void StatesChanged(Object aService)
        {
            object service = aService;
            CallServiceLayer(ref service);
        }

        /// <summary>
        /// Only DisplaySettings instances are passed on to ServiceDisplaySettings; any other object
        /// is returned untouched.
        /// </summary>
        public Object CallServiceLayer(ref Object aService)
        {
            if (aService is ColorUtils.DisplaySettings)
                ServiceDisplaySettings(ref aService);
            return aService;
        }

        /// <summary>
        /// Acts on colorData.IsServiceReq. A value of 2 applies instanceColor to the device, 1
        /// refreshes every colour entry that has a device with a nonzero ID, and any other value
        /// does nothing. The flag is cleared at the end in every case, so each request is serviced
        /// once.
        /// </summary>
        public void ServiceDisplaySettings(ref Object dispSettings)
        {
            this.colorData = this.dspSettings.colorData;
            ushort i = 0;

            // Forcing the All entry's flag to 2 ensures that the loop below applies the colour at
            // least once for every level-2 request. colors needs at least NumColors (4) entries
            // for the loops here.
            colorData.colors[0].IsServiceReq = 2; //set only all colors

            if (2 == colorData.IsServiceReq)
            {
                i = 0;
                for (; i < (ushort)EnumUIColorIndex.NumColors; i++)
                {
                    // Every entry flagged 2 calls SetColor on the same instanceColor, so when
                    // several entries are flagged the colour is applied more than once.
                    if (colorData.colors[i].IsServiceReq == 2)
                    {
                        this.instanceColor.SetColor(device);
                        this.instanceColor.GetGammaRamp(); //This is because, in case of mirage driver, gamma ramp will have changed as a result of setting color
                        // Clears the working colour's own request flag after the apply.
                        this.instanceColor.IsServiceReq = 0;
                    }
                }
            }
            else if (1 == colorData.IsServiceReq)
            {
                i = 0;
                for (; i < (ushort)EnumUIColorIndex.NumColors; i++)
                {
                    if (colorData.colors[i].device != null && colorData.colors[i].device.U32DeviceID != 0)
                    {
                        colorData.colors[i].FillColorInfo();
                    }
                }
            }
            colorData.IsServiceReq = 0;
        }
        #endregion
        #endregion

        #region Slider
        /// <summary>
        /// Writes the slider value, truncated to an int, into the channel chosen by SelectedIndex,
        /// then requests an apply. When bInternalUpdate is false the move came from the user, so
        /// the parent's apply animation starts; when it is true the slider is being set from code.
        /// EnableOrDisableRestoreDefaults runs last and decides the button's final state.
        /// </summary>
        private void SliderDisplayBrightnessValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.instanceColor != null && this.instanceColor.Brightness != null)
            {
                DisplayColor.EnumUIColorIndex colorIndex = (DisplayColor.EnumUIColorIndex)SelectedIndex;
                if (this.mcipParent.parent.parent.bInternalUpdate == false)
                {
                    this.mcipParent.parent.parent.AnimateApply();
                    this.btnColorRestoreDefaults.IsEnabled = true;
                }
                else
                {
                    this.btnColorRestoreDefaults.IsEnabled = false;
                }
                switch (colorIndex)
                {
                    case EnumUIColorIndex.All:
                        {
                            // All mode keeps the three channels identical; for example, a slider
                            // value of 60.7 stores 60 in each.
                            this.instanceColor.Brightness.I32CurrentValues[0] = this.instanceColor.Brightness.I32CurrentValues[1] = this.instanceColor.Brightness.I32CurrentValues[2] = (int)sliderDisplayBrightness.Value;
                            break;
                        }
                    case EnumUIColorIndex.Red:
                        {
                            this.instanceColor.Brightness.I32CurrentValues[0] = (int)sliderDisplayBrightness.Value;
                            break;
                        }
                    case EnumUIColorIndex.Green:
                        {
                            this.instanceColor.Brightness.I32CurrentValues[1] = (int)sliderDisplayBrightness.Value;
                            break;
                        }
                    case EnumUIColorIndex.Blue:
                        {
                            this.instanceColor.Brightness.I32CurrentValues[2] = (int)sliderDisplayBrightness.Value;
                            break;
                        }
                }
                // The flags are raised before DisplayInstance is assigned, because
                // ServiceDisplaySettings reads colorData.IsServiceReq to decide what to do.
                this.instanceColor.IsServiceReq = 2;
                this.colorData.IsServiceReq = 2;
                this.dspSettings.DisplayInstance = this.dspSettings;
                EnableOrDisableRestoreDefaults();
            }
            // Gives the slider that raised the event keyboard focus, so the arrow keys keep
            // adjusting it.
            Keyboard.Focus(sender as Slider);
        }

        /// <summary>
        /// Same flow as the brightness handler, applied to Contrast.
        /// </summary>
        private void SliderDisplayContrastValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.instanceColor != null && this.instanceColor.Contrast != null)
            {
                DisplayColor.EnumUIColorIndex colorIndex = (DisplayColor.EnumUIColorIndex)SelectedIndex;
                if (this.mcipParent.parent.parent.bInternalUpdate == false)
                {
                    this.mcipParent.parent.parent.AnimateApply();
                    this.btnColorRestoreDefaults.IsEnabled = true;
                }
                else
                {
                    this.btnColorRestoreDefaults.IsEnabled = false;
                }
                switch (colorIndex)
                {
                    case EnumUIColorIndex.All:
                        {
                            this.instanceColor.Contrast.I32CurrentValues[0] = this.instanceColor.Contrast.I32CurrentValues[1] = this.instanceColor.Contrast.I32CurrentValues[2] = (int)sliderDisplayContrast.Value;
                            break;
                        }
                    case EnumUIColorIndex.Red:
                        {
                            this.instanceColor.Contrast.I32CurrentValues[0] = (int)sliderDisplayContrast.Value;
                            break;
                        }
                    case EnumUIColorIndex.Green:
                        {
                            this.instanceColor.Contrast.I32CurrentValues[1] = (int)sliderDisplayContrast.Value;
                            break;
                        }
                    case EnumUIColorIndex.Blue:
                        {
                            this.instanceColor.Contrast.I32CurrentValues[2] = (int)sliderDisplayContrast.Value;
                            break;
                        }
                }
                this.instanceColor.IsServiceReq = 2;
                this.colorData.IsServiceReq = 2;
                this.dspSettings.DisplayInstance = this.dspSettings;
                EnableOrDisableRestoreDefaults();
            }
            Keyboard.Focus(sender as Slider);
        }

        /// <summary>
        /// Enables the button unless gamma, brightness and contrast all report default values. Its
        /// result overrides whatever the slider handlers set just before.
        /// </summary>
        private void EnableOrDisableRestoreDefaults()
        {
            btnColorRestoreDefaults.IsEnabled = true;
            if (this.instanceColor != null && this.instanceColor.Gamma != null && this.instanceColor.Brightness != null && this.instanceColor.Contrast != null)
            {
                if (this.instanceColor.Gamma.IsSetToDefault() && this.instanceColor.Brightness.IsSetToDefault() && this.instanceColor.Contrast.IsSetToDefault())
                {
                    btnColorRestoreDefaults.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Same flow as brightness, except that the slider shows gamma as a decimal. The value is
        /// multiplied by 100 before the int cast, so 2.2 is stored as 220. The label shows it with
        /// two decimals in the current culture, for example "2.20" or "2,20".
        /// </summary>
        private void SliderDisplayGammaValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.instanceColor != null && this.instanceColor.Gamma != null)
            {
                DisplayColor.EnumUIColorIndex colorIndex = (DisplayColor.EnumUIColorIndex)SelectedIndex;
                if (this.mcipParent.parent.parent.bInternalUpdate == false)
                {
                    this.mcipParent.parent.parent.AnimateApply();
                    this.btnColorRestoreDefaults.IsEnabled = true;
                }
                else
                {
                    this.btnColorRestoreDefaults.IsEnabled = false;
                }
                switch (colorIndex)
                {
                    case EnumUIColorIndex.All:
                        {
                            this.instanceColor.Gamma.I32CurrentValues[0] = this.instanceColor.Gamma.I32CurrentValues[1] = this.instanceColor.Gamma.I32CurrentValues[2] = (int)(sliderDisplayGamma.Value * 100);
                            this.textboxDisplayGammaValue.Content = sliderDisplayGamma.Value.ToString("n2", CultureInfo.CurrentCulture);
                            break;
                        }
                    case EnumUIColorIndex.Red:
                        {

                            this.instanceColor.Gamma.I32CurrentValues[0] = (int)(sliderDisplayGamma.Value * 100);
                            this.textboxDisplayGammaValue.Content = sliderDisplayGamma.Value.ToString("n2", CultureInfo.CurrentCulture);
                            break;
                        }
                    case EnumUIColorIndex.Green:
                        {
                            this.instanceColor.Gamma.I32CurrentValues[1] = (int)(sliderDisplayGamma.Value * 100);
                            this.textboxDisplayGammaValue.Content = sliderDisplayGamma.Value.ToString("n2", CultureInfo.CurrentCulture);
                            break;
                        }
                    case EnumUIColorIndex.Blue:
                        {
                            this.instanceColor.Gamma.I32CurrentValues[2] = (int)(sliderDisplayGamma.Value * 100);
                            this.textboxDisplayGammaValue.Content = sliderDisplayGamma.Value.ToString("n2", CultureInfo.CurrentCulture);
                            break;
                        }
                }
                this.instanceColor.IsServiceReq = 2;
                this.colorData.IsServiceReq = 2;
                this.dspSettings.DisplayInstance = this.dspSettings;
                EnableOrDisableRestoreDefaults();
            }
            Keyboard.Focus(sender as Slider);
        }
        #endregion
        #endregion

        #region RadioButton


        /// <summary>
        /// Writes each property's default into all three channels and requests an apply. It then
        /// moves the sliders to match while bInternalUpdate is set, so their handlers do not start
        /// the animation. Those handlers still write each slider value into the channel picked by
        /// SelectedIndex, and that value is the same default. AnimateApply is then called once,
        /// after the flag is cleared.
        /// </summary>
        private void BtnColorRestoreDefaultsClick(object sender, RoutedEventArgs e)
        {
            if (this.instanceColor != null && this.instanceColor.Gamma != null && this.instanceColor.Brightness != null && this.instanceColor.Contrast != null)
            {
                this.instanceColor.Gamma.I32CurrentValues[0] = this.instanceColor.Gamma.I32CurrentValues[1] = this.instanceColor.Gamma.I32CurrentValues[2] = this.instanceColor.Gamma.I32DefaultValue;
                this.instanceColor.Brightness.I32CurrentValues[0] = this.instanceColor.Brightness.I32CurrentValues[1] = this.instanceColor.Brightness.I32CurrentValues[2] = this.instanceColor.Brightness.I32DefaultValue;
                this.instanceColor.Contrast.I32CurrentValues[0] = this.instanceColor.Contrast.I32CurrentValues[1] = this.instanceColor.Contrast.I32CurrentValues[2] = this.instanceColor.Contrast.I32DefaultValue;
                this.instanceColor.IsServiceReq = 2;

                this.colorData.IsServiceReq = 2;
                this.dspSettings.DisplayInstance = this.dspSettings;
                this.mcipParent.parent.parent.bInternalUpdate = true;
                this.sliderDisplayGamma.Value = instanceColor.Gamma.I32DefaultValue / 100f;
                this.textboxDisplayGammaValue.Content = sliderDisplayGamma.Value.ToString("n2", CultureInfo.CurrentCulture);
                this.sliderDisplayBrightness.Value = instanceColor.Brightness.I32DefaultValue;
                this.sliderDisplayContrast.Value = instanceColor.Contrast.I32DefaultValue;
                this.btnColorRestoreDefaults.IsEnabled = false;
                this.RGBImage.IsChecked = true;
            }
            // Cleared on every path, so later slider moves are treated as user input again.
            this.mcipParent.parent.parent.bInternalUpdate = false;
            this.mcipParent.parent.parent.AnimateApply();
        }

        /// <summary>
        /// Switches to All mode. If the channels differ in any property, the red values are copied
        /// to green and blue for all three properties, so red 60, green 40, blue 45 becomes
        /// 60/60/60. The result is shown on the sliders and applied, and the animation starts
        /// because the stored colour changed. If the channels already match, the sliders are only
        /// loaded from channel 0.
        /// </summary>
        private void BtnWhiteClick(object sender, RoutedEventArgs e)
        {
            SelectedIndex = (int)EnumUIColorIndex.All;
            this.RGBImage.IsChecked = true;
            if (this.instanceColor != null && this.instanceColor.Gamma != null && this.instanceColor.Brightness != null && this.instanceColor.Contrast != null)
            {
                // Set before the sliders move, so their ValueChanged handlers treat these moves as
                // coming from code.
                this.mcipParent.parent.parent.bInternalUpdate = true;

                if (this.instanceColor.Gamma.IsAllColorChannelsValueSame() == false ||
                    this.instanceColor.Brightness.IsAllColorChannelsValueSame() == false ||
                    this.instanceColor.Contrast.IsAllColorChannelsValueSame() == false)
                {
                    //set the current red value to green and blue
                    this.instanceColor.Brightness.I32CurrentValues[1] = this.instanceColor.Brightness.I32CurrentValues[2] = this.instanceColor.Brightness.I32CurrentValues[0];
                    this.instanceColor.Contrast.I32CurrentValues[1] = this.instanceColor.Contrast.I32CurrentValues[2] = this.instanceColor.Contrast.I32CurrentValues[0];
                    this.instanceColor.Gamma.I32CurrentValues[1] = this.instanceColor.Gamma.I32CurrentValues[2] = this.instanceColor.Gamma.I32CurrentValues[0];

                    UpdateSliderValuesAndDisplayColor(true);

                    this.mcipParent.parent.parent.AnimateApply();
                }
                else
                {
                    UpdateSliderValuesAndDisplayColor(false);
                }
            }
            this.mcipParent.parent.parent.bInternalUpdate = false;
        }

        /// <summary>
        /// Loads the sliders from channel 0, which in All mode equals the other channels; gamma is
        /// divided by 100 for display. With setColor true it also requests an apply, for the case
        /// where the channel values were just changed.
        /// </summary>
        private void UpdateSliderValuesAndDisplayColor(bool setColor)
        {
            this.sliderDisplayBrightness.Value = instanceColor.Brightness.I32CurrentValues[0];
            this.sliderDisplayContrast.Value = instanceColor.Contrast.I32CurrentValues[0];
            this.sliderDisplayGamma.Value = instanceColor.Gamma.I32CurrentValues[0] / 100f;

            if (setColor == true)
            {
                this.instanceColor.IsServiceReq = 2;
                this.colorData.IsServiceReq = 2;
                this.dspSettings.DisplayInstance = this.dspSettings;
            }
        }

        /// <summary>
        /// Switches the sliders to the red channel. SelectedIndex is set before the sliders move,
        /// so the ValueChanged handlers write each value back into red, where it came from. Setting
        /// it afterwards would copy the red values into the previously selected channel.
        /// </summary>
        private void BtnRedClick(object sender, RoutedEventArgs e)
        {
            SelectedIndex = (int)EnumUIColorIndex.Red;
            this.redImage.IsChecked = true;
            if (this.instanceColor != null && this.instanceColor.Gamma != null && this.instanceColor.Brightness != null && this.instanceColor.Contrast != null)
            {
                this.mcipParent.parent.parent.bInternalUpdate = true;
                this.sliderDisplayGamma.Value = instanceColor.Gamma.I32CurrentValues[0] / 100f;
                this.sliderDisplayBrightness.Value = instanceColor.Brightness.I32CurrentValues[0];
                this.sliderDisplayContrast.Value = instanceColor.Contrast.I32CurrentValues[0];
            }
            this.mcipParent.parent.parent.bInternalUpdate = false;
        }

        /// <summary>
        /// Same as BtnRedClick, for the green channel at index 1.
        /// </summary>
        private void BtnGreenClick(object sender, RoutedEventArgs e)
        {
            SelectedIndex = (int)EnumUIColorIndex.Green;
            this.greenImage.IsChecked = true;
            if (this.instanceColor != null && this.instanceColor.Gamma != null && this.instanceColor.Brightness != null && this.instanceColor.Contrast != null)
            {
                this.mcipParent.parent.parent.bInternalUpdate = true;
                this.sliderDisplayGamma.Value = instanceColor.Gamma.I32CurrentValues[1] / 100f;
                this.sliderDisplayBrightness.Value = instanceColor.Brightness.I32CurrentValues[1];
                this.sliderDisplayContrast.Value = instanceColor.Contrast.I32CurrentValues[1];
            }
            this.mcipParent.parent.parent.bInternalUpdate = false;
        }

        /// <summary>
        /// Same as BtnRedClick, for the blue channel at index 2.
        /// </summary>
        private void BtnBlueClick(object sender, RoutedEventArgs e)
        {
            SelectedIndex = (int)EnumUIColorIndex.Blue;
            this.blueImage.IsChecked = true;
            if (this.instanceColor != null && this.instanceColor.Gamma != null && this.instanceColor.Brightness != null && this.instanceColor.Contrast != null)
            {
                this.mcipParent.parent.parent.bInternalUpdate = true;
                this.sliderDisplayGamma.Value = instanceColor.Gamma.I32CurrentValues[2] / 100f;
                this.sliderDisplayBrightness.Value = instanceColor.Brightness.I32CurrentValues[2];
                this.sliderDisplayContrast.Value = instanceColor.Contrast.I32CurrentValues[2];
            }
            this.mcipParent.parent.parent.bInternalUpdate = false;
        }
        #endregion
        #region UI Layout
        /// <summary>
        /// Applies the arrangement that matches MainWindow.UILayout; any other value leaves the
        /// current arrangement in place.
        /// </summary>
        public void UpdateUILayout()
        {
            if (MainWindow.UILayout == Utils.Layout.Landscape)
            {
                LandscapeLayout();
            }
            if (MainWindow.UILayout == Utils.Layout.Portrait)
            {
                PortraitLayout();
            }
        }
        #endregion

        /// <summary>
        /// Restores the snapshot from the constructor or from the last BackUpValues call and
        /// requests an apply. It then refreshes the restore button and reselects All or Red mode
        /// from the restored values.
        /// </summary>
        public void Cancel()
        {
            this.instanceColor = backupInstanceColor.Clone() as ColorUtils.CColor;
            if (this.instanceColor != null)
            {
                this.instanceColor.IsServiceReq = 2;
            }
            this.colorData.IsServiceReq = 2;
            this.dspSettings.DisplayInstance = this.dspSettings;
            EnableOrDisableRestoreDefaults();
            LoadRedOrAllColorValues();
        }

        /// <summary>
        /// Same steps as Cancel, but restores a colour supplied by the caller, such as the one from
        /// GetBackedupColor.
        /// </summary>
        public void Revert(ColorUtils.CColor backedcolor)
        {
            this.instanceColor = backedcolor.Clone() as ColorUtils.CColor;
            if (this.instanceColor != null)
            {
                this.instanceColor.IsServiceReq = 2;
            }
            this.colorData.IsServiceReq = 2;
            this.dspSettings.DisplayInstance = this.dspSettings;
            EnableOrDisableRestoreDefaults();
            LoadRedOrAllColorValues();
        }

        /// <summary>
        /// Takes both snapshots from the current colour; Cancel and GetBackedupColor return these
        /// values from then on.
        /// </summary>
        public void BackUpValues()
        {
            this.backupInstanceColor = this.instanceColor.Clone() as ColorUtils.CColor;
            this.backupAppliedInstanceColor = this.instanceColor.Clone() as ColorUtils.CColor;
        }

        public ColorUtils.CColor GetBackedupColor()
        {
            return this.backupAppliedInstanceColor;
        }
        /// <summary>
        /// Marks the arrow keys handled in the preview phase, so they never reach the restore
        /// button or the keyboard navigation that would move focus away from it.
        /// </summary>
        private void BtnColorRestoreDefaultsPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down)
            {
                e.Handled = true;
            }
        }
    }
}
