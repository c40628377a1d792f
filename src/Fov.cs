/*
 * Fixed numeric codes; declaration order is not numeric order, and 1 has no member.
 */
namespace JalteTor
{
    public enum Fov
    {
        INVALID = -1,
        SUPERVIEW = 3,
        WIDE = 0,
        LINEAR = 4,
        NARROW = 2,
    };
}
