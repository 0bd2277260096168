/*
 * Holds the speed level and the corner-explosion switch, stored as key=value lines in a text file.
 * Load starts from the defaults and applies the recognized keys in order, so a later line
 * overrides an earlier one. It skips blank lines, comment lines, lines without a key and unknown
 * keys, then clamps once. Save clamps, creates the directory and rewrites the whole file using the
 * short key names that Load also accepts.
 */
using System;
using System.IO;

namespace DVD_Screensaver.Core;

public sealed class DvdSettings
{
    public const string FileName = "settings.txt";

    public int SpeedLevel { get; set; } = BounceEngine.DefaultSpeedLevel;

    public bool CornerExplosion { get; set; } = true;

    public static string DefaultDirectory()
    {
        string appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        // This is a per-user folder under local application data.
        return Path.Combine(appData, "telreVex", "DVD_Screensaver");
    }

    public void Clamp()
    {
        SpeedLevel = Math.Clamp(SpeedLevel, BounceEngine.MinSpeedLevel, BounceEngine.MaxSpeedLevel);
    }

    public static DvdSettings Load(string directory)
    {
        var settings = new DvdSettings();

        if (string.IsNullOrWhiteSpace(directory))
        {
            return settings;
        }

        string path = Path.Combine(directory, FileName);
        if (!File.Exists(path))
        {
            return settings;
        }

        foreach (string raw in File.ReadAllLines(path))
        {
            string line = raw.Trim();
            // Lines beginning with '#' or ';' are comments.
            if (line.Length == 0 || line.StartsWith('#') || line.StartsWith(';'))
            {
                continue;
            }

            int equals = line.IndexOf('=');
            // Also rejects a line with an empty key such as "=5", where the '=' sits at index 0.
            if (equals <= 0)
            {
                continue;
            }

            // Keys match regardless of case, so "SpeedLevel" and "speedlevel" are the same; the
            // value keeps its case.
            string key = line[..equals].Trim().ToLowerInvariant();
            string value = line[(equals + 1)..].Trim();

            switch (key)
            {
                case "speed":
                case "speedlevel":
                    // Text that is not an integer leaves the previous speed in place. An
                    // out-of-range number is kept for now and clamped after the loop, so speed=42
                    // ends up as 10.
                    if (int.TryParse(value, out int speed))
                    {
                        settings.SpeedLevel = speed;
                    }
                    break;

                case "explode":
                case "cornerexplosion":
                    // Text that is not recognized, such as "maybe", keeps the value already set.
                    settings.CornerExplosion = ParseBool(value, settings.CornerExplosion);
                    break;
            }
        }

        // Clamping after the loop means that only the final value of each key is limited.
        settings.Clamp();
        return settings;
    }

    public void Save(string directory)
    {
        Clamp();
        Directory.CreateDirectory(directory);

        string path = Path.Combine(directory, FileName);
        string text =
            "speed=" + SpeedLevel.ToString() + Environment.NewLine +
            "explode=" + (CornerExplosion ? "1" : "0") + Environment.NewLine;

        // Replaces any existing file. Comments and unknown keys from earlier edits are lost.
        File.WriteAllText(path, text);
    }

    private static bool ParseBool(string value, bool fallback)
    {
        if (string.Equals(value, "1", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(value, "true", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(value, "yes", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(value, "on", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        if (string.Equals(value, "0", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(value, "false", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(value, "no", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(value, "off", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        // The comparisons above are case-insensitive, so "TRUE" and "Off" are accepted.
        return fallback;
    }
}
