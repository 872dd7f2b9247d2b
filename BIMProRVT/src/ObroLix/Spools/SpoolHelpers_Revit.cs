using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using BradeLia.Common.Constants;
using BradeLia.Data;
using BradeLia.Revit.PropertyData;

using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;

using Revit_Core.Extensions;

using ZalraVel.Data;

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

        /// <summary>
        /// The prefix followed by the number after the highest one the spools already carry with
        /// that prefix, as wide as that number: after "SP-009" comes "SP-010"; with none, "SP-1".
        /// The name needs no suffix from the user.
        /// </summary>
        internal static string CreateSpoolNameByPrefix(string prefix, List<AssemblyInstance> assemblies, CreateSpoolSettings settings, out bool addSuffix)
        {
            addSuffix = false;
            prefix = prefix ?? string.Empty;

            var numbers = (assemblies ?? new List<AssemblyInstance>())
                .Select(a => Spooling.SpoolHelpers.SpoolNameRegex.Match(a.AssemblyTypeName ?? string.Empty))
                .Where(m => m.Success && m.Groups["prefix"].Value == prefix && m.Groups["suffix"].Value.Length > 0)
                .Select(m => (text: m.Groups["suffix"].Value, value: long.TryParse(m.Groups["suffix"].Value, out long n) ? n : 0))
                .ToList();

            if (numbers.Count == 0)
                return prefix + "1";

            var highest = numbers.OrderBy(n => n.value).Last();
            return prefix + (highest.value + 1).ToString().PadLeft(highest.text.Length, '0');
        }

        /// <summary>
        /// The prefix (or the settings' prefix) and the service abbreviation of the elements,
        /// numbered as by prefix. When the elements carry more than one abbreviation the name asks
        /// for a suffix.
        /// </summary>
        internal static string CreateSpoolNameByServiceAbbreviation(IEnumerable<Element> elements, List<AssemblyInstance> assemblies, CreateSpoolSettings settings, out bool addSuffix, string prefix = null)
        {
            return CreateSpoolNameByServiceAbbreviation(asBIMProElements(elements, null), assemblies, settings, out addSuffix, prefix);
        }

        internal static string CreateSpoolNameByServiceAbbreviation(IEnumerable<Elements.BIMProElement> elements, List<AssemblyInstance> assemblies, CreateSpoolSettings settings, out bool addSuffix, string prefix = null)
        {
            var bimProElements = elements?.ToList() ?? new List<Elements.BIMProElement>();
            var abbreviation = GetSpoolServiceAbbreviation(bimProElements);
            var name = CreateSpoolNameByPrefix((prefix ?? settings?.Prefix ?? string.Empty) + abbreviation, assemblies, settings, out _);
            addSuffix = serviceAbbreviations(bimProElements).Count > 1;
            return name;
        }

        /// <summary>
        /// Continues the naming of the spools that share a fabrication service with the elements:
        /// their most used prefix, numbered as by prefix. With no such spool the prefix (or the
        /// settings' prefix) is used and the name asks for a suffix.
        /// </summary>
        internal static string CreateSpoolNameByCustomConventionMatching(IEnumerable<Element> elements, List<AssemblyInstance> assemblies, CreateSpoolSettings settings, out bool addSuffix, string prefix = null)
        {
            return CreateSpoolNameByCustomConventionMatching(elements?.Cast<object>(), null, null, assemblies, settings, out addSuffix, prefix);
        }

        internal static string CreateSpoolNameByCustomConventionMatching(IEnumerable<object> elements, BIMProElementPool elementPool, Document doc, List<AssemblyInstance> assemblies, CreateSpoolSettings settings, out bool addSuffix, string prefix = null)
        {
            var revitElements = (elements ?? Enumerable.Empty<object>())
                .Select(x => x as Element ?? (x as BIMProElement_Revit)?.Element)
                .Where(x => x != null)
                .ToList();
            var services = new HashSet<string>(revitElements.OfType<FabricationPart>().Select(p => p.ServiceName).Where(s => !string.IsNullOrEmpty(s)));

            var matchingPrefix = (assemblies ?? new List<AssemblyInstance>())
                .Where(a => GetAssemblyServices(a).Any(services.Contains))
                .Select(a => Spooling.SpoolHelpers.SpoolNameRegex.Match(a.AssemblyTypeName ?? string.Empty))
                .Where(m => m.Success && m.Groups["suffix"].Value.Length > 0)
                .GroupBy(m => m.Groups["prefix"].Value)
                .OrderByDescending(g => g.Count())
                .Select(g => g.Key)
                .FirstOrDefault();

            addSuffix = matchingPrefix == null;
            return CreateSpoolNameByPrefix(matchingPrefix ?? prefix ?? settings?.Prefix ?? string.Empty, assemblies, settings, out _);
        }

        /// <summary>
        /// The service abbreviation most of the elements carry; empty when none has one.
        /// </summary>
        internal static string GetSpoolServiceAbbreviation(List<Elements.BIMProElement> elements)
        {
            return (elements ?? new List<Elements.BIMProElement>())
                .Where(x => x != null)
                .Select(x => x.GetServiceAbbreviation())
                .Where(x => !string.IsNullOrEmpty(x))
                .GroupBy(x => x)
                .OrderByDescending(g => g.Count())
                .Select(g => g.Key)
                .FirstOrDefault() ?? string.Empty;
        }

        private static List<string> serviceAbbreviations(IEnumerable<Elements.BIMProElement> elements) =>
            elements.Where(x => x != null).Select(x => x.GetServiceAbbreviation()).Where(x => !string.IsNullOrEmpty(x)).Distinct().ToList();

        private static List<Elements.BIMProElement> asBIMProElements(IEnumerable<Element> elements, BIMProElementPool elementPool)
        {
            var list = (elements ?? Enumerable.Empty<Element>()).Where(e => e != null).ToList();
            if (list.Count == 0)
                return new List<Elements.BIMProElement>();

            elementPool = elementPool ?? new BIMProElementPool(list.First().Document, (List<Element>)null);
            return list.Select(e => elementPool[e.Id]).OfType<Elements.BIMProElement>().ToList();
        }

        #endregion

        #region Spool parameters

        /// <summary>
        /// Writes the spool's name into its members' spool-name parameters and its weight (the
        /// given total, else the sum of its members' weights) into the assembly.
        /// </summary>
        internal static void SetSpoolParameters(Document doc, AssemblyInstance assembly, List<Element> elements = null, double? totalWeight = null)
        {
            if (assembly == null)
                return;

            var members = (elements ?? assembly.GetMemberIds().Select(id => doc.GetElement(id)).ToList())
                .Where(e => e != null && e.Category != null)
                .ToList();
            var name = assembly.AssemblyTypeName;

            assembly.SetAssemblyMemberSpoolNameParameters(name, members.ToList());
            assembly.SetAssemblyFabPartSpoolNames(name, members.OfType<FabricationPart>().ToList());

            PropDefs.BIMPro.m_weight.GetProperty(assembly)?.WriteValue(totalWeight ?? getWeight(members), false);
        }

        internal static void SetSpoolParameters(Document doc, SpoolAssembly spoolAssembly)
        {
            SetSpoolParameters(doc, spoolAssembly?.Assembly, spoolAssembly?.SpoolElements?.Select(x => x.Element).ToList());
        }

        /// <summary>
        /// Registers the assembly as a spool: places a spool id family at the centre of the
        /// members (the given ones, else the assembly's) and adds it to the assembly.
        /// </summary>
        internal static void AddSpoolIdFamily(AssemblyInstance assembly, IEnumerable<Element> members)
        {
            if (assembly == null || assembly.GetInsertedElements().Any(e => e.Symbol.FamilyName == BIMProFamilies.FabProSpoolId))
                return;

            var doc = assembly.Document;
            var symbol = HELPERS.Families.FamilyUtils.GetFamilySymbol(doc, BIMProFamilies.FabProSpoolId + ".rfa", BIMProFamilies.FabProSpoolId);
            if (symbol == null)
                return;
            if (!symbol.IsActive)
                symbol.Activate();

            var boxes = (members ?? assembly.GetMemberIds().Select(id => doc.GetElement(id)))
                .Where(e => e != null)
                .Select(e => e.get_BoundingBox(null))
                .Where(b => b != null)
                .ToList();
            var location = boxes.Any()
                ? (boxes.Select(b => b.Min).Aggregate((a, b) => a + b) + boxes.Select(b => b.Max).Aggregate((a, b) => a + b)) / (2.0 * boxes.Count)
                : XYZ.Zero;

            var spoolId = doc.Create.NewFamilyInstance(location, symbol, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
            assembly.AddMemberIds(new List<ElementId> { spoolId.Id });
        }

        /// <summary>
        /// Writes the parameters again from the spool's current elements.
        /// </summary>
        internal static void ResetSpoolParameters(SpoolAssembly spoolAssembly)
        {
            var assembly = spoolAssembly?.Assembly;
            if (assembly == null)
                return;

            SetSpoolParameters(assembly.Document, assembly, spoolAssembly.SpoolElements?.Select(x => x.Element).ToList());
        }

        /// <summary>
        /// Copies the assembly's package id and name into its members.
        /// </summary>
        internal static void UpdatePackageParameters(Document doc, AssemblyInstance assembly, IEnumerable<Element> members)
        {
            if (assembly == null || members == null)
                return;

            foreach (var key in new[] { KeyDefs.BIMPro.FpElementPackageId, KeyDefs.BIMPro.FpElementPackageName })
            {
                var value = assembly.get_Parameter(key.GUID)?.AsString();
                if (value == null)
                    continue;

                foreach (var member in members.Where(m => m != null))
                {
                    var parameter = member.get_Parameter(key.GUID);
                    if (parameter != null && !parameter.IsReadOnly)
                        parameter.Set(value);
                }
            }
        }

        /// <summary>
        /// The sum of the elements' weight parameters; elements without one count as 0.
        /// </summary>
        internal static double GetSpoolWeight(IEnumerable<BIMProElement_Revit> elements)
        {
            return getWeight((elements ?? Enumerable.Empty<BIMProElement_Revit>()).Select(x => x?.Element).Where(x => x != null));
        }

        /// <summary>
        /// The sum of the lengths of the spool's members.
        /// </summary>
        internal static double GetSpoolLength(AssemblyInstance assembly)
        {
            if (assembly == null)
                return 0;

            return assembly.GetMemberIds().Select(id => assembly.Document.GetElement(id)).Where(e => e != null).Sum(e => ElementUtils.GetLength(e));
        }

        private static double getWeight(IEnumerable<Element> elements)
        {
            double total = 0;
            foreach (var element in elements)
            {
                if (PropDefs.BIMPro.m_weight.GetProperty(element)?.Value is double weight)
                    total += weight;
            }
            return total;
        }

        #endregion

        #region Spool membership

        /// <summary>
        /// True when any of the elements is a member of one of the spools.
        /// </summary>
        internal static bool IsInSpool(List<ElementId> elementIds, Dictionary<ElementId, List<ElementId>> spoolMemberIds)
        {
            return elementIds != null && spoolMemberIds != null && spoolMemberIds.Values.Any(members => members.Any(elementIds.Contains));
        }

        /// <summary>
        /// The first spool one of the elements belongs to; null when none does.
        /// </summary>
        internal static AssemblyInstance grabSpool(Document doc, List<ElementId> elementIds)
        {
            return (elementIds ?? new List<ElementId>())
                .Select(id => doc.GetElement(id))
                .Where(e => e != null)
                .Select(e => doc.GetElement(e.AssemblyInstanceId) as AssemblyInstance)
                .FirstOrDefault(a => a != null);
        }

        /// <summary>
        /// The selected spools; with none selected the user picks them.
        /// </summary>
        internal static List<AssemblyInstance> SelectSpools(UIDocument uiDoc)
        {
            var selected = GetSelectedAssemblies(uiDoc);
            if (selected.Any())
                return selected;

            return uiDoc.Selection.PickObjects(ObjectType.Element, new AssemblyInstanceElementFilter(), "Select spools")
                .Select(r => uiDoc.Document.GetElement(r) as AssemblyInstance)
                .Where(a => a != null)
                .ToList();
        }

        #endregion

        #region Views

        /// <summary>
        /// A 3D orthographic assembly view of the spool. With applyViewTemplate the template's
        /// parameters are copied into the view; otherwise a given template is attached to it.
        /// </summary>
        internal static View3D CreateMockAssemblyView3D(SpoolAssembly spoolAssembly, bool hasContinuationTexts, ElementId templateViewId, bool applyViewTemplate)
        {
            var document = spoolAssembly.Assembly.Document;
            var view3D = AssemblyViewUtils.Create3DOrthographic(document, spoolAssembly.Assembly.Id);

            if (templateViewId == null || templateViewId == ElementId.InvalidElementId)
                return view3D;

            if (applyViewTemplate)
            {
                if (document.GetElement(templateViewId) is View template)
                    view3D.ApplyViewTemplateParameters(template);
            }
            else
            {
                view3D.ViewTemplateId = templateViewId;
            }
            return view3D;
        }

        #endregion
    }
}
