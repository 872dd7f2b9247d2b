/*
 * Rounding direction: nearest, up or down, numbered 0 to 2.
 */
namespace DirectShapeControl.Model.Enums
{
    public enum RoundingMode
    {
        Nearest,
        Up,
        Down
    }
}
