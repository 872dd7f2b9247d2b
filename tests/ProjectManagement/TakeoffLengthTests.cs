using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using Xunit;
using ZalraVel.Data;
using DimensionModel = Elements.DimensionModel;

namespace BIMPro.Tests.ProjectManagement
{
    // The takeoff length written for a part: its length value, or for caps, nipples and olets
    // the part's own length (or height) dimension when the length value is missing or zero.
    // Its size is read alongside.
    public class TakeoffLengthTests
    {
        /// <summary>
        /// Returns an empty list for every item, so a part using it exposes no properties.
        /// </summary>
        private class NoProperties : PropertyDirector
        {
            internal override List<ItemProperty> GetProperties(object item) => new List<ItemProperty>();
        }

        /// <summary>
        /// Category and MEP type are fixed; each test sets the form type, element type and
        /// dimensions it needs.
        /// </summary>
        private class Part : ILengthComputable, ISizeComputable
        {
            public string CategoryName => "MEP Fabrication Pipework";
            public MepType MepType => MepType.Pipe;
            public List<global::BradeLia.Geometry.ConnectorData> ConnectorDatas { get; } = new List<global::BradeLia.Geometry.ConnectorData>();
            public FormType FormType { get; set; }
            public RevitElementType RevitElementType { get; set; }
            public ItemDataSet ElementData { get; set; } = new ItemDataSet(new NoProperties(), null, "part");
            public List<DimensionModel> DimensionModels { get; set; }
        }

        /// <summary>
        /// A one-entry dimension list; the tests vary only its name and value.
        /// </summary>
        private static List<DimensionModel> Dimensions(string name, double value) =>
            new List<DimensionModel> { new DimensionModel(name, value, false, "double", "length") };

        [Fact]
        public void AFabricationCapWithNoLengthValueTakesItsHeightDimension()
        {
            // No length value is set, so the expected 0.25 can only come from the "Height"
            // dimension.
            var cap = new Part { FormType = FormType.Cap, RevitElementType = RevitElementType.FabricationPart, DimensionModels = Dimensions("Height", 0.25) };
            Assert.Equal(0.25, cap.GetLength());
        }

        [Fact]
        public void ASpoolSheetCapWithNoFabricationLengthTakesItsLengthDimension()
        {
            var cap = new FabricationPart();

            // The length value passed is 0, so the "Length" dimension of 0.25 is expected instead.
            Assert.Equal(0.25, cap.GetLength(0, FormType.Cap, RevitElementType.FabricationPart, Dimensions("Length", 0.25)));
        }

        [Fact]
        public void AnAeratorWithNoSizeDescriptionHasAnEmptySize()
        {
            var aerator = new Part { FormType = FormType.Aerator, RevitElementType = RevitElementType.FabricationPart };

            // With the default empty data set there is no size description, and the result is an
            // empty string rather than null.
            Assert.Equal(string.Empty, aerator.GetSize("-", "x"));
        }

        [Fact]
        public void AnAeratorWithAFractionInItsSizeDescriptionHasThatFractionalSize()
        {
            var document = new Document();
            var part = document.AddElement(new FabricationPart { ProductSizeDescription = "3/4\"" });
            // Includes class properties, which is how the element's ProductSizeDescription reaches
            // the part's data.
            var properties = new PropertyDirector_Revit(document, new ElementDataPool.Options(ElementDataPool.Include.ClassProperties), null, null);
            var aerator = new Part { FormType = FormType.Aerator, RevitElementType = RevitElementType.FabricationPart, ElementData = new ItemDataSet(properties, part, part.UniqueId) };

            Assert.Equal("3/4\"", aerator.GetSize("-", "x"));
        }
    }
}
