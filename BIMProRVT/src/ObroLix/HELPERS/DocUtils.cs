/*
 * Runs one-time model upgrades and parameter maintenance on a Revit document, and builds settings
 * file paths. UpdateModelContent_onProductUpdate opens one transaction and initializes extensible
 * storage. It then reloads families, loads shared parameters, removes deprecated bindings and runs
 * version-gated cleanups, each of which opens a SubTransaction inside that transaction. Two of the
 * cleanups also rewrite the data mapper, select-like and quick tag settings XML on disk.
 * ClearAllParameters resets shared parameters and job storage under a transaction group, and error
 * lists can be exported to an Excel worksheet through COM interop.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.DrawingAndProductivity.DataModel;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Application;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Families;
using ObroLix.HELPERS.Views;
using ObroLix.BRADELIA.WPF;
using BradeLia.Data;
using BradeLia.Fab.Authentication;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit;
using BradeLia.Revit.Application;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.SharedParameters;
using BradeLia.Revit.Utilities;
using BradeLia.XMLSettings;
using PriraFen.Controllers_2_5;
using SelectAllLike.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Tags.Model;

namespace ObroLix.HELPERS
{
    /// <summary>
    /// Has only static members and keeps no state of its own beyond what it reads from RevitRunTime
    /// and the singletons it calls.
    /// </summary>
    internal class DocUtils
    {
        /// <summary>
        /// Folder scanned for .rfa files by ReplaceWithNewFamilies and prefixed to file names
        /// there; it is read from the runtime app on every access.
        /// </summary>
        public static string FamiliesLocation => RevitRunTime.BradeLiaApp.FamiliesLocation;

        /// <summary>
        /// Folder holding the shared parameter text file that ResetDbParametersInDocument switches
        /// Revit to.
        /// </summary>
        public static string SharedParametersFileLocation => RevitRunTime.BradeLiaApp.SharedParametersFileLocation;

        /// <summary>
        /// Upgrade entry point for a document. Everything runs in one Transaction, so the
        /// SubTransactions opened by the called helpers have the open transaction they need, and a
        /// failure before Commit undoes storage initialization and all upgrades together.
        /// </summary>
        public static void UpdateModelContent_onProductUpdate(Document doc)
        {
            using (Transaction t = new Transaction(doc, "Initialize Schema"))
            {
                t.Start();
                try
                {
                    string previousVersionDescription;
                    // Initialization reports whether it succeeded and gives the version
                    // description stored before this run; that description decides which cleanups
                    // run below.
                    BimProExtensibleStorageManager.Instance.Initialize(doc, out bool successfullyInitialized, out previousVersionDescription);

                    if (successfullyInitialized)
                    {
                        // Order matters: families and shared parameters are loaded before
                        // deprecated bindings are removed and before the cleanups read and write
                        // the new parameters.
                        ReplaceWithNewFamilies(doc);
                        BradeLia_SharedParamManager.Instance.LoadParameters(doc);
                        ClearUnusedParameters(doc);

                        // Each gate is independent, so a model coming from an old enough version
                        // runs all three cleanups in sequence. The cleanups catch exceptions
                        // inside their sub-transactions, so those exceptions do not reach the
                        // catch below.
                        if (versionBeforeUpgradeIsOlderOrEqualTo_4_4_2_2(previousVersionDescription))
                            PushMarkToFPTagNumber(doc);

                        if (versionBeforeUpgradeIsOlderOrEqualTo_5_2_1(previousVersionDescription))
                            FPFormTypeRenameCleanup(doc);

                        if (versionBeforeUpgradeIsOlderOrEqualTo_5_2_6(previousVersionDescription))
                            WeightParameterCleanup(doc);

                        Log.Instance.Info($"previous version: {previousVersionDescription}", true);

                        t.Commit();
                    }
                    else
                    {
                        // Failed initialization leaves the document as it was, because nothing has
                        // been changed outside this transaction, which is discarded.
                        t.RollBack();
                    }
                }
                catch (Exception ex)
                {
                    // Any exception that escapes, for example from ClearUnusedParameters, which
                    // has no catch, undoes the whole upgrade and is only logged, not rethrown.
                    t.RollBack();
                    Log.Instance.Error(ex);
                }
            }
        }

        private static bool versionBeforeUpgradeIsOlderOrEqualTo_4_4_2_2(string versionBeforeUpgrade) => versionBeforeUpgradeIsOlderOrEqualTo(versionBeforeUpgrade, new BRADELIA_Version(4, 4, 2, 2));

        private static bool versionBeforeUpgradeIsOlderOrEqualTo_5_2_1(string versionBeforeUpgrade) => versionBeforeUpgradeIsOlderOrEqualTo(versionBeforeUpgrade, new BRADELIA_Version(5, 2, 1, 0));

        private static bool versionBeforeUpgradeIsOlderOrEqualTo_5_2_6(string versionBeforeUpgrade) => versionBeforeUpgradeIsOlderOrEqualTo(versionBeforeUpgrade, new BRADELIA_Version(5, 2, 6, 0));

        private static bool versionBeforeUpgradeIsOlderOrEqualTo(string versionBeforeUpgrade, BRADELIA_Version cutoffVersion)
        {
            try
            {
                if ((string.IsNullOrEmpty(versionBeforeUpgrade) ? cutoffVersion : new BRADELIA_Version(versionBeforeUpgrade)) <= cutoffVersion)
                    return true;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
            return false;
        }

        /// <summary>
        /// Copies each assembly's built-in Mark into the tag number property. Only elements that
        /// expose the tag number property and have a non-empty Mark are written; the others are
        /// skipped. It opens a SubTransaction, so it must be called while a Transaction is open on
        /// doc.
        /// </summary>
        public static void PushMarkToFPTagNumber(Document doc)
        {
            // Despite the variable name, the collector gathers elements of the Assemblies
            // category.
            ICollection<ElementId> annotationElements = new FilteredElementCollector(doc)
                .WherePasses(new ElementCategoryFilter(BuiltInCategory.OST_Assemblies))
                .ToElementIds();

            // Returns before any progress window is created when the model has no assemblies.
            if (annotationElements.Count == 0)
                return;

            List<Element> annotations = ElementSelections.GetElements(doc, annotationElements, true);

            ProgressForm pf = new ProgressForm("Updating mark tags", $"Updating Mark Tags...{Environment.NewLine}", annotations.Count, false, true, true);
            pf.Show();

            using (var t = new SubTransaction(doc))
            {
                t.Start();
                try
                {
                    foreach (var annotation in annotations)
                    {
                        var tagNoProperty = PropDefs.BIMPro.m_tag_number.GetProperty(annotation);

                        if (tagNoProperty != null)
                        {
                            var markProperty = PropDefs.BuiltInRevit.Mark.GetProperty(annotation);

                            if (!string.IsNullOrEmpty(markProperty.DisplayValue))
                            {
                                tagNoProperty.WriteValue(markProperty.DisplayValue, false);
                                pf.Increment();
                            }
                        }
                    }

                    t.Commit();
                    pf.Close();
                }
                catch (Exception ex)
                {
                    // On failure every write in this pass is rolled back, while the outer
                    // transaction stays open for the remaining steps.
                    Log.Instance.Error(ex);
                    t.RollBack();
                    pf.Close();
                }
            }
        }

        /// <summary>
        /// Moves the form type value into the BOM group property on assemblies, and repoints
        /// settings entries from the old form type names to that property. The progress total has
        /// one extra step for the settings rewrite, which runs first.
        /// </summary>
        public static void FPFormTypeRenameCleanup(Document doc)
        {
            ICollection<ElementId> annotationElements = new FilteredElementCollector(doc)
                .WherePasses(new ElementCategoryFilter(BuiltInCategory.OST_Assemblies))
                .ToElementIds();
            List<Element> annotations = ElementSelections.GetElements(doc, annotationElements, true);
            ProgressForm pf = new ProgressForm("Updating Form Type parameters", $"Updating Parameters ...{Environment.NewLine}", annotations.Count + 1, false, true, true);
            pf.Show();

            var fpFormTypeGuid = new Guid("c0d498a6-4f9f-45cd-a14a-2fb60778ef5a");
            var formTypeGuid = new Guid("f9eebf89-01e1-4fdc-929f-9ecde66fe76f");

            using (var t = new SubTransaction(doc))
            {
                t.Start();
                try
                {
                    // The settings files are rewritten on disk before any element is written, and
                    // a later rollback of the sub-transaction does not undo these file changes.
                    updateFPFormTypeOnSettings();
                    pf.Increment();

                    foreach (var annotation in annotations)
                    {
                        ElementProperty groupByProperty = PropDefs.BIMPro.m_bom_group.GetProperty(annotation);

                        if (groupByProperty != null)
                        {
                            Parameter param = annotation.get_Parameter(fpFormTypeGuid); // FP_FormType
                            // The first GUID's parameter wins when it exists and has a value;
                            // otherwise the second GUID's parameter is tried. An element with
                            // neither keeps its current group value.
                            if (param == null || !param.HasValue)
                            {
                                param = annotation.get_Parameter(formTypeGuid); // FormType
                            }

                            if (param != null && param.HasValue)
                            {
                                groupByProperty.WriteValue(param.GetParameterValue(), false);
                                pf.Increment();
                            }
                        }
                    }

                    t.Commit();
                    pf.Close();
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                    t.RollBack();
                    pf.Close();
                }
            }
        }

        /// <summary>
        /// Brings weight data onto assemblies. Each member first gets its Revit weight copied into
        /// the weight property, then the assembly's weight property receives the sum of its
        /// members' weights. Settings entries that name the old weight parameter are repointed
        /// before that.
        /// </summary>
        public static void WeightParameterCleanup(Document doc)
        {
            // The assembly-to-members map is built before the sub-transaction starts, so
            // membership is read once, as it stands before any writes.
            var assemblyMap = new FilteredElementCollector(doc)
                .WherePasses(new ElementCategoryFilter(BuiltInCategory.OST_Assemblies))
                .OfType<AssemblyInstance>()
                .ToList()
                .ToDictionary(x => x, x => x.GetMembers(doc, false));

            ProgressForm pf = new ProgressForm("Updating Weight parameters", $"Updating Parameters ...{Environment.NewLine}", assemblyMap.Count + 1, false, true, true);
            pf.Show();

            using (var t = new SubTransaction(doc))
            {
                t.Start();
                try
                {
                    updateWeightParameterOnSettings();
                    pf.Increment();

                    foreach (var entry in assemblyMap)
                    {
                        // Member weights must be copied before summing; otherwise the total would
                        // use the values from before this cleanup.
                        entry.Value.ForEach(x => CopyRevitWeight(x));
                        _assemblyWeightHandeling(entry.Key, entry.Value);
                        pf.Increment();
                        pf.Increment();
                    }

                    t.Commit();
                    pf.Close();
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                    t.RollBack();
                    pf.Close();
                }
            }

            // Sums the members whose weight property holds a double and ignores the rest, so a
            // spool with no such members writes 0. Example: members at 2.5 and 4.0, plus one with
            // no value, give 6.5. An assembly without the weight property gets nothing written.
            void _assemblyWeightHandeling(AssemblyInstance assembly, List<Element> spoolElements)
            {
                double? _totalWeight = 0d;
                foreach (var element in spoolElements)
                {
                    if (PropDefs.BIMPro.m_weight.GetProperty(element).Value is double weight)
                    {
                        _totalWeight += weight;
                    }
                }

                var wProperty = PropDefs.BIMPro.m_weight.GetProperty(assembly);

                wProperty?.WriteValue(_totalWeight, false);
            }
        }

        // copies the Revit weight into the weight property when the reference parameter has a value
        internal static void CopyRevitWeight(Element element)
        {
            // Skips elements without the weight property. It then proceeds only when the shared
            // parameter with the fixed GUID exists and has a value; that parameter is checked for
            // presence only, and its value is never read.
            var weightProperty = PropDefs.BIMPro.m_weight.GetProperty(element);
            if (weightProperty == null)
                return;

            var referenceParameter = element.get_Parameter(new Guid("b2de329c-b75e-4789-9fcd-8835b35502c2"));
            if (referenceParameter == null || !referenceParameter.HasValue)
                return;

            // The as-cast yields null when the built-in weight is missing or not a double, and in
            // that case the weight property keeps its old value.
            var revitWeightValue = PropDefs.BuiltInRevit.Weight.GetProperty(element)?.Value as double?;
            if (revitWeightValue != null)
            {
                weightProperty.WriteValue(revitWeightValue, false);
            }
        }

        /// <summary>
        /// Repoints every settings entry whose property name equals either old form type name to
        /// the BOM group property's name and GUID key. Each of the three settings objects is loaded
        /// from RevitRunTime.SettingsFileLocation, edited in memory and serialized back before the
        /// next one is loaded.
        /// </summary>
        private static void updateFPFormTypeOnSettings()
        {
            var newName = PropDefs.BIMPro.m_bom_group.PropertyName;
            var newGuid = PropDefs.BIMPro.m_bom_group.Guid.ToString();
            var fpFormTypeName = "FP FormType";
            var formTypeName = "m_form_type";
            var dataMapperSettingsFullName = RevitRunTime.SettingsFileLocation;

            var dataMapperSettings = new SettingsXML<DataMapperSettings>(dataMapperSettingsFullName, null, null, true);
            foreach (var rule in dataMapperSettings.XMLSettings.DataMapperRules)
            {
                foreach (var sourceItem in rule.SourceItems)
                {
                    // Null-conditional access skips source items that have no property; the match
                    // is an exact, case-sensitive string comparison.
                    if (sourceItem.Property?.PropertyName == fpFormTypeName || sourceItem.Property?.PropertyName == formTypeName)
                    {
                        sourceItem.Property.PropertyName = newName;
                        sourceItem.Property.Key = newGuid;
                    }
                }
            }
            dataMapperSettings.SerializeToXML();

            var selectAllLikeSettings = new SettingsXML<SelectAllLikeSettings>(dataMapperSettingsFullName, null, null, true);
            // Null search entries are filtered out before their criteria are visited.
            var searches = selectAllLikeSettings.XMLSettings.Searches.Where(x => x != null);
            foreach (var search in searches)
            {
                foreach (var criteria in search.SearchCriteria)
                {
                    if (criteria.ItemProperty?.PropertyName == fpFormTypeName || criteria.ItemProperty?.PropertyName == formTypeName)
                    {
                        criteria.ItemProperty.PropertyName = newName;
                        criteria.ItemProperty.Key = newGuid;
                    }
                }
            }
            selectAllLikeSettings.SerializeToXML();

            var quickTagSettings = new SettingsXML<QuickTagSettings>(dataMapperSettingsFullName, null, null, true);
            foreach (var rule in quickTagSettings.XMLSettings.QuickTagRules)
            {
                if (rule.ParameterToWatchForChanges?.PropertyName == fpFormTypeName || rule.ParameterToWatchForChanges?.PropertyName == formTypeName)
                {
                    rule.ParameterToWatchForChanges.PropertyName = newName;
                    rule.ParameterToWatchForChanges.Key = newGuid;
                }
            }
            quickTagSettings.SerializeToXML();
        }

        /// <summary>
        /// Same rewrite as the form type version, but for the name "Weight". Data mapper and quick
        /// tag entries must also have the shared-parameter source, while select-like criteria match
        /// on the name alone, whatever their source.
        /// </summary>
        private static void updateWeightParameterOnSettings()
        {
            var newName = PropDefs.BIMPro.m_weight.PropertyName;
            var newGuid = PropDefs.BIMPro.m_weight.Guid.ToString();
            var weightName = "Weight";
            var dataMapperSettingsFullName = RevitRunTime.SettingsFileLocation;

            var dataMapperSettings = new SettingsXML<DataMapperSettings>(dataMapperSettingsFullName, null, null, true);
            foreach (var rule in dataMapperSettings.XMLSettings.DataMapperRules)
            {
                foreach (var sourceItem in rule.SourceItems)
                {
                    if (sourceItem.Property?.PropertyName == weightName && sourceItem.Property?.PropertySource == PropertySource.BIMProSharedParameter)
                    {
                        sourceItem.Property.PropertyName = newName;
                        sourceItem.Property.Key = newGuid;
                    }
                }
            }
            dataMapperSettings.SerializeToXML();

            var selectAllLikeSettings = new SettingsXML<SelectAllLikeSettings>(dataMapperSettingsFullName, null, null, true);
            var searches = selectAllLikeSettings.XMLSettings.Searches.Where(x => x != null);
            foreach (var search in searches)
            {
                foreach (var criteria in search.SearchCriteria)
                {
                    if (criteria.ItemProperty?.PropertyName == weightName)
                    {
                        criteria.ItemProperty.PropertyName = newName;
                        criteria.ItemProperty.Key = newGuid;
                    }
                }
            }
            selectAllLikeSettings.SerializeToXML();

            var quickTagSettings = new SettingsXML<QuickTagSettings>(dataMapperSettingsFullName, null, null, true);
            foreach (var rule in quickTagSettings.XMLSettings.QuickTagRules)
            {
                if (rule.ParameterToWatchForChanges?.PropertyName == weightName && rule.ParameterToWatchForChanges?.PropertySource == PropertySource.BIMProSharedParameter)
                {
                    rule.ParameterToWatchForChanges.PropertyName = newName;
                    rule.ParameterToWatchForChanges.Key = newGuid;
                }
            }
            quickTagSettings.SerializeToXML();
        }

        /// <summary>
        /// Host-model settings use the settings location unchanged. Other types build a file name
        /// from the settings location, the model title without a .rvt or .rfa extension (compared
        /// case-insensitively) and the type's description, joined by a hyphen. Example: title
        /// "Plant.RVT" gives location + "Plant-" + description + ".xml"; a blank title gives
        /// location + description + ".xml"; a title with any other extension is kept whole.
        /// </summary>
        public static string GetModelOrUserSettingsPathName(SettingsType settingsType, string modelTitle)
        {
            if (settingsType == SettingsType.HostModel)
                return RevitRunTime.SettingsFileLocation;
            else
            {
                string fullName = string.Empty;

                if (string.IsNullOrWhiteSpace(modelTitle))
                    fullName = RevitRunTime.SettingsFileLocation + settingsType.GetDescription() + ".xml";
                else if (modelTitle.EndsWith(".rvt", StringComparison.InvariantCultureIgnoreCase) || modelTitle.EndsWith(".rfa", StringComparison.InvariantCultureIgnoreCase))
                    fullName = RevitRunTime.SettingsFileLocation + Path.GetFileNameWithoutExtension(modelTitle) + "-" + settingsType.GetDescription() + ".xml";
                else
                    fullName = RevitRunTime.SettingsFileLocation + modelTitle + "-" + settingsType.GetDescription() + ".xml";

                return fullName;
            }
        }

        /// <summary>
        /// Command settings sit in a subfolder named by the type's description: location +
        /// description + "\" + settingsName + ".xml". The location is prefixed as is, with no
        /// separator added.
        /// </summary>
        public static string GetCommandSettingsPathName(SettingsType settingsType, string settingsName)
        {
            return RevitRunTime.SettingsFileLocation + settingsType.GetDescription() + "\\" + settingsName + ".xml";
        }

        /// <summary>
        /// Groups both resets so that Assimilate merges them into a single undo entry. With
        /// convertSchema true, the shared parameter reset is skipped and only the job settings are
        /// returned to defaults.
        /// </summary>
        public static void ClearAllParameters(Document doc, bool convertSchema = false)
        {
            using (TransactionGroup t = new TransactionGroup(doc, "Clear Parameters"))
            {
                t.Start();
                {
                    if (!convertSchema)
                        ResetDbParametersInDocument(doc);

                    ResetJobToDefault(doc);
                }
                t.Assimilate();
            }
        }

        /// <summary>
        /// Removes bindings whose names are in the removal list, except names in the keep list and
        /// shared parameters whose GUID is in the keep list. Any other binding is left in place.
        /// </summary>
        public static void ClearUnusedParameters(Document doc)
        {
            // Compared against Guid.ToString output, which is the lowercase hyphenated form, so
            // entries here must be written that way.
            var guidsToKeep = new HashSet<string>()
            {
                "5dfe971b-2a42-40c6-9946-21d9f07d361c" // BRADELIA_JOB_DATA
            };

            var customBimProNamesToKeep = new HashSet<string>()
            {
                "Bought Out",
                "Delivery Instructions",
                "Due Date",
                "HW Hangers",
                "HW Supported Straights",
                "Length Adjust",
                "Quality Control",
                "Weld Machine ID",
                "Weld Number",
                "Welder ID"
            };

            var deprecatedFPNamesToRemove = new HashSet<string>()
            {
                "FP Joint 1",
                "FP Joint 2",
                "Joint Type",
                "FP Color",
                "FP Cut Length",
                "FP Diameter",
                "FP GUID",
                "FP ID",
                "FP Object Type",
                "FP Qty",
                "Length",
                "Level",
                "Map",
                "FP Vertical",
                "FP Alias",
                "Joint Type",
                "FP Form Type",
                "FP Joint Id",
                "FP Joint Tag",
                "Spool Desc"
            };

            // Bindings are gathered into this map first, so Remove is never called while the
            // binding iterator is in use. One name can map to several definitions when more than
            // one binding shares it.
            Dictionary<string, List<Definition>> paramName2paramDefinitionMap = new Dictionary<string, List<Definition>>();

            DefinitionBindingMapIterator definitionBindingMap = doc.ParameterBindings.ForwardIterator();
            // Reset places the iterator before the first binding, so the first MoveNext yields
            // that binding.
            definitionBindingMap.Reset();

            while (definitionBindingMap.MoveNext())
            {
                if (paramName2paramDefinitionMap.ContainsKey(definitionBindingMap.Key.Name))
                    paramName2paramDefinitionMap[definitionBindingMap.Key.Name].Add(definitionBindingMap.Key);
                else
                    paramName2paramDefinitionMap.Add(definitionBindingMap.Key.Name, new List<Definition>() { definitionBindingMap.Key });
            }

            foreach (var paramMapKvp in paramName2paramDefinitionMap)
            {
                foreach (var definition in paramMapKvp.Value)
                {
                    // Definitions with a kept name, or shared parameters with a listed GUID, are
                    // skipped; only definitions named in the removal list fall through.
                    if (customBimProNamesToKeep.Contains(paramMapKvp.Key) || !deprecatedFPNamesToRemove.Contains(paramMapKvp.Key))
                        continue;

                    // A definition whose shared parameter GUID is in guidsToKeep survives even if
                    // its name is on the removal list. Example: a binding named "FP ID" is removed
                    // unless its shared parameter carries the kept GUID, while "Weld Number" and
                    // names on neither list are never touched.
                    if (definition is InternalDefinition internalDefinition
                        && doc.GetElement(internalDefinition.Id) is SharedParameterElement sharedParameter
                        && guidsToKeep.Contains(sharedParameter.GuidValue.ToString()))
                        continue;

                    doc.ParameterBindings.Remove(definition);
                }
            }

            // Marks the document as edited through the shared flag; this happens even when nothing
            // was removed.
            FabPro1.DocumentEdited = true;
        }

        /// <summary>
        /// Reloads families from the families folder only when their names match families already
        /// in the document. Files without a match are counted and skipped, so no new family is
        /// added. It returns at once unless the REST client reports IsBIMProUser, and its
        /// SubTransaction needs an open Transaction.
        /// </summary>
        public static void ReplaceWithNewFamilies(Document doc)
        {
            if (!BradeLiaFabRestClient.Instance.IsBIMProUser)
                return;

            List<string> fileNames = new List<string>();
            if (Directory.Exists(FamiliesLocation))
            {
                var rfaFiles = Directory.GetFiles(FamiliesLocation, "*.rfa");
                foreach (var rfa in rfaFiles)
                {
                    fileNames.Add(Path.GetFileName(rfa));
                }
            }

            // Two units per file plus two; for example, three .rfa files give a total of 8.
            int progressTotal = (fileNames.Count * 2) + 2;
            ProgressForm pf = new ProgressForm("Replacing Old Families", $"Pardon the intrusion. We have to update BradeLia families...{Environment.NewLine}", progressTotal, false, true, true);

            ReplaceFamilyOptions _familyLoaderOptions = new ReplaceFamilyOptions();

            if (fileNames.Count > 0)
            {
                using (SubTransaction _sTrans = new SubTransaction(doc))
                {
                    _sTrans.Start();
                    try
                    {
                        foreach (var fileName in fileNames)
                        {
                            string _famName = Path.GetFileNameWithoutExtension(fileName);

                            // String.Compare here is case-sensitive, so a document family whose
                            // name differs only in case is treated as absent.
                            var exitingFam = new FilteredElementCollector(doc).OfClass(typeof(Family)).OfType<Family>().FirstOrDefault(s => String.Compare(s.Name, _famName) == 0);

                            if (exitingFam == null)
                            {
                                pf.Increment();
                                continue;
                            }
                            // our new family
                            var newFile = FamiliesLocation + fileName;
                            // The path is the folder string with the file name appended directly,
                            // so the folder value must end with a separator for this check to find
                            // the file. How an existing family is overwritten is decided by
                            // ReplaceFamilyOptions.
                            if (File.Exists(newFile))
                            {
                                doc.LoadFamily(newFile, _familyLoaderOptions, out Family newFamily);
                            }
                            pf.Increment();
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception stops the loop but is only logged, and the commit below
                        // still keeps every family loaded before it.
                        Log.Instance.Error(ex);
                    }
                    _sTrans.Commit();
                }
            }
            // Closed whether or not any file was found.
            pf.Close();

            FabPro1.DocumentEdited = true;
        }

        /// <summary>
        /// Switches Revit's shared parameter file to the file under SharedParametersFileLocation so
        /// its group definitions can be read. It then removes the bindings for the five listed
        /// names across three groups and reloads the shared parameters. The previous file name is
        /// restored on the early return and at the end.
        /// </summary>
        public static void ResetDbParametersInDocument(Document doc)
        {
            var app = doc.Application;
            string currentSharedParameterFile = app.SharedParametersFilename;

            string apiCacheFileLocation = DocUtils.SharedParametersFileLocation + "\\" + "ObroLix_SharedParameters.txt";
            app.SharedParametersFilename = apiCacheFileLocation;

            // A null result means the file could not be opened, so the setting is put back and
            // nothing in the document changes.
            DefinitionFile defFile = app.OpenSharedParameterFile();
            if (defFile == null)
            {
                app.SharedParametersFilename = currentSharedParameterFile;
                return;
            }

            DefinitionGroup groupFabPro = defFile.Groups["FabPro"];
            DefinitionGroup groupGeneral = defFile.Groups["General"];
            DefinitionGroup groupSpool = defFile.Groups["Spool"];

            var deprecatedFPNamesToRemove = new HashSet<string>()
            {
                "Map",
                "Element Package Id",
                "Element Package Name",
                "Spool ID",
                "FP ID"
            };

            // One step per listed name plus one for reloading: 5 + 1 = 6.
            int progressTotal = deprecatedFPNamesToRemove.Count + 1;

            using (TransactionGroup tGrp = new TransactionGroup(doc, "Replace Parameters"))
            {
                tGrp.Start();

                ProgressForm pf = new ProgressForm("Replacing Shared Parameters", $"You have changed your FabPro server information! To maintain database integrity, we are clearing relevant shared parameters from your model:{Environment.NewLine}", progressTotal, false, true, true);

                // Removal and reloading run in separate transactions, so the removals stay
                // committed even if reloading fails. The group then assimilates whatever was
                // committed into one undo entry.
                using (Transaction t = new Transaction(doc, "Remove Parameters"))
                {
                    t.Start();

                    try
                    {
                        // The same name can appear in more than one group, and each match is
                        // removed and counted.
                        foreach (var def in groupFabPro.Definitions)
                        {
                            if (deprecatedFPNamesToRemove.Contains(def.Name))
                            {
                                doc.ParameterBindings.Remove(def); 
                                pf.Increment();
                            }
                        }

                        foreach (var def in groupGeneral.Definitions)
                        {
                            if (deprecatedFPNamesToRemove.Contains(def.Name))
                            {
                                doc.ParameterBindings.Remove(def);
                                pf.Increment();
                            }
                        }

                        foreach (var def in groupSpool.Definitions)
                        {
                            if (deprecatedFPNamesToRemove.Contains(def.Name))
                            {
                                doc.ParameterBindings.Remove(def);
                                pf.Increment();
                            }
                        }

                        t.Commit();
                    }
                    catch (Exception ex)
                    {
                        t.RollBack();
                        Log.Instance.Error(ex);
                    }
                }

                pf.SetMessage($"You have changed your FabPro server information! To maintain database integrity, we are adding relevant shared parameters to your model:{Environment.NewLine}");

                using (Transaction t = new Transaction(doc, "Add Parameters"))
                {
                    t.Start();

                    try
                    {
                        BradeLia_SharedParamManager.Instance.LoadParameters(doc);
                        t.Commit();
                    }
                    catch (Exception ex)
                    {
                        t.RollBack();
                        Log.Instance.Error(ex);
                    }
                }

                pf.Increment();

                tGrp.Assimilate();

                pf.Close();
            }

            app.SharedParametersFilename = currentSharedParameterFile;
        }

        /// <summary>
        /// Returns the job settings in extensible storage to their defaults inside a transaction.
        /// On failure the change is rolled back, logged and shown to the user in a dialog that
        /// includes the stack trace.
        /// </summary>
        public static void ResetJobToDefault(Document doc)
        {
            using (Transaction t = new Transaction(doc, "Clear Job Assignment"))
            {
                t.Start();

                try
                {
                    BimProExtensibleStorageManager.Instance.ResetSettingsToDefault();
                    t.Commit();
                }
                catch (Exception ex)
                {
                    t.RollBack();
                    Log.Instance.Error(ex);
                    TaskDialog.Show("Error", $"Could not clear job parameters{Environment.NewLine}{ex.Message}{ex.StackTrace}");
                }
            }
        }

        /// <summary>
        /// True once the job store returns at least one job; Any stops after the first one.
        /// </summary>
        public static bool DbHasContent()
        {
            return Job.GetMany().Any();
        }

        /// <summary>
        /// Opens a visible Excel instance with a new workbook. It writes a bold, underlined,
        /// centered header row, then one left-aligned row per error in columns A to D. The workbook
        /// is left open and unsaved for the user.
        /// </summary>
        public static void ExportErrorsToExcel(List<ErrorObject<Object>> lErrors)
        {
            Microsoft.Office.Interop.Excel.Application xlApp = new Microsoft.Office.Interop.Excel.Application();
            xlApp.Visible = true;
            Microsoft.Office.Interop.Excel.Workbook workbook = xlApp.Workbooks.Add(System.Reflection.Missing.Value);
            Microsoft.Office.Interop.Excel.Worksheet worksheet = (Microsoft.Office.Interop.Excel.Worksheet)workbook.Worksheets[1];
            // Sets width 25 on every column of the first sheet.
            worksheet.Columns.ColumnWidth = 25;

            // Row index: row 1 holds the header, so the first error lands on row 2, and three
            // errors fill rows 2 to 4.
            int counter = 1;

            string cellObjectType = "A1";
            string cellObjectName = "B1";
            string cellObjectId = "C1";
            string cellObjectErr = "D1";

            object value = "Object Type";
            Microsoft.Office.Interop.Excel.Range range = worksheet.Range[cellObjectType, cellObjectType];
            range.Font.Bold = true;
            range.Font.Underline = true;
            range.VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter;
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            // The value is set through late-bound reflection on the COM range object rather than
            // through the typed property.
            range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new object[] { value });

            value = "Object Name";
            range = worksheet.Range[cellObjectName, cellObjectName];
            range.Font.Bold = true;
            range.Font.Underline = true;
            range.VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter;
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new object[] { value });

            value = "Object ElementId";
            range = worksheet.Range[cellObjectId, cellObjectId];
            range.Font.Bold = true;
            range.Font.Underline = true;
            range.VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter;
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new object[] { value });

            value = "Error";
            range = worksheet.Range[cellObjectErr, cellObjectErr];
            range.Font.Bold = true;
            range.Font.Underline = true;
            range.VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter;
            range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new object[] { value });

            foreach (var item in lErrors)
            {
                // Incremented before use, so each error goes one row below the previous one.
                counter = counter + 1;
                cellObjectType = "A" + counter;
                cellObjectName = "B" + counter;
                cellObjectId = "C" + counter;
                cellObjectErr = "D" + counter;
                value = item.ObjectType;
                range = worksheet.Range[cellObjectType, cellObjectType];
                range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new object[] { value });
                range.VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter;
                range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft;
                value = item.ObjectName;
                range = worksheet.Range[cellObjectName, cellObjectName];
                range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new object[] { value });
                range.VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter;
                range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft;
                value = item.ObjectID;
                range = worksheet.Range[cellObjectId, cellObjectId];
                range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new object[] { value });
                range.VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter;
                range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft;
                value = item.Error;
                range = worksheet.Range[cellObjectErr, cellObjectErr];
                range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new object[] { value });
                range.VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter;
                range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft;
            }
        }
    }
}
