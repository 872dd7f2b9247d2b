namespace Rules.Enums
{
    /// <summary>
    /// What a hanger condition hangs from: nothing chosen yet, a threaded rod, a wire or a strap.
    /// </summary>
    public enum WireRodTypes
    {
        None,
        ROD,
        WIRE,
        STRAP
    }
}
