using DVD_Screensaver.Core;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

namespace DVD_Screensaver.Views;

/// <summary>
/// Skia canvas that fits the bouncer to its pixel size and advances it on a dispatcher timer.
/// </summary>
public sealed class DvdView : SKCanvasView
{
    private readonly BounceEngine _engine;
    private readonly ExplosionSim _explosion;
    private readonly DvdSettings _settings;
    private readonly System.Diagnostics.Stopwatch _clock = System.Diagnostics.Stopwatch.StartNew();
    private readonly Random _rng = new();
    private IDispatcherTimer? _timer;
    private TimeSpan _last;
    private int _pixelW, _pixelH;

    public DvdView(BounceEngine engine, ExplosionSim explosion, DvdSettings settings)
    {
        _engine = engine;
        _explosion = explosion;
        _settings = settings;
        PaintSurface += OnPaintSurface;
    }

    /// <summary>
    /// Ticks about 60 times a second; each tick advances by the time measured since the last one.
    /// </summary>
    public void Start()
    {
        if (_timer is null)
        {
            _timer = Dispatcher.CreateTimer();
            _timer.Interval = TimeSpan.FromSeconds(1.0 / 60.0);
            _timer.Tick += OnTick;
        }

        _last = _clock.Elapsed;
        _timer.Start();
    }

    public void Stop() => _timer?.Stop();

    public void ApplySpeed() => _engine.SetSpeedLevel(_settings.SpeedLevel);

    private void OnTick(object? sender, EventArgs e)
    {
        TimeSpan now = _clock.Elapsed;
        double dt = (now - _last).TotalSeconds;
        _last = now;
        DvdPlayback.Step(_engine, _explosion, _settings.CornerExplosion, dt, _rng.Next());
        InvalidateSurface();
    }

    /// <summary>
    /// Refits the playfield and logo whenever the pixel size changes, then draws the frame.
    /// </summary>
    private void OnPaintSurface(object? sender, SKPaintSurfaceEventArgs e)
    {
        int w = e.Info.Width;
        int h = e.Info.Height;
        if (w != _pixelW || h != _pixelH)
        {
            _pixelW = w;
            _pixelH = h;
            var layout = PlayfieldLayout.ForCanvas(w, h);
            var (logoW, logoH) = LogoLayout.SizeForViewport(w, h);
            _engine.SetBounds(layout.InnerWidth, layout.InnerHeight, logoW, logoH);
        }

        DvdRenderer.Draw(e.Surface.Canvas, _engine, _explosion, w, h);
    }
}
