// Stand-in for the platform handlers: it hands each element the app's MauiContext and lays out
// the cross-platform layouts, with no native view behind them.
namespace MauiHost;

internal sealed class StandInHandler(IMauiContext mauiContext) : IViewHandler
{
    public IElement? VirtualView { get; private set; }

    public IMauiContext? MauiContext { get; private set; } = mauiContext;

    public object? PlatformView => null;

    public object? ContainerView => null;

    public bool HasContainer { get; set; }

    IView? IViewHandler.VirtualView => VirtualView as IView;

    public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;

    public void SetVirtualView(IElement view) => VirtualView = view;

    public void UpdateValue(string property)
    {
    }

    public void Invoke(string command, object? args = null)
    {
    }

    public void DisconnectHandler() => VirtualView = null;

    public Size GetDesiredSize(double widthConstraint, double heightConstraint) =>
        VirtualView is ICrossPlatformLayout layout
            ? layout.CrossPlatformMeasure(widthConstraint, heightConstraint)
            : Size.Zero;

    public void PlatformArrange(Rect frame)
    {
        if (VirtualView is ICrossPlatformLayout layout)
        {
            layout.CrossPlatformArrange(new Rect(Point.Zero, frame.Size));
        }
    }
}
