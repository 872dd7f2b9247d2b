/*
 * Builds a small model with one hanger and one attachment anchor, both generic models, and ties
 * the anchor to the hanger through an owner id and an attachment id built from the hanger's guid.
 * Only the anchor is selected before the data model is created, and the test checks that the one
 * anchor it lists is reported as "Correct".
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Data;
using Hangers_Revit;
using Xunit;

namespace BIMPro.Tests.Hangers
{
    // The anchor dialog, opened again on an anchor that Calculate Anchors linked to its hanger's guid.
    public class CalculateAnchorsTests
    {
        [Fact]
        public void AnAnchorLinkedByItsHangersGuidIsCorrectWhenTheDialogOpensAgain()
        {
            var doc = new Document(Path.Combine(Path.GetTempPath(), "Calculated anchors model.rvt"));
            Category genericModels = doc.GetCategory(new ElementId(BuiltInCategory.OST_GenericModel));
            var categories = new CategorySet();
            categories.Insert(genericModels);
            doc.ParameterBindings.Insert(new ExternalDefinition { Name = "FP Guid", GUID = Guid.NewGuid(), DataType = SpecTypeId.String.Text }, new InstanceBinding(categories));
            // The anchor's owner and attachment id parameters are bound under their
            // shared-parameter guids, the same guids they are set through on the anchor further
            // down.
            foreach (KeyDefinition_SharedParam_BIMPro key in new[] { KeyDefs.BIMPro.FpOwnerId, KeyDefs.BIMPro.FpAttachmentId })
                doc.ParameterBindings.Insert(new ExternalDefinition { Name = key.ParameterName, GUID = key.GUID, DataType = SpecTypeId.String.Text }, new InstanceBinding(categories));
            var hanger = doc.AddElement(new FamilyInstance { Category = genericModels, BoundingBox = new BoundingBoxXYZ { Min = new XYZ(-1, -1, -1), Max = new XYZ(1, 1, 1) } });
            var anchor = doc.AddElement(new FamilyInstance { Name = "RalriNo_Attachment", Category = genericModels, Location = new LocationPoint(XYZ.Zero) });
            // The anchor's family bears the same name as the anchor itself.
            anchor.Symbol = doc.AddElement(new FamilySymbol { Family = doc.AddElement(new Family { Name = "RalriNo_Attachment" }), Category = genericModels });
            // No digits, so only the guid can tie the relationship to the hanger, as with a real model's long ids.
            string guid = "abcdefab-cdef-abcd-efab-cdefabcdefab";
            hanger.LookupParameter("FP Guid").Set(guid);
            anchor.get_Parameter(KeyDefs.BIMPro.FpOwnerId.GUID).Set(hanger.Id.ToString());
            // The attachment id is the hanger's guid with "-2" added, while the owner id holds the
            // text of the hanger's element id.
            anchor.get_Parameter(KeyDefs.BIMPro.FpAttachmentId.GUID).Set(guid + "-2");
            var uiDoc = new UIDocument(doc) { ActiveView = View3D.CreateIsometric(doc, ElementId.InvalidElementId) };
            // Only the anchor is selected, not the hanger.
            uiDoc.Selection.SetElementIds(new List<ElementId> { anchor.Id });

            var anchors = new CalculateAnchors_DataModel(uiDoc).HangerAnchors;

            // Assert.Single fails if the anchor is listed twice or not at all, so the test also
            // checks that there is exactly one entry.
            Assert.Equal("Correct", Assert.Single(anchors).AttachmentStatus);
        }
    }
}
