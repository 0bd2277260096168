/*
 * Hosts the bouncing-logo view and an overlay for editing its settings. Settings are loaded from
 * the default directory when the page is built, then passed to the engine and view. They are saved
 * again whenever a control changes or the overlay closes. Animation and keeping the screen on
 * follow whether the page is visible. The _suppress flag keeps control events raised while the
 * controls are filled in from settings from writing back.
 */
using DVD_Screensaver.Core;
using DVD_Screensaver.Views;

namespace DVD_Screensaver;

public partial class MainPage : ContentPage
{
    private readonly DvdSettings _settings;
    private readonly BounceEngine _engine = new(400, 300, 80, 34);
    private readonly ExplosionSim _explosion = new();
    private DvdView? _view;
    /// <summary>
    /// Starts true so that events fired during InitializeComponent return before _settings is
    /// assigned.
    /// </summary>
    private bool _suppress = true;

    public MainPage()
    {
        InitializeComponent();
        _settings = DvdSettings.Load(DvdSettings.DefaultDirectory());
        _engine.SetSpeedLevel(_settings.SpeedLevel);
        _view = new DvdView(_engine, _explosion, _settings);
        CanvasHost.Content = _view;
        LoadSettingsUi();
        _suppress = false;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        DeviceDisplay.KeepScreenOn = true;
        _view?.Start();
    }

    protected override void OnDisappearing()
    {
        DeviceDisplay.KeepScreenOn = false;
        _view?.Stop();
        base.OnDisappearing();
    }

    private void OnSettingsClicked(object sender, EventArgs e)
    {
        LoadSettingsUi();
        SettingsHost.IsVisible = true;
    }

    private void OnSettingsCloseClicked(object sender, EventArgs e) => CloseSettings();

    private void OnSettingsScrimTapped(object sender, TappedEventArgs e) => CloseSettings();

    private void CloseSettings()
    {
        Persist();
        SettingsHost.IsVisible = false;
    }

    private async void OnHelpClicked(object sender, EventArgs e)
    {
        Persist();
        SettingsHost.IsVisible = false;
        // Saves before navigating, since OnDisappearing stops the view but does not persist
        // anything.
        await Shell.Current.GoToAsync(nameof(UserGuidePage));
    }

    private void OnSpeedChanged(object sender, ValueChangedEventArgs e)
    {
        if (_suppress) return;
        // Rounds to a whole level, so 3.6 becomes 4. Writing it back snaps the slider, and the
        // event this raises sets the same level again.
        _settings.SpeedLevel = (int)Math.Round(e.NewValue);
        SpeedSlider.Value = _settings.SpeedLevel;
        SpeedLabel.Text = $"Speed: {_settings.SpeedLevel}";
        Persist();
    }

    private void OnExplosionToggled(object sender, ToggledEventArgs e)
    {
        if (_suppress) return;
        _settings.CornerExplosion = e.Value;
        Persist();
    }

    private void LoadSettingsUi()
    {
        // Setting the controls below would otherwise re-enter the change handlers and trigger
        // saves.
        _suppress = true;
        SpeedSlider.Value = _settings.SpeedLevel;
        SpeedLabel.Text = $"Speed: {_settings.SpeedLevel}";
        ExplosionSwitch.IsToggled = _settings.CornerExplosion;
        _suppress = false;
    }

    private void Persist()
    {
        // Clamps first, so the engine speed and the saved file both get the bounded values.
        _settings.Clamp();
        _view?.ApplySpeed();
        _settings.Save(DvdSettings.DefaultDirectory());
    }
}
