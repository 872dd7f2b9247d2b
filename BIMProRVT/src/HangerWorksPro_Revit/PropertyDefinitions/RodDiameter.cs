/*
 * Reports a fabrication hanger's rod size as display text in fractional feet and inches.
 */
using HangerWorksPro.HangerSizing;
using BradeLia.Maths.Units;
using BradeLia.Revit.Utilities;
using BradeLia;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using BradeLia.PropertyData.PropertyDefinitions;
namespace HangerWorksPro_Revit.PropertyDefinitions
{
    public class RodDiameter
      : FabHanger_PropDefinition<string>
    {
        public new const string Type = "FabHanger_Function_RodDiameter";

        #region Readable KeyDefinition

        public override string ReadPropertyValue(Element hanger, FabricationConfiguration prop)
        {
            var fabPart = hanger as FabricationPart;
            // Non-hangers give an empty string, as in the other text-valued hanger properties.
            if (fabPart == null || !fabPart.IsAHanger()) { return string.Empty; }
            return fabPart.GetRodSizeValue(LengthUnits.FractionalFootInches).DisplayValue;
        }

        #endregion Readable KeyDefinition

        #region Constructors

        public RodDiameter()
            : base(
                new PropertyKey(Type, nameof(RodDiameter),
                    new List<string>()))
        {
        }

        #endregion Constructors
    }
}
