/*
 * Drives the media colour profile selector: radio buttons for the built-in profiles and for
 * current settings, plus a combo box that lists every profile, with save, rename and delete
 * actions. Each service request goes through the shared Builder of wndParent.m_gfxFunc: a method
 * fills profilesList or profilesData, sets IsServiceReq to 1 for a get or 2 for a set, assigns the
 * object to its own instance property, and reads results back from the same object. Names appear
 * in two forms, the raw names in the service lists and their localized resource texts. The
 * IsInternalUpdate flag marks selection changes made by this code, so the selection handlers skip
 * reloading profile data. InitMediaProfiles must run first to set wndParent and hook the selector
 * events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GfxUIMetro.Media.Resources.UserControls;
using ServiceLibrary;

namespace GfxUIMetro.Media
{

    public class MediaProfile
    {
        /// <summary>
        /// Set by InitMediaProfiles; many methods dereference it without a null check, so they need
        /// that call first.
        /// </summary>
        public MainWindow wndParent;
        /// <summary>
        /// Name of the last non-preset profile picked through the radio buttons; InitMediaProfiles
        /// writes the current settings into it and reselects it, and picking a preset sets it back
        /// to null.
        /// </summary>
        private string LastSelectedMediaProfileName;
        private Boolean _isInternalUpdate;

        /// <summary>
        /// True while this class changes selections itself; RadioButtonSelectionChanged and
        /// ComboProfileSelectorSelectionChanged then skip reloading profile data.
        /// </summary>
        public Boolean IsInternalUpdate
        {
            get { return _isInternalUpdate; }
            set { _isInternalUpdate = value; }
        }

        public void InitMediaProfiles(MainWindow mediaWindow)
        {
            // Raised for the whole setup so the radio and combo changes below do not load profile
            // data; it is cleared at the end even when the selector is hidden.
            IsInternalUpdate = true;
            wndParent = mediaWindow;
            // Handlers are attached and the lists are loaded only when the selector is visible; a
            // hidden selector leaves the combo empty and unhooked.
            if (wndParent.profileSelector.Visibility == Visibility.Visible)
            {
                wndParent.mediaProfilesSelector.comboProfileSelector.SelectionChanged += ComboProfileSelectorSelectionChanged;
                wndParent.mediaProfilesSelector.buttonSaveProfile.Click += ButtonSaveProfileClicked;
                wndParent.mediaProfilesSelector.menuItemRenameProfile.Click += MenuItemRenameProfileClicked;
                wndParent.mediaProfilesSelector.menuItemDeleteProfile.Click += MenuItemDeleteProfileClicked;
                // Fills the combo and reveals the radio buttons for the system profiles that the
                // service returns.
                UpdateMediaProfilesCombo();
                wndParent.radioButtonCurrentSettings.IsChecked = true;
                // A remembered profile first gets the current settings written into it and is then
                // selected again.
                if (LastSelectedMediaProfileName != null) {
                    SaveMediaProfileData(LastSelectedMediaProfileName);
                    SelectProfile(LastSelectedMediaProfileName);
                }
                else {
                    wndParent.radioButtonCurrentSettings.IsChecked = true;
                }
            }
            IsInternalUpdate = false;
        }

        /// <summary>
        /// Accepts either the raw service name or its localized text for the four presets and for
        /// the current-settings entry. Any other name is selected in the combo. That combo
        /// assignment is not wrapped in ShowProfileInCombo, so its SelectionChanged handler runs
        /// with whatever IsInternalUpdate holds at the time.
        /// </summary>
        private void SelectProfile(string profileName)
        {
            if (profileName.Equals("Brighten Movie") || profileName.Equals(ServiceLibrary.Utils.LoadResource("MediaColorProfileBrightenMovie")))
                wndParent.radioButtonBrightenMovie.IsChecked = true;
            else if (profileName.Equals("Darken Movie") || profileName.Equals(ServiceLibrary.Utils.LoadResource("MediaColorProfileDarkenMovie")))
                wndParent.radioButtonDarkenMovie.IsChecked = true;
            else if (profileName.Equals("Default Profile") || profileName.Equals(ServiceLibrary.Utils.LoadResource("MediaColorProfileDefault")))
                wndParent.radioButtonDefaultProfile.IsChecked = true;
            else if (profileName.Equals("Vivid Colors") || profileName.Equals(ServiceLibrary.Utils.LoadResource("MediaColorProfileVividColors")))
                wndParent.radioButtonVividColors.IsChecked = true;
            else if (profileName.Equals("Current Settings") || profileName.Equals(ServiceLibrary.Utils.LoadResource("ProfileComboDefault")))
                wndParent.radioButtonCurrentSettings.IsChecked = true;
            else
                wndParent.mediaProfilesSelector.comboProfileSelector.SelectedItem = profileName;
        }
        /// <summary>
        /// Checks the radio buttons in a fixed order and falls back to the combo only when none is
        /// checked; presets and current settings come back as localized text.
        /// ComboProfileSelectorSelectionChanged unchecks every radio for a user profile, which is
        /// why a user profile is read from the combo.
        /// </summary>
        private string GetSelectedProfile() 
        {
            if (wndParent.radioButtonBrightenMovie.IsChecked == true)
            {
                return ServiceLibrary.Utils.LoadResource("MediaColorProfileBrightenMovie");
            }
            else if (wndParent.radioButtonCurrentSettings.IsChecked == true)
            {
                return ServiceLibrary.Utils.LoadResource("ProfileComboDefault");
            }
            else if (wndParent.radioButtonDarkenMovie.IsChecked == true)
            {
                return ServiceLibrary.Utils.LoadResource("MediaColorProfileDarkenMovie");
            }
            else if (wndParent.radioButtonDefaultProfile.IsChecked == true)
            {
                return ServiceLibrary.Utils.LoadResource("MediaColorProfileDefault");
            }
            else if (wndParent.radioButtonVividColors.IsChecked == true)
            {
                return ServiceLibrary.Utils.LoadResource("MediaColorProfileVividColors");
            }
            else if (wndParent.mediaProfilesSelector.comboProfileSelector.SelectedItem != null)
            {
                // The item is a string from the array that UpdateMediaProfilesCombo assigns to
                // ItemsSource.
                return wndParent.mediaProfilesSelector.comboProfileSelector.SelectedItem.ToString();
            }
            // A null result makes callers such as RadioButtonSelectionChanged and
            // DetectMediaProfileChangesDuringAppClose skip their work.
            return null;
        }
        /// <summary>
        /// Requests the media profile names and builds the combo list: the localized
        /// current-settings label at index 0, then the user profiles, then the system profiles. For
        /// example, 2 user names and 3 system names give a 6-element array, with the user names at
        /// 1 and 2 and the system names at 3 to 5. When both lists are null, the array holds only
        /// the label.
        /// </summary>
        private string[] GetProfilesList()
        {
            string[] userProfiles = null;
            string[] systemProfiles = null;
            string[] mediaProfilesList = null;

            // MediaFunc.ServiceProfilesList fills the arrays only for this category with code 1;
            // any other combination leaves them as they were.
            wndParent.m_gfxFunc.m_builder.profilesList.ProfileCategory = Utils.CUI_PROFILE_CATEGORY.PROF_CATEGORY_MEDIA;
            wndParent.m_gfxFunc.m_builder.profilesList.IsServiceReq = 1;
            // This assignment pairs with the get request set above, and the arrays below are read
            // straight after it.
            wndParent.m_gfxFunc.m_builder.profilesList.ProfilesListInstance = wndParent.m_gfxFunc.m_builder.profilesList;

            // Either array may be null; the lengths below stay 0 in that case.
            userProfiles = wndParent.m_gfxFunc.m_builder.profilesList.userProfiles;
            systemProfiles = wndParent.m_gfxFunc.m_builder.profilesList.systemProfiles;

            int userLen = 0;
            int systemLen = 0;
            if (userProfiles != null)
            {
                userLen = userProfiles.Length;
            }
            if (systemProfiles != null)
            {
                systemLen = systemProfiles.Length;
            }

            // One extra slot holds the label; system names start at 1 + userLen, so they follow
            // the user names with no gap.
            mediaProfilesList = new string[userLen + systemLen + 1];
            mediaProfilesList.SetValue(ServiceLibrary.Utils.LoadResource("ProfileComboDefault"), 0);
            if ((userLen != 0) || (systemLen != 0))
            {
                if (userProfiles != null)
                {
                    // CopyTo writes into the existing array starting at index 1, right after the
                    // label.
                    userProfiles.CopyTo(mediaProfilesList, 1);
                }

                if (systemProfiles != null)
                {
                    systemProfiles.CopyTo(mediaProfilesList, 1 + userLen);
                }
            }

            return mediaProfilesList;
        }

        /// <summary>
        /// If the selector is visible, checks the default-profile radio. It then loads the live
        /// settings through the current-settings label and pushes them to the sliders. Only the
        /// color section is copied into m_bckMediaData.
        /// </summary>
        public void UpdateMediaProfilesOnApplyFromDTCM()
        {
            if (wndParent.profileSelector != null && wndParent.profileSelector.Visibility == Visibility.Visible)
            {
                wndParent.radioButtonDefaultProfile.IsChecked = true;
            }
            // The current-settings label makes GetMediaProfileData copy the live settings instead
            // of asking for a stored profile.
            CProfilesData profilesData = GetMediaProfileData(ServiceLibrary.Utils.LoadResource("ProfileComboDefault"));
            
            UpdateMediaProfileDatatoUI(profilesData);
            wndParent.m_bckMediaData.cColor = profilesData.mediaSettings.mediaData.cColor; 
        }

        /// <summary>
        /// Rebuilds the combo from a fresh service list and shows the radio buttons for the system
        /// profiles found in it. Any exception is caught and dropped, leaving the combo in whatever
        /// state it reached.
        /// </summary>
        private void UpdateMediaProfilesCombo()
        {
            if (wndParent.profileSelector != null)
            {
                try
                {
                    String[] mediaProfilesList = GetProfilesList();
                    // Read before ItemsSource is replaced, then applied again through
                    // ShowProfileInCombo, so the reselection happens under IsInternalUpdate and
                    // loads no profile data.
                    string selectedProfile = GetSelectedProfile();
                    wndParent.mediaProfilesSelector.comboProfileSelector.ItemsSource = mediaProfilesList;
                    ShowProfileInCombo(selectedProfile);

                    // Matches raw service names, so a radio becomes visible only when its profile
                    // is in the list. The index-0 label matches only if its localized text equals
                    // one of these names. Radios are not hidden here.
                    foreach (String item in mediaProfilesList)
                    {                        
                        if (item.Equals("Brighten Movie"))
                        {
                            wndParent.radioButtonBrightenMovie.Content = ServiceLibrary.Utils.LoadResource("MediaColorProfileBrightenMovie");
                            wndParent.radioButtonBrightenMovie.Visibility = Visibility.Visible;
                        }
                        else if (item.Equals("Darken Movie"))
                        {
                            wndParent.radioButtonDarkenMovie.Content = ServiceLibrary.Utils.LoadResource("MediaColorProfileDarkenMovie");
                            wndParent.radioButtonDarkenMovie.Visibility = Visibility.Visible;
                        }
                        else if (item.Equals("Default Profile"))
                        {
                            wndParent.radioButtonDefaultProfile.Content = ServiceLibrary.Utils.LoadResource("MediaColorProfileDefault");
                            wndParent.radioButtonDefaultProfile.Visibility = Visibility.Visible;
                        }
                        else if (item.Equals("Vivid Colors"))
                        {
                            wndParent.radioButtonVividColors.Content = ServiceLibrary.Utils.LoadResource("MediaColorProfileVividColors");
                            wndParent.radioButtonVividColors.Visibility = Visibility.Visible;
                        }
                        else if (item.Equals("Current Settings"))
                        {
                            wndParent.radioButtonCurrentSettings.Content = ServiceLibrary.Utils.LoadResource("ProfileComboDefault");
                            wndParent.radioButtonCurrentSettings.Visibility = Visibility.Visible;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
            }
        }

        /// <summary>
        /// Exact, case-sensitive match against the user list cached by the last GetProfilesList
        /// call; it makes no service request. A null list gives false.
        /// </summary>
        private Boolean IsUserProfile(string profileName)
        {
            Boolean found = false;
            if (wndParent.m_gfxFunc.m_builder.profilesList.userProfiles != null)
            {
                foreach (String item in wndParent.m_gfxFunc.m_builder.profilesList.userProfiles)
                {
                    if (profileName.Equals(item))
                    {
                        found = true;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Compares the name, case-sensitively, with the localized text of the four known presets
        /// and with the raw name of any other system profile. For example, a system entry named
        /// Vivid Colors matches the MediaColorProfileVividColors resource text, and matches the raw
        /// name only if the two are equal.
        /// </summary>
        private Boolean IsSystemProfile(string profileName)
        {
            Boolean found = false;
            if (wndParent.m_gfxFunc.m_builder.profilesList.systemProfiles != null)
            {
                foreach (String item in wndParent.m_gfxFunc.m_builder.profilesList.systemProfiles)
                {
                    string translatedItem = "";
                    if (item.Equals("Brighten Movie"))
                    {
                        translatedItem = ServiceLibrary.Utils.LoadResource("MediaColorProfileBrightenMovie");
                    }
                    else if (item.Equals("Darken Movie"))
                    {
                        translatedItem = ServiceLibrary.Utils.LoadResource("MediaColorProfileDarkenMovie");
                    }
                    else if (item.Equals("Default Profile"))
                    {
                        translatedItem = ServiceLibrary.Utils.LoadResource("MediaColorProfileDefault");
                    }
                    else if (item.Equals("Vivid Colors"))
                    {
                        translatedItem = ServiceLibrary.Utils.LoadResource("MediaColorProfileVividColors");
                    }
                    else
                    {
                        translatedItem = item;
                    }

                    if (profileName.Equals(translatedItem))
                    {
                        found = true;
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Uses the same mapping as IsSystemProfile, but with an ordinal, case-insensitive
        /// comparison.
        /// </summary>
        private Boolean IsSystemProfileCaseInsensitive(string profileName)
        {
            Boolean found = false;
            if (wndParent.m_gfxFunc.m_builder.profilesList.systemProfiles != null)
            {
                foreach (String item in wndParent.m_gfxFunc.m_builder.profilesList.systemProfiles)
                {
                    string translatedItem = "";
                    if (item.Equals("Brighten Movie"))
                    {
                        translatedItem = ServiceLibrary.Utils.LoadResource("MediaColorProfileBrightenMovie");
                    }
                    else if (item.Equals("Darken Movie"))
                    {
                        translatedItem = ServiceLibrary.Utils.LoadResource("MediaColorProfileDarkenMovie");
                    }
                    else if (item.Equals("Default Profile"))
                    {
                        translatedItem = ServiceLibrary.Utils.LoadResource("MediaColorProfileDefault");
                    }
                    else if (item.Equals("Vivid Colors"))
                    {
                        translatedItem = ServiceLibrary.Utils.LoadResource("MediaColorProfileVividColors");
                    }
                    else
                    {
                        translatedItem = item;
                    }

                    if (profileName.Equals(translatedItem, StringComparison.OrdinalIgnoreCase))
                    {
                        found = true;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// True when the name equals, ignoring case, any user profile, any system profile in
        /// localized form, or the current-settings label. For example, with a user profile Night,
        /// the input NIGHT returns true here but false from IsMediaProfileNameWithoutCaseInversion.
        /// The validation methods use that pair to tell a clash in case only from an exact clash.
        /// </summary>
        private Boolean IsMediaProfileNameWithCaseInversion(string profileName)
        {
            Boolean found = false;

            if (wndParent.m_gfxFunc.m_builder.profilesList.userProfiles != null)
            {
                int resultValue;
                foreach (String item in wndParent.m_gfxFunc.m_builder.profilesList.userProfiles)
                {
                    resultValue = String.Compare(profileName, item, true);
                    if (0 == resultValue)
                        found = true;
                }
            }

            if (!found)
            {
                found = IsSystemProfileCaseInsensitive(profileName);
            }

            if (!found)
            {
                int resultValue;
                resultValue = String.Compare(profileName, ServiceLibrary.Utils.LoadResource("ProfileComboDefault"), true);
                if (0 == resultValue)
                    found = true;
            }

            return found;
        }

        /// <summary>
        /// Case-sensitive counterpart of IsMediaProfileNameWithCaseInversion, over the same three
        /// sources.
        /// </summary>
        private Boolean IsMediaProfileNameWithoutCaseInversion(string profileName)
        {
            Boolean found = false;

            if (wndParent.m_gfxFunc.m_builder.profilesList.userProfiles != null)
            {
                foreach (String item in wndParent.m_gfxFunc.m_builder.profilesList.userProfiles)
                {
                    if (profileName.Equals(item))
                        found = true;
                }
            }

            if (!found)
            {
                found = IsSystemProfile(profileName);
            }

            if (!found)
            {
                int resultValue;
                resultValue = String.Compare(profileName, ServiceLibrary.Utils.LoadResource("ProfileComboDefault"),false);
                if (0 == resultValue)
                    found = true;
            }

            return found;
        }

        /// <summary>
        /// Only the length is checked: 32 characters pass and 33 fail. A null name throws on the
        /// Length access.
        /// </summary>
        private Boolean IsMediaProfileNameValid(string profileName)
        {
            Boolean isValid = true;
            if (profileName.Length > 32)
            {
                isValid = false;
            }
            return isValid;
        }

        /// <summary>
        /// Returns the selection to current settings whenever a selector exists, visible or not.
        /// </summary>
        public void UpdateProfilesComboOnSwitchToWizard()
        {
            if (wndParent.profileSelector != null)
            {
                wndParent.radioButtonCurrentSettings.IsChecked = true;
            }
        }

        /// <summary>
        /// Sets the four color sliders' ranges and steps from the live data in
        /// wndParent.m_MediaData, not from the profile, so every profile uses the same minimum,
        /// maximum and step.
        /// </summary>
        private void UpdateMediaProfileDatatoUI(CProfilesData profilesData)
        {
            SrvMediaData mediaData = profilesData.mediaSettings.mediaData;

            wndParent.sliderMediaColorBrightness.Maximum = wndParent.m_MediaData.cColor.sdBrightness.fMax;
            wndParent.sliderMediaColorBrightness.Minimum = wndParent.m_MediaData.cColor.sdBrightness.fMin;
            wndParent.sliderMediaColorBrightness.TickFrequency = wndParent.m_MediaData.cColor.sdBrightness.fStep;
            wndParent.sliderMediaColorBrightness.LargeChange = wndParent.m_MediaData.cColor.sdBrightness.fStep;
            wndParent.sliderMediaColorBrightness.SmallChange = wndParent.m_MediaData.cColor.sdBrightness.fStep;
            // Snapping keeps values on steps of fStep counted from Minimum; with Minimum 0 and
            // fStep 0.5, a drag to 10.3 lands on 10.5.
            wndParent.sliderMediaColorBrightness.IsSnapToTickEnabled = true;

            wndParent.sliderMediaColorContrast.Maximum = wndParent.m_MediaData.cColor.sdContrast.fMax;
            wndParent.sliderMediaColorContrast.Minimum = wndParent.m_MediaData.cColor.sdContrast.fMin;
            wndParent.sliderMediaColorContrast.TickFrequency = wndParent.m_MediaData.cColor.sdContrast.fStep;
            wndParent.sliderMediaColorContrast.LargeChange = wndParent.m_MediaData.cColor.sdContrast.fStep;
            wndParent.sliderMediaColorContrast.SmallChange = wndParent.m_MediaData.cColor.sdContrast.fStep;
            wndParent.sliderMediaColorContrast.IsSnapToTickEnabled = true;

            wndParent.sliderMediaColorHue.Maximum = wndParent.m_MediaData.cColor.sdHue.fMax;
            wndParent.sliderMediaColorHue.Minimum = wndParent.m_MediaData.cColor.sdHue.fMin;
            wndParent.sliderMediaColorHue.TickFrequency = wndParent.m_MediaData.cColor.sdHue.fStep;
            wndParent.sliderMediaColorHue.LargeChange = wndParent.m_MediaData.cColor.sdHue.fStep;
            wndParent.sliderMediaColorHue.SmallChange = wndParent.m_MediaData.cColor.sdHue.fStep;
            wndParent.sliderMediaColorHue.IsSnapToTickEnabled = true;

            wndParent.sliderMediaColorSaturation.Maximum = wndParent.m_MediaData.cColor.sdSaturation.fMax;
            wndParent.sliderMediaColorSaturation.Minimum = wndParent.m_MediaData.cColor.sdSaturation.fMin;
            wndParent.sliderMediaColorSaturation.TickFrequency = wndParent.m_MediaData.cColor.sdSaturation.fStep;
            wndParent.sliderMediaColorSaturation.LargeChange = wndParent.m_MediaData.cColor.sdSaturation.fStep;
            wndParent.sliderMediaColorSaturation.SmallChange = wndParent.m_MediaData.cColor.sdSaturation.fStep;
            wndParent.sliderMediaColorSaturation.IsSnapToTickEnabled = true;
            // The current-settings label is neither a preset nor a user profile, so its sliders
            // keep their present positions.
            if (profilesData.mediaSettings.IsPresetProfile || IsUserProfile(profilesData.profileName))
            {
                wndParent.sliderMediaColorBrightness.Value = mediaData.cColor.sdBrightness.fValue;
                wndParent.sliderMediaColorContrast.Value = mediaData.cColor.sdContrast.fValue;
                wndParent.sliderMediaColorHue.Value = mediaData.cColor.sdHue.fValue;
                wndParent.sliderMediaColorSaturation.Value = mediaData.cColor.sdSaturation.fValue;
                // Presets always show the checkbox as checked; user profiles follow their stored
                // video-color flag.
                wndParent.cbMediaCEProcAmpOptions.IsChecked = profilesData.mediaSettings.IsPresetProfile || mediaData.cColor.cbVideoColor.bEnabled;
            }
            // Cleared because the sliders now match the loaded profile, so later checks for
            // unsaved edits start clean.
            UpdateDirtyBitForMediaProfiles(false);
        }

        /// <summary>
        /// Prepares the shared profilesData as a media GET for the given name and returns a new
        /// CProfilesData filled from it. User profiles are marked non-preset and user-defined, and
        /// system profiles preset and graphics-default; a name that is neither keeps the flags of
        /// the previous request. If GetAllMediaInfo fails, nothing is loaded and the result
        /// reflects whatever the shared object already held.
        /// </summary>
        private CProfilesData GetMediaProfileData(string profileName)
        {
            CProfilesData curProfilesData = new CProfilesData();
            // Writes go to the shared builder request, not to curProfilesData; the returned object
            // is filled from the request at the end.
            wndParent.m_gfxFunc.m_builder.profilesData.profileName = profileName;
            
            wndParent.m_gfxFunc.m_builder.profilesData.uiProfileCategory = (uint)Utils.CUI_PROFILE_CATEGORY.PROF_CATEGORY_MEDIA;
            wndParent.m_gfxFunc.m_builder.profilesData.uiProfileOps = (uint)Utils.CUI_PROFILE_OPS.PROF_OPS_GET;
            // A name in both lists counts as a user profile, because the user check runs first.
            if (IsUserProfile(profileName))
            {
                wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.IsPresetProfile = false;
                wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.uiProfilePreference = (uint)Utils.CUI_PROFILE_PREFERENCE.PROF_PREF_USER_DEFINED;
            }
            else if (IsSystemProfile(profileName))
            {
                wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.IsPresetProfile = true;
                wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.uiProfilePreference = (uint)Utils.CUI_PROFILE_PREFERENCE.PROF_PREF_GFX_DEF;
            }

            CMediaSettings mediaSettings = new CMediaSettings();

            // The live settings are read even when a stored profile is requested, and the success
            // of that read also decides whether the get below is set up.
            bool isSuccess = mediaSettings.GetAllMediaInfo();

            if (isSuccess)
            {
                // Current settings have no stored profile, so the live values become the profile
                // data and IsPresetProfile is forced to false.
                if (ServiceLibrary.Utils.LoadResource("ProfileComboDefault") == profileName)
                {
                    wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.IsPresetProfile = false;
                    wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.mediaData.cColor = mediaSettings.cColor;
                    wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.mediaData.cQuality = mediaSettings.cQuality;
                    wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.mediaData.cScaling = mediaSettings.cScaling;
                    wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.mediaData.cGamut = mediaSettings.cGamut;
                }
                else
                {
                    // Code 1 with the GET operation set above is the pair that
                    // MediaFunc.ServiceProfilesData turns into a MediaService.GetProfile call.
                    wndParent.m_gfxFunc.m_builder.profilesData.IsServiceReq = 1;
                    wndParent.m_gfxFunc.m_builder.profilesData.ProfilesInstance = wndParent.m_gfxFunc.m_builder.profilesData;
                }
            }

            // The returned fields are taken from the shared request after any get, so the caller
            // sees the loaded data.
            curProfilesData.mediaSettings = wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings;
            curProfilesData.profileName = wndParent.m_gfxFunc.m_builder.profilesData.profileName;
            curProfilesData.uiProfileCategory = wndParent.m_gfxFunc.m_builder.profilesData.uiProfileCategory;
            curProfilesData.uiProfileOps = wndParent.m_gfxFunc.m_builder.profilesData.uiProfileOps;

            // Keeps wndParent.backupProfilesdata naming the last profile loaded here.
            wndParent.backupProfilesdata.profileName = curProfilesData.profileName;
            return curProfilesData;
        }

        /// <summary>
        /// Writes the live settings into the named profile with a SET request, then refreshes the
        /// combo and reselects the profile. GetMediaProfileData runs first and sets the flags that
        /// the preset check reads.
        /// </summary>
        private void SaveMediaProfileData(string ProfileName)
        {
            if (wndParent != null)
            {
                // Current settings are not written as a profile.
                if (ProfileName != ServiceLibrary.Utils.LoadResource("ProfileComboDefault"))
                {
                    CProfilesData curProfilesData = GetMediaProfileData(ProfileName);
                    // Goes ahead unless the name is both marked preset and found among the system
                    // profiles, so presets are not overwritten here.
                    if (!curProfilesData.mediaSettings.IsPresetProfile || !IsSystemProfile(ProfileName))
                    {
                        try
                        {

                            // Switches the operation from the GET that GetMediaProfileData set to
                            // SET, and forces the preference and preset flag to user-defined.
                            wndParent.m_gfxFunc.m_builder.profilesData.uiProfileCategory = (uint)Utils.CUI_PROFILE_CATEGORY.PROF_CATEGORY_MEDIA;
                            wndParent.m_gfxFunc.m_builder.profilesData.uiProfileOps = (uint)Utils.CUI_PROFILE_OPS.PROF_OPS_SET;
                            wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.uiProfilePreference = 
                                (uint)Utils.CUI_PROFILE_PREFERENCE.PROF_PREF_USER_DEFINED;
                            wndParent.m_gfxFunc.m_builder.profilesData.profileName = ProfileName;
                            wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.IsPresetProfile = false;

                            wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.uiVersion = 1;

                            CMediaSettings mediaSettings = new CMediaSettings();

                            // A failed read shows an invalid-data warning and returns before any
                            // request is made, leaving the unsaved-edits flag as it was.
                            bool isSuccess = mediaSettings.GetAllMediaInfo();

                            if (isSuccess)
                            {
                                // The color, quality, scaling and gamut sections are replaced with
                                // the live values; these are the same four sections copied for
                                // current settings in GetMediaProfileData.
                                wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.mediaData.cColor = mediaSettings.cColor;
                                wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.mediaData.cQuality = mediaSettings.cQuality;
                                wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.mediaData.cScaling = mediaSettings.cScaling;
                                wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.mediaData.cGamut = mediaSettings.cGamut;
                            }
                            else
                            {
                                String messageText = ServiceLibrary.Utils.LoadResource("ProfilesErrorInvalidData");
                                GfxMessageBoxControl.ShowDialogMe(MainWindow.Current, WindowStartupLocation.CenterOwner, messageText, ServiceLibrary.Utils.LoadResource("ApplicationName"),
                                                          GfxMessageBoxImage.Warning, GfxMessageBoxButton.Ok, false);
                                return;
                            }

                            // Code 2 with PROF_OPS_SET is the pair that
                            // MediaFunc.ServiceProfilesData turns into a SetProfile call.
                            wndParent.m_gfxFunc.m_builder.profilesData.IsServiceReq = 2;
                            wndParent.m_gfxFunc.m_builder.profilesData.ProfilesInstance = wndParent.m_gfxFunc.m_builder.profilesData;

                            // The edits are now stored, so the flag is cleared before the combo is
                            // rebuilt.
                            UpdateDirtyBitForMediaProfiles(false);
                            UpdateMediaProfilesCombo();
                            SelectProfile(wndParent.m_gfxFunc.m_builder.profilesData.profileName);
                        }
                        catch (Exception ex)
                        {
                            // Any exception while building or handing over the request shows the
                            // add-profile error instead of propagating.
                            Console.WriteLine(ex.Message);
                            String messageText = ServiceLibrary.Utils.LoadResource("ProfilesErrorAdd");
                            GfxMessageBoxControl.ShowDialogMe(MainWindow.Current, WindowStartupLocation.CenterOwner, messageText, ServiceLibrary.Utils.LoadResource("ApplicationName"),
                                                      GfxMessageBoxImage.Warning, GfxMessageBoxButton.Ok, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets or clears the unsaved-edits flag on the shared request, which OnProfilesApply and
        /// DetectMediaProfileChangesDuringAppClose read. Does nothing before InitMediaProfiles has
        /// set wndParent.
        /// </summary>
        public void UpdateDirtyBitForMediaProfiles(Boolean bSet)
        {
            if (wndParent != null)
            {
                if (bSet)
                {
                    wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.bIsValueChanged = true;
                }
                else
                {
                    wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.bIsValueChanged = false;
                }
            }
        }

        /// <summary>
        /// Returns an empty string unless the dialog closes with true; callers treat an empty
        /// result as cancelled.
        /// </summary>
        private string LaunchMediaProfileNameDialog()
        {
            string newProfileName = string.Empty;
            ProfileNameDialog profileNameDialog = new ProfileNameDialog(ServiceLibrary.Utils.LoadResource("ProfileDialogHeaderNew"), false);
            bool? dialogResult = profileNameDialog.ShowDialog();
            if (dialogResult == true && dialogResult != null)
            {
                newProfileName = profileNameDialog.ProfileName;
            }

            return newProfileName;
        }

        /// <summary>
        /// Sends a NEW request carrying the live settings under the given name, after the
        /// 32-character check. A name that is too long, or a failed settings read, shows the
        /// invalid-data warning and sends nothing.
        /// </summary>
        private void CreateNewMediaProfile(string newProfileName)
        {

            if (IsMediaProfileNameValid(newProfileName))
            {
                wndParent.m_gfxFunc.m_builder.profilesData.uiProfileCategory = (uint)Utils.CUI_PROFILE_CATEGORY.PROF_CATEGORY_MEDIA;
                wndParent.m_gfxFunc.m_builder.profilesData.uiProfileOps = (uint)Utils.CUI_PROFILE_OPS.PROF_OPS_NEW;
                wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.uiProfilePreference = (uint)Utils.CUI_PROFILE_PREFERENCE.PROF_PREF_USER_DEFINED;
                wndParent.m_gfxFunc.m_builder.profilesData.profileName = newProfileName;

                wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.uiVersion = 1;
                wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.IsPresetProfile = false;

                CMediaSettings mediaSettings = new CMediaSettings();

                bool isSuccess = mediaSettings.GetAllMediaInfo();

                if (isSuccess)
                {
                    wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.mediaData.cColor = mediaSettings.cColor;
                    wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.mediaData.cQuality = mediaSettings.cQuality;
                    wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.mediaData.cScaling = mediaSettings.cScaling;
                    wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.mediaData.cGamut = mediaSettings.cGamut;
                }
                else
                {
                    String messageText = ServiceLibrary.Utils.LoadResource("ProfilesErrorInvalidData");
                    GfxMessageBoxControl.ShowDialogMe(MainWindow.Current, WindowStartupLocation.CenterOwner, messageText, ServiceLibrary.Utils.LoadResource("ApplicationName"),
                                              GfxMessageBoxImage.Warning, GfxMessageBoxButton.Ok, false);
                    return;
                }

                wndParent.m_gfxFunc.m_builder.profilesData.IsServiceReq = 2;
                wndParent.m_gfxFunc.m_builder.profilesData.ProfilesInstance = wndParent.m_gfxFunc.m_builder.profilesData;
                // The combo is refreshed before selecting, so the new name is among its items.
                UpdateMediaProfilesCombo();
                UpdateDirtyBitForMediaProfiles(false);
                SelectProfile(newProfileName);
            }
            else
            {
                String messageText = ServiceLibrary.Utils.LoadResource("ProfilesErrorInvalidData");
                GfxMessageBoxControl.ShowDialogMe(MainWindow.Current, WindowStartupLocation.CenterOwner, messageText, ServiceLibrary.Utils.LoadResource("ApplicationName"),
                                          GfxMessageBoxImage.Warning, GfxMessageBoxButton.Ok, false);
            }
        }

        /// <summary>
        /// Saves the live settings as a profile. The name comes from the current selection, or from
        /// the name dialog when current settings or a system profile is selected. An empty result,
        /// as from a cancelled dialog, ends the method quietly. Each refusal or No answer below
        /// re-runs the method from the start, so the dialog opens again when the selection calls
        /// for it.
        /// </summary>
        private void ValidateAndCreateNewMediaProfile()
        {
            if (wndParent.profileSelector != null)
            {
                string newProfileName = GetSelectedProfile();
                
                if (ServiceLibrary.Utils.LoadResource("ProfileComboDefault") == newProfileName)
                {
                    // Current settings and system profiles are not saved over, so a new name is
                    // asked for.
                    newProfileName = LaunchMediaProfileNameDialog();
                }
                else if (IsSystemProfile(newProfileName))
                {
                    newProfileName = LaunchMediaProfileNameDialog();
                }
                if (String.Empty != newProfileName)
                {
                    // A name with no case-insensitive match goes straight to
                    // CreateNewMediaProfile. Otherwise an exact system name is refused as an
                    // invalid operation, an exact user-profile match is overwritten, and a clash
                    // in case only or the exact current-settings label is refused as invalid data.
                    // For example, with user profile Night, typing NIGHT is refused, while typing
                    // Night leads to the overwrite prompt.
                    if (IsMediaProfileNameWithCaseInversion(newProfileName))
                    {
                        int resultValue;
                        resultValue = String.Compare(newProfileName, ServiceLibrary.Utils.LoadResource("ProfileComboDefault"), false);
                        if (!IsSystemProfile(newProfileName))
                        {
                            // Passes for an exact, case-sensitive match that is not the
                            // current-settings label; system names were excluded above, so that
                            // leaves user profiles.
                            if ((!IsMediaProfileNameWithCaseInversion(newProfileName) || IsMediaProfileNameWithoutCaseInversion(newProfileName)) && resultValue != 0)
                            {
                                // The name can equal the selection only when it was taken from a
                                // selected user profile without a dialog.
                                if (newProfileName.Equals(GetSelectedProfile()))
                                {
                                    //This is the same profile which the user is currently working on. Overwrite the User profile
                                    SaveMediaProfileData(newProfileName);
                                }
                                else
                                {
                                    //ask user if he wants to overwrite
                                    String messageText = ServiceLibrary.Utils.LoadResource("ProfilesErrorAlreadyExists");
                                    // An empty confirmation text skips the prompt and overwrites
                                    // directly.
                                    if (!(messageText.Equals("")))
                                    {
                                        GfxMessageBoxResult msgResult = GfxMessageBoxControl.ShowDialogMe(MainWindow.Current, WindowStartupLocation.CenterOwner, messageText, ServiceLibrary.Utils.LoadResource("ApplicationName"),
                                                                  GfxMessageBoxImage.Warning, GfxMessageBoxButton.YesNo, false);
                                        if (GfxMessageBoxResult.Yes == msgResult)
                                        {
                                            SaveMediaProfileData(newProfileName);
                                            SelectProfile(newProfileName);
                                        }
                                        else
                                        {
                                            //Ask the user to enter a different name                                        
                                            ValidateAndCreateNewMediaProfile();
                                        }
                                    }
                                    else
                                    {
                                        SaveMediaProfileData(newProfileName);
                                        SelectProfile(newProfileName);
                                    }
                                }
                            }
                            else
                            {
                                string messageText = ServiceLibrary.Utils.LoadResource("ProfilesErrorInvalidData");
                                GfxMessageBoxResult msgResult = GfxMessageBoxControl.ShowDialogMe(MainWindow.Current, WindowStartupLocation.CenterOwner, messageText, ServiceLibrary.Utils.LoadResource("ApplicationName"),
                                                          GfxMessageBoxImage.Warning, GfxMessageBoxButton.Ok, false);
                                if (GfxMessageBoxResult.Ok == msgResult)
                                {
                                    ValidateAndCreateNewMediaProfile();
                                }

                            }
                        }
                        else
                        {
                            String messageText = ServiceLibrary.Utils.LoadResource("ProfilesErrorInvalidOperation");
                            GfxMessageBoxResult msgResult = GfxMessageBoxControl.ShowDialogMe(MainWindow.Current, WindowStartupLocation.CenterOwner, messageText, ServiceLibrary.Utils.LoadResource("ApplicationName"),
                                                      GfxMessageBoxImage.Warning, GfxMessageBoxButton.Ok, false);
                            if (GfxMessageBoxResult.Ok == msgResult)
                            {
                                //Ask the user to enter a different name                                        
                                ValidateAndCreateNewMediaProfile();
                            }
                        }
                    }
                    else
                    {
                        CreateNewMediaProfile(newProfileName);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the dialog in rename mode, pre-filled with the old name. Returns the entered new
        /// name, or an empty string unless the dialog closes with true.
        /// </summary>
        private string LaunchMediaProfileRenameDialog(string oldProfileName)
        {
            string newProfileName = string.Empty;
            ProfileNameDialog profileNameDialog = new ProfileNameDialog(ServiceLibrary.Utils.LoadResource("ProfileDialogHeaderRename"), true);
            profileNameDialog.ProfileName = oldProfileName;
            bool? dialogResult = profileNameDialog.ShowDialog();
            if (dialogResult == true && dialogResult != null)
            {
                newProfileName = profileNameDialog.NewProfileName;
            }
            return newProfileName;
        }

        /// <summary>
        /// Sends a RENAME request with the old and new names after the 32-character check, then
        /// refreshes the combo and selects the new name; no live settings are read or sent.
        /// </summary>
        private void RenameMediaProfile(string oldProfileName, string newProfileName)
        {

            if (IsMediaProfileNameValid(newProfileName))
            {
                // Both names are set on the shared request, and newProfileName stays on that
                // object after the request.
                wndParent.m_gfxFunc.m_builder.profilesData.uiProfileCategory = (uint)Utils.CUI_PROFILE_CATEGORY.PROF_CATEGORY_MEDIA;
                wndParent.m_gfxFunc.m_builder.profilesData.uiProfileOps = (uint)Utils.CUI_PROFILE_OPS.PROF_OPS_RENAME;
                wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.uiProfilePreference = (uint)Utils.CUI_PROFILE_PREFERENCE.PROF_PREF_USER_DEFINED;
                wndParent.m_gfxFunc.m_builder.profilesData.profileName = oldProfileName;
                wndParent.m_gfxFunc.m_builder.profilesData.newProfileName = newProfileName;
                wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.uiVersion = 1;

                // Code 2 with PROF_OPS_RENAME is the pair that MediaFunc.ServiceProfilesData turns
                // into MediaService.RenameProfile.
                wndParent.m_gfxFunc.m_builder.profilesData.IsServiceReq = 2;
                wndParent.m_gfxFunc.m_builder.profilesData.ProfilesInstance = wndParent.m_gfxFunc.m_builder.profilesData;
                UpdateMediaProfilesCombo();
                SelectProfile(newProfileName);
            }
            else
            {
                String messageText = ServiceLibrary.Utils.LoadResource("ProfilesErrorInvalidData");
                GfxMessageBoxControl.ShowDialogMe(MainWindow.Current, WindowStartupLocation.CenterOwner, messageText, ServiceLibrary.Utils.LoadResource("ApplicationName"),
                                          GfxMessageBoxImage.Warning, GfxMessageBoxButton.Ok, false);
            }
        }

        /// <summary>
        /// Renames the selected profile through the rename dialog; an empty result ends quietly.
        /// The rename menu item is enabled only while a user profile is selected in the combo. Each
        /// refusal or No answer re-runs the method, which reopens the dialog for the same
        /// selection.
        /// </summary>
        private void ValidateAndRenameMediaProfile()
        {
            string oldProfileName = GetSelectedProfile();
            string newProfileName = LaunchMediaProfileRenameDialog(oldProfileName);
            if (String.Empty != newProfileName)
            {						
							// A name unlike every existing one, ignoring case, is renamed at once.
							if ((!IsMediaProfileNameWithCaseInversion(newProfileName)) )
							{
								RenameMediaProfile(oldProfileName, newProfileName);
							}
							else
							{
								bool isSameAsCurProfile = (oldProfileName.Equals(newProfileName, StringComparison.OrdinalIgnoreCase)); //true if same profile (with changed case) is being renamed
                // Exact, case-sensitive test against the current-settings label.
                bool isDefaultProfile = (newProfileName.Equals(ServiceLibrary.Utils.LoadResource("ProfileComboDefault")));

                // The order of tests matters. System names are refused first. Next come clashes in
                // case only, case-only changes to the profile's own name, and the current-settings
                // label. Only after those does an exact clash with another user profile lead to
                // the overwrite prompt. For example, renaming Night to NIGHT is refused by the
                // second test.
                if (IsSystemProfile(newProfileName))
                {
                    String messageText = ServiceLibrary.Utils.LoadResource("ProfilesErrorInvalidOperation");
                    GfxMessageBoxResult msgResult = GfxMessageBoxControl.ShowDialogMe(MainWindow.Current, WindowStartupLocation.CenterOwner, messageText, ServiceLibrary.Utils.LoadResource("ApplicationName"),
                                              GfxMessageBoxImage.Warning, GfxMessageBoxButton.Ok, false);
                    if (GfxMessageBoxResult.Ok == msgResult)
                    {
                        ValidateAndRenameMediaProfile();
                    }
                }
                else if ((IsMediaProfileNameWithCaseInversion(newProfileName) && (!IsMediaProfileNameWithoutCaseInversion(newProfileName)))
                || (isSameAsCurProfile || isDefaultProfile)
                )
                {
                    String messageText = ServiceLibrary.Utils.LoadResource("ProfilesErrorInvalidData");
                    GfxMessageBoxResult msgResult = GfxMessageBoxControl.ShowDialogMe(MainWindow.Current, WindowStartupLocation.CenterOwner, messageText, ServiceLibrary.Utils.LoadResource("ApplicationName"),
                                              GfxMessageBoxImage.Warning, GfxMessageBoxButton.Ok, false);
                    if (GfxMessageBoxResult.Ok == msgResult)
                    {
                        //Ask the user to enter a different name                                        
                        ValidateAndRenameMediaProfile();
                    }
                }
                else if (IsMediaProfileNameWithoutCaseInversion(newProfileName))
                {

                    //ask user if he wants to override
                    String messageText = ServiceLibrary.Utils.LoadResource("ProfilesErrorAlreadyExists");
                    // An empty confirmation text skips the prompt and renames directly.
                    if (!(messageText.Equals("")))
                    {
                        GfxMessageBoxResult msgResult = GfxMessageBoxControl.ShowDialogMe(MainWindow.Current, WindowStartupLocation.CenterOwner, messageText, ServiceLibrary.Utils.LoadResource("ApplicationName"),
                                                  GfxMessageBoxImage.Warning, GfxMessageBoxButton.YesNo, false);
                        if (GfxMessageBoxResult.Yes == msgResult)
                        {
                            RenameMediaProfile(oldProfileName, newProfileName);
                        }
                        else
                        {
                            //Ask the user to enter a different name
                            ValidateAndRenameMediaProfile();
                        }
                    }
                    else
                    {
                        RenameMediaProfile(oldProfileName, newProfileName);
                    }
                }
                else
                {
                    RenameMediaProfile(oldProfileName, newProfileName);
                }
							}
            }
        }

        /// <summary>
        /// Before close, offers to save edits into the selected profile. This happens only when the
        /// flag is set, the stored profile differs from the live values, and the selection is
        /// neither current settings nor a system profile. The comparison makes a fresh GET for that
        /// profile through GetMediaProfileData.
        /// </summary>
        public void DetectMediaProfileChangesDuringAppClose()
        {
            if (wndParent != null)
            {
                if (wndParent.profileSelector != null && wndParent.m_gfxFunc.m_builder.profilesData != null)
                {
                    if (wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.bIsValueChanged)
                    {
                        string selectedProfile = GetSelectedProfile();

                        if (selectedProfile != null && CompareMediaProfiledataWithCurData(selectedProfile) &&
                            selectedProfile != ServiceLibrary.Utils.LoadResource("ProfileComboDefault") && !IsSystemProfile(selectedProfile))
                        {
                            GfxMessageBoxResult result = GfxMessageBoxControl.ShowDialogMe(wndParent, WindowStartupLocation.CenterOwner,
                                                      ServiceLibrary.Utils.LoadResource("ProfilesSaveConfirmationMessage"), ServiceLibrary.Utils.LoadResource("ApplicationName"),
                                                      GfxMessageBoxImage.Warning, GfxMessageBoxButton.YesNo, false);
                            if (GfxMessageBoxResult.Yes == result)
                            {
                                SaveMediaProfileData(selectedProfile);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the named profile and returns true when any compared field differs from the live
        /// values in wndParent.m_MediaData. Slider values count only in sections the live data has
        /// enabled: color sliders under video color, the six correction sliders under total color
        /// correction, denoise levels under auto-detect, sharpness and skin tone under their own
        /// toggles, and the three scaling values under NLAS. The enable flags are compared in every
        /// case, except NLAS.
        /// </summary>
        private Boolean CompareMediaProfiledataWithCurData(string prName)
        {
            Boolean profileChanged = false;
            if (prName != null)
            {
                CProfilesData curProfilesData = GetMediaProfileData(prName);

                if (wndParent.m_MediaData.cColor.cbVideoColor.bEnabled != curProfilesData.mediaSettings.mediaData.cColor.cbVideoColor.bEnabled)
                {
                    profileChanged = true;
                }
                if (wndParent.m_MediaData.cColor.cbTotalColorCorrection.bEnabled != curProfilesData.mediaSettings.mediaData.cColor.cbTotalColorCorrection.bEnabled)
                {
                    profileChanged = true;
                }
                if (wndParent.m_MediaData.cColor.cbVideoColor.bEnabled)
                {
                    // Each else-if chain stops at the first difference, which is enough because
                    // only the overall flag is returned.
                    if (curProfilesData.mediaSettings.mediaData.cColor.sdBrightness.fValue != wndParent.m_MediaData.cColor.sdBrightness.fValue)
                        profileChanged = true;
                    else if (curProfilesData.mediaSettings.mediaData.cColor.sdContrast.fValue != wndParent.m_MediaData.cColor.sdContrast.fValue)
                        profileChanged = true;
                    else if (curProfilesData.mediaSettings.mediaData.cColor.sdHue.fValue != wndParent.m_MediaData.cColor.sdHue.fValue)
                        profileChanged = true;
                    else if (curProfilesData.mediaSettings.mediaData.cColor.sdSaturation.fValue != wndParent.m_MediaData.cColor.sdSaturation.fValue)
                        profileChanged = true;
                }
                if (wndParent.m_MediaData.cColor.cbTotalColorCorrection.bEnabled)
                {
                    if (curProfilesData.mediaSettings.mediaData.cColor.sdRed.fValue != wndParent.m_MediaData.cColor.sdRed.fValue)
                        profileChanged = true;
                    else if (curProfilesData.mediaSettings.mediaData.cColor.sdGreen.fValue != wndParent.m_MediaData.cColor.sdGreen.fValue)
                        profileChanged = true;
                    else if (curProfilesData.mediaSettings.mediaData.cColor.sdBlue.fValue != wndParent.m_MediaData.cColor.sdBlue.fValue)
                        profileChanged = true;
                    else if (curProfilesData.mediaSettings.mediaData.cColor.sdMagenta.fValue != wndParent.m_MediaData.cColor.sdMagenta.fValue)
                        profileChanged = true;
                    else if (curProfilesData.mediaSettings.mediaData.cColor.sdYellow.fValue != wndParent.m_MediaData.cColor.sdYellow.fValue)
                        profileChanged = true;
                    else if (curProfilesData.mediaSettings.mediaData.cColor.sdCyan.fValue != wndParent.m_MediaData.cColor.sdCyan.fValue)
                        profileChanged = true;
                }

                if (curProfilesData.mediaSettings.mediaData.cQuality.cbAutoContrastEnhancement.bEnabled 
                    != wndParent.m_MediaData.cQuality.cbAutoContrastEnhancement.bEnabled)
                {
                    profileChanged = true;
                }
                if (curProfilesData.mediaSettings.mediaData.cQuality.cbFilmModeDetection.bEnabled 
                    != wndParent.m_MediaData.cQuality.cbFilmModeDetection.bEnabled)
                {
                    profileChanged = true;
                }
                if (curProfilesData.mediaSettings.mediaData.cQuality.cbNoiseReduction.bEnabled
                    != wndParent.m_MediaData.cQuality.cbNoiseReduction.bEnabled)
                {
                    profileChanged = true;
                }
                if (curProfilesData.mediaSettings.mediaData.cQuality.cbOptimalSharpness.bEnabled
                    != wndParent.m_MediaData.cQuality.cbOptimalSharpness.bEnabled)
                {
                    profileChanged = true;
                }
                if (curProfilesData.mediaSettings.mediaData.cQuality.cbSkinToneEnhancement.bEnabled
                    != wndParent.m_MediaData.cQuality.cbSkinToneEnhancement.bEnabled)
                {
                    profileChanged = true;
                }
                if (curProfilesData.mediaSettings.mediaData.cQuality.cbSharpness.bEnabled
                    != wndParent.m_MediaData.cQuality.cbSharpness.bEnabled)
                {
                    profileChanged = true;
                }
                if (curProfilesData.mediaSettings.mediaData.cQuality.cbDenoiseAutoDetect.bEnabled
                    != wndParent.m_MediaData.cQuality.cbDenoiseAutoDetect.bEnabled)
                {
                    profileChanged = true;
                }
                if (wndParent.m_MediaData.cQuality.cbDenoiseAutoDetect.bEnabled)
                {
                    if (curProfilesData.mediaSettings.mediaData.cQuality.sdDenoiseLuma.fValue
                        != wndParent.m_MediaData.cQuality.sdDenoiseLuma.fValue)
                    {
                        profileChanged = true;
                    }
                    if (curProfilesData.mediaSettings.mediaData.cQuality.sdDenoiseLumaAndChroma.fValue
                        != wndParent.m_MediaData.cQuality.sdDenoiseLumaAndChroma.fValue)
                    {
                        profileChanged = true;
                    }
                }
                if (wndParent.m_MediaData.cQuality.cbSharpness.bEnabled && 
                    curProfilesData.mediaSettings.mediaData.cQuality.sdSharpness.fValue != wndParent.m_MediaData.cQuality.sdSharpness.fValue)
                {
                    profileChanged = true;
                }
                if (wndParent.m_MediaData.cQuality.cbSkinToneEnhancement.bEnabled && 
                curProfilesData.mediaSettings.mediaData.cQuality.sdSkinTone.fValue != wndParent.m_MediaData.cQuality.sdSkinTone.fValue)
                {
                    profileChanged = true;
                }
                if (wndParent.m_MediaData.cScaling.cbNLAS.bEnabled)
                {
                    if (curProfilesData.mediaSettings.mediaData.cScaling.sdHLinearRegion.fValue != wndParent.m_MediaData.cScaling.sdHLinearRegion.fValue)
                        profileChanged = true;
                    else if (curProfilesData.mediaSettings.mediaData.cScaling.sdNonLinearCrop.fValue != wndParent.m_MediaData.cScaling.sdNonLinearCrop.fValue)
                        profileChanged = true;
                    else if (curProfilesData.mediaSettings.mediaData.cScaling.sdVerticalCrop.fValue != wndParent.m_MediaData.cScaling.sdVerticalCrop.fValue)
                        profileChanged = true;
                }
            }
            return profileChanged;
        }

        /// <summary>
        /// Records the selected profile as the last applied one. If edits are pending while a
        /// system profile is selected, the selection moves to current settings and that label is
        /// recorded instead, so an edited preset is not remembered under the preset's name.
        /// </summary>
        public void OnProfilesApply()
        {
            if (wndParent != null && wndParent.profileSelector != null)
            {
                wndParent.LastAppliedMediaProfileName = GetSelectedProfile();
                if (wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.bIsValueChanged && IsSystemProfile(wndParent.LastAppliedMediaProfileName))
                {
                    wndParent.radioButtonCurrentSettings.IsChecked = true;                    
                    wndParent.LastAppliedMediaProfileName = ServiceLibrary.Utils.LoadResource("ProfileComboDefault");
                }
            }
        }

        /// <summary>
        /// Restores the selection to the last applied profile, or to current settings when none was
        /// applied; wndParent must already be set.
        /// </summary>
        public void OnProfilesCancel()
        {
            if (wndParent.profileSelector != null)
            {
                if (wndParent.LastAppliedMediaProfileName != null)
                {
                    SelectProfile(wndParent.LastAppliedMediaProfileName);
                }
                else
                {
                    SelectProfile(ServiceLibrary.Utils.LoadResource("ProfileComboDefault"));
                }
            }
        }

        /// <summary>
        /// Mirrors the radio selection into the combo under IsInternalUpdate. Then, only for
        /// changes not made by this class, it loads the selected profile and shows its values. A
        /// non-preset selection is remembered in LastSelectedMediaProfileName, and a preset clears
        /// it.
        /// </summary>
        public void RadioButtonSelectionChanged()
        {
            // Runs on every call, internal or not, so the combo tracks the radios.
            ShowProfileInCombo(GetSelectedProfile());
            if (!IsInternalUpdate)
            {
                string selectedProfile = GetSelectedProfile();
                if (selectedProfile != null)
                {
                    CProfilesData curProfilesData = GetMediaProfileData(selectedProfile);
                    // Reads the flag that GetMediaProfileData just set on the shared request;
                    // after a successful read of current settings that flag is false, so that
                    // label is remembered too.
                    if (!wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.IsPresetProfile)
                    {
                        LastSelectedMediaProfileName = selectedProfile;
                    }
                    else
                    {
                        LastSelectedMediaProfileName = null;
                    }

                    UpdateMediaProfileDatatoUI(curProfilesData);
                }
            }
        }

        /// <summary>
        /// Sets the combo selection with IsInternalUpdate forced on, then restores the previous
        /// value. A nested call therefore leaves the caller's flag intact, and the combo handler
        /// only updates the menu items.
        /// </summary>
        private void ShowProfileInCombo(string profileName)
        {
            Boolean isInternalUpdate = IsInternalUpdate;
            IsInternalUpdate = true;
            wndParent.mediaProfilesSelector.comboProfileSelector.SelectedItem = profileName;
            IsInternalUpdate = isInternalUpdate;
        }

        /// <summary>
        /// Menu states are updated on every selection change, internal or not; profile data is
        /// loaded only for changes not made by this class.
        /// </summary>
        private void ComboProfileSelectorSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The as cast yields null for a non-string item or for no selection, which disables
            // both menu items.
            string selectedProfile = wndParent.mediaProfilesSelector.comboProfileSelector.SelectedItem as string;
            Boolean isUserProfile = (selectedProfile != null) && IsUserProfile(selectedProfile);

            // Rename and Delete work on user profiles only
            wndParent.mediaProfilesSelector.menuItemRenameProfile.IsEnabled = isUserProfile;
            wndParent.mediaProfilesSelector.menuItemDeleteProfile.IsEnabled = isUserProfile;

            if (!IsInternalUpdate && selectedProfile != null)
            {
                if (isUserProfile)
                {
                    // All radios are cleared so GetSelectedProfile falls through to the combo and
                    // returns this user profile.
                    wndParent.radioButtonCurrentSettings.IsChecked = false;
                    wndParent.radioButtonBrightenMovie.IsChecked = false;
                    wndParent.radioButtonDarkenMovie.IsChecked = false;
                    wndParent.radioButtonDefaultProfile.IsChecked = false;
                    wndParent.radioButtonVividColors.IsChecked = false;
                    UpdateMediaProfileDatatoUI(GetMediaProfileData(selectedProfile));
                }
                else
                {
                    // Other names go to SelectProfile, which checks the matching radio, or sets
                    // the combo item again for a name it does not know.
                    SelectProfile(selectedProfile);
                }
            }
        }

        private void ButtonSaveProfileClicked(object sender, RoutedEventArgs e)
        {
            ValidateAndCreateNewMediaProfile();
        }

        private void MenuItemRenameProfileClicked(object sender, RoutedEventArgs e)
        {
            ValidateAndRenameMediaProfile();
        }

        private void MenuItemDeleteProfileClicked(object sender, RoutedEventArgs e)
        {
            ValidateAndDeleteMediaProfile();
        }

        /// <summary>
        /// Deletes the selected profile only when it is a user profile and the user confirms. The
        /// DELETE request is handed over, the combo is rebuilt from a fresh service list, and the
        /// selection returns to current settings.
        /// </summary>
        private void ValidateAndDeleteMediaProfile()
        {
            string profileName = GetSelectedProfile();
            if (profileName != null && IsUserProfile(profileName))
            {
                GfxMessageBoxResult msgResult = GfxMessageBoxControl.ShowDialogMe(wndParent, WindowStartupLocation.CenterOwner, ServiceLibrary.Utils.LoadResource("ProfilesDeleteConfirmationMessage"),
                                          ServiceLibrary.Utils.LoadResource("ApplicationName"), GfxMessageBoxImage.Warning, GfxMessageBoxButton.YesNo, false);
                if (GfxMessageBoxResult.Yes == msgResult)
                {
                    wndParent.m_gfxFunc.m_builder.profilesData.uiProfileCategory = (uint)Utils.CUI_PROFILE_CATEGORY.PROF_CATEGORY_MEDIA;
                    wndParent.m_gfxFunc.m_builder.profilesData.uiProfileOps = (uint)Utils.CUI_PROFILE_OPS.PROF_OPS_DELETE;
                    wndParent.m_gfxFunc.m_builder.profilesData.mediaSettings.uiProfilePreference = (uint)Utils.CUI_PROFILE_PREFERENCE.PROF_PREF_USER_DEFINED;
                    wndParent.m_gfxFunc.m_builder.profilesData.profileName = profileName;

                    // Code 2 with PROF_OPS_DELETE is the pair that MediaFunc.ServiceProfilesData
                    // turns into MediaService.DeleteProfile.
                    wndParent.m_gfxFunc.m_builder.profilesData.IsServiceReq = 2;
                    wndParent.m_gfxFunc.m_builder.profilesData.ProfilesInstance = wndParent.m_gfxFunc.m_builder.profilesData;
                    UpdateMediaProfilesCombo();
                    // The selection moves to current settings instead of staying on the removed
                    // name.
                    wndParent.radioButtonCurrentSettings.IsChecked = true;
                }
            }
        }
    }
}
