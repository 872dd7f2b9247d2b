using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace ObroLix.HELPERS
{
    /// <summary>
    /// An update run against the ids that were added, deleted or modified in a document.
    /// </summary>
    internal interface IBIMProUpdaterAction
    {
        /// <summary>
        /// Gets the document.
        /// </summary>
        /// <value>
        /// The document.
        /// </value>
        Document Doc { get; }
        /// <summary>
        /// Gets the added ids.
        /// </summary>
        /// <value>
        /// The added ids.
        /// </value>
        ICollection<ElementId> AddedIds { get; }
        /// <summary>
        /// Gets the deleted ids.
        /// </summary>
        /// <value>
        /// The deleted ids.
        /// </value>
        ICollection<ElementId> DeletedIds { get; }
        /// <summary>
        /// Gets the modified ids.
        /// </summary>
        /// <value>
        /// The modified ids.
        /// </value>
        ICollection<ElementId> ModifiedIds { get; }
        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; }

        /// <summary>
        /// Determines whether [is update needed].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is update needed]; otherwise, <c>false</c>.
        /// </returns>
        bool isUpdateNeeded();
        /// <summary>
        /// Performs the update.
        /// </summary>
        /// <param name="doc">The document.</param>
        void performUpdate(Document doc);
    }
}
