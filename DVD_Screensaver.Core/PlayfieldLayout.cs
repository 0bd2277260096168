namespace DVD_Screensaver.Core;

/// <summary>Layout of the border / rainbow ring around the black field, in canvas pixels.</summary>
public readonly struct PlayfieldLayout
{
    public float CanvasWidth { get; init; }
    public float CanvasHeight { get; init; }

    /// <summary>Outer rainbow rectangle in canvas space.</summary>
    public float OuterLeft { get; init; }
    public float OuterTop { get; init; }
    public float OuterWidth { get; init; }
    public float OuterHeight { get; init; }

    /// <summary>Ring width (evenly on all four edges).</summary>
    public float Thickness { get; init; }

    /// <summary>Black inner field (where the logo glides).</summary>
    public float InnerLeft { get; init; }
    public float InnerTop { get; init; }
    public float InnerWidth { get; init; }
    public float InnerHeight { get; init; }

    /// <summary>
    /// Ring thickness is 1.6% of the shorter side, clamped to 8–20 px; 1080 gives about 17.3.
    /// </summary>
    public static PlayfieldLayout ForCanvas(float canvasWidth, float canvasHeight)
    {
        canvasWidth = Math.Max(1, canvasWidth);
        canvasHeight = Math.Max(1, canvasHeight);

        var side = Math.Min(canvasWidth, canvasHeight);
        var raw = side * 0.016f;
        var thickness = Math.Clamp(raw, 8f, 20f);
        // On small canvases, caps the ring at a sixth of the short side so the inner field stays
        // open.
        thickness = Math.Min(thickness, Math.Max(1f, side / 6f));

        return new PlayfieldLayout
        {
            CanvasWidth = canvasWidth,
            CanvasHeight = canvasHeight,
            OuterLeft = 0,
            OuterTop = 0,
            OuterWidth = canvasWidth,
            OuterHeight = canvasHeight,
            Thickness = thickness,
            InnerLeft = thickness,
            InnerTop = thickness,
            InnerWidth = Math.Max(1, canvasWidth - (2 * thickness)),
            InnerHeight = Math.Max(1, canvasHeight - (2 * thickness)),
        };
    }
}
