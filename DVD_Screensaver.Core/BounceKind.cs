/*
 * The three bounce outcomes: none, a wall, or a corner.
 */
namespace DVD_Screensaver.Core;

public enum BounceKind
{
    None,
    Wall,
    Corner,
}
