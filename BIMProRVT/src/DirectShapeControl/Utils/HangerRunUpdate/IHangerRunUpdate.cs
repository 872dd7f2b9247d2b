/*
 * Contract for updating a run of hanger direct shapes to a list of new insertion points, exposing
 * its placement mode and hanger manager, plus a CleanCache call for an implementer's cached state.
 */
using System.Collections.Generic;
using DirectShapeControl.Model.Enums;
using Autodesk.Revit.DB;
using DirectShapeControl.Model;
using DirectShapeControl.Utils.Updaters.Managers;

namespace DirectShapeControl.Utils.HangerRunUpdate
{
	internal interface IHangerRunUpdate
	{
		PlacementMode PlacementMode { get; }
		HangerManager HangerManager { get; }

		HangerUpdateResult UpdateHangerRun(IEnumerable<DirectShape> hangersRun, List<XYZ> insertionPoints, IEnumerable<Element> galrinix, List<int> hangersRunUpdated, Dictionary<int, XYZ> oldHangersPositions);
		void CleanCache();
	}
}
