// Stand-in for SkiaSharp.Views.Maui.Controls.SKCanvasView, which the registry does not serve.
// With no platform to present it, the view paints into an offscreen surface of its own size and
// keeps that frame for the host to save.
using SkiaSharp.Views.Maui;

namespace SkiaSharp.Views.Maui.Controls;

public class SKCanvasView : View
{
    public event EventHandler<SKPaintSurfaceEventArgs>? PaintSurface;

    /// <summary>The last painted frame; null until the view has a size and has been invalidated.</summary>
    public SKImage? LastFrame { get; private set; }

    public void InvalidateSurface()
    {
        int width = (int)Math.Round(Width);
        int height = (int)Math.Round(Height);
        if (width <= 0 || height <= 0)
        {
            return;
        }

        var info = new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Premul);
        using SKSurface surface = SKSurface.Create(info);
        PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
        LastFrame?.Dispose();
        LastFrame = surface.Snapshot();
    }
}
