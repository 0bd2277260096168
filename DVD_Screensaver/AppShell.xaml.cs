/*
 * Sets up the app shell and registers a navigation route to the user guide page.
 */
namespace DVD_Screensaver;

public partial class AppShell : Shell
{
    public AppShell()
    {
        InitializeComponent();
        Routing.RegisterRoute(nameof(UserGuidePage), typeof(UserGuidePage));
    }
}
