/*
 * Builds and shows a modal dialog holding a message, an optional warning icon, and either an OK
 * button or a Yes/No pair, then returns which button closed it. ShowDialogMe sets up a fresh
 * instance and blocks in ShowDialog. The click handler stores the choice in m_result and closes
 * the window, and ShowDialogMe then reads m_result.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using ServiceLibrary;
using GfxUIMetro.Media.CustomControls.GfxDialogWindow;

namespace GfxUIMetro.Media.Resources.UserControls
{
    public enum GfxMessageBoxImage
    {
        None,
        Warning
    }

    public enum GfxMessageBoxButton
    {
        Ok,
        YesNo
    }

    public enum GfxMessageBoxResult
    {
        None,
        Ok,
        Yes,
        No
    }

    /// <summary>
    /// Interaction logic for GfxMessageBoxControl.xaml: the Media page's modal message box.
    /// </summary>
    public partial class GfxMessageBoxControl : GfxDialogWindow
    {
        /// <summary>
        /// Stays None when the window closes without a button click, for example from the title bar
        /// close button.
        /// </summary>
        GfxMessageBoxResult m_result = GfxMessageBoxResult.None;

        public GfxMessageBoxControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows message with the given buttons and returns the one pressed (None when the box
        /// is closed without a button). Every caller passes false as the last argument and none
        /// gives it a meaning, so it is not used.
        /// </summary>
        public static GfxMessageBoxResult ShowDialogMe(Window owner, WindowStartupLocation startupLocation, string message, string caption,
                                                       GfxMessageBoxImage image, GfxMessageBoxButton button, bool unused)
        {
            GfxMessageBoxControl messageBox = new GfxMessageBoxControl();
            messageBox.Owner = owner;
            messageBox.WindowStartupLocation = startupLocation;
            messageBox.Title = caption;
            messageBox.textMessage.Text = message;
            if (GfxMessageBoxImage.Warning == image)
            {
                // Converts the native system warning icon handle into a WPF BitmapSource so the
                // Image control can show it.
                messageBox.imageMessage.Source = Imaging.CreateBitmapSourceFromHIcon(SystemIcons.Warning.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            else
            {
                // Collapsed rather than hidden, so the empty image takes no layout space.
                messageBox.imageMessage.Visibility = Visibility.Collapsed;
            }

            // All three captions come from localized resources, whichever buttons end up visible.
            messageBox.btnOk.Content = Utils.LoadResource("OK");
            messageBox.btnYes.Content = Utils.LoadResource("Yes");
            messageBox.btnNo.Content = Utils.LoadResource("No");
            if (GfxMessageBoxButton.YesNo == button)
            {
                messageBox.btnOk.Visibility = Visibility.Collapsed;
                // In WPF, Enter clicks the IsDefault button and Escape clicks the IsCancel button,
                // so Enter gives Yes and Escape gives No.
                messageBox.btnYes.IsDefault = true;
                messageBox.btnNo.IsCancel = true;
            }
            else
            {
                messageBox.btnYes.Visibility = Visibility.Collapsed;
                messageBox.btnNo.Visibility = Visibility.Collapsed;
                // OK is both default and cancel, so Enter and Escape both return Ok.
                messageBox.btnOk.IsDefault = true;
                messageBox.btnOk.IsCancel = true;
            }

            messageBox.ShowDialog();
            return messageBox.m_result;
        }

        private void ButtonClicked(object sender, RoutedEventArgs e)
        {
            // Any sender other than OK or Yes is treated as No.
            if (sender == btnOk)
                m_result = GfxMessageBoxResult.Ok;
            else if (sender == btnYes)
                m_result = GfxMessageBoxResult.Yes;
            else
                m_result = GfxMessageBoxResult.No;
            Close();
        }
    }
}
