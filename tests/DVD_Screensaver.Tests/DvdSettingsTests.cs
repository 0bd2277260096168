using DVD_Screensaver.Core;

namespace DVD_Screensaver.Tests;

public sealed class DvdSettingsTests : IDisposable
{
    private readonly string _directory = Directory.CreateTempSubdirectory("dvd-settings-").FullName;

    public void Dispose() => Directory.Delete(_directory, recursive: true);

    [Fact]
    public void SaveThenLoadRoundTrips()
    {
        new DvdSettings { SpeedLevel = 8, CornerExplosion = false }.Save(_directory);

        DvdSettings loaded = DvdSettings.Load(_directory);

        Assert.Equal(8, loaded.SpeedLevel);
        Assert.False(loaded.CornerExplosion);
    }

    [Theory]
    [InlineData(null, 5, true)]
    [InlineData("# speed=9\n; explode=0\n\ngarbage\n=3\nSpeedLevel = 7\nCornerExplosion=OFF\n", 7, false)]
    [InlineData("speed=fast\nexplode=maybe\n", 5, true)]
    [InlineData("speed=3\nspeed=99\nexplode=no\nexplode=yes\n", 10, true)]
    [InlineData("speed=0\n", 1, true)]
    public void LoaderRules(string? text, int speed, bool cornerExplosion)
    {
        if (text is not null)
        {
            File.WriteAllText(Path.Combine(_directory, DvdSettings.FileName), text);
        }

        DvdSettings loaded = DvdSettings.Load(_directory);

        Assert.Equal(speed, loaded.SpeedLevel);
        Assert.Equal(cornerExplosion, loaded.CornerExplosion);
    }
}
