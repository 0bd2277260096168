using DVD_Screensaver.Core;

namespace DVD_Screensaver.Tests;

public class LaunchRequestTests
{
    [Theory]
    [InlineData("/s", null, RunMode.Screensaver, 0)]
    [InlineData("/c:1234", null, RunMode.Settings, 1234)]
    [InlineData("/C", null, RunMode.Settings, 0)]
    [InlineData("/p 5678", null, RunMode.Preview, 5678)]
    [InlineData("-p 0x000A0BB2", null, RunMode.Preview, 0xA0BB2)]
    [InlineData("", @"C:\Windows\DVD_Screensaver.SCR", RunMode.Screensaver, 0)]
    [InlineData("", "/opt/DVD_Screensaver.dll", RunMode.Windowed, 0)]
    [InlineData("/x --verbose", "DVD_Screensaver.scr", RunMode.Screensaver, 0)]
    [InlineData("/x --verbose", null, RunMode.Windowed, 0)]
    public void ParsesTheScreenSaverSwitches(string args, string? executablePath, RunMode mode, long parent)
    {
        string[] list = args.Split(' ', StringSplitOptions.RemoveEmptyEntries);

        LaunchRequest request = LaunchRequest.Parse(list, executablePath);

        Assert.Equal(new LaunchRequest(mode, (nint)parent), request);
    }
}
