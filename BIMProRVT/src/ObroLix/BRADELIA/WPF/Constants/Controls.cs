namespace ObroLix.BRADELIA.WPF.Constants
{
    /// <summary>
	/// Static class to hold custom control constants.
	/// </summary>
    internal static class Controls
    {
        /// <summary>
        /// Maximum value allowed in measurement text boxes.
        /// </summary>
        public const double MeasurementTextBoxMaxValue = 999;
    }
}
