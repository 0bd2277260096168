/*
 * Reads the command line and the process path into a launch request, then opens the one window
 * that the request's mode calls for.
 */
using System.Windows;
using DVD_Screensaver.Core;

namespace DVD_Screensaver.Screensaver;

public partial class App : Application
{
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        var request = LaunchRequest.Parse(e.Args, Environment.ProcessPath);

        switch (request.Mode)
        {
            case RunMode.Settings:
                new SettingsWindow().Show();
                break;

            case RunMode.Preview:
                ScreensaverWindow.CreatePreview(request.ParentHwnd).Show();
                break;

            // Every other mode, such as screensaver or windowed, gets a full window that keeps
            // that mode for its exit and cursor rules.
            default:
                new ScreensaverWindow(request.Mode).Show();
                break;
        }
    }
}
