/*
 * Loads the app's XAML, then gives each requested window a new AppShell page.
 */
namespace DVD_Screensaver;

public partial class App : Application
{
    public App()
    {
        InitializeComponent();
    }

    protected override Window CreateWindow(IActivationState? activationState) => new(new AppShell());
}
