namespace ObroLix.Spools.Views
{
    /// <summary>
    /// Base interface for literal and numerical section genaration.
    /// </summary>
    public interface ILiteralNumerical
    {
        /// <summary>
        /// Literal elemental string.
        /// </summary>
        string LiteralSpoolName { get; }

        /// <summary>
        /// Number converted to elemental integer array.
        /// </summary>
        int[] NumericalSpoolName { get; }
    }
}
