/*
 * Defines a fabrication-hanger property that reads a hanger's ancillaries into one string. An
 * element that is not a fabrication part, or not a hanger, gives an empty string. Otherwise each
 * ancillary usage becomes name[quantity; length], with names looked up in the configuration, and
 * the entries are joined with semicolons.
 */
using Autodesk.Revit.DB;
using Galrinix.Revit;
using System;
using System.Linq;
using FabricationPart = Autodesk.Revit.DB.FabricationPart;

namespace HangerWorksPro_Revit.PropertyDefinitions
{
    public class Ancillaries : FabHanger_PropDefinition<string>
    {
        public const string Type = "FabHanger_Function_Ancillaries";

        public override string ReadPropertyValue(Element hanger, FabricationConfiguration config)
        {
            var partAncillary = hanger as FabricationPart;
            if (partAncillary == null || !partAncillary.IsAHanger())
            {
                return String.Empty;
            }

            GetHangerSet(hanger);

            // Lengths are wrapped as fractional foot-inch values for their display text. A hanger
            // with no ancillary usages yields an empty string from Join.
            var ancillaries = partAncillary.GetPartAncillaryUsage()
                .Select(x => (
                    config.GetAncillaryName(x.AncillaryId),
                    x.Quantity.ToString(),
                    new BradeLia.Maths.Units.Length(x.Length, BradeLia.Maths.Units.LengthUnits.FractionalFootInches).DisplayValue))
                .Select(x => $"{x.Item1}[{x.Item2}; {x.Item3}]")
                .ToList();

            return String.Join(";", ancillaries);
        }

        /// <summary>
        /// Registers the Type key with the display name "Ancillaries" and an empty list.
        /// </summary>
        public Ancillaries() : base(new BradeLia.PropertyData.PropertyDefinitions.PropertyKey(
            Type,
            "Ancillaries",
            new System.Collections.Generic.List<string>()))
        {
        }
    }
}
