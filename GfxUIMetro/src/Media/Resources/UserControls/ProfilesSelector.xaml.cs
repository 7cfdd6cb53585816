/*
 * Fills the profile picker's save button, options menu and the menu's delete and rename items with
 * text from ServiceLibrary.Utils.LoadResource when the control is built. Any item whose loaded
 * text is empty is collapsed, so an action without a label is removed rather than shown blank.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace GfxUIMetro.Media.Resources.UserControls
{
    /// <summary>
    /// Interaction logic for ProfilesSelector.xaml
    /// </summary>
    public partial class ProfilesSelector : UserControl
    {
        /// <summary>
        /// ProfilesSelector
        /// </summary>
        public ProfilesSelector()
        {
            InitializeComponent();
            buttonSaveProfile.Content = ServiceLibrary.Utils.LoadResource("ProfileButtonSave");
            // Collapsed rather than Hidden, so the button gives up its slot in the horizontal
            // StackPanel and the menu moves left to close the gap.
            if (buttonSaveProfile.Content.Equals(""))
            {
                buttonSaveProfile.Visibility = System.Windows.Visibility.Collapsed;
            }

            menuProfileOptions.Header = ServiceLibrary.Utils.LoadResource("ProfileMenuOptions");
            if (menuProfileOptions.Header.Equals(""))
            {
                menuProfileOptions.Visibility = System.Windows.Visibility.Collapsed;
            }

            menuItemDeleteProfile.Header = ServiceLibrary.Utils.LoadResource("ProfileOptionsDelete");
            if (menuItemDeleteProfile.Header.Equals(""))
            {
                menuItemDeleteProfile.Visibility = System.Windows.Visibility.Collapsed;
            }

            menuItemRenameProfile.Header = ServiceLibrary.Utils.LoadResource("ProfileOptionsRename");
            if (menuItemRenameProfile.Header.Equals(""))
            {
                menuItemRenameProfile.Visibility = System.Windows.Visibility.Collapsed;
            }

            InitToolTipsForProfiles();
        }

        /// <summary>
        /// Sets Tooltips for Profiles Selector
        /// </summary>
        private void InitToolTipsForProfiles()
        {
        }
    }
}
