namespace SelectAllLike.Model
{
    /// <summary>
    /// One change of the selection made from the search dialog.
    /// </summary>
    public interface ISelectAllLike_History
    {
        /// <summary>
        /// How many elements the selection held after the change.
        /// </summary>
        int Count { get; }
    }
}
