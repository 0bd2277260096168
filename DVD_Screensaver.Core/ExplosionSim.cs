using System;
using System.Collections.Generic;

namespace DVD_Screensaver.Core;

/// <summary>
/// A short corner-hit shockwave: a bright flash, an expanding ring, and a burst of particles
/// thrown outward (biased downward by gravity).
/// Positional-free enough to unit test: advance it with fixed dt steps.
/// </summary>
public sealed class ExplosionSim
{
    /// <summary>
    /// Seconds. Start resets Duration to this value on every burst.
    /// </summary>
    public const double DefaultDuration = 1.25;

    /// <summary>
    /// A fixed pool of 96 particles reused on every Start, so a burst allocates no particle array.
    /// </summary>
    private readonly ExplosionParticle[] _particles = new ExplosionParticle[96];
    private int _count;

    public double Duration { get; private set; } = DefaultDuration;

    // While active the renderer draws the explosion first and the logo second,
    // so the logo sits above the burst.

    public bool Active { get; private set; }

    public double Age { get; private set; }

    public double OriginX { get; private set; }

    public double OriginY { get; private set; }

    public int ParticleCount => _count;

    /// <summary>
    /// Allocates a new segment view on each access. ParticleAt avoids that in the draw loop.
    /// </summary>
    public IReadOnlyList<ExplosionParticle> Particles => new ArraySegment<ExplosionParticle>(_particles, 0, _count);

    /// <summary>
    /// Bright full-screen wash that peaks at impact and decays over the first ~150ms.
    /// </summary>
    public double FlashOpacity
    {
        get
        {
            if (!Active)
            {
                return 0;
            }

            // Two phases. The first 12% of the duration (0.15 s at 1.25 s) drops from 0.85 to 0.
            // After that a tail starts at 0.18*(1-fade), e.g. about 0.158 at fade 0.12, which
            // makes a small jump back up.
            double fade = Age / Duration;
            if (fade < 0.12)
            {
                return 0.85 * (1.0 - fade / 0.12);
            }

            return Math.Max(0, 0.18 * (1.0 - fade));
        }
    }

    /// <summary>
    /// Radius of the expanding shock ellipse at the corner.
    /// </summary>
    public double ShockRadius
    {
        get
        {
            if (!Active)
            {
                return 0;
            }

            // Grows linearly from 24 to 304 px over the duration.
            return 24.0 + (Age / Duration) * 280.0;
        }
    }

    /// <summary>
    /// Opacity of the shock ring (fades as it expands).
    /// </summary>
    public double ShockOpacity
    {
        get
        {
            if (!Active)
            {
                return 0;
            }

            return Math.Max(0, 1.0 - Age / Duration);
        }
    }

    /// <summary>
    /// The logo stays visible while the explosion runs.
    /// </summary>
    public bool LogoVisible => true;

    /// <summary>
    /// The same seed gives the same particle layout, so a burst can be reproduced in tests.
    /// </summary>
    public void Start(double originX, double originY, int seed, RgbColor logoColor)
    {
        OriginX = originX;
        OriginY = originY;
        Age = 0;
        Duration = DefaultDuration;
        Active = true;
        _count = _particles.Length;

        var rng = new Random(seed);
        for (int i = 0; i < _count; i++)
        {
            double angle = rng.NextDouble() * Math.PI * 2.0;
            // Speeds fall in 90..510 px/s and lives in 0.35..1.25 s. Only the longest-lived
            // particles last the full default duration.
            double speed = 90.0 + rng.NextDouble() * 420.0;
            double life = 0.35 + rng.NextDouble() * 0.9;

            byte r, g, b;
            double pick = rng.NextDouble();
            // Roughly 35% yellow, 35% orange and 30% in the logo's colour.
            if (pick < 0.35)
            {
                r = 255;
                // rng.Next's upper bound is exclusive, so g stays at most 255 and the byte cast is
                // exact.
                g = (byte)(180 + rng.Next(0, 76));
                b = (byte)rng.Next(20, 80);
            }
            else if (pick < 0.70)
            {
                r = 255;
                g = (byte)rng.Next(70, 140);
                b = (byte)rng.Next(10, 40);
            }
            else
            {
                r = logoColor.R;
                g = logoColor.G;
                b = logoColor.B;
            }

            _particles[i] = new ExplosionParticle
            {
                X = originX,
                Y = originY,
                Vx = Math.Cos(angle) * speed,
                Vy = Math.Sin(angle) * speed,
                Life = life,
                MaxLife = life,
                Size = 2.0 + rng.NextDouble() * 7.0,
                R = r,
                G = g,
                B = b,
            };
        }
    }

    public void Update(double dtSeconds)
    {
        if (!Active)
        {
            return;
        }

        if (dtSeconds <= 0)
        {
            return;
        }

        // Caps dt at 0.1 s so a stalled frame cannot throw particles far in one step.
        if (dtSeconds > 0.1)
        {
            dtSeconds = 0.1;
        }

        Age += dtSeconds;

        // Slight gravity so sparks arc instead of drifting in straight lines.
        const double gravity = 140.0;
        for (int i = 0; i < _count; i++)
        {
            ref ExplosionParticle p = ref _particles[i];
            p.X += p.Vx * dtSeconds;
            p.Y += p.Vy * dtSeconds;
            p.Vy += gravity * dtSeconds;
            // The damping is applied per step rather than scaled by dt, so a smaller timestep
            // drags the particles more strongly.
            p.Vx *= 0.985;
            p.Vy *= 0.985;
            p.Life -= dtSeconds;
        }

        // Particles still alive at this point simply stop being drawn, because the renderer only
        // draws while Active.
        if (Age >= Duration)
        {
            Active = false;
        }
    }

    public ExplosionParticle ParticleAt(int index)
    {
        return _particles[index];
    }
}
