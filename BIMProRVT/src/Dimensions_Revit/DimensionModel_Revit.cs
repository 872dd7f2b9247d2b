/*
 * Wraps one dimension of a Revit fabrication part as a DimensionModel. Create reads the part's
 * value, and the private constructor passes the definition's name, modifiability, type and unit
 * type to the base.
 */
using Autodesk.Revit.DB;
using Elements;
using Newtonsoft.Json;

namespace Dimensions_Revit
{
   public class DimensionModel_Revit : DimensionModel
   {
      private const int DIMENSION_DIGITS = 7;

      internal FabricationDimensionDefinition DimensionDefinition { get; private set; }

      /// <summary>
      /// Lets Json.NET create instances during deserialization.
      /// </summary>
      [JsonConstructor]
      private DimensionModel_Revit() { }

      private DimensionModel_Revit(FabricationDimensionDefinition dimensionDefinition, object value) : base(dimensionDefinition.Name, value, dimensionDefinition.IsModifiable, dimensionDefinition.Type.ToString(), dimensionDefinition.UnitType.ToString())
      {
         DimensionDefinition = dimensionDefinition;
      }

      internal static DimensionModel_Revit Create(Autodesk.Revit.DB.FabricationPart part, FabricationDimensionDefinition dimensionDefinition)
      {
         // Returns null instead of throwing when either input is missing.
         if(part == null || dimensionDefinition == null)
            return null;
         object value = null;
         // Calculated dimensions keep the value as returned. Only stored values are rounded to
         // DIMENSION_DIGITS, so 1.123456789 becomes 1.1234568.
         if(part.IsDimensionCalculated(dimensionDefinition))
         {
            value = part.GetCalculatedDimensionValue(dimensionDefinition);
         }
         else
         {
            value = System.Math.Round(part.GetDimensionValue(dimensionDefinition), DIMENSION_DIGITS);
         }

         return new DimensionModel_Revit(dimensionDefinition, value);
      }
   }
}
