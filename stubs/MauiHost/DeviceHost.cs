// Stand-in for the device: starts the app as a platform would, shows its window at a fixed size
// and runs its UI loop, with no screen.
using DVD_Screensaver;
using SkiaSharp;
using SkiaSharp.Views.Maui.Controls;

namespace MauiHost;

public sealed class DeviceHost
{
    private readonly MauiContext _mauiContext;
    private readonly double _width;
    private readonly double _height;

    public DeviceHost(double width, double height)
    {
        _width = width;
        _height = height;
        Dispatcher = new LoopDispatcher();

        MauiApp mauiApp = MauiProgram.CreateMauiApp();
        _mauiContext = new MauiContext(mauiApp.Services);
        var app = (Application)mauiApp.Services.GetRequiredService<IApplication>();
        app.Handler = new StandInHandler(_mauiContext);
        Window = (Window)((IApplication)app).CreateWindow(new ActivationState(_mauiContext));
        Shell = (Shell)Window.Page!;
        AttachHandlers(Window);

        // A platform asks the visible shell content for its page when it first shows it.
        ((IShellContentController)Shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent();
        Refresh();
    }

    public LoopDispatcher Dispatcher { get; }

    public Window Window { get; }

    public Shell Shell { get; }

    public Page CurrentPage => Shell.CurrentPage;

    /// <summary>The last frame of the first Skia canvas on the current page.</summary>
    public SKImage? Frame => Descendants(CurrentPage).OfType<SKCanvasView>().FirstOrDefault()?.LastFrame;

    public void Run(TimeSpan duration) => Dispatcher.Run(duration, Refresh);

    public void SaveFrame(string path)
    {
        SKImage frame = Frame ?? throw new InvalidOperationException("No frame has been drawn.");
        using SKData png = frame.Encode(SKEncodedImageFormat.Png, 100);
        using FileStream file = File.Create(path);
        png.SaveTo(file);
    }

    /// <summary>Gives new elements a handler, then lays out the current page at the window's size.</summary>
    private void Refresh()
    {
        AttachHandlers(Window);
        IView page = CurrentPage;
        page.Measure(_width, _height);
        page.Arrange(new Rect(0, 0, _width, _height));
    }

    private void AttachHandlers(Element root)
    {
        foreach (Element element in Descendants(root).Prepend(root).OfType<Element>())
        {
            element.Handler ??= new StandInHandler(_mauiContext);
        }
    }

    public static IEnumerable<IVisualTreeElement> Descendants(IVisualTreeElement root) =>
        root.GetVisualChildren().SelectMany(child => Descendants(child).Prepend(child));
}
