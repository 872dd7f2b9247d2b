namespace FieldPoints
{
	/// <summary>
	/// Point placement setting interface.
	/// </summary>
    public interface IPointPlacementSetting
    {
        /// <summary>
        /// Point type.
        /// </summary>
        FieldPointType Type { get; }

        /// <summary>
        /// Prefix.
        /// </summary>
        string Prefix { get; }

        /// <summary>
        /// Suffix.
        /// </summary>
        string Suffix { get; }

        /// <summary>
        /// Supplement Point Description.
        /// </summary>
        bool SupplementPointDescription { get; }

        /// <summary>
        /// Description.
        /// </summary>
        string Description { get; }

        /// <summary>
		/// Status.
		/// </summary>
        string Status { get; }
        
    }
}
