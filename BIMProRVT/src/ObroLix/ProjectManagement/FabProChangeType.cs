using BradeLia.Common.Attributes;

namespace ObroLix.ProjectManagement
{
    /// <summary>
    /// FabPro assembly change types.
    /// </summary>
    public enum FabProChangeType
    {
        /// <summary>
        /// None.
        /// </summary>
        None,

        /// <summary>
        /// Add.
        /// </summary>
        Add,

        /// <summary>
        /// Remove.
        /// </summary>
        Remove,

        /// <summary>
        /// Update.
        /// </summary>
        Update
    }
}
