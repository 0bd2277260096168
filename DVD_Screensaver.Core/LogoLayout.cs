/*
 * Sizes the logo from the canvas so it keeps its design aspect ratio inside the bordered play
 * field. It also holds a fixed color palette whose indexes wrap around when cycling.
 */
namespace DVD_Screensaver.Core;

/// <summary>Shared sizing so the screen saver and the app match.</summary>
public static class LogoLayout
{
    /// <summary>Relative size vs the inner play field (0–1).</summary>
    public const double BoxFraction = 0.2;

    public static (double W, double H) SizeForViewport(double screenWidth, double screenHeight)
    {
        // The logo is sized against the inner field left after the border ring, not the full
        // canvas.
        var layout = PlayfieldLayout.ForCanvas((float)screenWidth, (float)screenHeight);
        return SizeForInner(layout.InnerWidth, layout.InnerHeight);
    }

    public static (double W, double H) SizeForInner(double innerWidth, double innerHeight)
    {
        innerWidth = Math.Max(1, innerWidth);
        innerHeight = Math.Max(1, innerHeight);

        var targetW = innerWidth * BoxFraction;
        var targetH = innerHeight * BoxFraction;
        // The 1e-6 floor stops a zero design width from dividing by zero.
        var ratio = DvdLogo.DesignHeight / Math.Max(1e-6, DvdLogo.DesignWidth);

        var w = targetW;
        var h = w * ratio;
        // Width drives the size unless the matching height exceeds its 20% target. For example,
        // with inner 1000x150 and ratio 0.5, w=200 gives h=100, which is over 30, so h becomes 30
        // and w becomes 60.
        if (h > targetH)
        {
            h = targetH;
            w = h / ratio;
        }

        // Keep inside the play field with a little room (stroke + glide path).
        var maxW = Math.Max(8, innerWidth - 8);
        var maxH = Math.Max(8, innerHeight - 8);
        if (w > maxW)
        {
            w = maxW;
            h = w * ratio;
        }

        if (h > maxH)
        {
            h = maxH;
            w = h / ratio;
        }

        // The final floor of 8 can break the aspect ratio in very small fields.
        return (Math.Max(8, w), Math.Max(8, h));
    }
}

/// <summary>Shared color cycling so the screen saver and the app stay in sync.</summary>
public static class LogoPalette
{
    public static readonly RgbColor[] Colors =
    {
        new(255, 48, 48),
        new(48, 220, 72),
        new(40, 170, 255),
        new(255, 214, 32),
        new(255, 64, 214),
        new(255, 132, 24),
        new(245, 245, 245),
        new(48, 255, 210),
        new(164, 96, 255),
        new(255, 92, 128),
    };

    public static int NextIndex(int current)
    {
        if (Colors.Length == 0)
        {
            return 0;
        }

        // A negative index restarts the cycle at the first color.
        if (current < 0)
        {
            return 0;
        }

        // With ten colors, index 9 wraps to 0.
        return (current + 1) % Colors.Length;
    }

    public static RgbColor At(int index)
    {
        if (Colors.Length == 0)
        {
            return new RgbColor(255, 255, 255);
        }

        // Negative indexes clamp to the first color instead of wrapping from the end.
        if (index < 0)
        {
            index = 0;
        }

        return Colors[index % Colors.Length];
    }
}
