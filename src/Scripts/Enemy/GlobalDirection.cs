// A side relative to a boss's facing, for RotateToTarget and side moves.
public enum GlobalDirection
{
    Up,
    Down,
    Left,
    Right,
}
