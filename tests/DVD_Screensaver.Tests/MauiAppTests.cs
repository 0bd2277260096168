using DVD_Screensaver.Core;
using MauiHost;
using Microsoft.Maui.Controls;
using SkiaSharp;

namespace DVD_Screensaver.Tests;

/// <summary>The MAUI app through the stand-in device's start, with settings in a temporary folder.</summary>
public sealed class MauiAppTests : IDisposable
{
    private readonly string _dataHome = Directory.CreateTempSubdirectory("dvd-xdg-").FullName;

    public MauiAppTests() => Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);

    public void Dispose() => Directory.Delete(_dataHome, recursive: true);

    [Fact]
    public void AppStartsAndTheLogoMovesInsideTheWhiteFrame()
    {
        var device = new DeviceHost(400, 300);

        device.Run(TimeSpan.FromSeconds(0.3));
        (double X, double Y) first = LogoCentre(device.Frame);
        device.Run(TimeSpan.FromSeconds(0.3));
        (double X, double Y) second = LogoCentre(device.Frame);

        Assert.NotEqual(first, second);
        using var bitmap = SKBitmap.FromImage(device.Frame);
        Assert.Equal(SKColors.White, bitmap.GetPixel(1, 1));
    }

    [Fact]
    public void GearOpensTheSettingsWhichAreShownAndSavedAtOnce()
    {
        var device = new DeviceHost(400, 300);
        var page = (MainPage)device.CurrentPage;
        var host = page.FindByName<Grid>("SettingsHost");

        device.Dispatcher.Dispatch(() => page.FindByName<ImageButton>("SettingsButton").SendClicked());
        device.Run(TimeSpan.FromSeconds(0.05));
        Assert.True(host.IsVisible);

        device.Dispatcher.Dispatch(() =>
        {
            page.FindByName<Slider>("SpeedSlider").Value = 8;
            page.FindByName<Switch>("ExplosionSwitch").IsToggled = false;
        });
        device.Run(TimeSpan.FromSeconds(0.05));
        Assert.Equal("Speed: 8", page.FindByName<Label>("SpeedLabel").Text);
        Assert.StartsWith(_dataHome, DvdSettings.DefaultDirectory());
        DvdSettings saved = DvdSettings.Load(DvdSettings.DefaultDirectory());
        Assert.Equal(8, saved.SpeedLevel);
        Assert.False(saved.CornerExplosion);

        device.Dispatcher.Dispatch(() => FindButton(page, "Close").SendClicked());
        device.Run(TimeSpan.FromSeconds(0.05));
        Assert.False(host.IsVisible);
    }

    [Fact]
    public void HelpShowsTheUserGuide()
    {
        var device = new DeviceHost(400, 300);

        device.Dispatcher.Dispatch(() => FindButton(device.CurrentPage, "Help").SendClicked());
        device.Run(TimeSpan.FromSeconds(0.2));

        Assert.IsType<UserGuidePage>(device.CurrentPage);
    }

    private static Button FindButton(IVisualTreeElement root, string text) =>
        DeviceHost.Descendants(root).OfType<Button>().First(b => b.Text == text);

    /// <summary>Centre of the pixels drawn in a palette colour.</summary>
    private static (double X, double Y) LogoCentre(SKImage? frame)
    {
        Assert.NotNull(frame);
        using var bitmap = SKBitmap.FromImage(frame);
        var palette = LogoPalette.Colors.Select(c => new SKColor(c.R, c.G, c.B)).ToHashSet();
        var points = (from y in Enumerable.Range(0, bitmap.Height)
                      from x in Enumerable.Range(0, bitmap.Width)
                      where palette.Contains(bitmap.GetPixel(x, y))
                      select (x, y)).ToList();
        Assert.NotEmpty(points);
        return (points.Average(p => p.x), points.Average(p => p.y));
    }
}
