/*
 * Builds the lookup lists a column-mapping form offers for a Revit document: BIM parameters found
 * in the model on one side and custom database columns on the other. The constructor seeds each
 * dictionary with a "<None>" entry and then fills the BIM dictionaries, first from built-in
 * parameters on placed elements and then from project parameter bindings. The fab dictionaries
 * come from one shared fetch of columns, split by table target. The BIM dictionaries are split by
 * category: Assemblies feed the drawings list and every other general category feeds the items
 * list.
 */
using BradeLia.Net.Extensions.Primitives;
using EvteRex.DataModels.ColumnMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using PriraFen.Controllers_2_5;
using Autodesk.Revit.DB;
using BradeLia.Data;
using BradeLia.Revit.SharedParameters;
using BradeLia.Revit.ElementDistillation;
using ObroLix.HELPERS.Creation;

namespace Revit_Core.Application
{
    public class CustomColumnMapper_FormData_Revit : EvteRex.DataModels.ColumnMapper.ICustomColumnMapper_FormData
    {
        private const string WorkItemsTableTarget = "work_items";
        private const string DrawingsTableTarget = "drawings";

        #region Revit
        public Dictionary<string, BIMColumnParameter> BIMParameters_Items { get; set; }
        public Dictionary<string, BIMColumnParameter> BIMParameters_Drawings { get; set; }
        public Dictionary<string, FabColumnParameter> FabColumns_Items { get; set; }
        public Dictionary<string, FabColumnParameter> FabColumns_Drawings { get; set; }
        public Document Doc { get; set; }

        /// <summary>
        /// Order matters: both BIM dictionaries must exist, holding their "&lt;None&gt;" entry,
        /// before getBIMParameters writes into them.
        /// </summary>
        public CustomColumnMapper_FormData_Revit(Document doc)
        {
            Doc = doc;
            BIMParameters_Items = GetBIMColumnsWithNoneOption();
            BIMParameters_Drawings = GetBIMColumnsWithNoneOption();

            getBIMParameters();

            // Columns are fetched once and handed to both filters, so the column data is loaded a
            // single time rather than once per table.
            var columns = Column.GetMany();
            FabColumns_Items = GetFabWorkItemColumns(columns);
            FabColumns_Drawings = GetFabDrawingColumns(columns);
        }

        #region BIM
        /// <summary>
        /// Returns a fresh dictionary on each call, so the items and drawings lists never share an
        /// instance or its "&lt;None&gt;" entry.
        /// </summary>
        Dictionary<string, BIMColumnParameter> GetBIMColumnsWithNoneOption()
        {
            var dict = new Dictionary<string, BIMColumnParameter>();
            var bIMColumnParameter = new BIMColumnParameter(
                "<None>", new List<string> { "<None>" }, "<None>", "None");

            dict[bIMColumnParameter.Key] = bIMColumnParameter;

            return dict;
        }
        /// <summary>
        /// Project parameters are read second, so a project parameter whose key matches a built-in
        /// entry replaces it in both dictionaries.
        /// </summary>
        internal void getBIMParameters()
        {
            getBuiltInParameters();
            getProjectParameters();

            BIMParameters_Items.Distinct();
            BIMParameters_Drawings.Distinct();
        }

        PropertySource AssignPropertySource(Element element, Parameter param, bool isInstance) =>
            ObroLix.HELPERS.Creation.ItemProperty_Parameter.Create(element, param, isInstance).PropertySource;

        /// <summary>
        /// Decides which BIM dictionary a category feeds: only OST_Assemblies returns true and goes
        /// to the drawings list, and every other category goes to the items list.
        /// </summary>
        bool IsInstanceParameter(BuiltInCategory builtInCategory)
        {
            switch (builtInCategory)
            {
                case BuiltInCategory.OST_Assemblies:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Works in two passes: it first keeps each document category that is in the general
        /// category set and has at least one placed, non-type element. It then walks every
        /// parameter of every such element, keeping only built-in ones whose names are not mapped
        /// fab properties.
        /// </summary>
        private void getBuiltInParameters()
        {
            var fabParams = FabProPropertyMap.AllMappings.SelectMany(x => new[] { x.ParameterName_New, x.ParameterName_Old }).ToList();
            var gerenalCategories = CategoryHelpers.GetGeneralCategories();
            var categories = Doc.Settings.Categories;
            var filteredSETs = new Dictionary<Category, FilteredElementCollector>();
            foreach (Category revitCategory in categories)
            {
                var id = revitCategory.BuiltInCategory;

                if (gerenalCategories.TryGetValue(Enum.GetName(typeof(BuiltInCategory), id), out var genCategory))
                {
                    var fec = new FilteredElementCollector(Doc).WhereElementIsNotElementType().OfCategory(id);

                    // Categories without placed elements are skipped, so parameters only show up
                    // when the model actually uses them.
                    if (fec.Any())
                        filteredSETs[revitCategory] = fec;
                }
            }

            foreach (var revitCatSetPair in filteredSETs)
            {
                var revitCategory = revitCatSetPair.Key;

                foreach (var element in revitCatSetPair.Value)
                {
                    foreach (Parameter param in element.Parameters)
                    {
                        if ((param.Definition as InternalDefinition) is { BuiltInParameter: var builtInParameter } &&
                            builtInParameter != BuiltInParameter.INVALID)
                        {
                            string groupType = param.Definition.ParameterGroup.ToString();
                            string paramName = param.Definition.Name;
                            string catName = revitCategory.Name;
                            BuiltInCategory revitId;

                            if (!fabParams.Contains(paramName))
                            {
                                revitId = revitCategory.BuiltInCategory;
                                BIMColumnParameter paramObject;
                                if (!IsInstanceParameter(revitId))
                                {
                                    // The lookup key joins name and group with a dot; a parameter
                                    // "Mark" in group G is looked up as "Mark.G".
                                    BIMParameters_Items.TryGetValue(paramName + "." + groupType, out paramObject);
                                }
                                else
                                {
                                    BIMParameters_Drawings.TryGetValue(paramName + "." + groupType, out paramObject);
                                }

                                if (paramObject == null)
                                {
                                    // The property source is taken from the first element seen
                                    // with this parameter and is always treated as an instance
                                    // parameter; later elements only add category names.
                                    var property = AssignPropertySource(element, param, true);

                                    paramObject = new BIMColumnParameter(paramName, new List<string>(), groupType, property.GetDescription());
                                    if (!IsInstanceParameter(revitId))
                                    {
                                        BIMParameters_Items[paramObject.Key] = paramObject;
                                    }
                                    else
                                    {
                                        BIMParameters_Drawings[paramObject.Key] = paramObject;
                                    }
                                }

                                // The check keeps each category name listed once, however many
                                // elements of that category carry the parameter.
                                if (!paramObject.Categories.Contains(catName))
                                {
                                    paramObject.Categories.Add(catName);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Walks the document's parameter bindings and adds each one bound to at least one general
        /// category, unless its name is a mapped fab property. The same object is written to both
        /// BIM dictionaries.
        /// </summary>
        private void getProjectParameters()
        {
            var fabParams = FabProPropertyMap.AllMappings.SelectMany(x => new[] { x.ParameterName_New, x.ParameterName_Old }).ToList();
            DefinitionBindingMapIterator paramBindings = Doc.ParameterBindings.ForwardIterator();
            // Reset puts the iterator before its first entry, so the first MoveNext lands on the
            // first binding.
            paramBindings.Reset();
            var gerenalCategories = CategoryHelpers.GetGeneralCategories();

            Autodesk.Revit.ApplicationServices.Application revitApp = Doc.Application;
            // Points the application at the add-in's shared parameter file; this changes the
            // session-wide setting, not just this document, so the previous file is put back
            // once the bindings have been read.
            string previousSharedParamFile = revitApp.SharedParametersFilename;
            revitApp.SharedParametersFilename = BradeLia_SharedParamManager.BradeLiaSharedParam_FileLocation;
            DefinitionFile fabPro_parameterDefinitions = revitApp.OpenSharedParameterFile();

            while (paramBindings.MoveNext())
            {
                Definition parameterDefinition = paramBindings.Key;

                var binding = paramBindings.Current as ElementBinding;
                string paramName = parameterDefinition.Name;
                string groupType = parameterDefinition.ParameterGroup.ToString();

                // Should be shared parameters, so replace standard definitions with actual schema definitions for property fullname
                Definition schemaDef = fabPro_parameterDefinitions?
                    .Groups.SelectMany(group => group.Definitions)
                    .FirstOrDefault(def => def.Name == paramName);

                if (schemaDef != null)
                {
                    parameterDefinition = schemaDef;
                }

                var categoryNames = binding.Categories.Cast<Category>().Select(c => c.Name).ToList();
                List<BuiltInCategory> builtInCategoryTypes = new List<BuiltInCategory>();
                builtInCategoryTypes = binding.Categories.Cast<Category>().Select(x => x.BuiltInCategory).ToList();

                if (!fabParams.Contains(paramName) && builtInCategoryTypes.Intersect(gerenalCategories.Values).Any())
                {
                    // None stays the source when the definition is neither internal nor external.
                    var source = BradeLia.Data.PropertySource.None;
                    // get Parameter property source
                    if (parameterDefinition is InternalDefinition intDef)
                    {
                        source = ObroLix.HELPERS.Creation.ItemProperty_Parameter.GetPropertySource(Guid.Empty, intDef.BuiltInParameter, null);
                    }
                    else if (parameterDefinition is ExternalDefinition extDef)
                    {
                        source = ObroLix.HELPERS.Creation.ItemProperty_Parameter.GetPropertySource(extDef.GUID, BuiltInParameter.INVALID, null);
                    }

                    var paramObj = new BIMColumnParameter(paramName, categoryNames, groupType, source.GetDescription());
                    // The chained assignment stores the same instance in both dictionaries, so a
                    // later change to its categories shows in both lists.
                    BIMParameters_Items[paramObj.Key] = BIMParameters_Drawings[paramObj.Key] = paramObj;
                }
            }
            revitApp.SharedParametersFilename = previousSharedParamFile;
        }
        #endregion

        #region Fab
        public static Dictionary<string, FabColumnParameter> GetFabDrawingColumns(List<Column> columns = null) =>
            GetFabColumns(DrawingsTableTarget, columns);
        public static Dictionary<string, FabColumnParameter> GetFabWorkItemColumns(List<Column> columns = null) =>
            GetFabColumns(WorkItemsTableTarget, columns);

        /// <summary>
        /// Keeps only columns for the given table whose IsCustom is 1 and keys them by display
        /// name, so a later column with the same display name overwrites an earlier one.
        /// </summary>
        private static Dictionary<string, FabColumnParameter> GetFabColumns(string table_taget, List<Column> columns = null)
        {
            // Callers that pass no list trigger their own fetch here.
            columns = columns ?? Column.GetMany();
            List<Column> custCols = columns.Where(x => x.TableTarget == table_taget && x?.IsCustom == 1).ToList();

            var fabParameters = GetFabColumnsWithNoneOption();
            foreach (var column in custCols)
            {
                var fabParam = new FabColumnParameter(column.DisplayName, column.Id, column.TableTarget);
                fabParameters[fabParam.FabColumnName] = fabParam;
            }

            return fabParameters;
        }

        private static Dictionary<string, FabColumnParameter> GetFabColumnsWithNoneOption()
        {
            var dict = new Dictionary<string, FabColumnParameter>();
            // The placeholder column has id 0 and no table target, so it can be told apart from a
            // real column.
            var fabColumn = new FabColumnParameter("<None>", 0, string.Empty);
            dict[fabColumn.FabColumnName] = fabColumn;

            return dict;
        }
        #endregion
        #endregion
    }
}
