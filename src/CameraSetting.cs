/*
 * Setting ids whose numeric values are passed to native calls as ints.
 */
namespace JalteTor
{
    public enum CameraSetting
    {
        INVALID = -1,
        FOV = 43,
        BROADCAST_WINDOW_SIZE = 47,
    };
}
