/*
 * Turns Revit MEP elements into hanger runs, works out insertion points along each run, and places
 * DirectShape hangers at those points inside one transaction. GetInsertionPoints wraps the
 * elements, applies any direction data, splits them into runs using a spacing taken from the
 * settings, and maps every point through the given transform. ExecuteHangerPlacement then places
 * hangers run by run. The result carries either a failure message or the placed hangers together
 * with the ids of the elements in the processed runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using DirectShapeControl.Model.Hangers;
using DirectShapeManagement.ViewModels;
using ObroLix.Ducts;
using ObroLix.HELPERS;
using ObroLix.Inventory;
using ObroLix.Pipes;
using FabTools_Constants;
using HangerWorksPro.HangerSizing;
using HangerWorksPro.RunSplitting;
using HangerWorksPro.Settings;
using HangerWorksPro.Setup;
using HangerWorksPro.Spacing;
using HangerWorksPro_Revit.Ductwork;
using HangerWorksPro_Revit.Ductwork.Mep_Analyzation;
using HangerWorksPro_Revit.HangerPlacement;
using HangerWorksPro_Revit.HangerSizing;
using HangerWorksPro_Revit.Spacing;
using BradeLia.BIM_Resources.RevitEntities;
using BradeLia.BIM_Resources.Supports;
using BradeLia.BillOfMaterials;
using BradeLia.DirectShapes;
using BradeLia.Maths.Units;
using BradeLia.Revit.ElementData;
using BradeLia.Supports.HangarDesigner.Settings;
using BradeLia.Supports.Settings;
using BradeLia.Supports.SupportManagement;
using BradeLia.Supports.SupportManagement.Anchorage;

namespace HangerWorksPro_Revit
{
	/// <summary>
	/// Extends the shared placement result with the ids of the MEP elements whose runs were placed.
	/// </summary>
	internal class DirectShapeHangerPlacementResult:PlacementResult<IPlacedHanger>
	{
		/// <summary>
		/// Filled from each run's RunElements with no de-duplication, so an element that sits in
		/// two runs is listed twice.
		/// </summary>
		internal List<String> UsedGalrinixIds {
			get;
			private set;
		}

		/// <summary>
		/// A failed result has null PlacedHangers and null UsedGalrinixIds, so callers must check
		/// PlacmentFailed before reading either.
		/// </summary>
		internal static DirectShapeHangerPlacementResult Failed(String message){
			return new DirectShapeHangerPlacementResult(true,message,null,null);
		}

		/// <summary>
		/// A null id list becomes an empty list, so a success always has a non-null UsedGalrinixIds.
		/// PlacedHangers can still be null, as on the no-points path.
		/// </summary>
		internal static DirectShapeHangerPlacementResult Succeded(List<IPlacedHanger> placedHangers = null, List<String> usedGalrinixIds = null){

			return new DirectShapeHangerPlacementResult(false,"Hanger Placement Succeded!",placedHangers, usedGalrinixIds == null ? new List<String>() : usedGalrinixIds);
		}

		private DirectShapeHangerPlacementResult(bool placementFailed,string message, List<IPlacedHanger> placedHangers, List<String> usedGalrinixIds):base(placementFailed,message,placedHangers){
			UsedGalrinixIds = usedGalrinixIds;
		}

	}

	internal class HangerPlacementOperator_DirectShape : HangerPlacementOperator
	{
		/// <summary>
		/// A new factory bound to the current Doc is built on every read, so no factory is kept
		/// between calls.
		/// </summary>
		protected override HangerPlacerFactory placerFactory{
			get{
				return new HangerPlacerFactory_DirectShape(Doc);
			}
		}
		
		internal HangerPlacementOperator_DirectShape(IBradeliaCommand_Revit command, MEPElementPool mepElementPool) : base(command,mepElementPool){ }

		internal HangerPlacementOperator_DirectShape(Autodesk.Revit.UI.UIDocument mainUIDocument, Document galrinixDocument, MEPElementPool mepElementPool) : base(mainUIDocument, galrinixDocument, mepElementPool){ }

		/// <summary>
		/// When no run has any point, success is returned with null PlacedHangers and no
		/// transaction is opened.
		/// </summary>
		internal DirectShapeHangerPlacementResult ExecutePlacement(List<Element> elements, HangerSettings hangerSettings, Transform transform){
			var insertionPoints = GetInsertionPoints(elements, hangerSettings, transform);

			if(insertionPoints.Count == 0) return DirectShapeHangerPlacementResult.Succeded();

			return ExecuteHangerPlacement(insertionPoints, hangerSettings);
		}

		/// <summary>
		/// Runs whose point list is null or empty are dropped. Every point that is kept is mapped
		/// through transform, so callers receive points in the transform's target space.
		/// </summary>
		internal List<(IHangerRun Run, List<XYZ> InsertionPoints)> GetInsertionPoints(List<Element> elements, HangerSettings hangerSettings, Transform transform){
			var runInsetionPoints = new List<(IHangerRun Run, List<XYZ> InsertionPoints)>();
			var mepElements = elements.Select(x => new Element_MEP_Revit(x,MEPElementPool)).ToList();

			var hangerSpaceables = mepElements.Select(x => new HangerSpaceable_Revit(x)).ToList();

			// Direction data is applied to the spaceables before runs are built, so run splitting
			// works on the adjusted spaceables.
			if(hangerSettings.SpacingAndOffsets.DirectionData.Any()){
				applyDirectionForHangerSpaceables(hangerSpaceables, hangerSettings.SpacingAndOffsets.DirectionData);
			}	

			// With no elements there can be no runs, so the empty list is returned.
			if(mepElements.Count == 0) return runInsetionPoints;

			var hangerRuns = getHangerRuns(hangerSpaceables, hangerSettings);
			
			if(hangerRuns.Count == 0) return runInsetionPoints;

			runInsetionPoints = getInsertionPoints(hangerSettings.SpacingAndOffsets, hangerRuns).Where(x => (x.Item2?.Count ?? 0) > 0).Select(rip => { return (rip.Item1, rip.Item2.Select(p => transform.OfPoint(p)).ToList() ); }).ToList();

			return runInsetionPoints; 
		}

		/// <summary>
		/// All runs share one transaction. If any placement throws, the error is logged, everything
		/// placed so far is rolled back, and the failed result carries the exception message.
		/// </summary>
		internal DirectShapeHangerPlacementResult ExecuteHangerPlacement(List<(IHangerRun Run, List<XYZ> InsertionPoints)> runsAndInsertionPoints, HangerSettings hangerSettings){
			using(var t = new Transaction(Doc,"Place Hangers")){
				t.Start();

				try{
					var placedHangers = placeHangers(hangerSettings,runsAndInsertionPoints);

					t.Commit();

					// Ids are gathered from every run passed in, after the commit has succeeded.
					var usedGalrinixIds = runsAndInsertionPoints.SelectMany(runObj => runObj.Run.RunElements.Select(e => e.Element_MEP.Id)).ToList();

					return DirectShapeHangerPlacementResult.Succeded(placedHangers,usedGalrinixIds);
				}catch(Exception e){
					BradeLia.Logging.Log.Instance.Error(e);

					t.RollBack();

					return DirectShapeHangerPlacementResult.Failed(e.Message);
				}
			}
		}

		

		/// <summary>
		/// One placer is created per call and reused for every run. Its hangers are flattened into
		/// a single list in run order.
		/// </summary>
		private List<IPlacedHanger> placeHangers(HangerSettings hangerSettings, List<(IHangerRun Run, List<XYZ> InsertionPoints)> insertionPoints){
			var hangerPlacer = new HangerPlacer_DirectShapeHanger(hangerSettings, Doc);

			return insertionPoints.SelectMany(runAndPoints => hangerPlacer.PlaceHangers(runAndPoints)).ToList();
		}

		

		private List<HangerWorksPro.RunSplitting.IHangerRun> getHangerRuns(List<HangerSpaceable_Revit> hangerSpaceables, HangerSettings hangerSettings){
			// A placement rule is used only when the settings implement IMultiHangerSettings, have
			// at least one condition, and that first condition is RECTANGULAR_FACINGVERTICAL;
			// otherwise the rule is null.
			var hangerPlacementRules = hangerSettings is IMultiHangerSettings && (hangerSettings.Conditions?.Any() ?? false) && hangerSettings.Conditions.FirstOrDefault().DuctShapeType == HangerDuctShapeType.RECTANGULAR_FACINGVERTICAL ? (hangerSettings as IMultiHangerSettings).Rule : null;

			var offsets = hangerSettings.SpacingAndOffsets.Offsets;

			// Stays false unless offsets are Custom, the elbow cap is enabled, and its group type
			// is OUTER.
			var applyElbowCapOffsetForInnerElbowGroup = false;

			if(offsets.OffsetSelectionType == OffsetSelectionType.Custom && offsets.Custom_Settings.Enabled_ElbowCap){
				applyElbowCapOffsetForInnerElbowGroup = offsets.Custom_Settings.ElbowCap_GroupType == ElbowCapGroupTypes.OUTER;
			}

			// Run spacing is the larger of the configured spacing and the rule's maximum overall
			// width, both in decimal feet. For example, spacing 8 and width 10 give 10. With no
			// rule the width counts as 0, so the spacing alone is used.
			var spacingDist = Math.Max(
				hangerSettings.SpacingAndOffsets.Spacing[LengthUnits.DecimalFeet],
				hangerPlacementRules?.MaxOverallWidth[LengthUnits.DecimalFeet] ?? 0d
			);

			var t = new HangerRunSplitter(hangerPlacementRules,applyElbowCapOffsetForInnerElbowGroup,spacingDist);

			return t.GetRuns(hangerSpaceables);
		}
	}
}
