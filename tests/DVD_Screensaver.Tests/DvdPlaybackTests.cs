using DVD_Screensaver.Core;

namespace DVD_Screensaver.Tests;

public class DvdPlaybackTests
{
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void CornerStartsTheExplosionOnlyWhenTheSettingIsOn(bool cornerExplosion)
    {
        var engine = new BounceEngine(400, 300, 80, 34);
        engine.ResetGrid(engine.LatticeM - 1, engine.LatticeN - 1, 1, 1, 0);
        var explosion = new ExplosionSim();

        BounceKind kind = BounceKind.None;
        for (int i = 0; i < 100 && kind == BounceKind.None; i++)
        {
            kind = DvdPlayback.Step(engine, explosion, cornerExplosion, 0.05, explosionSeed: 7);
        }

        Assert.Equal(BounceKind.Corner, kind);
        Assert.Equal(cornerExplosion, explosion.Active);
        if (cornerExplosion)
        {
            Assert.Equal((engine.CenterX, engine.CenterY), (explosion.OriginX, explosion.OriginY));
        }
    }

    [Fact]
    public void ExplosionEndsAfterItsDuration()
    {
        var engine = new BounceEngine(400, 300, 80, 34);
        var explosion = new ExplosionSim();
        explosion.Start(100, 100, seed: 1, LogoPalette.At(0));

        for (int i = 0; i < 12; i++)
        {
            DvdPlayback.Step(engine, explosion, cornerExplosion: false, 0.1, explosionSeed: 1);
        }

        Assert.True(explosion.Active);
        Assert.True(explosion.ShockOpacity > 0);

        DvdPlayback.Step(engine, explosion, cornerExplosion: false, 0.1, explosionSeed: 1);

        Assert.False(explosion.Active);
        Assert.Equal(0, explosion.FlashOpacity);
    }
}
