/*
 * Window size codes with fixed, non-consecutive numbers and -1 as INVALID.
 */
namespace JalteTor
{
    public enum WindowSize
    {
        INVALID = -1,
        WINDOW_SIZE_480 = 4,
        WINDOW_SIZE_720 = 7,
        WINDOW_SIZE_1080 = 12,
    }
}
