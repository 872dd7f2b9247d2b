using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using BradeLia.Common.Constants;

using ObroLix.HELPERS;

namespace ObroLix.Spools
{
    /// <summary>
    /// Spool lookups in the model. A spool is an assembly; a registered spool also holds a
    /// FabPro_SpoolId family instance. Its views are the assembly views named after it, and its
    /// sheet is the assembly sheet.
    /// </summary>
    internal static class SpoolHelpers_Revit
    {
        /// <summary>
        /// The marker families placed into spools; they are members, but not spooled items.
        /// </summary>
        private static readonly HashSet<string> _insertedFamilyNames = new HashSet<string>
        {
            BIMProFamilies.FabProSpoolId,
            "FabPro_ReferencePoint"
        };

        #region Assemblies

        internal static List<AssemblyInstance> GetModelAssemblies(Document doc)
        {
            return new FilteredElementCollector(doc)
                .OfClass(typeof(AssemblyInstance))
                .Cast<AssemblyInstance>()
                .ToList();
        }

        internal static List<AssemblyInstance> GetActiveViewAssemblies(UIDocument uiDoc)
        {
            return new FilteredElementCollector(uiDoc.Document, uiDoc.ActiveView.Id)
                .OfClass(typeof(AssemblyInstance))
                .Cast<AssemblyInstance>()
                .ToList();
        }

        /// <summary>
        /// The selected assemblies, and the assemblies of selected members, each once.
        /// </summary>
        internal static List<AssemblyInstance> GetSelectedAssemblies(UIDocument uiDoc)
        {
            var doc = uiDoc.Document;
            return uiDoc.Selection.GetElementIds()
                .Select(id => doc.GetElement(id))
                .Where(e => e != null)
                .Select(e => e as AssemblyInstance ?? doc.GetElement(e.AssemblyInstanceId) as AssemblyInstance)
                .Where(a => a != null)
                .GroupBy(a => a.Id)
                .Select(g => g.First())
                .ToList();
        }

        /// <summary>
        /// With registeredOnly, only assemblies that hold a spool id family.
        /// </summary>
        internal static List<AssemblyInstance> GetAllSpools(Document doc, bool registeredOnly)
        {
            var assemblies = GetModelAssemblies(doc);
            return registeredOnly
                ? assemblies.Where(a => a.GetInsertedElements().Any(e => e.Symbol.FamilyName == BIMProFamilies.FabProSpoolId)).ToList()
                : assemblies;
        }

        /// <summary>
        /// The assembly the element belongs to; null when it is in none.
        /// </summary>
        internal static AssemblyInstance GetAssembly(this Element element)
        {
            return element.Document.GetElement(element.AssemblyInstanceId) as AssemblyInstance;
        }

        /// <summary>
        /// An element can join the assembly when it is a valid model element that is not an
        /// assembly and belongs to no other assembly.
        /// </summary>
        internal static bool IsValidForAssembly(Element element, AssemblyInstance assembly = null)
        {
            if (element == null || !element.IsValidObject || element is AssemblyInstance || element.Category == null)
                return false;

            return element.AssemblyInstanceId == null
                || element.AssemblyInstanceId == ElementId.InvalidElementId
                || (assembly != null && element.AssemblyInstanceId == assembly.Id);
        }

        /// <summary>
        /// The fabrication service names of the assembly's fabrication parts.
        /// </summary>
        internal static List<string> GetAssemblyServices(AssemblyInstance assembly)
        {
            var doc = assembly.Document;
            return assembly.GetMemberIds()
                .Select(id => doc.GetElement(id))
                .OfType<FabricationPart>()
                .Select(p => p.ServiceName)
                .Where(s => !string.IsNullOrEmpty(s))
                .Distinct()
                .ToList();
        }

        #endregion

        #region Inserted elements

        internal static List<FamilyInstance> GetInsertedElements(this AssemblyInstance assembly)
        {
            var doc = assembly.Document;
            return assembly.GetMemberIds()
                .Select(id => doc.GetElement(id))
                .OfType<FamilyInstance>()
                .Where(fi => _insertedFamilyNames.Contains(fi.Symbol.FamilyName))
                .ToList();
        }

        /// <summary>
        /// The members without the inserted marker families.
        /// </summary>
        internal static List<Element> GetSpoolableElements(IEnumerable<Element> members)
        {
            return members
                .Where(e => !(e is FamilyInstance fi && _insertedFamilyNames.Contains(fi.Symbol.FamilyName)))
                .ToList();
        }

        #endregion

        #region Views and sheets

        /// <summary>
        /// The spool's sheet among the given sheets, or among all sheets of the model; null when
        /// it has none.
        /// </summary>
        internal static ViewSheet GetSpoolViewSheet(this AssemblyInstance assembly, IEnumerable<ViewSheet> sheets = null)
        {
            sheets = sheets ?? new FilteredElementCollector(assembly.Document).OfClass(typeof(ViewSheet)).Cast<ViewSheet>();
            return sheets.FirstOrDefault(s => s.AssociatedAssemblyInstanceId == assembly.Id);
        }

        /// <summary>
        /// The spool's assembly views among the given views; with name fragments, only those whose
        /// name ends with one of them.
        /// </summary>
        internal static List<View> GetSpoolViews(this AssemblyInstance assembly, IEnumerable<View> views, IEnumerable<string> nameFragments = null)
        {
            var fragments = nameFragments?.ToList();
            return views
                .Where(v => !(v is ViewSheet) && v.AssociatedAssemblyInstanceId == assembly.Id)
                .Where(v => fragments == null || fragments.Any(f => v.Name.EndsWith(f, System.StringComparison.InvariantCultureIgnoreCase)))
                .ToList();
        }

        /// <summary>
        /// For example "SP-012 - Isometric View".
        /// </summary>
        internal static string GetViewName(AssemblyInstance assembly, string titleSuffix)
        {
            return $"{assembly.AssemblyTypeName} - {titleSuffix}";
        }

        #endregion

        #region Names

        /// <summary>
        /// The digit count of the name's number suffix, which later names keep as their width: 3
        /// for "SP-012", 0 when the name ends without digits.
        /// </summary>
        internal static int GetSuffixPrecedingZerosFromName(Regex spoolNameRegex, string name)
        {
            var match = spoolNameRegex.Match(name ?? string.Empty);
            return match.Success ? match.Groups["suffix"].Value.Length : 0;
        }

        #endregion
    }
}
