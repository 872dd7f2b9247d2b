using Autodesk.Revit.DB;
using BradeLia.Data;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using ObroLix.HELPERS.Creation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ObroLix.HELPERS.Families
{
    /// <summary>
    /// Finds the add-in's families and their types in a model, loading a family from the add-in's
    /// families folder when the model does not hold it yet. A family is named by its file
    /// ("FabPro_Box.rfa") or by its name ("FabPro_Box"); the name is the file name without its
    /// extension. Loading changes the model, so callers run inside a transaction.
    /// </summary>
    internal static class FamilyUtils
    {
        /// <summary>
        /// The type named symbolName of the family, loaded when missing; null when the family file
        /// is not in the families folder or has no such type.
        /// </summary>
        internal static FamilySymbol GetFamilySymbol(Document doc, string familyFileName, string symbolName)
        {
            string familyName = Path.GetFileNameWithoutExtension(familyFileName);
            if (TryFindFamilySymbol(doc, familyName, symbolName, out FamilySymbol symbol))
                return symbol;

            TryLoadFamilySymbol(doc, familyName, symbolName, out symbol);
            return symbol;
        }

        internal static bool TryFindFamilySymbol(Document doc, string familyName, string symbolName, out FamilySymbol familySymbol)
        {
            familySymbol = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).OfType<FamilySymbol>()
                .FirstOrDefault(p => p.FamilyName == familyName && p.Name == symbolName);
            return familySymbol != null;
        }

        /// <summary>
        /// Loads the family file from the families folder, then looks for the type.
        /// </summary>
        internal static bool TryLoadFamilySymbol(Document doc, string familyName, string symbolName, out FamilySymbol familySymbol)
        {
            familySymbol = null;
            if (loadFamily(doc, familyName) == null)
                return false;

            return TryFindFamilySymbol(doc, familyName, symbolName, out familySymbol);
        }

        /// <summary>
        /// The family of that file in the model, loaded when missing.
        /// </summary>
        internal static Family GetFamily(Document doc, string familyFileName)
        {
            string familyName = Path.GetFileNameWithoutExtension(familyFileName);
            return findFamily(doc, familyName) ?? loadFamily(doc, familyName);
        }

        /// <summary>
        /// The placed reference points, keyed "ownerId|pointId" as they are written when placed
        /// (FpOwnerId and FpPointId). The first point of a key is kept.
        /// </summary>
        internal static Dictionary<string, FamilyInstance> GetReferencePoints(Document doc)
        {
            var result = new Dictionary<string, FamilyInstance>();
            foreach (FamilyInstance referencePoint in GetAllFamilyInstances(doc, "FabPro_ReferencePoint"))
            {
                var ownerId = KeyDefs.BIMPro.FpOwnerId.GetPotentiallyDepricatedFamilyParameter(referencePoint);
                var pointId = referencePoint.get_Parameter(KeyDefs.BIMPro.FpPointId.GUID);
                if (ownerId == null || pointId == null)
                    continue;

                string key = ownerId.AsInteger() + "|" + pointId.AsInteger();
                if (!result.ContainsKey(key))
                    result.Add(key, referencePoint);
            }
            return result;
        }

        internal static IEnumerable<FamilyInstance> GetAllFamilyInstances(Document doc, string familyName)
        {
            return new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).OfType<FamilyInstance>()
                .Where(p => p.Symbol?.FamilyName == familyName);
        }

        internal static IEnumerable<BIMProElement_Revit> GetAllFamilyElements(Document doc, string familyName)
        {
            var elementPool = new BIMProElementPool(doc);
            return GetAllFamilyInstances(doc, familyName).Select(x => BIMProElement_Revit.Create(x, elementPool));
        }

        /// <summary>
        /// The type with the given id, else the first type of that family and name.
        /// </summary>
        internal static FamilySymbol GetSymbol(IEnumerable<FamilySymbol> familySymbols, string familyName, string symbolName, int symbolId)
        {
            return familySymbols.FirstOrDefault(p => p.Id.GetValue_Integer() == symbolId)
                ?? familySymbols.FirstOrDefault(p => p.FamilyName == familyName && p.Name == symbolName);
        }

        /// <summary>
        /// The fitting kind of a family's part type value; values outside FITTYPE are FP_Undefined.
        /// </summary>
        internal static FITTYPE GetFitType(int fitType)
        {
            return Enum.IsDefined(typeof(FITTYPE), fitType) ? (FITTYPE)fitType : FITTYPE.FP_Undefined;
        }

        /// <summary>
        /// The instance's Diameter parameter, as shown and as a value; empty and 0 without one.
        /// </summary>
        internal static void GetDiameter(FamilyInstance familyInstance, out string diameterString, out double diameter)
        {
            var parameter = familyInstance?.LookupParameter(ParameterNames.RvtDiameter);
            diameterString = parameter?.AsValueString() ?? string.Empty;
            diameter = parameter?.AsDouble() ?? 0;
        }

        internal static double GetLength(FamilyInstance familyInstance)
        {
            return familyInstance?.LookupParameter(ParameterNames.RvtLength)?.AsDouble() ?? 0;
        }

        internal static double GetWeight(FamilyInstance familyInstance)
        {
            return familyInstance?.get_Parameter(KeyDefs.BIMPro.m_weight.GUID)?.AsDouble() ?? 0;
        }

        private static Family findFamily(Document doc, string familyName)
        {
            return new FilteredElementCollector(doc).OfClass(typeof(Family)).OfType<Family>().FirstOrDefault(p => p.Name == familyName);
        }

        private static Family loadFamily(Document doc, string familyName)
        {
            string path = Path.Combine(DocUtils.FamiliesLocation ?? string.Empty, familyName + ".rfa");
            if (!File.Exists(path))
                return null;

            doc.LoadFamily(path, out Family family);
            return family;
        }
    }
}
