/*
 * Runs the bouncing logo as a full-screen screensaver, a window, or a child of a preview host. A
 * per-frame Rendering handler measures elapsed time and steps the engine and the explosion, then
 * asks the surface to redraw. Settings come from disk at construction, and every panel change is
 * written back to disk. In screensaver mode, input closes the window only after a short arming
 * delay and only while settings are hidden. The cursor is hidden and shown again through a
 * counter, so the two calls stay balanced.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using DVD_Screensaver.Core;

namespace DVD_Screensaver.Screensaver;

public partial class ScreensaverWindow : Window
{
    private readonly RunMode _mode;
    private readonly IntPtr _previewParent;
    private readonly DvdSettings _settings;
    private readonly ExplosionSim _explosion = new();
    /// <summary>
    /// Paired with _lastTicks so that each frame measures the real time since the previous one.
    /// </summary>
    private readonly System.Diagnostics.Stopwatch _clock = System.Diagnostics.Stopwatch.StartNew();
    private readonly Random _rng = new();
    private BounceEngine? _engine;
    private long _lastTicks;
    /// <summary>
    /// Position that mouse travel is measured from; null means the next move sets it.
    /// </summary>
    private Point? _originMouse;
    private bool _exitArmed;
    private System.Windows.Threading.DispatcherTimer? _previewWatch;
    /// <summary>
    /// Number of ShowCursor(false) calls this window still has to undo; the helpers below keep it
    /// at 0 or 1.
    /// </summary>
    private int _cursorHidden;

    public ScreensaverWindow(RunMode mode, IntPtr previewParent = default)
    {
        _mode = mode;
        _previewParent = previewParent;
        _settings = DvdSettings.Load(DvdSettings.DefaultDirectory());

        InitializeComponent();
        Surface.Explosion = _explosion;
        Settings.LoadFrom(_settings);
        Settings.Changed += OnSettingsChanged;
        Settings.CloseRequested += () => SettingsHost.Visibility = Visibility.Collapsed;

        Loaded += OnLoaded;
        Closed += OnClosed;
        SizeChanged += (_, _) => FitEngineToSurface();
        KeyDown += OnKeyDown;
        MouseMove += OnMouseMove;
        MouseLeftButtonDown += OnMouseLeftButtonDown;
        // Wired to both the tunnelling and the bubbling event, so one move can run the handler
        // twice.
        PreviewMouseMove += OnMouseMove;

        if (IsPreview)
        {
            SettingsButton.Visibility = Visibility.Collapsed;
            // Reparenting waits for SourceInitialized because it needs the window handle.
            SourceInitialized += (_, _) => ParentToPreview();
        }
    }

    public static ScreensaverWindow CreatePreview(IntPtr parentHwnd) =>
        new(RunMode.Preview, parentHwnd);

    private bool IsPreview => _mode == RunMode.Preview;
    private bool IsScreensaver => _mode == RunMode.Screensaver;
    private bool ExitOnMouse => IsScreensaver && SettingsHost.Visibility != Visibility.Visible;

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        if (IsPreview)
        {
            SettingsButton.Visibility = Visibility.Collapsed;
            StartPreviewWatch();
        }
        else
        {
            CoverVirtualScreen();
            if (IsScreensaver)
            {
                Topmost = true;
                HideCursor();
                // Movement during the first 750 ms only moves the origin. Once armed, the origin
                // is cleared so the next move starts a fresh measurement.
                var arm = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromMilliseconds(750) };
                arm.Tick += (_, _) =>
                {
                    _exitArmed = true;
                    _originMouse = null;
                    arm.Stop();
                };
                arm.Start();
            }
            else
            {
                ShowInTaskbar = true;
            }
        }

        FitEngineToSurface();
        // Resetting the tick mark here keeps startup time out of the first frame's step.
        _lastTicks = _clock.ElapsedTicks;
        System.Windows.Media.CompositionTarget.Rendering += OnFrame;
    }

    private void CoverVirtualScreen()
    {
        WindowState = WindowState.Normal;
        Left = SystemParameters.VirtualScreenLeft;
        Top = SystemParameters.VirtualScreenTop;
        Width = SystemParameters.VirtualScreenWidth;
        Height = SystemParameters.VirtualScreenHeight;
    }

    private void ParentToPreview()
    {
        if (_previewParent == IntPtr.Zero) return;

        var hwnd = new WindowInteropHelper(this).EnsureHandle();
        NativeMethods.SetParent(hwnd, _previewParent);

        var style = NativeMethods.GetWindowLongPtr(hwnd, NativeMethods.GWL_STYLE);
        // Adding WS_CHILD makes the window a child of the preview host instead of a top-level
        // window.
        style = (IntPtr)(style.ToInt64() | NativeMethods.WS_CHILD | 0x10000000L);
        NativeMethods.SetWindowLongPtr(hwnd, NativeMethods.GWL_STYLE, style);

        // Fills the host's client area, with at least 1×1 pixels.
        if (NativeMethods.GetClientRect(_previewParent, out var rc))
        {
            int w = Math.Max(1, rc.Right - rc.Left);
            int h = Math.Max(1, rc.Bottom - rc.Top);
            NativeMethods.SetWindowPos(hwnd, IntPtr.Zero, 0, 0, w, h,
                NativeMethods.SWP_NOZORDER | NativeMethods.SWP_NOACTIVATE);
            Width = w;
            Height = h;
        }
    }

    private void StartPreviewWatch()
    {
        if (_previewParent == IntPtr.Zero) return;
        _previewWatch = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromMilliseconds(400) };
        _previewWatch.Tick += (_, _) =>
        {
            // Polled every 400 ms, and the window closes once the host window no longer exists.
            if (_previewParent != IntPtr.Zero && !NativeMethods.IsWindow(_previewParent))
                Close();
        };
        _previewWatch.Start();
    }

    private void FitEngineToSurface()
    {
        double vw = Surface.ActualWidth;
        double vh = Surface.ActualHeight;
        // Before layout the surface can report 0, so the window size is used instead, with at
        // least 8 on each side.
        if (vw < 8 || vh < 8) { vw = Math.Max(8, Width); vh = Math.Max(8, Height); }

        var layout = PlayfieldLayout.ForCanvas((float)vw, (float)vh);
        var (logoW, logoH) = LogoLayout.SizeForViewport(vw, vh);

        // The first call creates the engine with a random seed. Later calls, on resize, keep the
        // engine and only update its bounds and speed.
        if (_engine is null)
        {
            _engine = BounceEngine.CreateRandom(layout.InnerWidth, layout.InnerHeight, logoW, logoH, _settings.SpeedLevel, _rng.Next());
            Surface.Engine = _engine;
        }
        else
        {
            _engine.SetBounds(layout.InnerWidth, layout.InnerHeight, logoW, logoH);
            _engine.SetSpeedLevel(_settings.SpeedLevel);
        }
    }

    private void OnFrame(object? sender, EventArgs e)
    {
        long now = _clock.ElapsedTicks;
        // Seconds since the last frame; for example, 166,667 ticks at a frequency of 10,000,000
        // give about 0.0167 s.
        double dt = (now - _lastTicks) / (double)System.Diagnostics.Stopwatch.Frequency;
        _lastTicks = now;
        // A zero or negative step is skipped, and no redraw is requested.
        if (dt <= 0) return;

        if (_engine is not null)
            DvdPlayback.Step(_engine, _explosion, _settings.CornerExplosion, dt, _rng.Next());

        // This leads to DvdSurface.OnRender, which draws the new state.
        Surface.InvalidateVisual();
    }

    private void OnSettingsChanged()
    {
        // Only the speed has to be pushed into the engine. The corner-explosion flag is read from
        // _settings on every frame.
        Settings.ApplyTo(_settings);
        _settings.Save(DvdSettings.DefaultDirectory());
        _engine?.SetSpeedLevel(_settings.SpeedLevel);
    }

    private void SettingsButton_OnClick(object sender, RoutedEventArgs e)
    {
        e.Handled = true;
        Settings.LoadFrom(_settings);
        SettingsHost.Visibility = Visibility.Visible;
        ShowCursor();
    }

    private void SettingsHost_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Only a click on the backdrop itself closes the panel, not a click inside it. The event
        // is always marked handled.
        if (ReferenceEquals(e.OriginalSource, SettingsHost))
            SettingsHost.Visibility = Visibility.Collapsed;
        e.Handled = true;
    }

    private void SettingsButton_OnMouseEnter(object sender, MouseEventArgs e)
    {
        SettingsButton.Opacity = 1.0;
        ShowCursor();
    }

    private void SettingsButton_OnMouseLeave(object sender, MouseEventArgs e) =>
        SettingsButton.Opacity = 0.55;

    private void OnKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            if (SettingsHost.Visibility == Visibility.Visible)
            {
                SettingsHost.Visibility = Visibility.Collapsed;
                e.Handled = true;
            }
            else if (IsScreensaver || _mode == RunMode.Windowed)
            {
                Close();
            }
        }
        else if (e.Key == Key.S && (Keyboard.Modifiers & ModifierKeys.Control) == 0)
        {
            SettingsButton_OnClick(sender, new RoutedEventArgs());
        }
        else if (IsScreensaver && SettingsHost.Visibility != Visibility.Visible)
        {
            Close();
        }
    }

    private void OnMouseMove(object sender, MouseEventArgs e)
    {
        // While the pointer is over the button or the settings, the origin follows it, so this
        // movement never counts toward exit.
        if (SettingsButton.IsMouseOver || SettingsHost.Visibility == Visibility.Visible)
        {
            ShowCursor();
            _originMouse = e.GetPosition(this);
            return;
        }
        if (!ExitOnMouse) return;
        if (!_exitArmed) { _originMouse = e.GetPosition(this); return; }

        var p = e.GetPosition(this);
        // After arming the origin is null, so the first move only sets it.
        _originMouse ??= p;
        double dx = p.X - _originMouse.Value.X;
        double dy = p.Y - _originMouse.Value.Y;
        // The squared distance is compared with 64, so a move of 6 px on each axis gives 72 and
        // closes the window.
        if (dx * dx + dy * dy > 64) // ~8px move threshold
            Close();
    }

    private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (SettingsHost.Visibility == Visibility.Visible) return;
        if (SettingsButton.IsMouseOver) return;
        if (IsScreensaver) Close();
    }

    private void HideCursor()
    {
        // The loop stops once the counter is 1, so repeated calls never hide the cursor more than
        // once.
        while (_cursorHidden < 1)
        {
            NativeMethods.ShowCursor(false);
            _cursorHidden++;
        }
    }

    private void ShowCursor()
    {
        while (_cursorHidden > 0)
        {
            NativeMethods.ShowCursor(true);
            _cursorHidden--;
        }
    }

    private void OnClosed(object? sender, EventArgs e)
    {
        // Rendering is a static event, so without this OnFrame would keep firing after the window
        // closes.
        System.Windows.Media.CompositionTarget.Rendering -= OnFrame;
        _previewWatch?.Stop();
        ShowCursor();
    }
}
