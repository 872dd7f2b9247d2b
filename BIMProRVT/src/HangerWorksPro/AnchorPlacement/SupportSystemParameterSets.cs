/*
 * Maps a Revit family instance to the parameter set that describes its anchor, checking the family
 * name first and the type name second.
 */
using Autodesk.Revit.DB;
using BradeLia.Maths.Vectors;
using BradeLia.ViewModels;
using BradeLia.XMLSettings;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Numerics;

namespace HangerWorksPro.AnchorPlacement
{
    internal class SupportSystemParameterSets
    {
        private static Dictionary<string, SupportSystemParameterSet> AnchorTypeSetMap { get; } = new Dictionary<string, SupportSystemParameterSet>()
        {
            {"Anchor", SupportSystemParameterSet.Anchor},
            {"Anchor1", SupportSystemParameterSet.Anchor1},
            {"Anchor2", SupportSystemParameterSet.Anchor2}
        };
        public static SupportSystemParameterSet Get(FamilyInstance familyInstance)
        {
            // Instances of this family always get the Anchor set, whatever their type name is.
            if (familyInstance.Symbol.FamilyName == "MB_ItmSupportSystem") return SupportSystemParameterSet.Anchor;

            // A type name other than Anchor, Anchor1 or Anchor2 yields null, so callers must
            // handle a missing set.
            if (!AnchorTypeSetMap.ContainsKey(familyInstance.Symbol.Name)) return null;

            return AnchorTypeSetMap[familyInstance.Symbol.Name];
        }
    }
}
