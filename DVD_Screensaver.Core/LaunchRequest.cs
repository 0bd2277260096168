using System;
using System.Collections.Generic;

namespace DVD_Screensaver.Core;

/// <summary>
/// What the app was launched as, parsed from command-line arguments only. Launch parsing is
/// separated from app wiring so the semantics are testable in plain .NET.
/// </summary>
/// <remarks>
/// Standard Windows Desktop Screen Saver arg protocol:
/// <c>/s</c> = run full-screen; <c>/c</c> = configure (optionally <c>/c:HWND</c> parent);
/// <c>/p HWND</c> = preview inside the Screen Saver Settings dialog's little monitor.
/// Launching with no arguments means a normal resizable window.
/// </remarks>
public readonly record struct LaunchRequest(
    RunMode Mode,
    nint ParentHwnd)
{
    /// <summary>
    /// Parses Screen Saver protocol arguments. The <paramref name="executablePath"/>
    /// fallback (a literal <c>.scr</c> filename) exists for stub launchers / renamed
    /// copies; plain <c>dotnet DVD_Screensaver.dll</c> has no <c>.scr</c> extension.
    /// </summary>
    public static LaunchRequest Parse(IReadOnlyList<string>? args, string? executablePath = null)
    {
        // With no arguments, a launch from a .scr file runs as the screen saver and anything else
        // opens a window.
        if (args is null || args.Count == 0)
        {
            if (LooksLikeScreensaverFile(executablePath))
            {
                return new LaunchRequest(RunMode.Screensaver, ParentHwnd: 0);
            }

            return new LaunchRequest(RunMode.Windowed, ParentHwnd: 0);
        }

        // First recognized flag wins — the protocol has one mode per launch.
        for (int i = 0; i < args.Count; i++)
        {
            string raw = args[i];
            if (string.IsNullOrWhiteSpace(raw))
            {
                continue;
            }

            // Accepts "/x", "-x" or a bare "x", each with an optional ":value". Flags are compared
            // in lower case.
            SplitFlag(raw, out string flag, out string? inlineValue);
            if (flag.Length == 0)
            {
                continue;
            }

            if (flag is "s" or "screensaver")
            {
                return new LaunchRequest(RunMode.Screensaver, ParentHwnd: 0);
            }

            if (flag is "c" or "config" or "configure")
            {
                // Handles both "/c:123" and "/c 123". A missing or unparsable handle gives 0.
                nint parent = ReadHwnd(inlineValue, args, i);
                return new LaunchRequest(RunMode.Settings, parent);
            }

            if (flag is "p" or "preview")
            {
                nint parent = ReadHwnd(inlineValue, args, i);
                return new LaunchRequest(RunMode.Preview, parent);
            }

            if (flag is "w" or "windowed" or "d")
            {
                return new LaunchRequest(RunMode.Windowed, ParentHwnd: 0);
            }
        }

        // Unknown-only arg lists fall back to the .scr path check or windowed.
        if (LooksLikeScreensaverFile(executablePath))
        {
            return new LaunchRequest(RunMode.Screensaver, ParentHwnd: 0);
        }

        return new LaunchRequest(RunMode.Windowed, ParentHwnd: 0);
    }

    /// <summary>
    /// A purely textual check on the path; the file itself is never examined.
    /// </summary>
    public static bool LooksLikeScreensaverFile(string? path)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            return false;
        }

        // EndsWith on the full path string.
        return path.EndsWith(".scr", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Splits <c>/c:123</c> into flag <c>c</c> + inline value <c>123</c>; leaves Windows
    /// style <c>/s</c> with no value (value is the next arg, if any).
    /// </summary>
    private static void SplitFlag(string raw, out string flag, out string? inlineValue)
    {
        raw = raw.Trim();
        if (raw.StartsWith('/') || raw.StartsWith('-'))
        {
            raw = raw[1..];
        }

        int colon = raw.IndexOf(':');
        if (colon < 0)
        {
            flag = raw.Trim().ToLowerInvariant();
            inlineValue = null;
            return;
        }

        flag = raw[..colon].Trim().ToLowerInvariant();
        inlineValue = raw[(colon + 1)..].Trim();
    }

    private static nint ReadHwnd(string? inlineValue, IReadOnlyList<string> args, int flagIndex)
    {
        if (!string.IsNullOrWhiteSpace(inlineValue) && TryParseHwnd(inlineValue, out nint fromInline))
        {
            return fromInline;
        }

        int next = flagIndex + 1;
        if (next < args.Count && TryParseHwnd(args[next], out nint fromNext))
        {
            return fromNext;
        }

        return 0;
    }

    private static bool TryParseHwnd(string text, out nint hwnd)
    {
        hwnd = 0;
        text = text.Trim();

        // Hex handle literal, as shells pass it: "0x000A0BB2".
        if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
        {
            // On 64-bit the full 16-digit hex fits. On 32-bit, values above int range fail rather
            // than truncate.
            if (nint.Size == 8 && long.TryParse(text.AsSpan(2), System.Globalization.NumberStyles.HexNumber, null, out long hex64))
            {
                hwnd = (nint)hex64;
                return true;
            }

            // A value that parses as an int but is above int.MaxValue comes out as a negative
            // handle through sign wrap.
            if (int.TryParse(text.AsSpan(2), System.Globalization.NumberStyles.HexNumber, null, out int hex32))
            {
                hwnd = hex32;
                return true;
            }

            return false;
        }

        // Plain decimal handles go through a (nint) cast; on 32-bit this truncates large values
        // unchecked by default.
        if (long.TryParse(text, out long decimalValue))
        {
            hwnd = (nint)decimalValue;
            return true;
        }

        return false;
    }
}
