using DVD_Screensaver.Core;
using SkiaSharp;

namespace DVD_Screensaver.Tests;

public class DvdRendererTests
{
    [Fact]
    public void DrawsTheLogoInItsPaletteColourAtTheEnginePlaceInsideTheWhiteFrame()
    {
        const int width = 400, height = 300;
        var layout = PlayfieldLayout.ForCanvas(width, height);
        var (logoW, logoH) = LogoLayout.SizeForViewport(width, height);
        var engine = new BounceEngine(layout.InnerWidth, layout.InnerHeight, logoW, logoH);
        engine.ResetGrid(3, 2, 1, 1, colorIndex: 3);
        using var surface = SKSurface.Create(new SKImageInfo(width, height));

        DvdRenderer.Draw(surface.Canvas, engine, new ExplosionSim(), width, height);

        using var image = surface.Snapshot();
        using var bitmap = SKBitmap.FromImage(image);

        RgbColor logo = LogoPalette.At(3);
        Assert.Equal(new SKColor(logo.R, logo.G, logo.B), bitmap.GetPixel(
            (int)(layout.InnerLeft + engine.CenterX), (int)(layout.InnerTop + engine.CenterY)));
        Assert.Equal(SKColors.White, bitmap.GetPixel(2, 2));
        Assert.Equal(SKColors.White, bitmap.GetPixel(width - 2, height / 2));
        Assert.Equal(SKColors.Black, bitmap.GetPixel(width - (int)layout.Thickness - 2, height - (int)layout.Thickness - 2));
    }
}
