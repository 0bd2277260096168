/*
 * Holds one particle's position, velocity, life values, size and byte RGB color as mutable fields.
 */
namespace DVD_Screensaver.Core;

public struct ExplosionParticle
{
    public double X;
    public double Y;
    public double Vx;
    public double Vy;
    public double Life;
    public double MaxLife;
    public double Size;
    public byte R;
    public byte G;
    public byte B;
}
