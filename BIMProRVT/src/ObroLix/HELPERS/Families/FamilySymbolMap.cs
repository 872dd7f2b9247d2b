/*
 * Describes which parameters of one Revit family type can be mapped, and to which sources, and
 * stores that description as JSON. A map is built either from a loaded FamilySymbol or by finding
 * one by family and type name. Either way, the available parameter names come from a placed
 * instance of that type when one exists, and otherwise from the family's instance parameters read
 * in the family editor. Deserialize reverses Serialize: it re-resolves the symbol in the given
 * document, rebuilds the parameter names, drops a fixed set of FabPro maps and fills in missing
 * sources. The resolved symbol lives only in a private field and is not written to JSON.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using ObroLix.HELPERS.Parameters;
using ObroLix.Spools;
using BradeLia;
using BradeLia.Data;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using ViewFrames_Revit.Sheets;
using static BradeLia.Data.KeyDefs.BIMPro;

namespace ObroLix.HELPERS.Families
{
    public class FamilySymbolMap
    {
        #region CONSTRUCTORS
        /// <summary>
        /// Starts both lists empty, so the other constructors and SetParameterMaps can add to them
        /// without null checks.
        /// </summary>
        public FamilySymbolMap()
        {
            ParameterNames = new List<string>();
            ParameterMaps = new List<ParameterMap>();
        }

        /// <summary>
        /// Every name in parameterMapNames becomes a FabPro map. paramsToAdd reaches ParameterNames
        /// only when the type has no placed instance.
        /// </summary>
        public FamilySymbolMap(SymbolUsageType usageType, List<string> parameterMapNames, List<string> paramsToAdd, FamilySymbol symbol)
            : this()
        {
            _familySymbol = symbol;
            FamilyName = symbol.FamilyName;
            SymbolName = symbol.Name;
            UsageType = usageType;
            ParameterNames = GetParameterNames(_familySymbol, paramsToAdd);
            SetParameterMaps(parameterMapNames);
        }
        /// <summary>
        /// When the document or either name is missing, returns with both lists empty and the names
        /// unset. When no matching type is found, the names are kept but the lists stay empty.
        /// </summary>
        public FamilySymbolMap(SymbolUsageType usageType, List<string> parameterMapNames, List<string> paramsToAdd, Document doc, string familyName, string symbolName)
            : this()
        {
            UsageType = usageType;
            if (doc == null || string.IsNullOrWhiteSpace(familyName) || string.IsNullOrWhiteSpace(symbolName))
                return;
            FamilyName = familyName;
            SymbolName = symbolName;
            _familySymbol = getFamilySymbol(doc, familyName, symbolName);
            if (_familySymbol == null)
                return;
            ParameterNames = GetParameterNames(_familySymbol, paramsToAdd);
            SetParameterMaps(parameterMapNames);
        }
        #endregion
        #region FIELDS
        private FamilySymbol _familySymbol;
        private string _familyName;
        private string _symbolName;
        private string _fullPath;
        #endregion
        #region PROPERTIES
        public string FamilyName { get { return _familyName; } set { _familyName = value; } }

        public string SymbolName { get { return _symbolName; } set { _symbolName = value; } }

        /// <summary>
        /// Only stored and serialized; nothing in this class reads it.
        /// </summary>
        public string FullPath 
        { 
            get { return _fullPath; } 
            set { _fullPath = value; } 
        }

        public SymbolUsageType UsageType { get; set; }
        /// <summary>
        /// Kept out of JSON; Deserialize rebuilds it from the document instead.
        /// </summary>
        [JsonIgnore]
        internal List<string> ParameterNames { get; set; }
        public List<ParameterMap> ParameterMaps { get; set; }
        #endregion
        #region METHODS
        /// <summary>
        /// Returns the first map whose BIMProName matches under invariant, case-insensitive
        /// comparison, so "spool number" finds "Spool Number". Returns null when there are no maps
        /// or no match.
        /// </summary>
        public ParameterMap LookupParameterMap(string bimProName)
        {
            if (ParameterMaps == null || ParameterMaps.Count == 0)
                return null;
            StringComparison strComp = StringComparison.InvariantCultureIgnoreCase;
            foreach (var parameterMap in ParameterMaps)
            {
                if (parameterMap.BIMProName.Equals(bimProName, strComp))
                    return parameterMap;
            }
            return null;
        }

        /// <summary>
        /// Scans the family instances in the symbol's document and uses the first whose type is
        /// this symbol. paramsToAdd only affects the family-editor branch, so a placed type yields
        /// just that instance's own writable names.
        /// </summary>
        internal static List<string> GetParameterNames(FamilySymbol familySymbol,  List<string> paramsToAdd)
        {
            List<string> parameterNames = new List<string>();
            FamilyInstance familyInstance = new FilteredElementCollector(familySymbol.Document)
                                                .OfClass(typeof(FamilyInstance))
                                                .Cast<FamilyInstance>()
                                                .FirstOrDefault(inst => inst.Symbol.Id == familySymbol.Id);

            if (familyInstance != null)
            {
                parameterNames = getParametersFromInstance(familyInstance);
            }
            else
            {
                parameterNames = getParametersFromFamilyEditor(familySymbol, paramsToAdd);
            }

            return parameterNames;
        }

        /// <summary>
        /// Appends to the existing list without checking for repeats, and tags each name with the
        /// FabPro source description.
        /// </summary>
        internal void SetParameterMaps(List<string> parameterMapNames)
        {
            foreach (string pName in parameterMapNames)
            {
                ParameterMaps.Add(new ParameterMap()
                {
                    BIMProName = pName,
                    BIMProSource = EnumExtensions.GetDescription<ParameterMapSources>(ParameterMapSources.FabPro)
                });
            }
        }
        /// <summary>
        /// Replaces the list outright, so the set built from it starts empty. Entries are added in
        /// dictionary order, and the set skips any map it already holds according to ParameterMap's
        /// equality.
        /// </summary>
        internal void SetParameterMaps(Dictionary<ParameterMapSources, List<string>> parameterMaps)
        {
            ParameterMaps = new List<ParameterMap>();
            var map = new HashSet<ParameterMap>(ParameterMaps);
            foreach (KeyValuePair<ParameterMapSources, List<string>> kvp in parameterMaps)
            {
                foreach (string pName in kvp.Value)
                {
                    ParameterMap pMap = new ParameterMap()
                    {
                        BIMProName = pName,
                        BIMProSource = EnumExtensions.GetDescription<ParameterMapSources>(kvp.Key)
                    };
                    if (!map.Contains(pMap))
                    {
                        ParameterMaps.Add(pMap);
                        map.Add(pMap);
                    }
                }
            }
        }
        /// <summary>
        /// parameterNames is used only on the family-editor path, as extra names to merge in.
        /// </summary>
        public static FamilySymbolMap Deserialize(string json, Document doc, List<string> parameterNames)
        {

            FamilySymbolMap _familySymbolMap = JsonConvert.DeserializeObject<FamilySymbolMap>(json);
            // A JSON null literal deserializes to null, which is returned as is.
            if (_familySymbolMap == null)
                return null;

            // Does nothing when doc or either name is missing, leaving the symbol null.
            // ParameterNames then stays the empty list from the default constructor, and only the
            // map clean-up below runs.
            _familySymbolMap.setFamilySymbol(doc);

            if (_familySymbolMap._familySymbol != null)
            {
                // 1) If there's an instance, gather instance params
                FamilyInstance familyInstance = new FilteredElementCollector(doc)
                    .OfClass(typeof(FamilyInstance))
                    .Cast<FamilyInstance>()
                    .FirstOrDefault(inst => inst.Symbol.Id == _familySymbolMap._familySymbol.Id);
                if (familyInstance != null)
                {
                    _familySymbolMap.ParameterNames = getParametersFromInstance(familyInstance);
                }
                else
                {
                    // 2) Otherwise, open family in editor mode
                    _familySymbolMap.ParameterNames = getParametersFromFamilyEditor(_familySymbolMap._familySymbol, parameterNames);
                }
            }

            // Names whose FabPro maps are discarded on load. Three of them come from
            // GetPotentiallyDepricatedFamilyParameterName rather than ParameterName.
            List<string> parameterMapNames = new List<string>()
            {
                FpCreatedOn.ParameterName,
                FpNotes.GetPotentiallyDepricatedFamilyParameterName(),
                FpElementPackageName.ParameterName,
                FpPDF.ParameterName,
                FpServiceName.ParameterName,
                FpSpoolNumber.GetPotentiallyDepricatedFamilyParameterName(),
                FpSpoolWeight.GetPotentiallyDepricatedFamilyParameterName()
            };
			// Removals are collected first and applied afterwards, because removing from a List
			// while a foreach enumerates it throws.
			List<ParameterMap> toRemove = new List<ParameterMap>();
			foreach (ParameterMap p in _familySymbolMap.ParameterMaps)
			{                
                // A map with no source counts as FabPro here. For example, the FpPDF name with a
                // null source is removed, while the same name with the ProjectInfo source is kept.
                if (p.BIMProSource == null || p.BIMProSource == EnumExtensions.GetDescription<ParameterMapSources>(ParameterMapSources.FabPro))
				{
                    if (parameterMapNames.Contains(p.BIMProName))
                    {
						toRemove.Add(p);
					}
                }
			}
            if (_familySymbolMap.ParameterMaps != null)
            {
                foreach (ParameterMap remove in toRemove)
                {
                    _familySymbolMap.ParameterMaps.Remove(remove);
                }
            }

            if (_familySymbolMap.ParameterMaps != null)
            {
                // If we have existing ParameterMaps that lack an associated BIMProSource, we check if
                // they match associated assembly, proeprties or family type values and then add the
                // associated BIMProSource
                if (_familySymbolMap.ParameterMaps.Any(p => string.IsNullOrWhiteSpace(p.BIMProSource)))
                {                    
                    HashSet<string> assemblyParameterNames = new HashSet<string>();

                    // Assembly names come from the first spool assembly only. With no spool in the
                    // document this set stays empty, and no map can receive the Assembly source.
                    AssemblyInstance assembly = SpoolHelpers_Revit.GetAllSpools(doc, true).FirstOrDefault();
                    if (assembly != null)
                    {
                        foreach (Parameter p in assembly.Parameters)
                        {
                            if (!assemblyParameterNames.Contains(p.Definition.Name))
                                assemblyParameterNames.Add(p.Definition.Name);
                        }
                    }
                    HashSet<string> propertyParameterNames = new HashSet<string>();
                    foreach(string propName in ObroLix.HELPERS.ParameterNames.ProjectInformationParams)
                    {
                        if (!propertyParameterNames.Contains(propName))
                            propertyParameterNames.Add(propName);
                    }
                     // Checks run in the order FabPro, project information, assembly, so a name
                     // found in several sets gets the earlier source. The loop covers every map,
                     // not only blank ones, so a map already tagged Assembly is retagged FabPro if
                     // its name is in SpoolSheetSettings.BimProParameters. Maps matching no set
                     // keep their blank source.
                     foreach (ParameterMap pMap in _familySymbolMap.ParameterMaps)
                    {
                        if (SpoolSheetSettings.BimProParameters.Contains(pMap.BIMProName))
                        {
                            pMap.BIMProSource = EnumExtensions.GetDescription<ParameterMapSources>(ParameterMapSources.FabPro);
                        }
                        else if (propertyParameterNames.Contains(pMap.BIMProName))
                        {
                            pMap.BIMProSource = EnumExtensions.GetDescription<ParameterMapSources>(ParameterMapSources.ProjectInfo);
                        }
                        else if (assemblyParameterNames.Contains(pMap.BIMProName))
                        {
                            pMap.BIMProSource = EnumExtensions.GetDescription<ParameterMapSources>(ParameterMapSources.Assembly);
                        }
                    }
                }
            }
            return _familySymbolMap;
        }
        public string Serialize()
        {
            // Writes FamilyName, SymbolName, FullPath, UsageType and ParameterMaps. The symbol
            // field and ParameterNames are not included.
            return JsonConvert.SerializeObject(this);
        }

        #endregion 

        #region SUB-METHODS
        private void setFamilySymbol(Document doc)
        {
            if (doc == null || string.IsNullOrWhiteSpace(FamilyName) || string.IsNullOrWhiteSpace(SymbolName))
                return;

            _familySymbol = getFamilySymbol(doc, FamilyName, SymbolName);

        }
        /// <summary>
        /// Skips read-only parameters and the three names below. Names are not deduplicated, and
        /// the result is sorted with the default string comparer.
        /// </summary>
        private static List<string> getParametersFromInstance(FamilyInstance familyInstance)
        {
            
            List<string> parameterNames = new List<string>();
            HashSet<string> namesToRemove = new HashSet<string>()
            {
                "Family",
                "Family and Type",
                "Type",
            };

            foreach(Parameter p in familyInstance.Parameters)
            {
                if (p.IsReadOnly)
                    continue;
                if (namesToRemove.Contains(p.Definition.Name))
                    continue;
                parameterNames.Add(p.Definition.Name);
            }
            return parameterNames.OrderBy(s => s).ToList();
        }
        /// <summary>
        /// Returns an empty list, without adding parameterNamesToAdd, when the family cannot be
        /// edited or the host document is modifiable. Revit's EditFamily cannot be called while a
        /// transaction is open on the document.
        /// </summary>
        private static List<string> getParametersFromFamilyEditor(FamilySymbol symbol, List<string> parameterNamesToAdd)
        {
            List<string> parameterNames = new List<string>();
            Document doc = symbol.Document;

            // Check if the family can be loaded and is editable
            if (!symbol.Family.IsEditable || doc.IsModifiable)
                return parameterNames;

            // Load the family for editing
            Document familyDoc = doc.EditFamily(symbol.Family);

            // Keeps only instance parameters; the family's type parameters are left out.
            foreach (FamilyParameter fp in familyDoc.FamilyManager.Parameters)
            {
                if (fp.IsInstance)
                {
                    parameterNames.Add(fp.Definition.Name);
                }
            }
            // Close the family document without saving changes
            familyDoc.Close(false);
            // Extra names are merged using case-sensitive List.Contains, so "Mark" and "mark"
            // would both appear.
            foreach (string name in parameterNamesToAdd)
            {
                if (!parameterNames.Contains(name))
                {
                    parameterNames.Add(name);
                }
            }
            return parameterNames.OrderBy(s => s).ToList();
        }
        /// <summary>
        /// Family names match case-insensitively. When several families match, they are searched in
        /// collector order, and the first type of any of them whose name matches, also
        /// case-insensitively, is returned.
        /// </summary>
        private FamilySymbol getFamilySymbol(Document doc, string familyName, string symbolName)
        {
            if (doc == null || string.IsNullOrWhiteSpace(familyName) || string.IsNullOrWhiteSpace(symbolName))
                return null;

            // Filters on Element.Name before the cast; OfClass has already limited the collector
            // to Family elements.
            List<Family> families = new FilteredElementCollector(doc)
                                        .OfClass(typeof(Family))
                                        .Where(p => p.Name.Equals(familyName, StringComparison.InvariantCultureIgnoreCase))
                                        .Cast<Family>()
                                        .ToList();
            if (families.Count == 0)
                return null;

            // Otherwise, get the first matching symbol
            foreach (Family f in families)
            {
                foreach (ElementId symbolId in f.GetFamilySymbolIds())
                {
                    if (doc.GetElement(symbolId) is FamilySymbol symbol && symbol.Name.Equals(symbolName, StringComparison.InvariantCultureIgnoreCase))
                        return symbol;
                }
            }
            return null;
        }
        #endregion
    }
}
