/*
 * Standalone settings window that loads the saved settings and writes them back to disk on every
 * change and again on close.
 */
using DVD_Screensaver.Core;

namespace DVD_Screensaver.Screensaver;

public partial class SettingsWindow : System.Windows.Window
{
    private readonly DvdSettings _settings;

    public SettingsWindow()
    {
        _settings = DvdSettings.Load(DvdSettings.DefaultDirectory());
        InitializeComponent();
        Settings.LoadFrom(_settings);
        Settings.Changed += () =>
        {
            Settings.ApplyTo(_settings);
            _settings.Save(DvdSettings.DefaultDirectory());
        };
        // Closing applies and saves once more before the window closes.
        Settings.CloseRequested += () =>
        {
            Settings.ApplyTo(_settings);
            _settings.Save(DvdSettings.DefaultDirectory());
            Close();
        };
    }
}
