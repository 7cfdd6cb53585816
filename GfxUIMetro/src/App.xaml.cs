using System.Diagnostics;
using System.Threading;
using System.Windows;
using GfxUIMetro.Display;
using GfxUIMetro.Media;
using GfxUIMetro.Options;
using GfxUIMetro.Power;
using ServiceLibrary.HelperClasses.Win32API;

namespace GfxUIMetro
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        private Mutex _mSingleAppInstanceMutex;

        public static MainWindow homeWindow;
        public static GfxUIMetro.Display.MainWindow displayWindow;
        public static GfxUIMetro.Media.MainWindow mediaWindow;
        public static GfxUIMetro.Power.MainWindow powerWindow;
        public static GfxUIMetro.Options.MainWindow optionsWindow;

        public static string[] args;

        public void AppStartup(object sender, StartupEventArgs e)
        {
            if(e.Args.Length > 0)
            {
                args = e.Args;
            }

            try
            {
                // First try to open the existing mutex.
                _mSingleAppInstanceMutex = Mutex.OpenExisting("GfxUIMetro");
                Process curProcess = Process.GetCurrentProcess();
                // If this succeeds, bring the already running instance to the foreground.
                Process[] processes = Process.GetProcessesByName(curProcess.ProcessName);
                foreach (Process p in processes)
                {
                    if (p.Id != curProcess.Id)
                    {
                        NativeMethods.SetForegroundWindow(p.MainWindowHandle);
                        break;
                    }
                }

                // Kill the second instance.
                Process.GetCurrentProcess().Kill();
            }
            // If exception is thrown this is the first instance.
            catch (System.Exception)
            {
                bool createdNew;
                _mSingleAppInstanceMutex = new Mutex(false, "GfxUIMetro", out createdNew);
                // Another instance may have created it since the check above.
                if (!createdNew)
                {
                    Process.GetCurrentProcess().Kill();
                }
                homeWindow = new MainWindow();
                // Show the Wpf form.
                homeWindow.Show();
            }
        }
    }

}
