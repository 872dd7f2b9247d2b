/*
 * Holds the outcome of a hanger placement as a failure flag, a message and the placed items. A
 * sized-hanger variant builds its list from sizing results.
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

        /// <summary>
        /// Each sizing result is reduced to its HangerSizable; a null list stays null.
        /// </summary>
        internal static HangerPlacementResult Succeded(List<HangerSizingResult<HangerSizable_Revit>> placedHangers = null)
        {
	        return new HangerPlacementResult(false, "Hanger Placement Succeded!",
		        placedHangers?.Select(x => x.HangerSizable).ToList());
        }

        private HangerPlacementResult(bool placmentFailed, string message, List<HangerSizable_Revit> placedHangers) : base(placmentFailed, message, placedHangers)
        {
        }
	}

	internal class PlacementResult<T> where T:class
	{
		internal bool PlacmentFailed{get;}

		internal string Message{get;}

		internal List<T> PlacedHangers{get;}

		protected PlacementResult(bool placmentFailed, string message, List<T> placedHangers){
			PlacmentFailed = placmentFailed;
			Message = message;

			// The list is copied, so later changes to the caller's list do not reach the result. A
			// null list stays null.
			PlacedHangers = placedHangers?.ToList();
		}
	}
}
