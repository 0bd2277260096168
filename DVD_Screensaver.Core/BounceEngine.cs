using System;

namespace DVD_Screensaver.Core;

/// <summary>
/// Pure DVD bouncer: integer lattice position advanced along four movement signs
/// (down-right, down-left, up-right, up-left). Never bounces to an arbitrary
/// position, and a corner is only reachable on an exact-endpoint crossing.
/// </summary>
public sealed class BounceEngine
{
    public const int MinSpeedLevel = 1;

    public const int MaxSpeedLevel = 10;

    public const int DefaultSpeedLevel = 5;

    /// <summary>
    /// Overall bounce speed tuning. The pixels/sec-like rate (and the derived
    /// Vx/Vy, which are lattice-cells-per-second scaled by the cell size) are
    /// multiplied by this without touching levels, seeds, or the lattice.
    /// </summary>
    public const double SpeedMultiplier = 1.25;

    /// <summary>
    /// Preferred sum of horizontal and vertical lattice divisions. The solver searches
    /// sums from 8 to 32 and penalizes distance from this target.
    /// </summary>
    public const int TargetLatticePerimeter = 25;

    /// <summary>
    /// Fraction of one lattice step already travelled, in [0,1). It is reset to 0 on every wall hit
    /// or reset.
    /// </summary>
    private double _progress;

    public double ScreenWidth { get; private set; }

    public double ScreenHeight { get; private set; }

    public double LogoWidth { get; private set; }

    public double LogoHeight { get; private set; }

    public double Vx { get; private set; }

    public double Vy { get; private set; }

    public int ColorIndex { get; private set; }

    /// <summary>
    /// Integer lattice position along <c>x = GridX * cellWidth</c>, <c>0 &lt;= GridX &lt;= LatticeM</c>.
    /// A corner hit is only possible when GridX and GridY land exactly on a boundary (0 or M/N).
    /// </summary>
    public int GridX { get; private set; }

    public int GridY { get; private set; }

    /// <summary>
    /// Selected m / n divisions of the sliding range (0..m horizontal, 0..n vertical).
    /// Integer steps are down-right <c>(+1,+1)</c>, down-left <c>(-1,+1)</c>,
    /// up-right <c>(+1,-1)</c>, up-left <c>(-1,-1)</c>.
    /// </summary>
    public int LatticeM { get; private set; } = 1;

    public int LatticeN { get; private set; } = 1;

    /// <summary>
    /// Travel headroom beyond the logo: MaxX = ScreenWidth - LogoWidth,
    /// MaxY = ScreenHeight - LogoHeight. X/Y always stay within [0, MaxX] and [0, MaxY].
    /// </summary>
    public double MaxX => Math.Max(0, ScreenWidth - LogoWidth);

    public double MaxY => Math.Max(0, ScreenHeight - LogoHeight);

    /// <summary>
    /// The position interpolates inside the current step along the diagonal and is clamped so that
    /// rounding cannot leave [0, MaxX].
    /// </summary>
    public double X => Clamp(GridX * _cellW + _progress * _sx * _cellW, 0, MaxX);

    public double Y => Clamp(GridY * _cellH + _progress * _sy * _cellH, 0, MaxY);

    public double CenterX => X + (LogoWidth * 0.5);

    public double CenterY => Y + (LogoHeight * 0.5);

    private int _sx = 1;

    private int _sy = 1;

    private double _cellW = 1;

    private double _cellH = 1;

    public int SpeedLevel { get; private set; } = DefaultSpeedLevel;

    public BounceEngine(double screenWidth, double screenHeight, double logoWidth, double logoHeight)
    {
        SetBounds(screenWidth, screenHeight, logoWidth, logoHeight);
        ResetGrid(0, 0, 1, 1, 0);
    }

    /// <summary>
    /// Speed curve in pixels/sec-like units, then multiplied by
    /// <see cref="SpeedMultiplier"/>. Level 1 = slow, 10 = fast-ish.
    /// </summary>
    public static double AxisPixelsPerSecond(int speedLevel)
    {
        int level = Math.Clamp(speedLevel, MinSpeedLevel, MaxSpeedLevel);

        // Linear curve: 28 units more per level on top of a base of 40.
        double raw = 40.0 + (level * 28.0);
        return raw * SpeedMultiplier;
    }

    /// <summary>
    /// Picks coprime horizontal/vertical divisions whose sum lies between 8 and 32.
    /// Prefers near-square cells, then a sum close to <see cref="TargetLatticePerimeter"/>.
    /// </summary>
    public static (int M, int N) ChooseLattice(double maxX, double maxY)
    {
        maxX = Math.Max(1, maxX);
        maxY = Math.Max(1, maxY);

        int bestM = 1;
        int bestN = 1;
        double bestScore = double.PositiveInfinity;

        for (int perimeter = 8; perimeter <= 32; perimeter++)
        {
            // m and n = perimeter - m are the horizontal and vertical divisions. When they are
            // coprime, a diagonal walk takes m*n steps before a corner, instead of a shorter cycle
            // that repeats early.
            for (int m = 1; m < perimeter; m++)
            {
                int n = perimeter - m;
                if (Gcd(m, n) != 1)
                {
                    continue;
                }

                double cellW = maxX / m;
                double cellH = maxY / n;
                // Relative difference of the cell sides. 0 means square cells, and square cells
                // give a roughly 45 degree path on screen.
                double aspectError = Math.Abs(cellW - cellH) / Math.Max(cellW, cellH);
                double perimeterError = Math.Abs(perimeter - TargetLatticePerimeter) / (double)TargetLatticePerimeter;
                double score = aspectError + (0.15 * perimeterError);

                if (score < bestScore)
                {
                    bestScore = score;
                    bestM = m;
                    bestN = n;
                }
            }
        }

        return (bestM, bestN);
    }

    public static BounceEngine CreateRandom(
        double screenWidth,
        double screenHeight,
        double logoWidth,
        double logoHeight,
        int speedLevel,
        int seed)
    {
        var engine = new BounceEngine(screenWidth, screenHeight, logoWidth, logoHeight);
        engine.Randomize(speedLevel, seed);
        return engine;
    }

    public void SetBounds(double screenWidth, double screenHeight, double logoWidth, double logoHeight)
    {
        // Keeps the relative lattice position across a resize. For example, GridX 3 of 6 becomes 5
        // of 10.
        double normalizedX = LatticeM <= 0 ? 0 : GridX / (double)LatticeM;
        double normalizedY = LatticeN <= 0 ? 0 : GridY / (double)LatticeN;

        ScreenWidth = Math.Max(1, screenWidth);
        ScreenHeight = Math.Max(1, screenHeight);
        LogoWidth = Math.Clamp(logoWidth, Math.Min(8, ScreenWidth), ScreenWidth);
        LogoHeight = Math.Clamp(logoHeight, Math.Min(8, ScreenHeight), ScreenHeight);

        (int m, int n) = ChooseLattice(MaxX, MaxY);
        LatticeM = m;
        LatticeN = n;
        _cellW = MaxX / LatticeM;
        _cellH = MaxY / LatticeN;

        GridX = (int)Math.Round(normalizedX * LatticeM);
        GridY = (int)Math.Round(normalizedY * LatticeN);
        ClampGrid();
        FixSignsOnWalls();
        RefreshVelocity();
    }

    public void SetSpeedLevel(int speedLevel)
    {
        SpeedLevel = Math.Clamp(speedLevel, MinSpeedLevel, MaxSpeedLevel);
        RefreshVelocity();
    }

    /// <summary>
    /// Deterministic random start based on a seed: picks m/n lattice cells,
    /// the four movement signs, palette color, and speed level.
    /// </summary>
    public void Randomize(int speedLevel, int seed)
    {
        SetSpeedLevel(speedLevel);

        var rng = new Random(seed);

        ColorIndex = rng.Next(0, LogoPalette.Colors.Length);

        // rng.Next's upper bound is exclusive, so a start on the far wall (index M or N) is
        // possible.
        int gx = LatticeM <= 1 ? 0 : rng.Next(0, LatticeM + 1);
        int gy = LatticeN <= 1 ? 0 : rng.Next(0, LatticeN + 1);
        int sx = rng.Next(0, 2) == 0 ? -1 : 1;
        int sy = rng.Next(0, 2) == 0 ? -1 : 1;

        ResetGrid(gx, gy, sx, sy, ColorIndex);
    }

    /// <summary>
    /// Legacy pixel-style reset: clamps to the lattice, infers movement signs from the
    /// sign of the provided velocity, and snaps progress to zero (no partial cell step).
    /// </summary>
    public void Reset(double x, double y, double vx, double vy, int colorIndex)
    {
        int gx = _cellW <= 0 ? 0 : (int)Math.Round(x / _cellW);
        int gy = _cellH <= 0 ? 0 : (int)Math.Round(y / _cellH);
        int sx = vx < 0 ? -1 : 1;
        int sy = vy < 0 ? -1 : 1;
        ResetGrid(gx, gy, sx, sy, colorIndex);
    }

    /// <summary>
    /// Exact-step reset: GridX/GridY are lattice indices (may be LatticeM/LatticeN on a wall or a
    /// corner). Progress always snaps to 0, and the movement sign on each wall is flipped
    /// so the pattern bounces off walls correctly instead of sticking at the edge.
    /// </summary>
    public void ResetGrid(int gx, int gy, int sx, int sy, int colorIndex)
    {
        _sx = sx < 0 ? -1 : 1;
        _sy = sy < 0 ? -1 : 1;
        GridX = gx;
        GridY = gy;
        _progress = 0;

        ColorIndex = colorIndex < 0 ? 0 : colorIndex;

        ClampGrid();
        FixSignsOnWalls();
        RefreshVelocity();
    }

    public bool IsExactCorner()
    {
        bool x = GridX == 0 || GridX == LatticeM;
        bool y = GridY == 0 || GridY == LatticeN;
        // Only true at the instant of landing. Any progress into the next step means it is no
        // longer a corner.
        return x && y && _progress < 1e-9;
    }

    public BounceKind Update(double dtSeconds)
    {
        if (dtSeconds <= 0)
        {
            return BounceKind.None;
        }

        // Caps dt at 0.1 s so a long pause advances at most one tenth of a second.
        if (dtSeconds > 0.1)
        {
            dtSeconds = 0.1;
        }

        double cellsPerSecond = CellsPerSecond();
        if (cellsPerSecond <= 0)
        {
            return BounceKind.None;
        }

        // Both axes use the same cells-per-second rate, so each step moves one cell in X and one
        // in Y together.
        _progress += dtSeconds * cellsPerSecond;
        BounceKind kind = BounceKind.None;

        // Integer lattice stepping. Progress in [0,1) advances toward
        // the next lattice cell; GridX/GridY may only step to the shared endpoint (0 or M)
        // after progress crosses 1. Corner only when both axes are at an endpoint on that step.
        while (_progress >= 1.0 - 1e-12)
        {
            _progress -= 1.0;

            GridX += _sx;
            GridY += _sy;

            bool hitX = false;
            bool hitY = false;

            if (GridX <= 0)
            {
                GridX = 0;
                _sx = +1;
                hitX = true;
            }
            else if (GridX >= LatticeM)
            {
                GridX = LatticeM;
                _sx = -1;
                hitX = true;
            }

            if (GridY <= 0)
            {
                GridY = 0;
                _sy = +1;
                hitY = true;
            }
            else if (GridY >= LatticeN)
            {
                GridY = LatticeN;
                _sy = -1;
                hitY = true;
            }

            if (hitX || hitY)
            {
                // The leftover fraction is discarded on a hit so the bounce lands exactly on the
                // wall; time past the wall in this tick is dropped.
                _progress = 0;
                ColorIndex = LogoPalette.NextIndex(ColorIndex);
                RefreshVelocity();
                kind = hitX && hitY ? BounceKind.Corner : BounceKind.Wall;
                // At most one bounce is reported per Update, even when dt covers several steps.
                break;
            }
        }

        // Recomputed even without a hit, so Vx/Vy follow any speed change.
        RefreshVelocity();
        return kind;
    }

    private void ClampGrid()
    {
        GridX = Math.Clamp(GridX, 0, LatticeM);
        GridY = Math.Clamp(GridY, 0, LatticeN);
    }

    /// <summary>Signs may never point into a wall at an endpoint (dead states).</summary>
    private void FixSignsOnWalls()
    {
        if (GridX <= 0 && _sx < 0)
        {
            _sx = +1;
        }

        if (GridX >= LatticeM && _sx > 0)
        {
            _sx = -1;
        }

        if (GridY <= 0 && _sy < 0)
        {
            _sy = +1;
        }

        if (GridY >= LatticeN && _sy > 0)
        {
            _sy = -1;
        }
    }

    private void RefreshVelocity()
    {
        // Movement is one of the four sign combos; Vx/Vy are exposed for callers.
        double perSecond = CellsPerSecond();
        // These are pixel velocities. They differ per axis when the cells are not square, although
        // the step rate is shared.
        Vx = _sx * perSecond * _cellW;
        Vy = _sy * perSecond * _cellH;
    }

    private double CellsPerSecond()
    {
        // Converts the axis speed into lattice cells per second using the average cell size.
        double avg = (_cellW + _cellH) * 0.5;
        if (avg <= 0.000001)
        {
            return 0;
        }

        return AxisPixelsPerSecond(SpeedLevel) / avg;
    }

    private static double Clamp(double value, double min, double max)
    {
        if (value < min)
        {
            return min;
        }

        if (value > max)
        {
            return max;
        }

        return value;
    }

    private static int Gcd(int a, int b)
    {
        a = Math.Abs(a);
        b = Math.Abs(b);
        while (b != 0)
        {
            int t = a % b;
            a = b;
            b = t;
        }

        // Math.Max makes Gcd(0,0) return 1. With the m >= 1 loop in ChooseLattice this case never
        // arises.
        return Math.Max(1, a);
    }
}
