/*
 * A modal dialog that asks for a profile name, in create mode (name box editable, new-name panel
 * collapsed) or rename mode (existing name read-only, new name typed). The constructor sets the
 * mode, and the Loaded handler sets focus and disables OK. Each text-change handler empties a box
 * over 32 characters and enables OK only for non-blank text. OK rejects a backslash in the box for
 * the current mode and sets DialogResult true only when that check passes. Callers then read
 * ProfileName or NewProfileName.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ServiceLibrary;
using GfxUIMetro.Media.CustomControls.GfxDialogWindow;

namespace GfxUIMetro.Media.Resources.UserControls
{
    /// <summary>
    /// Interaction logic for ProfileNameDialog.xaml
    /// </summary>
    public partial class ProfileNameDialog : GfxDialogWindow
    {
        /// <summary>
        /// Holds the existing or entered name; written by the ProfileName setter and, in create
        /// mode, by a valid OK.
        /// </summary>
        string m_szProfileName;
        /// <summary>
        /// Stays null unless OK is pressed in rename mode with text that has no backslash.
        /// </summary>
        string m_szNewProfileName;
        bool m_bRenameCtrl;
        /// <summary>
        /// The setter also fills the text box, so set it after construction to prefill; the getter
        /// returns the field, not the box.
        /// </summary>
        public string ProfileName
        {
            get
            {
                return this.m_szProfileName;
            }
            set
            {
                this.m_szProfileName = value;
                this.textBoxProfileName.Text = value;
            }
        }

        public string NewProfileName
        {
            get
            {
                return this.m_szNewProfileName;
            }
        }

        /// <summary>
        /// bRenameCtrl false gives create mode, where Height 0 collapses the new-name panel; true
        /// makes the existing name read-only.
        /// </summary>
        public ProfileNameDialog(string szDescription, bool bRenameCtrl)
        {
            InitializeComponent();
            this.m_bRenameCtrl = bRenameCtrl;
            this.Title = Utils.LoadResource("ApplicationName");
            this.textBoxDescription.Text = szDescription;
            this.lblProfileName.Text = Utils.LoadResource("ProfileName");
            this.lblNewProfileName.Text = Utils.LoadResource("NewProfileName");
            this.btnOK.Content = Utils.LoadResource("OK");
            this.btnCancel.Content = Utils.LoadResource("Cancel");
            if (!bRenameCtrl)
            {
                this.textBoxProfileName.IsReadOnly = false;
                this.stackPanelNewProfileName.Height = 0;
            }
            else
            {
                this.textBoxProfileName.IsReadOnly = true;
            }
            Owner = MainWindow.Current;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Both flags start true so the check skipped by the current mode never blocks; a
            // backslash in the checked box clears it and keeps the dialog open.
            bool bOldRet = true;
            bool bNewRet = true;

            string szProfileName = this.textBoxProfileName.Text;
            // The read-only state set in the constructor selects which box is validated.
            if (this.textBoxProfileName.IsReadOnly == false)
            {
                if (szProfileName.Contains('\\'))
                {
                    string message = Utils.LoadResource("ProfilesErrorInvalidData");
                    GfxMessageBoxControl.ShowDialogMe(this, WindowStartupLocation.CenterOwner, message, Utils.LoadResource("ApplicationName"),
                                                      GfxMessageBoxImage.Warning, GfxMessageBoxButton.Ok, false);
                    // Clearing the box raises its text-changed handler, which disables OK because
                    // the trimmed text is empty.
                    this.textBoxProfileName.Text = "";
                    bOldRet = false;
                }
                else
                {
                    this.m_szProfileName = this.textBoxProfileName.Text;
                }
            }

            string szNewProfileName = this.textBoxNewProfileName.Text;
            if (this.textBoxProfileName.IsReadOnly == true)
            {
                if (szNewProfileName.Contains('\\'))
                {
                    string message = Utils.LoadResource("ProfilesErrorInvalidData");
                    GfxMessageBoxControl.ShowDialogMe(this, WindowStartupLocation.CenterOwner, message, Utils.LoadResource("ApplicationName"),
                                                      GfxMessageBoxImage.Warning, GfxMessageBoxButton.Ok, false);
                    this.textBoxNewProfileName.Text = "";
                    bNewRet = false;
                }
                else
                {
                    this.m_szNewProfileName = this.textBoxNewProfileName.Text;
                }
            }

            if (bOldRet)
            {
                if (bNewRet)
                {
                    // Setting DialogResult to true on a modal WPF window closes it.
                    this.DialogResult = true;
                }
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult, so ShowDialog does not return true.
            this.Close();
        }

        private void textBoxProfileNameChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            // The limit is 32 characters: typing a 33rd character shows the warning and empties
            // the whole box.
            if (32 < tb.Text.Length)
            {
                string message = Utils.LoadResource("ProfilesErrorNameLengthExceeded");
                GfxMessageBoxControl.ShowDialogMe(this, WindowStartupLocation.CenterOwner, message, Utils.LoadResource("ApplicationName"),
                                                  GfxMessageBoxImage.Warning, GfxMessageBoxButton.Ok, false);
                tb.Text = "";
            }

            string szEnteredPrfl = tb.Text;
            // Whitespace-only input counts as empty, so "   " leaves OK disabled.
            szEnteredPrfl = szEnteredPrfl.Trim();

            if (szEnteredPrfl.Length == 0)
            {
                this.btnOK.IsEnabled = false;
            }
            else
            {
                this.btnOK.IsEnabled = true;
            }
        }

        /// <summary>
        /// Applies the same length and blank rules; both handlers write btnOK.IsEnabled, so the box
        /// edited last decides its state.
        /// </summary>
        private void textBoxNewProfileNameChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            if (32 < tb.Text.Length)
            {
                string message = Utils.LoadResource("ProfilesErrorNameLengthExceeded");
                GfxMessageBoxControl.ShowDialogMe(this, WindowStartupLocation.CenterOwner, message, Utils.LoadResource("ApplicationName"),
                                                  GfxMessageBoxImage.Warning, GfxMessageBoxButton.Ok, false);
                tb.Text = "";
            }

            string szEnteredPrfl = tb.Text;
            szEnteredPrfl = szEnteredPrfl.Trim();

            if (szEnteredPrfl.Length == 0)
            {
                this.btnOK.IsEnabled = false;
            }
            else
            {
                this.btnOK.IsEnabled = true;
            }
        }

        private void GfxDialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Focuses the editable box and removes the other from tab order.
            if (this.m_bRenameCtrl)
            {
                Keyboard.Focus(this.textBoxNewProfileName);
                this.textBoxProfileName.IsTabStop = false;
            }
            else
            {
                Keyboard.Focus(this.textBoxProfileName);
                this.textBoxNewProfileName.IsTabStop = false;
            }

            // Runs after any prefill through ProfileName, so OK stays disabled until the user
            // edits the focused box.
            this.btnOK.IsEnabled = false;
        }

    }
}
