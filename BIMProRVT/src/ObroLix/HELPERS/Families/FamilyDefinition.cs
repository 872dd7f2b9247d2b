/*
 * Finds a Revit family by exact name, either among all families of a document or in a given set,
 * and keeps its symbols. Equality and hashing use only the name.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace ObroLix.HELPERS.Families
{
    internal class FamilyDefinition
    {
        public string FamilyName { get; set; }
        Family _family;
        public Family Family { get { return _family; } }
        List<FamilySymbol> _familySymbols;
        public List<FamilySymbol> FamilySymbols { get { return _familySymbols; } }


        public FamilyDefinition(Document doc, string familyName) : this(familyName, new FilteredElementCollector(doc).OfClass(typeof(Family)).Cast<Family>()) { }
        public FamilyDefinition(string familyName, IEnumerable<Family> families) : this(familyName)
        {
            // The name match is exact and case-sensitive. With duplicate names the first family
            // wins, and no match leaves Family null.
            _family = families.FirstOrDefault(p => p.Name == FamilyName);

            // Symbol ids are resolved in the family's own document, and a missing family gives an
            // empty list rather than null.
            _familySymbols = _family == null ? new List<FamilySymbol>() :
                _family.GetFamilySymbolIds().Select(p => _family.Document.GetElement(p)).OfType<FamilySymbol>().Where(p => p != null).ToList();
        }
        public FamilyDefinition(string familyName)
        {
            FamilyName = familyName;
        }

        #region Base Methods
        /// <summary>
        /// Two definitions with the same name are equal even when they come from different
        /// documents.
        /// </summary>
        public override bool Equals(object obj)
        {
            FamilyDefinition p = obj as FamilyDefinition;
            return p != null && FamilyName == p.FamilyName;
        }

        /// <summary>
        /// Hashes the same field Equals compares, so equal definitions hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return 181542802 + EqualityComparer<string>.Default.GetHashCode(FamilyName);
        }
        #endregion
    }
}
