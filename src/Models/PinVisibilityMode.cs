namespace BririTro.Models
{
    /// <summary>
    /// Which vehicle pins the map shows: only the selected one, or all of them.
    /// </summary>
    public enum PinVisibilityMode
    {
        SinglePin,
        MultiplePins
    }
}
