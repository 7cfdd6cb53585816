using System.Diagnostics;
using System.IO;
using System.Windows;

namespace FDSetup
{
    /// <summary>
    /// Starts the log and the main window; ends with the exit code the window set and restarts the
    /// computer when the user asked for it on the Done page.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            Global.log = Global.CreateLog(Path.Combine(Path.GetTempPath(), "FDSetup.log"));

            // Silent mode and usage end the process inside the constructor.
            MainWindow window = new MainWindow();
            window.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            e.ApplicationExitCode = FDSetup.MainWindow._exitCode;

            if (FDSetup.MainWindow._rebootRequired)
            {
                Global.log.Information("Restarting the computer.");
                Process.Start(new ProcessStartInfo("shutdown.exe", "/r /t 0") { UseShellExecute = false, CreateNoWindow = true });
            }

            base.OnExit(e);
        }
    }
}
