/*
 * Settings panel for the speed level and the corner explosion, with a slider, minus and plus
 * buttons, and a checkbox. Values are set from code through properties that mute the control
 * events, so loading never raises Changed. User edits raise Changed, and the host applies those
 * edits to its settings object.
 */
using System.Windows;
using DVD_Screensaver.Core;

namespace DVD_Screensaver.Screensaver;

public partial class SettingsPanel : System.Windows.Controls.UserControl
{
    /// <summary>
    /// Set while code writes to a control, so the resulting change events don't count as user
    /// edits.
    /// </summary>
    private bool _suppress;

    public event Action? Changed;
    public event Action? CloseRequested;

    public SettingsPanel() => InitializeComponent();

    public int SpeedLevel
    {
        // The slider can hold fractional values, and the level is that value rounded to the
        // nearest whole number.
        get => (int)Math.Round(SpeedSlider.Value);
        set
        {
            _suppress = true;
            // Clamped to the engine's speed levels, so the - and + buttons stop at the ends.
            SpeedSlider.Value = Math.Clamp(value, BounceEngine.MinSpeedLevel, BounceEngine.MaxSpeedLevel);
            SpeedValue.Text = SpeedLevel.ToString();
            _suppress = false;
        }
    }

    public bool CornerExplosion
    {
        get => ExplosionCheck.IsChecked == true;
        set
        {
            _suppress = true;
            ExplosionCheck.IsChecked = value;
            _suppress = false;
        }
    }

    public void LoadFrom(DvdSettings settings)
    {
        SpeedLevel = settings.SpeedLevel;
        CornerExplosion = settings.CornerExplosion;
    }

    public void ApplyTo(DvdSettings settings)
    {
        settings.SpeedLevel = SpeedLevel;
        settings.CornerExplosion = CornerExplosion;
        settings.Clamp();
    }

    private void Speed_OnChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // Events fired while the XAML loads, before IsLoaded is true, are ignored.
        if (!IsLoaded || _suppress) return;
        SpeedValue.Text = SpeedLevel.ToString();
        Changed?.Invoke();
    }

    private void Slower_OnClick(object sender, RoutedEventArgs e)
    {
        // The setter mutes the slider event and clamps the value, so Changed is raised exactly
        // once here, even at the lowest level.
        SpeedLevel -= 1;
        Changed?.Invoke();
    }

    private void Faster_OnClick(object sender, RoutedEventArgs e)
    {
        SpeedLevel += 1;
        Changed?.Invoke();
    }

    private void Explosion_OnChanged(object sender, RoutedEventArgs e)
    {
        if (!IsLoaded || _suppress) return;
        Changed?.Invoke();
    }

    private void Close_OnClick(object sender, RoutedEventArgs e) => CloseRequested?.Invoke();
}
