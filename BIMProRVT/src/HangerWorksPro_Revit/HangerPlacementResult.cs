/*
 * Placement outcome whose hanger list holds the sizable items taken out of sizing results. Failed
 * gives a null list. Succeded projects each result to its HangerSizable and keeps null when no
 * results are passed.
 */
using System.Collections.Generic;
using System.Linq;
using HangerWorksPro.HangerSizing;
using HangerWorksPro_Revit.HangerSizing;

namespace HangerWorksPro_Revit
{
    internal class HangerPlacementResult : PlacementResult<HangerSizable_Revit>
    {
        internal static HangerPlacementResult Failed(string message)
        {
            return new HangerPlacementResult(true, message, null);
        }

        internal static HangerPlacementResult Succeded(List<HangerSizingResult<HangerSizable_Revit>> placedHangers = null)
        {
            // The projection keeps order and count, one sizable per sizing result.
            return new HangerPlacementResult(false, "Hanger Placement Succeded!", placedHangers?.Select(x => x.HangerSizable).ToList());
        }

        private HangerPlacementResult(bool placmentFailed, string message, List<HangerSizable_Revit> placedHangers) : base(placmentFailed,message, placedHangers)
        {
        }
    }
}
