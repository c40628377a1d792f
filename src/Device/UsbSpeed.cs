namespace JalteTor.Device
{
    /// <summary>
    /// The numbers are Windows' USB device speeds, as the native connection reports them. Faster
    /// links are told by UsbConnection's SuperSpeedPlus flags.
    /// </summary>
    public enum UsbSpeed
    {
        INVALID = -1,
        LOW_SPEED = 0,
        FULL_SPEED = 1,
        HIGH_SPEED = 2,
        SUPER_SPEED = 3,
    }
}
