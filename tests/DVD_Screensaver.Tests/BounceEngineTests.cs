using DVD_Screensaver.Core;

namespace DVD_Screensaver.Tests;

public class BounceEngineTests
{
    /// <summary>Advances until the engine reports a bounce, at most a few seconds.</summary>
    internal static BounceKind UpdateUntilBounce(BounceEngine engine)
    {
        for (int i = 0; i < 100; i++)
        {
            BounceKind kind = engine.Update(0.05);
            if (kind != BounceKind.None)
            {
                return kind;
            }
        }

        return BounceKind.None;
    }

    [Fact]
    public void WallHitMovesToTheNextPaletteColour()
    {
        var engine = new BounceEngine(400, 300, 80, 34);
        engine.ResetGrid(engine.LatticeM - 1, 1, 1, 1, LogoPalette.Colors.Length - 1);

        Assert.Equal(BounceKind.Wall, UpdateUntilBounce(engine));
        Assert.Equal(0, engine.ColorIndex);
        Assert.Equal(engine.LatticeM, engine.GridX);
        Assert.Equal(engine.MaxX, engine.X);
        Assert.False(engine.IsExactCorner());
    }

    [Fact]
    public void CornerIsReportedOnlyWhenBothAxesLandOnAnEnd()
    {
        var engine = new BounceEngine(400, 300, 80, 34);
        engine.ResetGrid(engine.LatticeM - 1, engine.LatticeN - 1, 1, 1, 0);

        Assert.Equal(BounceKind.Corner, UpdateUntilBounce(engine));
        Assert.True(engine.IsExactCorner());
        Assert.Equal((engine.MaxX, engine.MaxY), (engine.X, engine.Y));
        Assert.True(engine.Vx < 0 && engine.Vy < 0);

        engine.Update(0.01);
        Assert.False(engine.IsExactCorner());
    }

    [Fact]
    public void ChosenLatticeIsCoprimeAndNearSquare()
    {
        (int m, int n) = BounceEngine.ChooseLattice(1000, 1000);

        Assert.InRange(m + n, 8, 32);
        Assert.Equal(1, System.Numerics.BigInteger.GreatestCommonDivisor(m, n));
        Assert.Equal(1, Math.Abs(m - n));
    }

    [Fact]
    public void ResizeKeepsTheRelativePlace()
    {
        var engine = new BounceEngine(400, 300, 80, 34);
        engine.ResetGrid(engine.LatticeM / 2, engine.LatticeN, 1, 1, 0);
        double before = engine.GridX / (double)engine.LatticeM;

        engine.SetBounds(1600, 500, 80, 34);

        Assert.Equal(before, engine.GridX / (double)engine.LatticeM, 1.0 / engine.LatticeM);
        Assert.Equal(engine.LatticeN, engine.GridY);
        Assert.True(engine.Vy < 0, "on the bottom wall the logo must head up");

        engine.SetBounds(4, 0, 80, 34);
        Assert.Equal((4.0, 1.0), (engine.LogoWidth, engine.LogoHeight));
    }

    [Fact]
    public void SpeedLevelsClampToOneThroughTen()
    {
        var engine = new BounceEngine(400, 300, 80, 34);

        engine.SetSpeedLevel(0);
        Assert.Equal(BounceEngine.MinSpeedLevel, engine.SpeedLevel);
        engine.SetSpeedLevel(99);
        Assert.Equal(BounceEngine.MaxSpeedLevel, engine.SpeedLevel);
        Assert.Equal(BounceEngine.AxisPixelsPerSecond(10), BounceEngine.AxisPixelsPerSecond(99));
        Assert.True(BounceEngine.AxisPixelsPerSecond(2) > BounceEngine.AxisPixelsPerSecond(1));
    }
}
