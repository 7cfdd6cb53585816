using System.Windows;

namespace GfxUIMetro.Media.CustomControls.GfxDialogWindow
{
    /// <summary>
    /// Base window of the Media page's dialogs: a fixed-size tool window without a taskbar button
    /// that sizes itself to its content and opens centred on its owner.
    /// </summary>
    public class GfxDialogWindow : Window
    {
        public GfxDialogWindow()
        {
            WindowStyle = WindowStyle.ToolWindow;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            MinWidth = 300;
        }
    }
}
