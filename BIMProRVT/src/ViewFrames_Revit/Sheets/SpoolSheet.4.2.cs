/*
 * Assigns sequential tag numbers to the cuts, materials, hangers and joints of a spool and writes
 * them into Revit parameters and fabrication item numbers. It can also copy existing piece marks
 * or item numbers back into the tag parameters, and it places a logo image on the sheet.
 * SetNodeTagNumbers chooses which objects to number and where counting starts. It then passes one
 * counter through cuts, then materials, then hangers, and gives joints their own counter or the
 * shared one. The Set*NumberParameters helpers write the results, and each skips objects whose
 * ObjectType does not match its kind.
 */
using Autodesk.Revit.DB;

namespace ViewFrames_Revit.Sheets
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Spools.Views;
    using ObroLix;
    using ObroLix.ProjectManagement;
    using ObroLix.HELPERS.Parameters;
    using ObroLix.HELPERS;
    using BradeLia.Common.Enumerations;
    using BradeLia.Controllers;
    using BradeLia.Logging;
    using Autodesk.Revit.UI;
    using BradeLia.Data;
    using ZalraVel.Data;
    using ObroLix.Spools.Views;
    using Tags.Model;
    using BradeLia.Revit.Utilities;
    using Views;

    internal partial class SpoolSheet
    {
        /// <summary>
        /// Numbers cuts first, then sorted materials, then hangers, all from one running counter;
        /// joints are numbered last. For SetAllOnce and SetEmptyValuesOnly, counting resumes after
        /// the highest tag already stored on the existing objects, and values are always
        /// overwritten. For any other approach, every object is renumbered from 1 and
        /// overrideExistingValues is used as passed.
        /// </summary>
        public static void SetNodeTagNumbers(IEnumerable<FabProObject> existingFabProObjects, IEnumerable<FabProObject> newFabProObjects, bool concatMaterials, bool sortMaterials, BomSortingOptions bomSortOrder, bool treatNonBoughtOutCapsAsCuts, bool treatNonBoughtOutNipplesAsCuts, bool treatNonBoughtOutOLetsAsCuts, bool overrideExistingValues, SpoolSheetTagRule jointRule, NumberingApproach numberingApproach)
        {
            List<FabProObject_Revit> cuts = existingFabProObjects.Concat(newFabProObjects).OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Cut).Distinct().ToList();
            // A material that shares its Revit element with a cut is dropped, so that element is
            // numbered only once, as a cut.
            List<FabProObject_Revit> materials = existingFabProObjects.Concat(newFabProObjects).OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Material).Where(_material => !cuts.Any(_cut => _material.BimProElement.Element.Id == _cut.BimProElement.Element.Id)).Distinct().ToList();
            List<FabProObject_Revit> joints = existingFabProObjects.Concat(newFabProObjects).OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Joint).Distinct().ToList();
            List<FabProObject_Revit> hangers = existingFabProObjects.Concat(newFabProObjects).OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Hanger).Distinct().ToList();

            // Both counters stay 0 unless existing tags are read below, so the increments further
            // down make numbering start at 1.
            int highestTagNumber = 0;
            int highestJointTagNumber = 0;
            if (numberingApproach == NumberingApproach.SetAllOnce ||
                numberingApproach == NumberingApproach.SetEmptyValuesOnly)
            {
                // Keeps only objects whose tag parameter exists and holds blank text or "0".
                // Objects without the parameter are left out entirely, so they get no new number.
                if (numberingApproach == NumberingApproach.SetEmptyValuesOnly)//update only those with empty value
                {
                    List<FabProObject_Revit> _cutsNoValues = new List<FabProObject_Revit>();
                    List<FabProObject_Revit> materialsNoValues = new List<FabProObject_Revit>();
                    List<FabProObject_Revit> jointsNoValues = new List<FabProObject_Revit>();
                    List<FabProObject_Revit> hangersNoValues = new List<FabProObject_Revit>();

                    foreach (var c in cuts)
                    {
                        var tagParameter = c.BimProElement.Element.get_Parameter(KeyDefs.BIMPro.FpTagNumber.GUID);
                        if (tagParameter != null)
                        {
                            var value = tagParameter.AsString();
                            if (string.IsNullOrWhiteSpace(value) || value == "0")
                            {
                                _cutsNoValues.Add(c);
                            }
                        }
                    }

                    foreach (var _material in materials)
                    {
                        if (!cuts.Any(p => _material.BimProElement.Element.Id == p.BimProElement.Element.Id))
                        {
                            var tagParameter = _material.BimProElement.Element.get_Parameter(KeyDefs.BIMPro.FpTagNumber.GUID);
                            if (tagParameter != null)
                            {
                                var value = tagParameter.AsString();
                                if (string.IsNullOrWhiteSpace(value) || value == "0")
                                {
                                    materialsNoValues.Add(_material);
                                }
                            }
                        }
                    }

                    foreach (var h in hangers)
                    {
                        var tagParameter = h.BimProElement.Element.get_Parameter(KeyDefs.BIMPro.FpTagNumber.GUID);
                        if (tagParameter != null)
                        {
                            var value = tagParameter.AsString();
                            if (string.IsNullOrWhiteSpace(value) || value == "0")
                            {
                                hangersNoValues.Add(h);
                            }
                        }
                    }

                    foreach (var c in joints)
                    {
                        // Joints keep their number in the joint tag parameter of their joint
                        // data element, not in the ordinary tag number parameter.
                        var tagParameter = c.JointDataElement?.Element?.get_Parameter(KeyDefs.BIMPro.FpJointTag.GUID);
                        if (tagParameter != null)
                        {
                            var value = tagParameter.AsString();
                            if (string.IsNullOrWhiteSpace(value) || value == "0")
                            {
                                jointsNoValues.Add(c);
                            }
                        }
                    }

                    // The four working lists are replaced, so only the unnumbered objects receive
                    // new tags below.
                    cuts = _cutsNoValues.Distinct().ToList();
                    materials = materialsNoValues.Distinct().ToList();
                    hangers = hangersNoValues.Distinct().ToList();
                    joints = jointsNoValues.Distinct().ToList();
                }
                else if (numberingApproach == NumberingApproach.SetAllOnce)
                {
                    // Only the new objects are numbered, and their numbers continue after those of
                    // the existing objects.
                    cuts = newFabProObjects.OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Cut).ToList();
                    materials = newFabProObjects.OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Material).Where(_material => !cuts.Any(_cut => _material.BimProElement.Element.Id == _cut.BimProElement.Element.Id)).ToList();
                    joints = newFabProObjects.OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Joint).ToList();
                    hangers = newFabProObjects.OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Hanger).ToList();
                }

                // Joint tags may be numeric or alphabetic. For example, "12" parses to 12, and an
                // alphabetic tag goes through ConvertAlphaTagToNumber, so both kinds give a
                // comparable maximum.
                var jointTagNumbers = existingFabProObjects
                    .Where(p => p.ObjectType == ObjectType.Joint)
                    .Select(p => p.JointDataElement)
                    .OfType<BIMProElement_Revit>()
                    .Where(p => p != null)
                    .Select(p => p.GetParameterValue(KeyDefs.BIMPro.FpJointTag.GUID))
                    .Where(p => p != null)
                    .Select(p => int.TryParse(p, out int i) ? i : p.ConvertAlphaTagToNumber())
                    .ToList();
                if (jointTagNumbers.Count > 0)
                {
                    highestJointTagNumber = jointTagNumbers.Max();
                }

                // Non-joint objects share one sequence, so the maximum is taken across cuts,
                // materials and hangers together.
                var tagNumbers =
                existingFabProObjects
                    .Where(p => p.ObjectType != ObjectType.Joint)
                    .Select(p => p.BimProElement)
                    .OfType<BIMProElement_Revit>()
                    .Where(p => p != null)
                    .Select(p => p.GetParameterValue(KeyDefs.BIMPro.FpTagNumber.GUID))
                    .Where(p => p != null)
                    .Select(p => int.TryParse(p, out int i) ? i : p.ConvertAlphaTagToNumber())
                    .ToList();
                if (tagNumbers.Count > 0)
                {
                    highestTagNumber = tagNumbers.Max();
                }

                // Under these approaches the chosen objects must receive their new numbers even if
                // a value is already present.
                overrideExistingValues = true;
            }
            // The maximum becomes the next free number. With existing tags "3" and "7", the
            // highest is 7 and numbering starts at 8.
            highestTagNumber++;
            highestJointTagNumber++;

            // The out value returns the updated counter, and it is passed straight into the
            // materials call so their numbers follow the cuts.
            cuts.OfType<FabProObject>().SetTagNumbers(highestTagNumber, out highestTagNumber, false);

            SetCutNumberParameters(cuts, overrideExistingValues);


            // Materials are numbered in BOM order, so sorting must happen before SetTagNumbers.
            var sortedMaterial = materials.GetSorted(sortMaterials, bomSortOrder);
            // Materials that count as fab cuts under the cap, nipple and olet flags are excluded
            // and receive no material number here.
            var filtered = sortedMaterial.OfType<FabProObject>().ToList().Where(p => !p.BimProElement.IsFabProCut(treatNonBoughtOutCapsAsCuts, treatNonBoughtOutNipplesAsCuts, treatNonBoughtOutOLetsAsCuts));
            var toRenumber = filtered.OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Material).ToList();

            toRenumber.SetTagNumbers(highestTagNumber, out highestTagNumber, concatMaterials);
            SetMaterialNumberParameters(toRenumber, overrideExistingValues);


            // Hangers continue the counter left by the materials.
            hangers.Cast<FabProObject>().SetTagNumbers(highestTagNumber, out highestTagNumber, concatMaterials);
            SetHangerNumberParameters(hangers, overrideExistingValues);
            // With unique numeric joint tags, joints continue from the shared counter instead of
            // their own sequence. This drops the joint-specific maximum computed above.
            if (!jointRule.AlphabeticalJointTags && jointRule.UniqueJointTags) { highestJointTagNumber = highestTagNumber; }
            joints.SetTagNumbers(jointRule.AlphabeticalJointTags, highestJointTagNumber);
            SetJointNumberParameters(joints, overrideExistingValues);
        }

        /// <summary>
        /// Writes each cut's TagNumber into its tag parameter, with overwriting governed by the
        /// flag. For fabrication parts it also sets ItemNumber.
        /// </summary>
        public static void SetCutNumberParameters(IEnumerable<FabProObject_Revit> cuts, bool overrideExistingValues)
        {
            foreach (var cut in cuts)
            {
                if (cut.ObjectType == ObjectType.Cut)
                {
                    ParameterHelpers.SetParameterValue(cut.BimProElement.Element.get_Parameter(KeyDefs.BIMPro.FpTagNumber.GUID), cut.TagNumber, cut.TagNumber, overrideExistingValues);
                    // ItemNumber is assigned regardless of overrideExistingValues.
                    if (cut.BimProElement.Element is FabricationPart fab)
                    {
                        fab.ItemNumber = cut.TagNumber;
                    }

                }
            }
        }

        /// <summary>
        /// Works the same way as SetCutNumberParameters, for objects of type Material.
        /// </summary>
        public static void SetMaterialNumberParameters(IEnumerable<FabProObject_Revit> materials, bool overrideExistingValues)
        {
            foreach (var material in materials)
            {
                if (material.ObjectType == ObjectType.Material)
                {
                    ParameterHelpers.SetParameterValue(material.BimProElement.Element.get_Parameter(KeyDefs.BIMPro.FpTagNumber.GUID), material.TagNumber, material.TagNumber, overrideExistingValues);
                    if (material.BimProElement.Element is FabricationPart fab)
                    {
                        fab.ItemNumber = material.TagNumber;
                    }
                }
            }
        }

        /// <summary>
        /// Works the same way as SetCutNumberParameters, for objects of type Hanger.
        /// </summary>
        public static void SetHangerNumberParameters(IEnumerable<FabProObject_Revit> hangers, bool overrideExistingValues)
        {
            foreach (var hanger in hangers)
            {
                if (hanger.ObjectType == ObjectType.Hanger)
                {
                    ParameterHelpers.SetParameterValue(hanger.BimProElement.Element.get_Parameter(KeyDefs.BIMPro.FpTagNumber.GUID), hanger.TagNumber, hanger.TagNumber, overrideExistingValues);
                    if (hanger.BimProElement.Element is FabricationPart fab)
                    {
                        fab.ItemNumber = hanger.TagNumber;
                    }
                }
            }
        }

        /// <summary>
        /// The joint number goes into the joint tag parameter of the joint data element. The item
        /// number goes onto the joint's own element, and only when that element is itself a joint.
        /// </summary>
        public static void SetJointNumberParameters(IEnumerable<FabProObject_Revit> joints, bool overrideExistingValues)
        {
            foreach (var joint in joints)
            {
                if (joint.ObjectType == ObjectType.Joint)
                {
                    ParameterHelpers.SetParameterValue(joint.JointDataElement?.Element?.get_Parameter(KeyDefs.BIMPro.FpJointTag.GUID), joint.TagNumber, joint.TagNumber, overrideExistingValues);
                    if (joint.BimProElement.IsJoint)
                    {
                        if (joint.BimProElement.Element is FabricationPart fab)
                        {
                            fab.ItemNumber = joint.TagNumber;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works in the opposite direction to the numbering above. Each element's own mark is
        /// copied into its tag parameter: the "Piece Number" or "Vic_Mark" value, or a fabrication
        /// part's ItemNumber, depending on RevitElementType.
        /// </summary>
        public static void SetItemNumbers(FabProObjectFactory factory, IEnumerable<FabProObject> FabProObjects, bool overwriteNodeTagNumbers, bool setGeometryData)
        {
            Parameter TagNumberParameter = null;
            foreach (FabProObject fabProObject in FabProObjects)
            {
                BIMProElement_Revit element = fabProObject.BimProElement as BIMProElement_Revit;
                // A joint's tag lives on its joint data element, so a joint object is created
                // through the factory to reach that element.
                if (element.IsJoint)
                {
                    var fabObjectCreated = factory.CreateJoint<FabProObject_Revit>(element);
                    TagNumberParameter = (fabObjectCreated as FabProObject_Revit).JointDataElement?.Element?.get_Parameter(KeyDefs.BIMPro.FpJointTag.GUID);
                }
                else
                {
                    TagNumberParameter = element.Element.get_Parameter(KeyDefs.BIMPro.FpTagNumber.GUID);
                }

                // Each branch sets the value only when the target tag parameter exists and is
                // writable. Other element types leave it empty, so nothing is written for them.
                string itemNumber = string.Empty;
                if (element.RevitElementType == RevitElementType.SysQueFamily)
                {
                    Parameter pnParameter = element.Element.LookupParameter("Piece Number");
                    if (pnParameter != null && TagNumberParameter != null && !TagNumberParameter.IsReadOnly)
                    {
                        itemNumber = pnParameter.AsValueString();
                    }
                }
                else if (element.RevitElementType == RevitElementType.QuaretixFamily)
                {
                    Parameter vmParameter = element.Element.LookupParameter("Vic_Mark");
                    if (vmParameter != null && TagNumberParameter != null && !TagNumberParameter.IsReadOnly)
                    {
                        itemNumber = vmParameter.AsValueString();
                    }
                }
                else if (element.RevitElementType == RevitElementType.FabricationPart)
                {
                    if (element.Element is FabricationPart fab)
                    {
                        if (TagNumberParameter != null && !TagNumberParameter.IsReadOnly)
                        {
                            itemNumber = fab.ItemNumber;
                        }
                    }
                }

                // A blank mark never replaces an existing tag.
                if (!string.IsNullOrWhiteSpace(itemNumber))
                {
                    ParameterHelpers.SetParameterValue(TagNumberParameter, itemNumber, itemNumber, overwriteNodeTagNumbers);
                }

            }
        }

        /// <summary>
        /// Places the logo image on the sheet.
        /// </summary>
        public void CreateLogo(SpoolSheetSettings settings, bool useBimProTitleblock)
        {
            // Nothing is placed when the logo path is empty or the file does not exist. Nothing is
            // placed either when the titleblock is not used and no logo location is set.
            if (string.IsNullOrEmpty(settings.Logo) || !File.Exists(settings.Logo))
            {
                return;
            }

            if (!useBimProTitleblock && settings.LogoLocation == LogoLocation.None)
            {
                return;
            }

            try
            {

                var doc = Sheet.Document;
                Element logo = null;

                // When this first lookup returns no type, the branch below obtains one with a
                // second call and creates a new instance. Otherwise an existing instance of the
                // type is reused as the source.
                var imageType = DrawingUtils.GetImageType(doc, settings.Logo, true);
                Element image = null;
                if (imageType == null)
                {
                    // A temporary image is placed centred on the sheet origin. It is then copied
                    // onto the sheet and deleted, so only the copy remains.
                    var placementOptions = new ImagePlacementOptions();
                    placementOptions.PlacementPoint = Autodesk.Revit.DB.BoxPlacement.Center;
                    placementOptions.Location = Autodesk.Revit.DB.XYZ.Zero;

                    imageType = DrawingUtils.GetImageType(doc, settings.Logo, false);
                    image = ImageInstance.Create(doc, Sheet, imageType.Id, placementOptions);

                    var viewTo = doc.GetElement(image.OwnerViewId) as View;
                    // The translation is the negated bounding-box centre, which moves the copy's
                    // centre onto the origin. For example, a centre at (0.1, -0.05, 0) gives a
                    // shift of (-0.1, 0.05, 0).
                    var transform = Transform.CreateTranslation(GeometryUtils.GetBBoxCenter(image.get_BoundingBox(Sheet)).Negate());

                    var copyOptions = new CopyPasteOptions();
                    var newElIds = ElementTransformUtils.CopyElements(viewTo, new List<ElementId>() { image.Id }, Sheet, transform, copyOptions).ToList();

                    if (newElIds.Count > 0)
                    {
                        logo = doc.GetElement(newElIds.First());
                        // The temporary instance is deleted only after a copy exists. If no copy
                        // was made, the original stays on the sheet and Logo remains null.
                        doc.Delete(image.Id);
                    }
                }
                else
                {
                    // The existing instance may sit in another view. Its bounding box is measured
                    // in that owner view, and it is copied from there onto this sheet.
                    image = DrawingUtils.GetFirstInstance(imageType, doc);

                    var viewTo = doc.GetElement(image.OwnerViewId) as View;
                    var transform = Transform.CreateTranslation(GeometryUtils.GetBBoxCenter(image.get_BoundingBox(viewTo)).Negate());

                    var copyOptions = new CopyPasteOptions();
                    var newElIds = ElementTransformUtils.CopyElements(viewTo, new List<ElementId>() { image.Id }, Sheet, transform, copyOptions).ToList();

                    if (newElIds.Count > 0)
                    {
                        logo = doc.GetElement(newElIds.First());
                    }
                }

                // Logo is null when no copy was produced.
                Logo = logo;

                // With the titleblock, the raster width and height are set from the configured
                // logo size. Either parameter is skipped if the element does not have it.
                if (useBimProTitleblock)
                {
                    var logoSize = getBimProLogoSize(settings);
                    if (logoSize != null)
                    {
                        logo.get_Parameter(BuiltInParameter.RASTER_SHEETWIDTH)?.Set(logoSize.Width);
                        logo.get_Parameter(BuiltInParameter.RASTER_SHEETHEIGHT)?.Set(logoSize.Height);
                    }
                }

            }
            catch (Exception ex)
            {
                // A failure is logged and reported through ErrorMessages rather than thrown, so
                // sheet creation continues without a logo.
                Log.Instance.Error(ex);
                ErrorMessages.Add("Unable to create logo");
            }
        }
    }
}
