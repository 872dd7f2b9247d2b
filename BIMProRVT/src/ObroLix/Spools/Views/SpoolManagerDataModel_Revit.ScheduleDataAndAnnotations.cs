/*
 * Refreshes a spool's schedule data and its view annotations in a Revit document.
 * updateScheduleData writes BOM grouping, spool status, spool name, the per-type cut, material,
 * hanger and joint parameters, node tag numbers and display flags onto newly added objects.
 * updateAnnotations works on one view at a time: it resolves that view's creation setting, then
 * runs size tags, continuation notes, dimensions and node tags in that order. The getExisting
 * helpers read the annotations stored on an isometric, plan or elevation view wrapper and keep
 * only those still valid in the document. Each update method shown here catches and logs any
 * exception, so the caller continues with whatever had already been written.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Dimensions_Revit;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Annotations;
using ObroLix.HELPERS.Families;
using ObroLix.HELPERS.Parameters;
using ObroLix.ProjectManagement;
using ObroLix.Spools;
using BradeLia.Common.Enumerations;
using BradeLia.Controllers;
using BradeLia.UI.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Tags.Model;
using ViewFrames_Revit.Sheets;
using ViewFrames_Revit.Views;
namespace ObroLix.Spools.Views
{
	public partial class SpoolManagerDataModel_Revit : SpoolManagerDataModel, ITemporaryIsolateController, IViewController, INotifyPropertyChanged, IScopeBoxController, IGhostVisibilityController, IRetainVisibilityGraphicsController
	{
		/// <summary>
		/// Writes spool data onto the parameters of newObjects, while objects is the full set used
		/// for node tag numbering. failedIds is assigned before the try block, so the caller always
		/// gets a non-null list. The four SpoolSheet setters append to it the ids they could not
		/// write.
		/// </summary>
		private void updateScheduleData(SpoolSheetSettings settings, IEnumerable<FabProObject> objects, IEnumerable<FabProObject> newObjects, string spoolName, out List<ElementId> failedIds)
		{
			failedIds = new List<ElementId>();
			try
			{
				failedIds = new List<ElementId>();
				// The cut, hanger and joint queries are deferred and filter newObjects again each
				// time they are enumerated. materialObjects is made into a list once.
				IEnumerable<FabProObject_Revit> cutObjects = from p in newObjects.OfType<FabProObject_Revit>()
				where p.ObjectType == BradeLia.Common.Enumerations.ObjectType.Cut
				select p;
				IEnumerable<FabProObject_Revit> hangerObjects = from p in newObjects.OfType<FabProObject_Revit>()
				where p.ObjectType == BradeLia.Common.Enumerations.ObjectType.Hanger
				select p;
				IEnumerable<FabProObject_Revit> jointObjects = from p in newObjects.OfType<FabProObject_Revit>()
				where p.ObjectType == BradeLia.Common.Enumerations.ObjectType.Joint
				select p;
				IEnumerable<FabProObject_Revit> materialObjects = (from p in newObjects.OfType<FabProObject_Revit>()
				where p.ObjectType == BradeLia.Common.Enumerations.ObjectType.Material
				select p).ToList();
				// With GroupBom on, each writable BOM-group parameter is set to one of two fixed
				// group names. Elements that lack the parameter, or where it is read-only, are
				// left as they are.
				if (settings.GroupBom)
				{
					foreach (FabProObject_Revit item in cutObjects)
					{
						if (item.ObjectType == BradeLia.Common.Enumerations.ObjectType.Cut)
						{
							Parameter parameter = item.BimProElement.Element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.m_bom_group.GUID);
							if (parameter != null && !parameter.IsReadOnly)
							{
								// Straight cut elements go to "Piping" and every other cut goes to
								// "Fittings, Equipment & Accessories".
								if (item.BimProElement.IsStraight)
								{
									parameter.Set("Piping");
								}
								else
								{
									parameter.Set("Fittings, Equipment & Accessories");
								}
							}
						}
					}
					foreach (FabProObject_Revit materialObject in materialObjects)
					{
						if (materialObject.ObjectType != BradeLia.Common.Enumerations.ObjectType.Material)
						{
							continue;
						}
						Parameter parameter2 = materialObject.BimProElement.Element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.m_bom_group.GUID);
						if (parameter2 != null && !parameter2.IsReadOnly)
						{
							// For materials, the grouping is decided by IsFabProCut, using the
							// three non-bought-out cap, nipple and olet settings. Material that
							// counts as a cut under those settings is grouped as "Piping".
							if (materialObject.BimProElement.IsFabProCut(settings.TreatNonBoughtOutCapsAsCuts, settings.TreatNonBoughtOutNipplesAsCuts, settings.TreatNonBoughtOutOLetsAsCuts))
							{
								parameter2.Set("Piping");
							}
							else
							{
								parameter2.Set("Fittings, Equipment & Accessories");
							}
						}
					}
				}
				// Distinct makes sure an element shared by several objects, such as a cut and a
				// joint on the same part, is written only once.
				foreach (BIMProElement_Revit bimProElement in newObjects.Select((FabProObject p) => p.BimProElement).OfType<BIMProElement_Revit>().Distinct())
				{
					Parameter statusParameter = bimProElement.Element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpStatus.GUID);
					// Elements inside an assembly get the status "Spooled". Elements outside one
					// have the status cleared to an empty string, so removing an element from a
					// spool also removes its spooled status.
					if (bimProElement.Element.AssemblyInstanceId != ElementId.InvalidElementId)
					{
						if (statusParameter != null && !statusParameter.IsReadOnly)
						{
							statusParameter.Set("Spooled");
						}
					}
					else if (statusParameter != null && !statusParameter.IsReadOnly)
					{
						statusParameter.Set(string.Empty);
					}
					// Only fabrication parts carry a spool name, so other element types are
					// skipped here.
					FabricationPart fabricationPart = bimProElement.Element as FabricationPart;
					if (fabricationPart != null)
					{
						fabricationPart.SpoolName = spoolName;
					}
				}
				// All four setters overwrite existing values and share the same failedIds list
				// through ref.
				SpoolSheet.SetCutParameters(cutObjects.Cast<FabProObject_Revit>(), overrideExistingValues: true, ref failedIds);
				SpoolSheet.SetMaterialParameters(materialObjects.Cast<FabProObject_Revit>(), overrideExistingValues: true, ref failedIds);
				SpoolSheet.SetHangerParameters(hangerObjects.Cast<FabProObject_Revit>(), overrideExistingValues: true, ref failedIds);
				SpoolSheet.SetJointParameters(jointObjects.Cast<FabProObject_Revit>(), overrideExistingValues: true, ref failedIds);
				// Objects that were already in the spool are passed apart from the new ones, found
				// with Except on the default equality of FabProObject. Unlike the setters above,
				// overrideExistingValues is false here.
				SpoolSheet.SetNodeTagNumbers(objects.Except(newObjects), newObjects, settings.GroupBom, settings.SortBom, settings.BomSortOrder, settings.TreatNonBoughtOutCapsAsCuts, settings.TreatNonBoughtOutNipplesAsCuts, settings.TreatNonBoughtOutOLetsAsCuts, overrideExistingValues: false, settings.JointTagRule, settings.NodeTagNumberingApproach);
				// Sets the display flag to 1 for each new object according to its type. Any other
				// object type is skipped.
				foreach (FabProObject newObject in newObjects)
				{
					// For a joint, the flag goes on its JointDataElement instead of its
					// BimProElement. If the chosen element is not a BIMProElement_Revit,
					// displayElement is null and the access below throws. The catch then logs it,
					// and the remaining objects are not processed.
					BIMProElement_Revit displayElement = ((newObject.ObjectType == BradeLia.Common.Enumerations.ObjectType.Joint) ? (newObject.JointDataElement as BIMProElement_Revit) : (newObject.BimProElement as BIMProElement_Revit));
					Parameter displayParameter = null;
					if (newObject.ObjectType == BradeLia.Common.Enumerations.ObjectType.Cut)
					{
						displayParameter = displayElement.Element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpDisplayCutsheet.GUID);
					}
					else if (newObject.ObjectType == BradeLia.Common.Enumerations.ObjectType.Material)
					{
						displayParameter = displayElement.Element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpDisplayBom.GUID);
					}
					else if (newObject.ObjectType == BradeLia.Common.Enumerations.ObjectType.Hanger)
					{
						displayParameter = displayElement.Element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpDisplayHangerBom.GUID);
					}
					else
					{
						if (newObject.ObjectType != BradeLia.Common.Enumerations.ObjectType.Joint)
						{
							continue;
						}
						// When only welds are shown, joints that are not welds are left untouched
						// and keep whatever display value they already had.
						if (settings.JointsOnlyShowWelds && !newObject.IsFabProWeld)
						{
							continue;
						}
						displayParameter = displayElement.Element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpDisplayJoint.GUID);
					}
					if (displayParameter != null && !displayParameter.IsReadOnly)
					{
						displayParameter.Set(1);
					}
				}
			}
			catch (Exception ex)
			{
				// After an exception, failedIds holds only the ids gathered before the throw.
				BradeLia.Logging.Log.Instance.Error(ex);
			}
		}

		/// <summary>
		/// Returns the stored continuation notes of an isometric, plan or elevation view. Any other
		/// view type yields an empty list. Notes deleted from the document are filtered out, and
		/// the result is a new list, not the stored one.
		/// </summary>
		private List<TextNote> getExistingContinuations(BIMProView bimproView)
		{
			List<TextNote> list = new List<TextNote>();
			BIMProViewIsometric bIMProViewIsometric = bimproView as BIMProViewIsometric;
			if (bIMProViewIsometric != null)
			{
				list = bIMProViewIsometric.ContinuationTextNotes;
			}
			else
			{
				BIMProViewPlan bIMProViewPlan = bimproView as BIMProViewPlan;
				if (bIMProViewPlan != null)
				{
					list = bIMProViewPlan.ContinuationTextNotes;
				}
				else
				{
					BIMProViewElevation bIMProViewElevation = bimproView as BIMProViewElevation;
					if (bIMProViewElevation != null)
					{
						list = bIMProViewElevation.ContinuationTextNotes;
					}
				}
			}
			list = list.Where((TextNote p) => p.IsValidObject).ToList();
			return list;
		}

		/// <summary>
		/// Returns the stored node tags using the same three-way view type dispatch as the
		/// continuation lookup.
		/// </summary>
		private List<IndependentTag> getExistingNodeTags(BIMProView bimproView)
		{
			List<IndependentTag> list = new List<IndependentTag>();
			BIMProViewIsometric bIMProViewIsometric = bimproView as BIMProViewIsometric;
			if (bIMProViewIsometric != null)
			{
				list = bIMProViewIsometric.NodeTags;
			}
			else
			{
				BIMProViewPlan bIMProViewPlan = bimproView as BIMProViewPlan;
				if (bIMProViewPlan != null)
				{
					list = bIMProViewPlan.NodeTags;
				}
				else
				{
					BIMProViewElevation bIMProViewElevation = bimproView as BIMProViewElevation;
					if (bIMProViewElevation != null)
					{
						list = bIMProViewElevation.NodeTags;
					}
				}
			}
			// Tags deleted from the document stay in the stored list, so invalid ones are dropped
			// before use.
			list = list.Where((IndependentTag p) => p.IsValidObject).ToList();
			return list;
		}

		/// <summary>
		/// A definition is kept only while its Dimension element is still valid.
		/// </summary>
		private List<DimensionDefinition_4_4_2_2> getExistingDimensionDefinitions(BIMProView bimproView)
		{
			List<DimensionDefinition_4_4_2_2> list = new List<DimensionDefinition_4_4_2_2>();
			BIMProViewIsometric bIMProViewIsometric = bimproView as BIMProViewIsometric;
			if (bIMProViewIsometric != null)
			{
				list = bIMProViewIsometric.DimensionDefinitions;
			}
			else
			{
				BIMProViewPlan bIMProViewPlan = bimproView as BIMProViewPlan;
				if (bIMProViewPlan != null)
				{
					list = bIMProViewPlan.DimensionDefinitions;
				}
				else
				{
					BIMProViewElevation bIMProViewElevation = bimproView as BIMProViewElevation;
					if (bIMProViewElevation != null)
					{
						list = bIMProViewElevation.DimensionDefinitions;
					}
				}
			}
			list = list.Where((DimensionDefinition_4_4_2_2 p) => p.Dimension.IsValidObject).ToList();
			return list;
		}

		/// <summary>
		/// Places node tags only for objects that none of the view's existing tags of the matching
		/// kind already cover. This lets repeated runs add tags for new objects without duplicating
		/// old ones.
		/// </summary>
		private void updateTags(BIMProView bimproView, SpoolSheetSettings settings, ViewCreationSettings setting, SpoolAssembly spoolAssembly, IEnumerable<FabProObject> fabproObjects)
		{
			try
			{
				// Only elevation, isometric and plan settings can enable node tags. Any other
				// setting type, or null, ends the method here.
				bool hasNodeTags = false;
				ViewCreationElevationSetting viewCreationElevationSetting = setting as ViewCreationElevationSetting;
				if (viewCreationElevationSetting != null && viewCreationElevationSetting.HasNodeTags)
				{
					hasNodeTags = true;
				}
				else
				{
					ViewCreationIsometricSetting viewCreationIsometricSetting = setting as ViewCreationIsometricSetting;
					if (viewCreationIsometricSetting != null && viewCreationIsometricSetting.HasNodeTags)
					{
						hasNodeTags = true;
					}
					else
					{
						ViewCreationPlanSetting viewCreationPlanSetting = setting as ViewCreationPlanSetting;
						if (viewCreationPlanSetting != null && viewCreationPlanSetting.HasNodeTags)
						{
							hasNodeTags = true;
						}
					}
				}
				if (!hasNodeTags)
				{
					return;
				}
				List<IndependentTag> existingNodeTags = getExistingNodeTags(bimproView);
				// Material, joint and cut tag symbols are gathered when set. With none configured
				// there is nothing to place, so the method returns.
				List<FamilySymbolSize> tagSymbols = new List<FamilySymbolSize>();
				if (settings.MaterialTagSymbol != null)
				{
					tagSymbols.Add(settings.MaterialTagSymbol);
				}
				if (settings.JointTagSymbol != null)
				{
					tagSymbols.Add(settings.JointTagSymbol);
				}
				if (settings.CutTagSymbol != null)
				{
					tagSymbols.Add(settings.CutTagSymbol);
				}
				if (tagSymbols.Count <= 0)
				{
					return;
				}
				// Regenerating first brings the document up to date with the size tags,
				// continuations and dimensions that updateAnnotations changed earlier, before tags
				// are read and new ones placed.
				bimproView.SketchableView.View.Document.Regenerate();
				// An existing tag is assigned to a kind when its Name equals that kind's tag
				// family name. For example, if a tag named like CutTagSymbol.FamilyName references
				// element 101, the cut object on element 101 is excluded below.
				HashSet<ElementId> taggedCutIds = new HashSet<ElementId>((from p in existingNodeTags
				where settings.CutTagSymbol != null && p.Name.Equals(settings.CutTagSymbol.FamilyName)
				select p).SelectMany((IndependentTag p) => getTaggedLocalElementIds(p)).Distinct());
				HashSet<ElementId> taggedJointIds = new HashSet<ElementId>((from p in existingNodeTags
				where settings.JointTagSymbol != null && p.Name.Equals(settings.JointTagSymbol.FamilyName)
				select p).SelectMany((IndependentTag p) => getTaggedLocalElementIds(p)).Distinct());
				HashSet<ElementId> taggedMaterialIds = new HashSet<ElementId>((from p in existingNodeTags
				where settings.MaterialTagSymbol != null && p.Name.Equals(settings.MaterialTagSymbol.FamilyName)
				select p).SelectMany((IndependentTag p) => getTaggedLocalElementIds(p)).Distinct());
				List<DimensionDefinition_4_4_2_2> existingDimensionDefinitions = getExistingDimensionDefinitions(bimproView);
				// Size tags and node tags are passed to CreateNodeTags together, along with the
				// current dimensions and continuation notes.
				List<IndependentTag> independentTags = getExistingSizeTags(bimproView).Concat(existingNodeTags).ToList();
				List<TextNote> existingContinuations = getExistingContinuations(bimproView);
				List<FabProObject_Revit> cutObjects = fabproObjects.Where((FabProObject p) => p.ObjectType == BradeLia.Common.Enumerations.ObjectType.Cut).OfType<FabProObject_Revit>().Where((FabProObject_Revit p) => !taggedCutIds.Contains(p.BimProElement.Element.Id))
					.ToList();
				List<FabProObject_Revit> materialObject = fabproObjects.Where((FabProObject p) => p.ObjectType == BradeLia.Common.Enumerations.ObjectType.Material).OfType<FabProObject_Revit>().Where((FabProObject_Revit p) => !taggedMaterialIds.Contains(p.BimProElement.Element.Id))
					.ToList();
				// Hangers are checked against the material-tagged ids, since no separate hanger
				// tag symbol is gathered.
				List<FabProObject_Revit> hangerObjects = fabproObjects.Where((FabProObject p) => p.ObjectType == BradeLia.Common.Enumerations.ObjectType.Hanger).OfType<FabProObject_Revit>().Where((FabProObject_Revit p) => !taggedMaterialIds.Contains(p.BimProElement.Element.Id))
					.ToList();
				List<FabProObject_Revit> jointObjects = fabproObjects.Where((FabProObject p) => p.ObjectType == BradeLia.Common.Enumerations.ObjectType.Joint).OfType<FabProObject_Revit>().Where((FabProObject_Revit p) => !taggedJointIds.Contains(p.BimProElement.Element.Id))
					.ToList();
				SpoolSheet.CreateNodeTags(_uiDoc, bimproView.SketchableView.View, spoolAssembly, jointObjects, materialObject, cutObjects, hangerObjects, existingDimensionDefinitions, independentTags, existingContinuations, tagSymbols, settings);
			}
			catch (Exception ex)
			{
				BradeLia.Logging.Log.Instance.Error(ex);
			}
		}

		/// <summary>
		/// Returns, as a list, the ids of the elements in the view's document that the tag
		/// references.
		/// </summary>
		private List<ElementId> getTaggedLocalElementIds(IndependentTag tag)
		{
			return tag.GetTaggedLocalElementIds().ToList();
		}

		/// <summary>
		/// Replaces a view's continuation notes with new ones, using the text note type, prefix,
		/// suffix and leader option from the rule.
		/// </summary>
		private void updateContinuations(SpoolSheetTagRule continuationRule, BIMProView bimproView, ViewCreationSettings setting, SpoolAssembly spoolAssembly)
		{
			try
			{
				// The same gating as for node tags: only the three known setting types can turn
				// continuation texts on.
				bool hasContinuationTexts = false;
				ViewCreationElevationSetting viewCreationElevationSetting = setting as ViewCreationElevationSetting;
				if (viewCreationElevationSetting != null && viewCreationElevationSetting.HasContinuationTexts)
				{
					hasContinuationTexts = true;
				}
				else
				{
					ViewCreationIsometricSetting viewCreationIsometricSetting = setting as ViewCreationIsometricSetting;
					if (viewCreationIsometricSetting != null && viewCreationIsometricSetting.HasContinuationTexts)
					{
						hasContinuationTexts = true;
					}
					else
					{
						ViewCreationPlanSetting viewCreationPlanSetting = setting as ViewCreationPlanSetting;
						if (viewCreationPlanSetting != null && viewCreationPlanSetting.HasContinuationTexts)
						{
							hasContinuationTexts = true;
						}
					}
				}
				if (!hasContinuationTexts)
				{
					return;
				}
				// The old notes are captured before new ones are placed, so the delete further
				// down removes only those earlier notes.
				List<TextNote> existingContinuations = getExistingContinuations(bimproView);
				List<TextNoteType> textNoteTypes = new FilteredElementCollector(Document).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().ToList();
				TextNoteType selectedType = null;
				if (!string.IsNullOrWhiteSpace(continuationRule.TextNoteTypeName))
				{
					// The type named in the rule is preferred. If the name is blank or no type
					// matches, the first text note type in the document is used.
					selectedType = textNoteTypes.FirstOrDefault((TextNoteType p) => p.Name == continuationRule.TextNoteTypeName);
				}
				if (selectedType == null)
				{
					selectedType = textNoteTypes.FirstOrDefault();
				}
				// If the document has no text note types at all, nothing is placed and the old
				// notes are kept.
				if (selectedType != null)
				{
					TextNotes.PlaceContinuationNotes(selectedType, continuationRule.Prefix, continuationRule.Suffix, bimproView.SketchableView.View, spoolAssembly, continuationRule.AddLeader);
					// New notes are placed before the old ones are deleted. Clear only empties the
					// local list, because getExistingContinuations returns a new list.
					Document.Delete((from p in existingContinuations
					select p.Id).ToList());
					existingContinuations.Clear();
				}
			}
			catch (Exception ex)
			{
				BradeLia.Logging.Log.Instance.Error(ex);
			}
		}

		/// <summary>
		/// Refreshes every annotation kind on one view. Continuations are updated before node tags,
		/// so updateTags reads the new continuation notes when it collects the existing
		/// annotations.
		/// </summary>
		private void updateAnnotations(BIMProView bimproView, SpoolSheetSettings settings, SpoolAssembly spoolAssembly, IEnumerable<FabProObject> fabObjects, Creation.ObjectPool<BradeLia.Data.ITraversable> elementPool)
		{
			ViewCreationSettings viewCreationSettingByView = getViewCreationSettingByView(settings, bimproView);
			updateSizeTags(bimproView, viewCreationSettingByView, settings, spoolAssembly.SpoolElements, elementPool);
			updateContinuations(settings.ContinuationTagRule, bimproView, viewCreationSettingByView, spoolAssembly);
			bool updateExistings = true;
			// Passing true asks updateDimensions to also update dimensions that already exist.
			updateDimensions(bimproView, settings, viewCreationSettingByView, spoolAssembly, updateExistings);
			updateTags(bimproView, settings, viewCreationSettingByView, spoolAssembly, fabObjects);
		}
	}
}
