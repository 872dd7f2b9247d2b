/*
 * Refreshes the annotations on one spool view: size tags, continuation text notes, dimensions and
 * node tags. updateAnnotations resolves the view's creation setting once and passes it to each
 * update step in turn. The size-tag, continuation and node-tag steps return early when the setting
 * does not enable them, and they log exceptions instead of rethrowing them. The getExisting
 * helpers read the annotation lists held by isometric, plan or elevation view wrappers and drop
 * entries no longer valid in the document. Those existing annotations decide what is skipped, so
 * mostly only missing annotations get placed.
 */
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Controllers;
using BradeLia.Data;
using BradeLia.Logging;
using BradeLia.Revit.ElementDistillation;
using MUI.Common;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Annotations;
using ObroLix.HELPERS.Families;
using ObroLix.ProjectManagement;
using ObroLix.Sheets;
using Autodesk.Revit.DB.Plumbing;
using Dimensions_Revit;
using Tags.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Creation;
using BradeLia.Revit.ProjectUnits;
using Tags.Settings.FabricationRouting;
using Tags.Settings.FabricationRouting.Joints.QRCodes;
using ViewFrames.Revit;
using ViewFrames_Revit.Sheets;
using ViewFrames_Revit.Views;

namespace ObroLix.Spools.Views
{
    public partial class SpoolManagerDataModel_Revit : SpoolManagerDataModel
    {
        /// <summary>
        /// Picks the continuation note list from whichever of the three view wrappers the view is.
        /// A view of any other type, or a null view (the as-casts then give null), yields an empty
        /// list.
        /// </summary>
        private List<TextNote> getExistingContinuations(BIMProView bimproView)
        {
            List<TextNote> textNotes = new List<TextNote>();

            BIMProViewIsometric isoView = bimproView as BIMProViewIsometric;
            if (isoView != null)
            {
                textNotes = isoView.ContinuationTextNotes;
            }
            else
            {
                BIMProViewPlan planView = bimproView as BIMProViewPlan;
                if (planView != null)
                {
                    textNotes = planView.ContinuationTextNotes;
                }
                else
                {
                    BIMProViewElevation elevView = bimproView as BIMProViewElevation;
                    if (elevView != null)
                    {
                        textNotes = elevView.ContinuationTextNotes;
                    }
                }
            }
            // Keeps only notes still alive in the document, so callers never touch a deleted note.
            // ToList builds a new list, so later changes to the result do not alter the wrapper's
            // own list.
            textNotes = textNotes.Where(p => p.IsValidObject).ToList();
            return textNotes;
        }
        /// <summary>
        /// Tags deleted from the document (IsValidObject false) are dropped.
        /// </summary>
        private List<IndependentTag> getExistingNodeTags(BIMProView bimproView)
        {
            List<IndependentTag> nodeTags = new List<IndependentTag>();

            // Uses the same type dispatch as getExistingContinuations: isometric, then plan, then
            // elevation, and an empty list for anything else.
            BIMProViewIsometric isoView = bimproView as BIMProViewIsometric;
            if (isoView != null)
            {
                nodeTags = isoView.NodeTags;
            }
            else
            {
                BIMProViewPlan planView = bimproView as BIMProViewPlan;
                if (planView != null)
                {
                    nodeTags = planView.NodeTags;
                }
                else
                {
                    BIMProViewElevation elevView = bimproView as BIMProViewElevation;
                    if (elevView != null)
                    {
                        nodeTags = elevView.NodeTags;
                    }
                }
            }
            nodeTags = nodeTags.Where(p => p.IsValidObject).ToList();
            return nodeTags;
        }
        /// <summary>
        /// Same three-way dispatch over the view wrappers, returning the dimension definitions
        /// stored on the view.
        /// </summary>
        private List<DimensionDefinition_4_4_2_2> getExistingDimensionDefinitions(BIMProView bimproView)
        {
            List<DimensionDefinition_4_4_2_2> dims = new List<DimensionDefinition_4_4_2_2>();

            BIMProViewIsometric isoView = bimproView as BIMProViewIsometric;
            if (isoView != null)
            {
                dims = isoView.DimensionDefinitions;
            }
            else
            {
                BIMProViewPlan planView = bimproView as BIMProViewPlan;
                if (planView != null)
                {
                    dims = planView.DimensionDefinitions;
                }
                else
                {
                    BIMProViewElevation elevView = bimproView as BIMProViewElevation;
                    if (elevView != null)
                    {
                        dims = elevView.DimensionDefinitions;
                    }
                }
            }
            // Validity is checked on the wrapped Revit dimension, so a definition whose dimension
            // was deleted from the document is dropped.
            dims = dims.Where(p => p.Dimension.IsValidObject).ToList();
            return dims;
        }
        /// <summary>
        /// Places node tags for cut, material, hanger and joint objects that have no matching tag
        /// on the view yet. It runs only when the setting enables node tags and at least one of the
        /// material, joint or cut tag symbols is configured. Otherwise nothing is placed.
        /// </summary>
        private void updateTags(BIMProView bimproView, SpoolSheetSettings settings,
                                    ViewCreationSettings setting,
                                    SpoolAssembly spoolAssembly,
                                    IEnumerable<FabProObject> fabproObjects)
        {
            try
            {
                bool isValid = false;
                // && binds tighter than ||, so each type test is paired with its own HasNodeTags
                // flag. A setting of another type, or null, fails all three tests and the method
                // returns.
                if (setting is ViewCreationElevationSetting elevSetting && elevSetting.HasNodeTags ||
                    setting is ViewCreationIsometricSetting isoSetting && isoSetting.HasNodeTags ||
                    setting is ViewCreationPlanSetting planSetting && planSetting.HasNodeTags)
                {
                    isValid = true;
                }
                if (!isValid)
                {
                    return;
                }
                List<IndependentTag> nodeTags = getExistingNodeTags(bimproView);
                List<FamilySymbolSize> tagTypes = new List<FamilySymbolSize>();

                //collect tag symbols...
                if (settings.MaterialTagSymbol != null)
                {
                    tagTypes.Add(settings.MaterialTagSymbol);
                }

                if (settings.JointTagSymbol != null)
                {
                    tagTypes.Add(settings.JointTagSymbol);
                }

                if (settings.CutTagSymbol != null)
                {
                    tagTypes.Add(settings.CutTagSymbol);
                }
                if (tagTypes.Count > 0)
                {
                    //doc regenerate FIRST
                    bimproView.SketchableView.View.Document.Regenerate();

                    //TAGS on Sheet...
                    var taggedCutIds = new HashSet<ElementId>(nodeTags.Where(p => settings.CutTagSymbol != null && p.Name.Equals(settings.CutTagSymbol.FamilyName)).SelectMany(p => getTaggedLocalElementIds(p)).Distinct());
                    var taggedJointIds = new HashSet<ElementId>(nodeTags.Where(p => settings.JointTagSymbol != null && p.Name.Equals(settings.JointTagSymbol.FamilyName)).SelectMany(p => getTaggedLocalElementIds(p)).Distinct());
                    var taggedMaterialIds = new HashSet<ElementId>(nodeTags.Where(p => settings.MaterialTagSymbol != null && p.Name.Equals(settings.MaterialTagSymbol.FamilyName)).SelectMany(p => getTaggedLocalElementIds(p)).Distinct());

                    List<DimensionDefinition_4_4_2_2> dimDefinitions = getExistingDimensionDefinitions(bimproView);

                    // Size tags and node tags are combined into one list and handed to
                    // CreateNodeTags together with the dimensions and continuation notes.
                    var allTags = getExistingSizeTags(bimproView).Concat(nodeTags).ToList();

                    List<TextNote> continuationTextNotes = getExistingContinuations(bimproView);

                    // Objects that are not FabProObject_Revit are dropped by OfType. Any object
                    // whose element id is in the matching tagged set is excluded. In the joint
                    // example above, the joint object on element 42 is left out of jointFOs.
                    List<FabProObject_Revit> cutFOs = fabproObjects.Where(p => p.ObjectType == ObjectType.Cut).OfType<FabProObject_Revit>().Where(p => !taggedCutIds.Contains(p.BimProElement.Element.Id)).ToList();
                    List<FabProObject_Revit> matFOs = fabproObjects.Where(p => p.ObjectType == ObjectType.Material).OfType<FabProObject_Revit>().Where(p => !taggedMaterialIds.Contains(p.BimProElement.Element.Id)).ToList();
                    // Hangers are checked against taggedMaterialIds, so a hanger already carrying
                    // a material-named tag is not tagged again.
                    List<FabProObject_Revit> hangerFOs = fabproObjects.Where(p => p.ObjectType == ObjectType.Hanger).OfType<FabProObject_Revit>().Where(p => !taggedMaterialIds.Contains(p.BimProElement.Element.Id)).ToList();
                    List<FabProObject_Revit> jointFOs = fabproObjects.Where(p => p.ObjectType == ObjectType.Joint).OfType<FabProObject_Revit>().Where(p => !taggedJointIds.Contains(p.BimProElement.Element.Id)).ToList();

                    //Tags on view have to be created for views first...create new
                    SpoolSheet.CreateNodeTags(_uiDoc, bimproView.SketchableView.View,
                                              spoolAssembly,
                                              jointFOs, matFOs, cutFOs, hangerFOs,
                                              dimDefinitions,
                                              allTags, continuationTextNotes,
                                              tagTypes,
                                              settings
                                              );
                }
            }
            catch (Exception exc)
            {
                Log.Instance.Error(exc);
            }
        }
        /// <summary>
        /// Returns the ids of the host-document elements that the tag references.
        /// </summary>
        private List<ElementId> getTaggedLocalElementIds(IndependentTag tag)
        {
            return tag.GetTaggedLocalElementIds().ToList();
        }
        /// <summary>
        /// Places continuation notes on the view and then deletes the notes that existed before, so
        /// the notes are replaced rather than added. It runs only when the setting enables
        /// continuation texts.
        /// </summary>
        private void updateContinuations(SpoolSheetTagRule continuationRule,
                                         BIMProView bimproView,
                                         ViewCreationSettings setting,
                                         SpoolAssembly spoolAssembly)
        {
            try
            {
                bool isValid = false;
                if (setting is ViewCreationElevationSetting elevSetting && elevSetting.HasContinuationTexts ||
                    setting is ViewCreationIsometricSetting isoSetting && isoSetting.HasContinuationTexts ||
                    setting is ViewCreationPlanSetting planSetting && planSetting.HasContinuationTexts)
                {
                    isValid = true;
                }
                if (!isValid)
                {
                    return;
                }
                //retrieve existing continuations
                List<TextNote> continuationTextNotes = getExistingContinuations(bimproView);
                //retrieve selected notetype from settings if exists
                List<TextNoteType> textNoteTypes = new FilteredElementCollector(Document).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().ToList();

                // The text type is the one named in the rule if a type with that name exists;
                // otherwise it is the first TextNoteType in the document. Example: a blank
                // TextNoteTypeName goes straight to the first type. If the document has no text
                // note types, nothing is placed and the old notes are kept.
                TextNoteType textType = null;
                if (!string.IsNullOrWhiteSpace(continuationRule.TextNoteTypeName))
                {
                    textType = textNoteTypes.FirstOrDefault(p => p.Name == continuationRule.TextNoteTypeName);
                }
                if (textType == null)
                {
                    textType = textNoteTypes.FirstOrDefault();
                }
                if (textType != null)
                {
                    ObroLix.HELPERS.Annotations.TextNotes.PlaceContinuationNotes(textType, continuationRule.Prefix, continuationRule.Suffix, bimproView.SketchableView.View, spoolAssembly, continuationRule.AddLeader);

                    // Deletion comes after placement, so if placement throws, the catch logs the
                    // error and the old notes stay. Clear empties only the local copy.
                    Document.Delete(continuationTextNotes.Select(p => p.Id).ToList());
                    continuationTextNotes.Clear();
                }
            }
            catch (Exception exc)
            {
                Log.Instance.Error(exc);
            }
        }
        private void updateAnnotations(BIMProView bimproView,
                                       SpoolSheetSettings settings,
                                       SpoolAssembly spoolAssembly,
                                       IEnumerable<FabProObject> fabObjects,
                                       ObjectPool<ITraversable> elementPool)
        {
            // The setting is resolved once per view and shared by all four steps. Size tags are
            // refreshed first and node tags last. Dimensions are always requested here through
            // addDimensions.
            ViewCreationSettings viewCreationSetting = getViewCreationSettingByView(settings, bimproView);
            updateSizeTags(bimproView, viewCreationSetting, settings, spoolAssembly.SpoolElements, elementPool);
            updateContinuations(settings.ContinuationTagRule, bimproView, viewCreationSetting, spoolAssembly);
            bool addDimensions = true;
            updateDimensions(bimproView, settings, viewCreationSetting, spoolAssembly, addDimensions);
            updateTags(bimproView, settings, viewCreationSetting, spoolAssembly, fabObjects);
        }
        /// <summary>
        /// Tags one straight element for each distinct connector size string that no existing size
        /// tag already covers. Only elevation and plan settings with HasSizeTags proceed. Isometric
        /// settings and any other type return without placing anything.
        /// </summary>
        private void updateSizeTags(BIMProView bimproView,
                                    ViewCreationSettings setting,
                                    SpoolSheetSettings settings,
                                    List<BIMProElement_Revit> allBIMProElements,
                                    ObjectPool<ITraversable> elementPool)
        {
            try
            {
                bool isValid = false;
                if (setting is ViewCreationElevationSetting elevSetting && elevSetting.HasSizeTags)
                {
                    isValid = true;
                }
                else if (setting is ViewCreationPlanSetting planSetting && planSetting.HasSizeTags)
                {
                    isValid = true;
                }
                else if (setting is ViewCreationIsometricSetting)
                {
                    isValid = false;
                }
                if (!isValid)
                {
                    return;
                }
                List<IndependentTag> sizeTags = getExistingSizeTags(bimproView);
                var straightSpoolElts = allBIMProElements.Where(p => p.IsStraight).Select(spoolElt => spoolElt).ToList();
                var straightSpoolEltsByUniqueIdSizes = new Dictionary<string, List<Element>>();

                // Groups straights by the SizesDisplay of their first non-curve connector data.
                // Example: two 2-inch straights and one 4-inch straight give two keys, with two
                // elements and one element. A straight with no such connector data is never
                // grouped and so never tagged.
                foreach (var p in straightSpoolElts)
                {
                    ConnectorData_Revit c = p.ConnectorDatas.OfType<ConnectorData_Revit>().Where(part => part.Connector.ConnectorType != ConnectorType.Curve).FirstOrDefault(); //grab first since straight both ends are likely the same and trying to be using just one size for the string to read different sizes..if already contains key add the reference...
                    if (c != null)
                    {
                        if (straightSpoolEltsByUniqueIdSizes.ContainsKey(c.SizesDisplay))
                        {
                            straightSpoolEltsByUniqueIdSizes[c.SizesDisplay].Add(p.Element);
                        }
                        else
                        {
                            straightSpoolEltsByUniqueIdSizes.Add(c.SizesDisplay, new List<Element>{p.Element});
                        }
                    }
                }
                
                // Each existing size tag rebuilds connector data for the first element it tags and
                // removes that size's group. Example: an existing tag on a 2-inch straight removes
                // the 2-inch group, so only the 4-inch group is still tagged.
                foreach (var existingTag in sizeTags)
                {
                    var existingStraight = getTaggedLocalElements(existingTag).FirstOrDefault();
                    var connector = Connectors.GetConnectorsSortedById(existingStraight, true).Where(p => p.ConnectorType != ConnectorType.Curve).FirstOrDefault();
                    var straightElt = straightSpoolElts.FirstOrDefault(p => p.UniqueId == existingStraight.UniqueId);
                    var connData = ConnectorData_Revit.Create(elementPool, straightElt, connector);

                    // A null connData skips the tag, and that tag's size group stays queued for
                    // tagging.
                    if (connData !=null && straightSpoolEltsByUniqueIdSizes.ContainsKey(connData.SizesDisplay))
                    {
                        //this size is already tagged so drop it from the straights to tag....
                        straightSpoolEltsByUniqueIdSizes.Remove(connData.SizesDisplay);
                    }
                }

                // The first non-null element of each remaining group is tagged, so each size gets
                // exactly one tag. Tags go above the element, with leader, elbow and gap options
                // taken from SizeTagRule.
                if (straightSpoolEltsByUniqueIdSizes.Count > 0)
                {
                    List<Element> straightsToTag = new List<Element>();
                    foreach (var pair in straightSpoolEltsByUniqueIdSizes)
                    {
                        Element found = pair.Value.FirstOrDefault(p => p != null);
                        if (found != null)
                        {
                            straightsToTag.Add(found);
                        }
                    }
                    TagUtils.PlaceElementRelativeTags(bimproView.SketchableView.View,
                                                      straightsToTag,
                                                      settings.SizeTagSymbol,
                                                      settings.SizeTagRule.AddLeader,
                                                      settings.SizeTagRule.AddLeaderElbow,
                                                      settings.SizeTagRule.AddLeaderGap,
                                                      ViewFrames.AnnotationPositionType.Top);
                }
            }
            catch (Exception exc)
            {
                Log.Instance.Error(exc);
            }
        }
        /// <summary>
        /// Isometric views never return size tags here, which matches updateSizeTags skipping
        /// isometric settings. The list is copied and filtered to valid tags like the other
        /// helpers.
        /// </summary>
        private List<IndependentTag> getExistingSizeTags(BIMProView bimproView)
        {
            List<IndependentTag> sizeTags = new List<IndependentTag>();
            if (!(bimproView is BIMProViewIsometric))
            {
                BIMProViewPlan planView = bimproView as BIMProViewPlan;
                if (planView != null)
                {
                    sizeTags = planView.SizeTags;
                }
                else
                {
                    BIMProViewElevation elevView = bimproView as BIMProViewElevation;
                    if (elevView != null)
                    {
                        sizeTags = elevView.SizeTags;
                    }
                }
            }
            sizeTags = sizeTags.Where(p => p.IsValidObject).ToList();
            return sizeTags;
        }
        /// <summary>
        /// Returns the host-document elements the tag references. updateSizeTags uses only the
        /// first of them.
        /// </summary>
        private List<Element> getTaggedLocalElements(IndependentTag tag)
        {
            return tag.GetTaggedLocalElements().ToList();
        }
    }
}
