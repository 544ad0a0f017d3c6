namespace BraroTor
{
    /// <summary>
    /// Sent as short; keep the numbers fixed.
    /// </summary>
    public enum AxisCode : short
    {
        Action0     = 0,
        Action1     = 1,
        Action2     = 2,
        Action3     = 3,
        Horizontal0 = 4,
        Vertical0   = 5,
        Submit      = 6,
        Cancel      = 7
    }
}
