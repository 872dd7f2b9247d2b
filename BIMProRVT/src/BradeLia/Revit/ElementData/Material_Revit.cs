/*
 * Derives a material display name from an item's Revit element, choosing a rule by element kind.
 * Fabrication parts use their product material description. Pipes fall back through pipe segment,
 * then "material: schedule type", then whichever of the two is set, then an empty string. Ducts
 * always get "Sheet Metal". Conduit, conduit fittings and every other category leave Name null.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Creation;
using BradeLia.Data;
using BradeLia.Elements;
using BradeLia.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.Extensions;
using static BradeLia.Revit.Traversal.Selections;
using AdWin = System.Windows;

namespace BradeLia.Revit.ElementData
{
    internal class Material_Revit : IMaterial
    {
        public string Name { get; }

        internal Material_Revit(ItemDataSet item)
        {
            Element element = item.Item as Element;

            // Tested before any category check, so fabrication parts never reach the category
            // branches below.
            if (element is FabricationPart)
            {
                Name = item.GetProperty(KeyDefs.Class.FabPart.ProductMaterialDescription)?.DisplayValue;

                return;
            }

            if (element.Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_PipeCurves)
            {
                string pipeSegment = item.GetProperty(KeyDefs.BuiltInRevit.PipeSegment, true)?.DisplayValue;
                string material = item.GetProperty(KeyDefs.BuiltInRevit.Material_Pipe, true)?.DisplayValue;
                string scheduleType = item.GetProperty(KeyDefs.BuiltInRevit.ScheduleType_Pipe, true)?.DisplayValue;


                // Example: with no segment, material "Copper" and schedule type "L", the name is
                // "Copper: L"; with only "L" it is "L"; with none of the three, it is empty rather
                // than null.
                Name = (!string.IsNullOrWhiteSpace(pipeSegment)) ? pipeSegment :
                    (!string.IsNullOrWhiteSpace(material) && !string.IsNullOrWhiteSpace(scheduleType)) ? $"{material}: {scheduleType}" :
                    !string.IsNullOrWhiteSpace(material) ? material :
                    !string.IsNullOrWhiteSpace(scheduleType) ? scheduleType : string.Empty;

                return;
            }

            if (element.Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_DuctCurves)
            {
                Name = "Sheet Metal";

                return;
            }

            // Conduit and conduit fittings return with Name still null, just like categories that
            // match no branch.
            if (element.Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_Conduit)
            {
                return;
            }

            if (element.Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_ConduitFitting)
            {
                return;
            }


        }
    }
}
