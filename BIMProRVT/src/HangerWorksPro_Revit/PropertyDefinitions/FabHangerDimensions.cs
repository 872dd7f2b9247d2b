/*
 * Produces a one-line text summary of a fabrication hanger's dimensions. Each appears as its name
 * followed by its formatted value in square brackets, all joined with no separator. A local
 * function formats each value by dimension type, and dimensions it does not format are left out.
 */
using HangerWorksPro.HangerSizing;
using BradeLia.Maths.Units;
using System.Linq;
using BradeLia;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using BradeLia.PropertyData.PropertyDefinitions;
namespace HangerWorksPro_Revit.PropertyDefinitions
{
    public class FabHangerDimensions
    : FabHanger_PropDefinition<string>
    {
        public new const string Type = "FabHanger_Function_FabHangerDimensions";

        #region Readable KeyDefinition

        public override string ReadPropertyValue(Element hanger, FabricationConfiguration prop)
        {
            var fabPart = hanger as FabricationPart;
            // Non-hangers give an empty string rather than null.
            if (fabPart == null || !fabPart.IsAHanger()) { return string.Empty; }
            var set = GetHangerSet(hanger);
            // Dimensions whose formatted value is blank are dropped; e.g. Width and Right Rod
            // Offset would give Width[...]Right Rod Offset[...] with nothing between them.
            var dims = fabPart.GetDimensions().ToList()
                .Select(x => (x.Name, GetDimension(x)))
                .Where(x => !string.IsNullOrWhiteSpace(x.Item2));
            return string.Join(string.Empty, dims.Select(x => x.Item1 + "[" + x.Item2 + "]"));

            string GetDimension(FabricationDimensionDefinition dimension)
            {
                var value = fabPart.GetDimensionValue(dimension);
                string stringVal = string.Empty;

                // Offset, length, thickness, slope and girth values are shown in fractional feet
                // and inches, clip side in fractional inches; any other type falls through with an
                // empty string and is filtered out above.
                switch (dimension.Type)
                {
                    case FabricationDimensionType.Offset:
                    case FabricationDimensionType.Length:
                    case FabricationDimensionType.Thickness:
                    case FabricationDimensionType.Slope:
                        stringVal = new Length(value, LengthUnits.FractionalFootInches).DisplayValue;
                        break;
                    case FabricationDimensionType.ClipSide:
                        stringVal = new Length(value, LengthUnits.FractionalInches).DisplayValue;
                        break;
                    case FabricationDimensionType.Girth:
                        stringVal = new Length(value, LengthUnits.FractionalFootInches).DisplayValue;
                        break;
                }
                return stringVal;
            }
        }

        #endregion Readable KeyDefinition

        #region Constructors

        public FabHangerDimensions()
            : base(
                new PropertyKey(Type, nameof(FabHangerDimensions),
                    new List<string>()))
        {
        }

        #endregion Constructors
    }
}
