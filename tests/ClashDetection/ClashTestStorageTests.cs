using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using BradeLia.Maths.Units;
using ClashDetection.Revit.DockablePanes.Models;
using ClashDetection.Revit.DockablePanes.Utils.Geometry;
using ClashDetection.Revit.DockablePanes.ViewModels;
using ClashDetection.Revit.ExtensibleStorage;
using ClashDetection.UI.Models;
using ClashDetection.UI.Utils;
using ClashDetection.UI.ViewModels;
using DirectShapeControl.ExtensibleStorage;
using Xunit;

namespace BIMPro.Tests.ClashDetection
{
    // The clash tests set up in a model are kept in the model itself and read back when it opens:
    // name, the categories of both sides, the severity limits and the clashes last found.
    public class ClashTestStorageTests
    {
        [Fact]
        public void ClashTestsSavedInTheModelAreReadBackWithTheirRules()
        {
            var doc = new Document("Clashes.rvt");
            var test = new ClashTestStorageDataModel
            {
                Name = "Pipes vs Hangers",
                ElementsSource = ClashElementsSource.ActiveView,
                ClashRulesDataModel = new ClashToleranceDataModel
                {
                    CriticalSeverity = new Length(0.125),
                    MinorSeverity = new Length(1.5),
                },
                SourceCategories = { new ClashCategoryModel(3, "Pipes", ClashCategoryType.Assembly, new[] { BuiltInCategory.OST_PipeCurves, BuiltInCategory.OST_PipeFitting }) },
                TargetCategories = { new ClashCategoryModel(7, "Hangers", ClashCategoryType.DirectShapeHanger, new[] { BuiltInCategory.OST_GenericModel }) },
            };
            test.Clashes.Add(new ClashModel
            {
                ItemDetails = new ClashElementModel { UniqueId = "pipe-1", Name = "Pipe" },
                ClashInformation = new ClashElementModel { UniqueId = "hanger-9", Name = "Clevis" },
                Distance = new Length(0.25),
                Severity = ClashSeverity.Warning,
                Notes = "move hanger",
            });

            ClashTestExtensibleStorage.UpdateClashTests(doc, new List<ClashTestStorageDataModel> { test });
            var read = ClashTestExtensibleStorage.GetClashTests(doc);

            var back = Assert.Single(read);
            Assert.Equal(test.Guid, back.Guid);
            Assert.Equal("Pipes vs Hangers", back.Name);
            Assert.Equal(ClashElementsSource.ActiveView, back.ElementsSource);
            Assert.Equal(0.125, back.ClashRulesDataModel.CriticalSeverity.Value, 9);
            Assert.Equal(1.5, back.ClashRulesDataModel.MinorSeverity.Value, 9);
            Assert.Equal(new[] { BuiltInCategory.OST_PipeCurves, BuiltInCategory.OST_PipeFitting }, Assert.Single(back.SourceCategories).RevitCategories);
            Assert.Equal(ClashCategoryType.DirectShapeHanger, Assert.Single(back.TargetCategories).CategoryType);

            var clash = Assert.Single(back.Clashes);
            Assert.Equal("hanger-9", clash.ClashInformation.UniqueId);
            Assert.Equal(0.25, clash.Distance.Value, 9);
            Assert.Equal(ClashSeverity.Warning, clash.Severity);
        }

        [Fact]
        public void AModelWithoutOrWithUnreadableClashTestsOpensWithNone()
        {
            var doc = new Document("Clashes.rvt");
            Assert.Empty(ClashTestExtensibleStorage.GetClashTests(doc));

            ExtensibleStorageDataRetriever.SetValue(doc, global::DirectShapeControl.Static.Constants.ClashTest.FIELD, "{not json", SpecTypeId.String.Text);
            Assert.Empty(ClashTestExtensibleStorage.GetClashTests(doc));

            // Saving nothing leaves what is stored alone.
            ClashTestExtensibleStorage.UpdateClashTests(doc, new List<ClashTestStorageDataModel> { new ClashTestStorageDataModel { Name = "A" } });
            ClashTestExtensibleStorage.UpdateClashTests(doc, null);
            Assert.Equal("A", Assert.Single(ClashTestExtensibleStorage.GetClashTests(doc)).Name);
        }

        // A saved test keeps its categories by id, so the edit dialog of a later session finds them:
        // the id of a category is the same in every session.
        [Fact]
        public void ACategoryHasTheSameIdInEverySession()
        {
            Assert.Equal(77121004, new ClashElementCategoryViewModel("Pipes", ClashCategoryGroup.BrateRioMep).Id);
        }

        // An element of a linked model placed with a rotation is first sorted out by its box in
        // the host's coordinates, which has to hold the whole element.
        [Fact]
        public void TheBoxOfAnElementInARotatedLinkHoldsTheWholeElement()
        {
            var doc = new Document("Link.rvt");
            var pipe = doc.AddElement(new FamilyInstance());
            pipe.BoundingBox = new BoundingBoxXYZ { Min = new XYZ(0, 0, 0), Max = new XYZ(10, 1, 1) };
            // The link is turned 45 degrees in plan.
            var link = Transform.CreateRotation(XYZ.BasisZ, Math.PI / 4);
            var test = (ClashTestViewModel_Revit)RuntimeHelpers.GetUninitializedObject(typeof(ClashTestViewModel_Revit));

            var arguments = new object[] { pipe, link, null };
            Assert.True((bool)typeof(ClashTestViewModel_Revit).GetMethod("TryGetGlobalBoundingBox", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(test, arguments));

            // In plan the corner at x 10, y 0 turns to (7.07, 7.07), the one at x 0, y 1 to
            // (-0.71, 0.71) and the one at x 10, y 1 to (6.36, 7.78).
            var box = (BoundingBox3d)arguments[2];
            double half = Math.Sqrt(0.5);
            Assert.Equal(-half, box.Min.X, 9);
            Assert.Equal(10 * half, box.Max.X, 9);
            Assert.Equal(0, box.Min.Y, 9);
            Assert.Equal(11 * half, box.Max.Y, 9);
            Assert.Equal(1, box.Max.Z, 9);
        }
    }
}
