/*
 * Reports the vertical distance from the lowest supported fabrication part at a hanger down to the
 * nearest structural surface below it. Supported straight parts come from the cached hanger set.
 * The surface is found by a downward ray cast in the hanger's 3D view, with a document elevation
 * lookup as the fallback.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia;
using BradeLia.Maths.Units;
using BradeLia.Revit;
using BradeLia.Revit.ElementSets;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.Utilities;

namespace HangerWorksPro_Revit.PropertyDefinitions
{
    public class BottomOfPipeInsulationElevation
    : FabHanger_PropDefinition<Length>
    {
        public new const string Type = "FabHanger_Function_BottomOfPipeInsulationElevation";

        #region Readable KeyDefinition

        /// <summary>
        /// Ray hits are limited to these categories, including elements in linked models.
        /// </summary>
        private static readonly BuiltInCategory[] structuralCategories = new BuiltInCategory[]
        {
            BuiltInCategory.OST_StructConnections,
            BuiltInCategory.OST_StructuralFraming,
            BuiltInCategory.OST_StructuralTruss,
            BuiltInCategory.OST_Topography
        };

        public override Length ReadPropertyValue(Element hanger, FabricationConfiguration config)
        {
            var fabPart = hanger as FabricationPart;
            // Returns null for anything that is not a fabrication hanger, and also when the hanger
            // supports no straight fabrication parts.
            if (fabPart == null || !fabPart.IsAHanger()) { return null; }

            var suppportedParts = GetHangerSet(hanger)
               .SupportedStraightElements
               .Select(x => x as FabricationPart)
               .Where(x => x != null)
               .ToList();

            if (suppportedParts.Count < 1) { return null; }

            var bottomOfPipesElevation = FabricationUtils.GetLowestElevationAtPoint(suppportedParts, fabPart.Origin);

            var filter = new ElementMulticategoryFilter(structuralCategories);
            var hostView = GetHangerView(hanger);

            // The ray starts at the hanger origin and points straight down (negated Z);
            // FindNearest gives the closest hit or null.
            var closestIntersection =
                new ReferenceIntersector(filter, FindReferenceTarget.All, hostView)
                {
                    FindReferencesInRevitLinks = true
                }
                    .FindNearest(fabPart.Origin, XYZ.BasisZ.Negate());
            var intersectionPoint = closestIntersection?.GetReference()?.GlobalPoint;

            // With no hit, GetElevationBelow at the origin's Z supplies the lower elevation
            // instead.
            var ceilingOrRoofElevation = closestIntersection != null
                ? intersectionPoint.Z
                : hanger.Document.GetElevationBelow(fabPart.Origin.Z);


            // The result is positive when the parts sit above the surface; e.g. parts bottoming at
            // 12 ft over a hit at 10 ft give 2 ft, expressed in fractional feet and inches.
            return new Length(bottomOfPipesElevation - ceilingOrRoofElevation,
                LengthUnits.FractionalFootInches);
        }

        #endregion Readable KeyDefinition

        #region Constructors

        public BottomOfPipeInsulationElevation()
            : base(
                new PropertyKey(Type, nameof(BottomOfPipeInsulationElevation),
                    new List<string>()))
        {
        }

        #endregion Constructors
    }
}
