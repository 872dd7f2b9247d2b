/*
 * Immutable base for placement outcomes. Derived classes set the failed flag, the message and the
 * placed items once, through the protected constructor.
 */
using System.Collections.Generic;
using System.Linq;
using HangerWorksPro_Revit.HangerPlacement;

namespace HangerWorksPro_Revit
{
    internal class PlacementResult<T>
        where T : class
    {
        internal bool PlacmentFailed { get; }
        internal string Message { get; }
        internal List<T> PlacedHangers { get; }

        protected PlacementResult(bool placmentFailed, string message, List<T> placedHangers)
        {
            this.PlacmentFailed = placmentFailed;
            this.Message = message;

            // Copies the list so later changes by the caller do not show here; a null list stays
            // null.
            this.PlacedHangers = placedHangers != null ? placedHangers.ToList() : null;
        }
    }
}
