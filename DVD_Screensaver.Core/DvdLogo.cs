using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SkiaSharp;

namespace DVD_Screensaver.Core;

/// <summary>
/// Loads the DVD video glyph from the embedded SVG.
/// </summary>
public static class DvdLogo
{
    private static readonly SKPath Template;

    /// <summary>Bounding box of the embedded mark's artwork.</summary>
    public static float DesignWidth { get; }

    /// <summary>Bounding box of the embedded mark's artwork.</summary>
    public static float DesignHeight { get; }

    /// <summary>
    /// Runs once. A missing or bad embedded SVG throws here and makes the type unusable for the
    /// process.
    /// </summary>
    static DvdLogo()
    {
        Template = LoadSvgPath();

        // Normalize so the artwork's bounding box starts at the origin;
        // this lets the renderer draw at translate + scale * LogoWidth/Height.
        SKRect bounds = Template.Bounds;
        // Shifting the bounds to the origin means translating by engine X/Y places the artwork's
        // top-left exactly at the logo box.
        if (bounds.Left != 0 || bounds.Top != 0)
        {
            Template.Transform(SKMatrix.CreateTranslation(-bounds.Left, -bounds.Top));
            bounds = Template.Bounds;
        }

        // The minimum of 1 prevents division by zero in the renderer's scale for a degenerate
        // path.
        DesignWidth = Math.Max(1, bounds.Width);
        DesignHeight = Math.Max(1, bounds.Height);

        // Even-odd fill keeps enclosed counter holes open instead of
        // painting the letters solid.
        Template.FillType = SKPathFillType.EvenOdd;
    }

    /// <summary>
    /// Returns a fresh copy of the design-size silhouette path (caller disposes).
    /// </summary>
    public static SKPath Create()
    {
        // Returns a copy so callers cannot transform the shared template.
        return new SKPath(Template);
    }

    private static SKPath LoadSvgPath()
    {
        var assembly = typeof(DvdLogo).Assembly;
        string? resourceName = assembly
            .GetManifestResourceNames()
            .FirstOrDefault(n => n.EndsWith("dvd_logo.svg", StringComparison.OrdinalIgnoreCase));

        if (resourceName is null)
        {
            throw new InvalidOperationException(
                "Embedded dvd_logo.svg not found. Resources: " +
                string.Join(", ", assembly.GetManifestResourceNames()));
        }

        using Stream stream = assembly.GetManifestResourceStream(resourceName)
            ?? throw new InvalidOperationException($"Could not open {resourceName}.");

        XDocument document = XDocument.Load(stream);
        XElement? pathElement = document
            .Descendants()
            .FirstOrDefault(e => e.Name.LocalName == "path" && !string.Equals(
                (string?)e.Attribute("display"), "none", StringComparison.OrdinalIgnoreCase));

        if (pathElement is null)
        {
            throw new InvalidOperationException("SVG has no visible path.");
        }

        string? pathData = (string?)pathElement.Attribute("d");

        if (string.IsNullOrWhiteSpace(pathData))
        {
            throw new InvalidOperationException("SVG path has no d attribute.");
        }

        SKPath? parsed = SKPath.ParseSvgPathData(pathData);
        if (parsed is null)
        {
            throw new InvalidOperationException("Could not parse SVG path data.");
        }

        if (parsed.IsEmpty)
        {
            throw new InvalidOperationException("Parsed SVG path is empty.");
        }

        return parsed;
    }
}
