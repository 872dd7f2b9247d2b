using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Revit.Utilities;
using BradeLia.Net.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;

namespace BradeLia.Revit.SharedParameters
{
    /// <summary>
    /// Wraps one opened definitions file and caches the shared parameter elements found per
    /// document, so duplicate checks don't collect elements again on every load.
    /// </summary>
    internal class SharedParameterLoader
    {
        /// <summary>
        /// The file that contains all shared parameters used in all BradeLia products. 
        /// Only one file should be loaded at a time.
        /// </summary>
        internal DefinitionFile SharedParameterFile { get; }

        private Autodesk.Revit.ApplicationServices.Application App { get; set; }

        private Dictionary<Document, List<SharedParameterElement>> ParametersByDocument { get; }

        private string FilePath { get; }

        internal bool LoadFailed { get; }

        /// <summary>
        /// Sets up a new SharedParameterLoader with the BradeLia Shared Param file loaded into the App.
        /// </summary>
        /// <param name="app"></param>
        /// <param name="sharedParameterFilePath">The path of the shared parameter file to open.</param>
        internal SharedParameterLoader(Autodesk.Revit.ApplicationServices.Application app, string sharedParameterFilePath)
        {
            // A null app or a missing file leaves every property unset except LoadFailed, so every
            // public entry point checks LoadFailed before touching App or the file.
            if (app == null || !File.Exists(sharedParameterFilePath))
            {
                LoadFailed = true;
                return;
            }

            // The app's own definitions file path is restored right after opening ours, so the
            // swap leaves nothing changed for the user or other add-ins.
            App = app;

            //Make a copy of the current Shared parameter filename. This way we don't damage anything that could
            //be already loaded in the app.
            string currentSharedParamFile = App.SharedParametersFilename;

            FilePath = sharedParameterFilePath;

            //Change the app shared parameter file to the shared param file.
            App.SharedParametersFilename = FilePath;

            //Open the shared parameter file for use.
            SharedParameterFile = app.OpenSharedParameterFile();

            //Change the shared param file back to what it was before we messed with it.
            App.SharedParametersFilename = currentSharedParamFile;

            // OpenSharedParameterFile returns null when the file can't be read as a definitions
            // file, which is treated the same as a missing file.
            LoadFailed = SharedParameterFile == null;

            ParametersByDocument = new Dictionary<Document, List<SharedParameterElement>>();
        }

        /// <summary>
        /// Gets a Definition Group defined in the loaded Shared Parameter File.
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        internal DefinitionGroup GetGroup(string groupName)
        {
            // Null-conditional access returns null, rather than throwing, when the file failed to
            // load or the group name is absent.
            return SharedParameterFile?.Groups?[groupName];
        }

        /// <summary>
        /// Gets a Definition from a given Group defined in the loaded Shared Parameter File.
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        internal Definition GetDefinition(string groupName, string paramName)
        {
            return GetGroup(groupName)?.Definitions?[paramName];
        }

        /// <summary>
        /// Loads a Shared Parameter into the Revit parameter group given by its definition.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="sharedParameter"></param>
        /// <param name="categoriesToBindTo">The categories the parameter is bound to, as an instance or type binding depending on the definition.</param>
        /// <param name="toClearDuplicate">Removes existing shared parameters with the same name that would conflict with this one.</param>
        /// <returns>The result of the load, with a message if it failed.</returns>
        internal SharedParameterLoadResult LoadParameter(Document doc, ISharedParameterDefinition sharedParameter, 
            IEnumerable<BuiltInCategory> categoriesToBindTo, bool toClearDuplicate)
        {
            // Returning a string here converts implicitly into a failed SharedParameterLoadResult
            // carrying that message.
            if (LoadFailed)
            {
                return "Shared parameter file failed to load.";
            }

            // Built before the group lookup and outside the transaction; creating a category set
            // and binding doesn't modify the document.
            ElementBinding categoryInstanceBinding = getCategoryElementBinding(doc, sharedParameter, categoriesToBindTo);

            DefinitionGroup group = GetGroup(sharedParameter.ParameterGroup);

            if (group is null)
            {
                return $"Could not find parameter group \"{sharedParameter.ParameterGroup}\".";
            }

            SharedParameterLoadResult paramInsertResult = null;
            // paramInsertResult stays null if the delegate never assigns it, and the fallback
            // message below covers that case.
            TransactionUtils.WrapInTransaction(doc, () =>
            {
                paramInsertResult = insertParameterDefinition(doc, sharedParameter, group, categoryInstanceBinding, toClearDuplicate);
            }, "Adding BradeLia Parameters");

            return paramInsertResult ?? $"Failed to insert parameter \"{sharedParameter.ParameterName}\".";
        }

        /// <summary>
        /// Must be called whenever parameters are added or deleted outside this loader; otherwise
        /// duplicate checks use a stale element list for that document.
        /// </summary>
        internal void ClearCache()
        {
            ParametersByDocument?.Clear();
        }

        private ElementBinding getCategoryElementBinding(Document doc, ISharedParameterDefinition paramDefinition, 
            IEnumerable<BuiltInCategory> categoriesToBindTo)
        {
            CategorySet bindToCategories = App.Create.NewCategorySet();

            foreach (BuiltInCategory category in categoriesToBindTo)
            {
                // Each category is looked up in the document's own category table; the set only
                // accepts Category objects, not BuiltInCategory values.
                bindToCategories.Insert(doc.Settings.Categories.get_Item(category));
            }

            return paramDefinition.IsInstance ? App.Create.NewInstanceBinding(bindToCategories) 
                : App.Create.NewTypeBinding(bindToCategories);
        }

        private SharedParameterLoadResult insertParameterDefinition(Document doc, ISharedParameterDefinition paramDef, DefinitionGroup group,
            ElementBinding binding, bool toClearDuplicate)
        {
            BindingMap bindingMap = doc.ParameterBindings;

            // Matches by exact, case-sensitive name within the group; the first match wins if
            // names repeat.
            Definition definition = group.Definitions.Cast<Definition>().FirstOrDefault(x => x.Name == paramDef.ParameterName);

            if (definition is null)
            {
                return $"Could not find parameter \"{paramDef.ParameterName}\" in group \"{group.Name}\".";
            }

            // Only external definitions carry a GUID to compare against what the document already
            // holds.
            if (toClearDuplicate && definition is ExternalDefinition exDef)
            {
				var allParameters = GetSharedParametersByDocument(doc);
				var duplicateParameters = allParameters.Where(p => p.Name.Equals(exDef.Name)).ToList();

				// With several same-named elements, all of them are deleted, including any whose
				// GUID matches, and the definition is then bound fresh.
				if (duplicateParameters.Count > 1)
				{
					// The cached list is kept in step with the deletions so later calls don't see
					// deleted elements.
					duplicateParameters.ForEach(x => allParameters.Remove(x));
					doc.Delete(duplicateParameters.Select(p => p.Id).ToList());
				}
				else
				{
					SharedParameterElement paramElem = duplicateParameters.FirstOrDefault();

					// A single existing element is kept when its GUID matches; it is only removed
					// when it is a different parameter with the same name.
					if (paramElem != null && paramElem.GuidValue != exDef.GUID)
					{
						allParameters.Remove(paramElem);
						doc.Delete(paramElem.Id);
					}
				}
            }

            // Insert returns false when the definition is already bound; ReInsert then replaces
            // the existing binding, for example with new categories.
            bool insertSuccessful = bindingMap.Insert(definition, binding, paramDef.RevitParameterGroup);

            if (!insertSuccessful)
            {
                insertSuccessful = bindingMap.ReInsert(definition, binding, paramDef.RevitParameterGroup);
            }

            if (!insertSuccessful)
            {
                return $"Failed to insert parameter \"{definition.Name}\" in group \"{group.Name}\".";
            }

            return SharedParameterLoadResult.Succeeded;
        }

        /// <summary>
        /// Fills the cache on first request per document; later calls return the same list
        /// instance, which callers mutate directly.
        /// </summary>
        private List<SharedParameterElement> GetSharedParametersByDocument(Document document)
        {
            if (!ParametersByDocument.ContainsKey(document))
            {
                //Pull all shared parameter elements from document
                FilteredElementCollector filteredElementCollector = new FilteredElementCollector(document);

                List<SharedParameterElement> parameterList = filteredElementCollector.OfClass(typeof(SharedParameterElement))
                    .Cast<SharedParameterElement>().ToList();

                //Add collected shared parameters to cache dictionay
                ParametersByDocument.Add(document, parameterList);
            }

            return ParametersByDocument[document];
        }


        /// <summary>
        /// Loads all parameters of a shared parameter group into the document as instance parameters of the given category.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="group"></param>
        /// <param name="categoryToLoadParamsTo">The category the parameters are bound to.</param>
        internal void LoadGroupIntoDocument(Document doc, DefinitionGroup group, BuiltInCategory categoryToLoadParamsTo)
        {
            LoadGroupIntoDocument(doc, group, new List<BuiltInCategory>() { categoryToLoadParamsTo });
        }

        /// <summary>
        /// Binds every definition in the group as an instance parameter, whatever its intended
        /// kind.
        /// </summary>
        internal void LoadGroupIntoDocument(Document doc, DefinitionGroup group, IEnumerable<BuiltInCategory> categoriesToLoadParamsTo)
        {
            if (LoadFailed)
            {
                return;
            }

            CategorySet categorySet = App.Create.NewCategorySet();

            //this gets all categories to bind the parameter group to
            foreach (BuiltInCategory category in categoriesToLoadParamsTo)
            {
                categorySet.Insert(doc.Settings.Categories.get_Item(category));
            }

            //this gets the binding instance that will go into the bindingmap (revit object)
            InstanceBinding binding = App.Create.NewInstanceBinding(categorySet);

            TransactionUtils.WrapInTransaction(doc, () =>
            {
                insertParameterDefinitions(doc, group, binding);
            }, "Adding Hanger Params to Fab Hangers");
        }

        /// <summary>
        /// Names that fail both Insert and ReInsert are collected, but nothing is reported back to
        /// the caller.
        /// </summary>
        private void insertParameterDefinitions(Document doc, DefinitionGroup group, InstanceBinding binding)
        {
            List<string> failedToInsert = new List<string>();
            BindingMap bindingMap = doc.ParameterBindings;

            foreach (Definition definition in group.Definitions)
            {
                //Insert parameter definition
                bool insertSuccessful = bindingMap.Insert(definition, binding);

                if (!insertSuccessful)
                {
                    insertSuccessful = bindingMap.ReInsert(definition, binding);
                }

                if (!insertSuccessful)
                {
                    failedToInsert.Add(definition.Name);
                }
            }
        }

        internal void LoadGroupIntoDocument(Document doc, BuiltInCategory categoryToLoadParamsTo,
            List<(BradeLiaBIMParamGroup group, string parameter)> parametersToAdd)
        {
            LoadGroupIntoDocument(doc, new List<BuiltInCategory>() { categoryToLoadParamsTo }, parametersToAdd);
        }

        internal void LoadGroupIntoDocument(Document doc, IEnumerable<BuiltInCategory> categoriesToLoadParamsTo,
            List<(BradeLiaBIMParamGroup group, string parameter)> parametersToAdd)
        {
            if (LoadFailed)
            {
                return;
            }

            CategorySet categorySet = App.Create.NewCategorySet();

            //this gets all categories to bind the parameter group to
            foreach (BuiltInCategory category in categoriesToLoadParamsTo)
            {
                categorySet.Insert(doc.Settings.Categories.get_Item(category));
            }

            //this gets the binding instance that will go into the bindingmap (revit object)
            InstanceBinding binding = App.Create.NewInstanceBinding(categorySet);

            TransactionUtils.WrapInTransaction(doc, () =>
            {
                insertParameterDefinitions(doc, binding, parametersToAdd);
            }, "Adding Hanger Params to Fab Hangers");
        }

        private void insertParameterDefinitions(Document doc, InstanceBinding binding,
           List<(BradeLiaBIMParamGroup group, string parameter)> parametersToAdd)
        {
            List<string> failedToInsert = new List<string>();
            BindingMap bindingMap = doc.ParameterBindings;

            List<Definition> definitions = getDefinitions(parametersToAdd);

            foreach (Definition definition in definitions)
            {
                //Insert parameter definition
                bool insertSuccessful = bindingMap.Insert(definition, binding);

                if (!insertSuccessful)
                {
                    insertSuccessful = bindingMap.ReInsert(definition, binding);
                }

                if (!insertSuccessful)
                {
                    failedToInsert.Add(definition.Name);
                }
            }
        }
        /// <summary>
        /// Entries whose group or parameter can't be found are skipped, so the result may be
        /// shorter than the input, or empty.
        /// </summary>
        private List<Definition> getDefinitions(List<(BradeLiaBIMParamGroup group, string parameter)> parametersToAdd)
        {
            List<Definition> foundDefinitions = new List<Definition>();
            List<string> notFoundParameters = new List<string>();

            foreach ((BradeLiaBIMParamGroup group, string parameter) in parametersToAdd)
            {
                // The enum's description text is the group name as written in the definitions
                // file.
                Definition definition = GetGroup(group.GetDescription())?.Definitions?[parameter];

                if (definition is null)
                {
                    notFoundParameters.Add(parameter);
                    continue;
                }

                foundDefinitions.Add(definition);
            }

            return foundDefinitions;
        }
    }
}
