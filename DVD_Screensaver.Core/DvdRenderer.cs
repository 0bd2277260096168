/*
 * Draws one frame: clear to black, compute a PlayfieldLayout for the canvas size, then draw the
 * explosion and logo inside the inner playfield, and finally draw the white frame around the outer
 * edge. The order sets the stacking: the explosion is drawn before the logo, so the logo sits on
 * top of it. The frame comes last and covers anything that reaches the border. The logo path is
 * built once and shared by every call. Its size comes from the engine's LogoWidth and LogoHeight,
 * and its position from engine X/Y.
 */
using System;
using SkiaSharp;

namespace DVD_Screensaver.Core;

/// <summary>
/// Draws the logo, corner explosion, and border frame. Shared by both the
/// windowed and screen-saver frontends so they stay pixel-identical.
/// </summary>
public static class DvdRenderer
{
    /// <summary>
    /// Built once from DvdLogo in design units and reused for every frame; DrawLogo scales it to
    /// the engine's logo size each time.
    /// </summary>
    private static readonly SKPath Logo = DvdLogo.Create();

    /// <summary>
    /// Clears to black, draws the explosion and the logo on top, then the four-edge
    /// border of the playfield layout frame.
    /// </summary>
    public static void Draw(SKCanvas canvas, BounceEngine engine, ExplosionSim? explosion, float canvasWidth, float canvasHeight)
    {
        canvas.Clear(SKColors.Black);

        PlayfieldLayout layout = PlayfieldLayout.ForCanvas(canvasWidth, canvasHeight);

        canvas.Save();
        // Until Restore, everything is drawn in inner-playfield coordinates, so engine X/Y and the
        // explosion origin need no further offset.
        canvas.Translate(layout.InnerLeft, layout.InnerTop);

        // Shake displaces the explosion overlay only; the logo stays at its engine position.
        double shakeX = 0;
        double shakeY = 0;
        if (explosion is { Active: true })
        {
            // The shake follows ShockOpacity. At impact each offset lies within ±5 px, and it
            // shrinks to zero as the explosion ages; Random.Shared makes it differ on every frame.
            double amplitude = 10.0 * explosion.ShockOpacity;
            shakeX = (Random.Shared.NextDouble() - 0.5) * amplitude;
            shakeY = (Random.Shared.NextDouble() - 0.5) * amplitude;
            DrawExplosion(canvas, explosion, shakeX, shakeY, layout.InnerWidth, layout.InnerHeight);
        }

        // A null explosion still draws the logo, so callers without an explosion sim get a plain
        // bouncer.
        if (explosion is null || explosion.LogoVisible)
        {
            DrawLogo(canvas, engine);
        }

        canvas.Restore();
        // Drawn after Restore, so the frame uses outer canvas coordinates and ignores the inner
        // translation.
        DrawScreenFrame(canvas, layout);
    }

    /// <summary>
    /// White filled bars of the frame thickness along all four outer edges.
    /// </summary>
    private static void DrawScreenFrame(SKCanvas canvas, PlayfieldLayout layout)
    {
        using var paint = new SKPaint
        {
            IsAntialias = false,
            Style = SKPaintStyle.Fill,
            Color = SKColors.White,
        };

        float w = layout.OuterWidth;
        float h = layout.OuterHeight;
        float t = layout.Thickness;

        // Top, bottom, left and right bars; the vertical bars overlap the horizontal ones at the
        // corners.
        canvas.DrawRect(0, 0, w, t, paint);
        canvas.DrawRect(0, h - t, w, t, paint);
        canvas.DrawRect(0, 0, t, h, paint);
        canvas.DrawRect(w - t, 0, t, h, paint);
    }

    private static void DrawLogo(SKCanvas canvas, BounceEngine engine)
    {
        RgbColor rgb = LogoPalette.At(engine.ColorIndex);

        // Logo outlines follow LogoWidth and LogoHeight exactly; X/Y come from
        // the bounce engine.
        float scaleX = (float)(engine.LogoWidth / DvdLogo.DesignWidth);
        // Example: a design width of 200 with LogoWidth 100 gives scaleX 0.5; the axes scale
        // independently, so the aspect can change.
        float scaleY = (float)(engine.LogoHeight / DvdLogo.DesignHeight);

        canvas.Save();
        // Translate comes before Scale, so the position stays in pixels while only the path is
        // scaled.
        canvas.Translate((float)engine.X, (float)engine.Y);
        canvas.Scale(scaleX, scaleY);

        using var paint = new SKPaint
        {
            IsAntialias = true,
            Style = SKPaintStyle.Fill,
            Color = new SKColor(rgb.R, rgb.G, rgb.B),
        };

        canvas.DrawPath(Logo, paint);
        canvas.Restore();
    }

    private static void DrawExplosion(
        SKCanvas canvas,
        ExplosionSim explosion,
        double shakeX,
        double shakeY,
        float canvasWidth,
        float canvasHeight)
    {
        float cx = (float)(explosion.OriginX + shakeX);
        float cy = (float)(explosion.OriginY + shakeY);

        // Skips a flash that would be nearly invisible; at impact FlashOpacity 0.85 gives alpha
        // 216.
        if (explosion.FlashOpacity > 0.01)
        {
            byte flashAlpha = (byte)(explosion.FlashOpacity * 255.0);
            using var flash = new SKPaint
            {
                IsAntialias = false,
                Color = new SKColor(255, 236, 210, flashAlpha),
            };
            // Covers the size that Draw passes in, which is the inner playfield and not the full
            // canvas.
            canvas.DrawRect(0, 0, canvasWidth, canvasHeight, flash);
        }

        byte shockAlpha = (byte)Math.Clamp(explosion.ShockOpacity * 220.0, 0, 255);
        // The disc grows 90 px per second of age from 18 px, so it reaches 108 px at Age 1.0.
        float discRadius = 18f + (float)(explosion.Age * 90.0);

        using (var discShader = SKShader.CreateRadialGradient(
                   new SKPoint(cx, cy),
                   discRadius,
                   new[]
                   {
                       new SKColor(255, 230, 140, shockAlpha),
                       new SKColor(255, 80, 0, 0),
                   },
                   new[] { 0f, 1f },
                   SKShaderTileMode.Clamp))
        {
            using var discPaint = new SKPaint { IsAntialias = true, Shader = discShader };
            // The disc is slightly flattened, with a vertical radius of 85% of the horizontal one.
            canvas.DrawOval(cx, cy, discRadius, discRadius * 0.85f, discPaint);
        }

        if (explosion.ShockOpacity > 0.02)
        {
            using var ring = new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Stroke,
                StrokeWidth = 3f,
                Color = new SKColor(255, 200, 80, (byte)(explosion.ShockOpacity * 200)),
            };
            // The ring's vertical radius is 78% of ShockRadius, which makes it a flatter ellipse
            // than the disc.
            canvas.DrawOval(cx, cy, (float)explosion.ShockRadius, (float)(explosion.ShockRadius * 0.78), ring);
        }

        for (int i = 0; i < explosion.ParticleCount; i++)
        {
            ExplosionParticle p = explosion.ParticleAt(i);
            // Particles whose life has run out stay in the array but are not drawn.
            if (p.Life <= 0)
            {
                continue;
            }

            // lifeFrac fades alpha and radius together. At half life the alpha is 127 and the
            // radius is half of Size.
            double lifeFrac = Math.Clamp(p.Life / p.MaxLife, 0.0, 1.0);

            using var fill = new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Fill,
                Color = new SKColor(p.R, p.G, p.B, (byte)(lifeFrac * 255.0)),
            };

            float r = (float)(p.Size * lifeFrac);
            canvas.DrawCircle((float)(p.X + shakeX), (float)(p.Y + shakeY), r, fill);
        }
    }
}
