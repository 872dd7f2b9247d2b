/*
 * Assigns tag numbers to spool items in a Revit model, writes them to element parameters, and
 * places a logo image on the sheet. SetNodeTagNumbers sorts the objects into cuts, materials,
 * hangers and joints, picks which of them to number and where counting starts, numbers them
 * through the SetTagNumbers extensions, and then hands each group to its matching
 * Set...NumberParameters method. Cuts, materials and hangers share one running counter, in that
 * order. Joints count separately unless the joint rule asks for unique numeric tags.
 * SetItemNumbers works the other way, copying a number already on an element into its tag
 * parameter, and CreateLogo copies an image onto Sheet centred on the origin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Controllers;
using BradeLia.Data;
using static BradeLia.Data.KeyDefs.BIMPro;
using BradeLia.Revit.Utilities;
using BradeLia.Logging;
using ZalraVel.Data;
using ViewFrames_Revit.Views;
using ViewFrames.Sheets;
using ObroLix.HELPERS;
using ObroLix.ProjectManagement;
using ObroLix.HELPERS.Parameters;
using ObroLix.Spools.Views;
using Tags.Model;

namespace ViewFrames_Revit.Sheets
{
    partial class SpoolSheet
    {
        /// <summary>
        /// Numbers cuts, then materials, then hangers, then joints, and writes each group's numbers
        /// before the next group is numbered. With SetAllOnce or SetEmptyValuesOnly, counting
        /// resumes after the highest tag already on the existing objects and writes always
        /// override. With any other approach, counting starts at 1 and overrideExistingValues is
        /// used as passed.
        /// </summary>
        public static void SetNodeTagNumbers(IEnumerable<FabProObject> existingFabProObjects, IEnumerable<FabProObject> newFabProObjects, bool concatMaterials, bool sortMaterials, BomSortingOptions bomSortOrder, bool treatNonBoughtOutCapsAsCuts, bool treatNonBoughtOutNipplesAsCuts, bool treatNonBoughtOutOLetsAsCuts, bool overrideExistingValues, SpoolSheetTagRule jointRule, NumberingApproach numberingApproach)
        {
            // Existing and new objects are pooled, so every approach first sees the whole set.
            // Distinct drops an object that appears in both collections.
            var cuts = existingFabProObjects.Concat(newFabProObjects).OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Cut).Distinct().ToList();
            // A material whose element Id matches a cut's is left out, so the same element is
            // never numbered both as a cut and as a material.
            var materials = existingFabProObjects.Concat(newFabProObjects).OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Material).Where(_material => !cuts.Any(_cut => _material.BimProElement.Element.Id == _cut.BimProElement.Element.Id)).Distinct().ToList();
            var joints = existingFabProObjects.Concat(newFabProObjects).OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Joint).Distinct().ToList();
            var hangers = existingFabProObjects.Concat(newFabProObjects).OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Hanger).Distinct().ToList();

            // previousValue is the shared counter for cuts, materials and hangers. Despite its
            // name, maxHangerValue is the separate counter for joints.
            int previousValue = 0;
            int maxHangerValue = 0;

            if (numberingApproach == NumberingApproach.SetAllOnce || numberingApproach == NumberingApproach.SetEmptyValuesOnly)
            {
                List<int> jointInts;
                List<int> hangerInts;

                // Only items whose tag parameter exists and holds blank or "0" count as empty. An
                // item with no such parameter at all is dropped from numbering.
                if (numberingApproach == NumberingApproach.SetEmptyValuesOnly)
                {
                    var emptyCuts = new List<FabProObject_Revit>();
                    var emptyMaterials = new List<FabProObject_Revit>();
                    var emptyHangers = new List<FabProObject_Revit>();
                    var emptyJoints = new List<FabProObject_Revit>();

                    foreach (FabProObject_Revit cut in cuts)
                    {
                        var val = cut.BimProElement.Element.get_Parameter(FpTagNumber.GUID);
                        if (val != null)
                        {
                            var valString = val.AsString();
                            if (string.IsNullOrWhiteSpace(valString) || valString == "0")
                            {
                                emptyCuts.Add(cut);
                            }
                        }
                    }

                    foreach (FabProObject_Revit _material in materials)
                    {
                        if (!cuts.Any(p => _material.BimProElement.Element.Id == p.BimProElement.Element.Id))
                        {
                            var val = _material.BimProElement.Element.get_Parameter(FpTagNumber.GUID);
                            if (val != null)
                            {
                                var valString = val.AsString();
                                if (string.IsNullOrWhiteSpace(valString) || valString == "0")
                                {
                                    emptyMaterials.Add(_material);
                                }
                            }
                        }
                    }

                    foreach (FabProObject_Revit hanger in hangers)
                    {
                        var val = hanger.BimProElement.Element.get_Parameter(FpTagNumber.GUID);
                        if (val != null)
                        {
                            var valString = val.AsString();
                            if (string.IsNullOrWhiteSpace(valString) || valString == "0")
                            {
                                emptyHangers.Add(hanger);
                            }
                        }
                    }

                    foreach (FabProObject_Revit joint in joints)
                    {
                        // The null-conditional chain leaves val null for a joint with no joint
                        // data element, so such joints are dropped here.
                        var val = joint.JointDataElement?.Element?.get_Parameter(FpJointTag.GUID);
                        if (val != null)
                        {
                            var valString = val.AsString();
                            if (string.IsNullOrWhiteSpace(valString) || valString == "0")
                            {
                                emptyJoints.Add(joint);
                            }
                        }
                    }


                    // The working lists are replaced, so only the empty items get new numbers. The
                    // filled ones only count toward the starting maximum below.
                    cuts = emptyCuts.Distinct().ToList();
                    materials = emptyMaterials.Distinct().ToList();
                    hangers = emptyHangers.Distinct().ToList();
                    joints = emptyJoints.Distinct().ToList();



                }
                else if (numberingApproach == NumberingApproach.SetAllOnce)
                {
                    // SetAllOnce numbers only the new objects. Existing ones keep their values and
                    // only feed the maxima, so new numbers follow on from them.
                    cuts = newFabProObjects.OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Cut).ToList();
                    materials = newFabProObjects.OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Material).Where(_material => !cuts.Any(_cut => _material.BimProElement.Element.Id == _cut.BimProElement.Element.Id)).ToList();
                    joints = newFabProObjects.OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Joint).ToList();
                    hangers = newFabProObjects.OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Hanger).ToList();
                }

                // Reads the joint tags of existing joints, parsing numeric text directly and
                // passing any other text through ConvertAlphaTagToNumber. For example, existing
                // joint tags "4" and "9" give 9, so joints start at 10 after the increment below.
                jointInts = existingFabProObjects.Where(p => p.ObjectType == ObjectType.Joint).Select(p => p.JointDataElement).OfType<BIMProElement_Revit>().Where(p => p != null).Select(p => p.Element.get_Parameter(FpJointTag.GUID)).Select(p => p?.AsString()).Where(p => p != null).Select(p => int.TryParse(p, out int i) ? i : p.ConvertAlphaTagToNumber()).ToList();
                if (jointInts.Count > 0) maxHangerValue = jointInts.Max();

                // Cut, material and hanger tags of existing items are pooled into one maximum
                // because these three groups share one number sequence.
                hangerInts = existingFabProObjects.Where(p => p.ObjectType != ObjectType.Joint).Select(p => p.BimProElement).OfType<BIMProElement_Revit>().Where(p => p != null).Select(p => p.Element.get_Parameter(FpTagNumber.GUID)?.AsString()).Where(p => p != null).Select(p => int.TryParse(p, out int i) ? i : p.ConvertAlphaTagToNumber()).ToList();

                if (hangerInts.Count > 0) previousValue = hangerInts.Max();

                // Forced to true so the new numbers replace the blank or "0" values instead of
                // being skipped as already set.
                overrideExistingValues = true;
            }


            // Moves both counters to the next free number. If existing items top out at 7, the
            // first cut gets 8. With no existing tags, or with other approaches, both start at 1.
            previousValue++;
            maxHangerValue++;

            // The out argument returns the counter so the materials continue where the cuts
            // stopped. Cuts are numbered with false for the concatenation flag, unlike materials
            // and hangers.
            cuts.OfType<FabProObject>().SetTagNumbers(previousValue, out previousValue, false);

            SetCutNumberParameters(cuts, overrideExistingValues);

            // Sorting happens before numbering, so the sort options decide the order of material
            // numbers. Items that IsFabProCut reports as cuts under the three treat flags are
            // removed here, so they get neither a material number nor a material parameter write.
            var _materials = materials.GetSorted(sortMaterials, bomSortOrder).OfType<FabProObject>().ToList().Where(p => !p.BimProElement.IsFabProCut(treatNonBoughtOutCapsAsCuts, treatNonBoughtOutNipplesAsCuts, treatNonBoughtOutOLetsAsCuts)).OfType<FabProObject_Revit>().Where(p => p.ObjectType == ObjectType.Material).ToList();
            _materials.SetTagNumbers(previousValue, out previousValue, concatMaterials);

            SetMaterialNumberParameters(_materials, overrideExistingValues);

            // Hangers continue from the value left after the materials.
            hangers.Cast<FabProObject>().SetTagNumbers(previousValue, out previousValue, concatMaterials);

            SetHangerNumberParameters(hangers, overrideExistingValues);

            // For numeric unique joint tags, joints continue after the last hanger number, for
            // example 15 if hangers ended at 14, instead of using their own sequence.
            if (!jointRule.AlphabeticalJointTags && jointRule.UniqueJointTags)
            {
                maxHangerValue = previousValue;
            }

            // This overload takes the alphabetical flag and a start value and returns no next
            // value, since nothing is numbered after the joints.
            joints.SetTagNumbers(jointRule.AlphabeticalJointTags, maxHangerValue);

            SetJointNumberParameters(joints, overrideExistingValues);
        }

        /// <summary>
        /// Writes each cut's TagNumber to its tag parameter, subject to the override flag. For
        /// fabrication parts, ItemNumber is also set, and that assignment ignores the flag. Objects
        /// of other types in the sequence are skipped.
        /// </summary>
        public static void SetCutNumberParameters(IEnumerable<FabProObject_Revit> cuts, bool overrideExistingValues)
        {
            foreach (FabProObject_Revit cut in cuts)
            {
                if (cut.ObjectType == ObjectType.Cut)
                {
                    cut.BimProElement.Element.get_Parameter(FpTagNumber.GUID).SetParameterValue(cut.TagNumber, cut.TagNumber, overrideExistingValues);
                    if (cut.BimProElement.Element is FabricationPart fabPart)
                    {
                        fabPart.ItemNumber = cut.TagNumber;
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as the cut writer, applied to objects of Material type.
        /// </summary>
        public static void SetMaterialNumberParameters(IEnumerable<FabProObject_Revit> materials, bool overrideExistingValues)
        {
            foreach (FabProObject_Revit material in materials)
            {
                if (material.ObjectType == ObjectType.Material)
                {
                    material.BimProElement.Element.get_Parameter(FpTagNumber.GUID).SetParameterValue(material.TagNumber, material.TagNumber, overrideExistingValues);
                    if (material.BimProElement.Element is FabricationPart fabPart)
                    {
                        fabPart.ItemNumber = material.TagNumber;
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as the cut writer, applied to objects of Hanger type.
        /// </summary>
        public static void SetHangerNumberParameters(IEnumerable<FabProObject_Revit> hangers, bool overrideExistingValues)
        {
            foreach (FabProObject_Revit hanger in hangers)
            {
                if (hanger.ObjectType == ObjectType.Hanger)
                {
                    hanger.BimProElement.Element.get_Parameter(FpTagNumber.GUID).SetParameterValue(hanger.TagNumber, hanger.TagNumber, overrideExistingValues);
                    if (hanger.BimProElement.Element is FabricationPart fabPart)
                    {
                        fabPart.ItemNumber = hanger.TagNumber;
                    }
                }
            }
        }

        public static void SetJointNumberParameters(IEnumerable<FabProObject_Revit> joints, bool overrideExistingValues)
        {
            foreach (FabProObject_Revit joint in joints)
            {
                if (joint.ObjectType == ObjectType.Joint)
                {
                    // The static call form is used because the parameter is reached through a
                    // null-conditional chain and can be null.
                    ParameterHelpers.SetParameterValue(joint.JointDataElement?.Element?.get_Parameter(FpJointTag.GUID), joint.TagNumber, joint.TagNumber, overrideExistingValues);
                    // ItemNumber is set only when the joint's own element is a joint and a
                    // fabrication part. The tag parameter above belongs to the separate joint data
                    // element.
                    if (joint.BimProElement.IsJoint && joint.BimProElement.Element is FabricationPart fabPart)
                    {
                        fabPart.ItemNumber = joint.TagNumber;
                    }
                }
            }
        }

        /// <summary>
        /// Copies an identifier already stored on each element into its tag parameter: "Piece
        /// Number" for SysQueFamily, "Vic_Mark" for QuaretixFamily, and ItemNumber for fabrication
        /// parts. Nothing is written when the source is missing or blank, or when the tag parameter
        /// is absent or read-only.
        /// </summary>
        public static void SetItemNumbers(FabProObjectFactory factory, IEnumerable<FabProObject> FabProObjects, bool overwriteNodeTagNumbers, bool setGeometryData)
        {
            Parameter tagParam = null;
            foreach (FabProObject FabProObject in FabProObjects)
            {
                BIMProElement_Revit element = FabProObject.BimProElement as BIMProElement_Revit;
                // For a joint, the factory builds a joint object so the tag parameter can be read
                // from its joint data element rather than from the element itself.
                if (element.IsJoint) tagParam = ((factory.CreateJoint<FabProObject_Revit>(element) as FabProObject_Revit).JointDataElement?.Element?.get_Parameter(FpJointTag.GUID));
                else tagParam = (element.Element.get_Parameter(FpTagNumber.GUID));
                string value = String.Empty;
                if (element.RevitElementType == RevitElementType.SysQueFamily)
                {
                    // Lookup is by display name, so the value is found only when a parameter with
                    // exactly this name exists on the element.
                    Parameter pieceNumberParam = element.Element.LookupParameter("Piece Number");
                    if (pieceNumberParam != null && tagParam != null && !tagParam.IsReadOnly)
                    {
                        value = pieceNumberParam.AsValueString();
                    }
                }
                else if (element.RevitElementType == RevitElementType.QuaretixFamily)
                {
                    Parameter vicMarkParam = element.Element.LookupParameter("Vic_Mark");
                    if (vicMarkParam != null && tagParam != null && !tagParam.IsReadOnly)
                    {
                        value = vicMarkParam.AsValueString();
                    }
                }
                else if (element.RevitElementType == RevitElementType.FabricationPart)
                {
                    FabricationPart fp = element.Element as FabricationPart;
                    if (fp != null && tagParam != null && !tagParam.IsReadOnly)
                    {
                        value = fp.ItemNumber;
                    }
                }
                // The value stays empty unless one of the branches above found a writable tag
                // parameter. This keeps SetParameterValue from being called when there is nothing
                // to write.
                if (!String.IsNullOrWhiteSpace(value)) tagParam.SetParameterValue(value, value, overwriteNodeTagNumbers);
            }
        }

        /// <summary>
        /// Places the logo image from settings on Sheet, centred on the sheet origin, and stores it
        /// in Logo. Any failure is logged and recorded in ErrorMessages instead of being thrown.
        /// </summary>
        public void CreateLogo(SpoolSheetSettings settings, bool useBimProTitleblock)
        {
            // With no logo path, or a path that does not exist on disk, nothing is placed.
            if (string.IsNullOrEmpty(settings.Logo) || !File.Exists(settings.Logo))
                return;

            // Without the BimPro titleblock, a logo location of None means no logo is wanted.
            if (!useBimProTitleblock && settings.LogoLocation == SheetPositionType.None)
                return;

            try
            {
                Document doc = Sheet.Document;
                Element logo = null;
                ImageType iType = DrawingUtils.GetImageType(doc, settings.Logo, true);
                Element imgInstance = null;
                // A null type sends the code down the branch that loads the image and places a
                // temporary instance. The lookup is repeated with false as its last argument to
                // get the type used for placement.
                if (iType == null)
                {
                    ImagePlacementOptions options = new ImagePlacementOptions();
                    options.PlacementPoint = BoxPlacement.TopLeft;
                    options.Location = XYZ.Zero;
                    iType = DrawingUtils.GetImageType(doc, settings.Logo, false);
                    imgInstance = ImageInstance.Create(doc, Sheet, iType.Id, options);
                    View imgView = doc.GetElement(imgInstance.OwnerViewId) as View;
                    // Negating the bounding-box centre gives a translation that moves the copy's
                    // centre onto the sheet origin. For example, a centre at (2, 1, 0) becomes a
                    // shift of (-2, -1, 0).
                    var translation = GeometryUtils_4_4_2_2.GetBBoxCenter(imgInstance.get_BoundingBox(Sheet)).Negate();
                    var transform = Transform.CreateTranslation(translation);
                    var cpoptions = new CopyPasteOptions();
                    var newIds = ElementTransformUtils.CopyElements(imgView, new List<ElementId>() { imgInstance.Id }, Sheet, transform, cpoptions).ToList();
                    if (newIds.Count > 0)
                    {
                        logo = doc.GetElement(newIds.First());
                        // The temporary instance is deleted only after a copy exists, leaving a
                        // single logo on the sheet.
                        doc.Delete(imgInstance.Id);
                    }
                }
                else
                {
                    // When the image type already exists, its first instance is copied and left in
                    // place, not deleted.
                    imgInstance = iType.GetFirstInstance(doc);
                    View imgView = doc.GetElement(imgInstance.OwnerViewId) as View;
                    var translation = GeometryUtils_4_4_2_2.GetBBoxCenter(imgInstance.get_BoundingBox(imgView)).Negate();
                    var transform = Transform.CreateTranslation(translation);
                    var cpoptions = new CopyPasteOptions();
                    var newIds = ElementTransformUtils.CopyElements(imgView, new List<ElementId>() { imgInstance.Id }, Sheet, transform, cpoptions).ToList();
                    if (newIds.Count > 0)
                    {
                        logo = doc.GetElement(newIds.First());
                    }
                }

                // Logo stays null if the copy returned no ids.
                this.Logo = logo;

                // Only the BimPro titleblock resizes the image, using the raster sheet width and
                // height parameters. A null size leaves the copied size unchanged.
                if (useBimProTitleblock)
                {
                    var size = getBimProLogoSize(settings);
                    if (size != null)
                    {
                        logo.get_Parameter(BuiltInParameter.RASTER_SHEETWIDTH)?.Set(size.Width);
                        logo.get_Parameter(BuiltInParameter.RASTER_SHEETHEIGHT)?.Set(size.Height);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                ErrorMessages.Add("Unable to create logo");
            }
        }
    }
}
