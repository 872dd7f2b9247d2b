/*
 * Carries the outcome of a direct-shape hanger placement: a failed flag, a message, the placed
 * hangers, and the Ids of the source elements the placed runs came from. Only the two static
 * factories can build it. Failed leaves both lists null, while Succeded always sets the same fixed
 * success message.
 */
using System.Collections.Generic;
using HangerWorksPro_Revit.HangerPlacement;

namespace HangerWorksPro_Revit
{
    internal class DirectShapeHangerPlacementResult : PlacementResult<IPlacedHanger>
    {
        /// <summary>
        /// Null after Failed. After Succeded it holds one entry per run element, in run order.
        /// </summary>
        internal List<string> UsedGalrinixIds { get; private set; }

        internal static DirectShapeHangerPlacementResult Failed(string message)
        {
            return new DirectShapeHangerPlacementResult(true, message, null, null);
        }

        internal static DirectShapeHangerPlacementResult Succeded(List<IPlacedHanger> placedHangers = null, List<string> usedGalrinixIds = null)
        {
            // On success UsedGalrinixIds is never null; a missing list becomes an empty one.
            return new DirectShapeHangerPlacementResult(false, "Hanger Placement Succeded!", placedHangers, usedGalrinixIds == null ? new List<string>() : usedGalrinixIds);
        }

        /// <summary>
        /// Private so that every instance goes through Failed or Succeded and keeps their null
        /// rules.
        /// </summary>
        private DirectShapeHangerPlacementResult(bool placementFailed, string message, List<IPlacedHanger> placedHangers, List<string> usedGalrinixIds) : base(placementFailed, message, placedHangers)
        {
            this.UsedGalrinixIds = usedGalrinixIds;
        }
    }
}
