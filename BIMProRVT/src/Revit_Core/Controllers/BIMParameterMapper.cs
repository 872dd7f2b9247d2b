/*
 * Builds per-assembly and per-member custom column values from Revit parameters. It reads the
 * column mapper settings stored in the document's extensible storage, writes them to
 * ColumnMapperSettings.xml in the temp folder, and loads a SettingsXML over that folder. Drawing
 * column/parameter pairs are resolved against each assembly, and item pairs against each assembly
 * member that is not a FamilyInstance. A pair produces a value only when both sides are assigned,
 * the column name is in the supplied lookup and the element has a matching parameter with a value.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Application;
using ObroLix.HELPERS.Creation;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.Utilities;
using BradeLia.XMLSettings;
using PriraFen.Controllers_2_5;
using IxviDex.Entities;
using EvteRex.DataModels.ColumnMapper;
using Revit_Core.Application;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Revit_Core.Controllers
{
    public class BIMParameterMapper
    {
        private Document Doc { get; }

        public BIMParameterMapper(Document doc)
        {
            Doc = doc;
        }

        /// <summary>
        /// Returns the first parameter whose definition name, parameter group text and property
        /// source description all equal the BIM column parameter's. It returns null for a null
        /// element or when nothing matches. Because &amp;&amp; short-circuits, an
        /// ItemProperty_Parameter is built only for candidates whose name and group already match.
        /// </summary>
        private static Parameter GetParameter(Element element, BIMColumnParameter bimColumnParam)
        {
            return element?.Parameters
                .OfType<Parameter>()
                .FirstOrDefault(x =>
                    x.Definition.Name == bimColumnParam.BIMParamName
                    && x.Definition.ParameterGroup.ToString() == bimColumnParam.ParamGroup
                    && ItemProperty_Parameter.Create(element, x, true, null)?.PropertySource.GetDescription() ==
                    bimColumnParam.PropertySourceDescription);
        }


        /// <summary>
        /// Returns a list of custom columns values mapped from bim parameters
        /// </summary>
        /// <param name="assemblyInstances"></param>
        /// <returns></returns>
        public MappingSettings GetMapSettings(List<AssemblyInstance> assemblyInstances)
        {
            // When no settings are assigned, this newly constructed object is returned with
            // nothing added.
            var mappingSettings = new MappingSettings();

            SettingsXML<ColumnMapperSettings> settingsXML = GetXmlSettings();
            if (!settingsXML.XMLSettings.IsAssigned())
            {
                return mappingSettings;
            }

            var xml = settingsXML.XMLSettings;

            // The column and parameter lists are paired by position: column i is filled from
            // parameter i.
            var columns_drawings = xml.SelectedFabColumns_Drawings; //get columns
            var bimParameters_drawings = xml.SelectedBIMParameters_Drawings; //get associated bim parameters


            var columns_items = xml.SelectedFabColumns_Items; //get columns
            var bimParameters_items = xml.SelectedBIMParameters_Items; //get associated bim parameters

            // The column catalogue is fetched once and split into drawing and work-item lookups
            // that are reused for every assembly.
            var fabColumns = Column.GetMany();
            var fabColumns_drawings = CustomColumnMapper_FormData_Revit.GetFabDrawingColumns(fabColumns);
            var fabColumns_items = CustomColumnMapper_FormData_Revit.GetFabWorkItemColumns(fabColumns);
            foreach (AssemblyInstance assemblyInstance in assemblyInstances)
            {
                var flatListOfMemberElements = assemblyInstance
                    .GetMembers(Doc, false)
                    .Where(NotFamilyInstance); //includes only "fab level" members

                //get columns and parameter for drawings
                var newMapping = GetMapSettings(columns_drawings, bimParameters_drawings, assemblyInstance,
                    fabColumns_drawings);
                // Entries are appended, so two assemblies with the same name give two entries
                // under that name.
                mappingSettings.DrawingColumns.Add(new ColumnsCollection(assemblyInstance.Name, newMapping));

                foreach (var fabItem in flatListOfMemberElements)
                {
                    //get columns and parameter for work items
                    var workItemMapping =
                        GetMapSettings(columns_items, bimParameters_items, fabItem, fabColumns_items);
                    // Work-item rows are keyed by the member's ElementId text rather than by a
                    // name.
                    mappingSettings.WorkItemsColumns.Add(
                        new ColumnsCollection(fabItem.Id.ToString(), workItemMapping));
                }
            }

            return mappingSettings;
        }

        public static List<CustomColumnSetting> GetMapSettings(List<FabColumnParameter> fabColumns,
            List<BIMColumnParameter> bimParameters, Element element,
            Dictionary<string, FabColumnParameter> workItemFabColumns)
        {
            List<CustomColumnSetting> map = new();
            // The loop is bounded by the parameter count, so fabColumns must have at least as many
            // entries or the index throws ArgumentOutOfRangeException.
            for (int i = 0; i < bimParameters.Count; i++)
            {
                //get current items
                var fabColumn = fabColumns[i];
                var bimParam = bimParameters[i];

                if (!fabColumn.isAssigned() || !bimParam.isAssigned())
                {
                    continue;
                }

                // Columns whose name is missing from the lookup are skipped.
                if (!workItemFabColumns.TryGetValue(fabColumn.FabColumnName, out var workItemFabCol))
                {
                    continue;
                }

                var parameter = GetParameter(element, bimParam);
                // `== true` covers both a missing parameter and one without a value. AsValueString
                // stores the formatted display text, not the raw value.
                if (parameter?.HasValue == true)
                {
                    map.Add(new CustomColumnSetting(fabColumn.CustomColumnID, parameter.AsValueString()));
                }
            }

            return map;
        }

        private static string GetColumnMapperSettingsPath(string tempPath = null)
        {
            tempPath ??= Path.GetTempPath();
            return Path.Combine(tempPath, "ColumnMapperSettings.xml");
        }

        private static SettingsXML<ColumnMapperSettings> GetXmlSettings()
        {
            // only write out the settings if they have anything in them - some functionality may not support writing settings
            string settings =
                (string)BimProExtensibleStorageManager.Instance.GetValue(
                    BimProExtensibleStorageManager.Settings.CustomColumnMapperSettings, false);

            string tempPath = Path.GetTempPath();

            // The file is written only when storage holds text, so an empty value leaves whatever
            // is already at that path in place.
            if (!string.IsNullOrEmpty(settings))
            {
                File.WriteAllText(GetColumnMapperSettingsPath(tempPath), settings);
            }

            return new SettingsXML<ColumnMapperSettings>(tempPath, null, null, true);
        }

        /// <summary>
        /// This is used as the Where predicate that keeps assembly members that are not family
        /// instances.
        /// </summary>
        private bool NotFamilyInstance(Element element) => element is not FamilyInstance;
    }
}
