/*
 * Each frame, SkiaSharp draws straight into a WriteableBitmap's back buffer, and that bitmap is
 * then painted over the whole element. The bitmap is kept and reused until the element's pixel
 * size changes.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DVD_Screensaver.Core;
using SkiaSharp;

namespace DVD_Screensaver.Screensaver;

/// <summary>
/// Draws the bouncing logo and any corner explosion each frame using SkiaSharp.
/// </summary>
internal sealed class DvdSurface : FrameworkElement
{
    private WriteableBitmap? _bitmap;
    private int _pixelW, _pixelH;

    public BounceEngine? Engine { get; set; }
    public ExplosionSim? Explosion { get; set; }

    protected override void OnRender(DrawingContext dc)
    {
        // Sizes round up to whole pixels, so an element 100.4 wide gets a 101-pixel bitmap that is
        // then scaled back to 100.4.
        int w = Math.Max(1, (int)Math.Ceiling(ActualWidth));
        int h = Math.Max(1, (int)Math.Ceiling(ActualHeight));
        // With no engine yet, or an area under two pixels, only black is drawn.
        if (w < 2 || h < 2 || Engine is null)
        {
            dc.DrawRectangle(Brushes.Black, null, new Rect(0, 0, ActualWidth, ActualHeight));
            return;
        }

        EnsureBitmap(w, h);
        var wb = _bitmap!;
        // The back buffer is written only between Lock and Unlock, and the dirty rect makes WPF
        // pick up the new pixels.
        wb.Lock();
        try
        {
            using var surface = SKSurface.Create(new SKImageInfo(w, h, SKColorType.Bgra8888, SKAlphaType.Premul), wb.BackBuffer, wb.BackBufferStride);
            DvdRenderer.Draw(surface.Canvas, Engine, Explosion, w, h);
            wb.AddDirtyRect(new Int32Rect(0, 0, w, h));
        }
        finally
        {
            wb.Unlock();
        }

        dc.DrawImage(wb, new Rect(0, 0, ActualWidth, ActualHeight));
    }

    private void EnsureBitmap(int w, int h)
    {
        if (_bitmap is not null && _pixelW == w && _pixelH == h)
            return;

        _pixelW = w;
        _pixelH = h;
        _bitmap = new WriteableBitmap(w, h, 96, 96, PixelFormats.Bgra32, null);
    }
}
