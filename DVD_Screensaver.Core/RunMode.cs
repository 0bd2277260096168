namespace DVD_Screensaver.Core;

/// <summary>
/// How the process was started, from the .scr switches or a plain launch.
/// </summary>
public enum RunMode
{
    /// <summary>Normal desktop window.</summary>
    Windowed,

    /// <summary>Full-screen screensaver.</summary>
    Screensaver,

    /// <summary>Windows .scr /c settings.</summary>
    Settings,

    /// <summary>Windows .scr /p preview in the Settings dialog.</summary>
    Preview,
}
