/*
 * Reads an element's insulation thickness from its data set, choosing the fabrication property for
 * fabrication parts and the built-in Revit property otherwise. A missing or empty display value
 * becomes zero fractional inches instead of null. Any other text is handed to the Length string
 * constructor.
 */
using Autodesk.Revit.DB;
using Elements;
using BradeLia.Data;
using BradeLia.Elements;
using BradeLia.Maths.Units;

namespace BradeLia.Revit.ElementData
{
    internal class Insulation_Revit : IInsulation
    {
        public Length InsulationThickness { get; set; }

        internal Insulation_Revit(ItemDataSet item)
        {
            string displayValue = item.Item is FabricationPart ?
                item.GetProperty(KeyDefs.Class.FabPart.InsulationThickness)?.DisplayValue ?? string.Empty :
                item.GetProperty(KeyDefs.BuiltInRevit.InsulationThickness)?.DisplayValue ?? string.Empty;

            InsulationThickness = string.IsNullOrEmpty(displayValue) ?
                new Length(0.0, LengthUnits.FractionalInches) :
                new Length(displayValue);
        }
    }
}
