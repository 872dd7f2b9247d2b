/*
 * Gives a family instance's family name with a trailing ".rfa" removed, so "Door.rfa" becomes
 * "Door". A null instance, symbol or name yields an empty string.
 */
using Autodesk.Revit.DB;
using BradeLia.Revit.Extensions;
using System;

namespace BradeLia.Revit.ElementDistillation
{
    internal static class FamilyExtensions
    {
        internal static string GetFamilyName(this FamilyInstance familyInstance)
        {
            var familyName = familyInstance?.Symbol?.FamilyName;
            if (familyName != null && familyName.EndsWith(".rfa", StringComparison.Ordinal))
                familyName = familyName.Substring(0, familyName.Length - 4);
            return familyName ?? string.Empty;
        }
    }
}
