namespace Comm
{
    /// <summary>
    /// How the reader is attached.
    /// </summary>
    public enum ShengTypes
    {
        ST_USB
    }
}
