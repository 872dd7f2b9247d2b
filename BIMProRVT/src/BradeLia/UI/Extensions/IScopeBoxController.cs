using System.Windows;

namespace BradeLia.UI.Extensions
{
    public interface IScopeBoxController : IViewController
    {
        /// <summary>
        /// Clears the selection and then sets the visibility for all objects except annotations, cameras, levels, etc.
        /// </summary>
        void ScopeBoxReset();

        /// <summary>
        /// Shows only the items selected.
        /// </summary>
        void ScopeBoxSelection();

        /// <summary>
        /// Keeps track of the state for ScopeBox property changes.
        /// </summary>
        bool IsScopeBoxed { get; set; }

        /// <summary>
        /// Returns true if ScopeBoxing must occur before ZoomExtents can occur.
        /// </summary>
        bool IsScopeBoxable { get; }
    }
}
