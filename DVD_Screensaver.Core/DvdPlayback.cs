namespace DVD_Screensaver.Core;

/// <summary>
/// One fixed-timestep tick shared by windowed, screensaver, and config preview rendering.
/// </summary>
public static class DvdPlayback
{
    /// <summary>
    /// Advances the bouncer and the explosion by the same dt.
    /// </summary>
    public static BounceKind Step(
        BounceEngine engine,
        ExplosionSim explosion,
        bool cornerExplosion,
        double dtSeconds,
        int explosionSeed)
    {
        // The engine moves first so a corner hit reported this tick can be used below.
        var kind = engine.Update(dtSeconds);

        // Particles integrate first so the corner blast can start after bounce state is final.
        if (explosion.Active)
        {
            explosion.Update(dtSeconds);
        }

        // Starting here resets any running explosion, so a second corner hit restarts the burst at
        // the new centre.
        if (kind == BounceKind.Corner && cornerExplosion)
        {
            // Sparks use the colour after the bounce, because Update already advanced ColorIndex
            // on the hit.
            explosion.Start(
                engine.CenterX,
                engine.CenterY,
                explosionSeed,
                LogoPalette.At(engine.ColorIndex));
        }

        return kind;
    }
}
