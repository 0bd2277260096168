namespace DVD_Screensaver.Core;

/// <summary>Portable sRGB color for compositing (no UI framework types).</summary>
public readonly record struct RgbColor(byte R, byte G, byte B);
