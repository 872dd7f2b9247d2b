/*
 * Copies data from source fields into target parameters on a set of elements, using mapping rules
 * loaded from XML settings. Elements come from the active UI document, and one ElementDataPool
 * holds their parameters, fabrication custom data and hanger calculated properties. Search data is
 * built over the same element ids. Before the rules are used, built-in parameter keys stored as
 * enum names are rewritten to their integer form. The selected rules are then applied one at a
 * time by a DataMapDirector against the shared pool, and an empty element set, a canceled data
 * model or an empty rule selection ends the command early.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.DrawingAndProductivity;
using ObroLix.DrawingAndProductivity.DataModel;
using ObroLix.DrawingAndProductivity.UI;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using BradeLia.Data;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using BradeLia.XMLSettings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BP.Commands.DataTools
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunDataMapper : IBIMProCommand
    {
        internal static string ToolTipDes = "Transfer Data from source field(s) to target parameter(s).";

        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;
        internal override bool HasUI => false;
        internal override BradeLiaButton Button => new BradeLiaSplitButton
        {
            ButtonName = "Data Mapper",
            GroupName = "Data Tools",
            SplitName = "Data\nMapper",
            Order = 2.2,
            SmallIcon = EmbeddedResource.MapSettings_16.IntPtr,
            LargeIcon = EmbeddedResource.MapSettings_32.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault()
        };

        private List<BuiltInParameter>? _builtInParams;

        private protected override Result RunMethod()
        {
            return runDataMapper();
        }

        private Result runDataMapper()
        {
            var elements = Selections.GetSelectedOrActiveViewElements(ActiveUIDoc, true, true);
            // An empty element set returns Succeeded rather than Cancelled, so nothing further is
            // built.
            if (elements.Count == 0) { return Result.Succeeded; }

            var pool = new ElementDataPool(Doc, ElementDataPool.Include.FabCustomData | ElementDataPool.Include.HangerCalculatedProperties | ElementDataPool.Include.Parameters, elements);
            var modelSearchData = new SelectAllLike_Revit.ModelSearchData(Doc, elements.Select(x => x.Id));
            var revitModelData = new SelectAllLike_Revit.SelectAllLike_FormData_Revit(modelSearchData);

            var dataMapperSettings = new SettingsXML<DataMapperSettings>(SettingsFolderPath);
            // This runs before the data model and director are created, so both receive rules
            // whose built-in parameter keys are already numeric.
            fix_RevitBuiltInParameters(dataMapperSettings);
            var selectAllLikeSettings = new SettingsXML<SelectAllLike.Model.SelectAllLikeSettings>(SettingsFolderPath);

            var revitData = new DataMapperDataModel_Revit(pool, revitModelData, dataMapperSettings, selectAllLikeSettings);
            // Cancellation inside the data model is reported to Revit as Cancelled.
            if (revitData.WasCanceled) { return Result.Cancelled; }

            // HasUI is false in this class, so this branch is skipped and the rules already
            // selected in the data model are applied directly.
            if (HasUI)
            {
                var dlg = launchDialog(revitData);
                if (!dlg.Run) { return Result.Succeeded; }
            }

            // If no rules are selected, the command still returns Succeeded.
            var selection = revitData.SelectedRules.ToList();
            if (selection.Count == 0) { return Result.Succeeded; }

            var datamapper = new DataMapDirector(Doc, selectAllLikeSettings, dataMapperSettings.XMLSettings);

            foreach (var mapRule in selection)
            {
                datamapper.ProcessMap(mapRule, pool);
            }

            return Result.Succeeded;
        }

        private void fix_RevitBuiltInParameters(SettingsXML<DataMapperSettings> dataMapperSettings)
        {
            // Null settings, XML content or a null rule list yield an empty list, so nothing is
            // rewritten.
            var allProperties = dataMapperSettings?.XMLSettings?.DataMapperRules?.SelectMany(x => getRevitBuiltInParams(x))
                ?? new List<ObroLix.HELPERS.Views.PropertyView>();
            foreach (var property in allProperties) { fixPropertyView(property); }
        }

        private List<ObroLix.HELPERS.Views.PropertyView> getRevitBuiltInParams(DataMapperRule rule)
        {
            // Text entries are skipped because their Property is not a parameter reference; the
            // rule's target is checked separately below.
            var sourceProperties = rule.SourceItems.Where(x => !x.IsTextEntry && isRevitBuiltInParameter(x.Property)).Select(x => x.Property)?.ToList()
                ?? new List<ObroLix.HELPERS.Views.PropertyView>();
            if (isRevitBuiltInParameter(rule.Target)) { sourceProperties.Add(rule.Target); }
            return sourceProperties;
        }

        private bool isRevitBuiltInParameter(ObroLix.HELPERS.Views.PropertyView prop)
        {
            return prop?.PropertySource == PropertySource.RevitBuiltInParameter;
        }

        private void fixPropertyView(ObroLix.HELPERS.Views.PropertyView property)
        {
            // Keys that already parse as integers are left alone, so running this step twice
            // changes nothing.
            if (Int32.TryParse(property.Key, out _)) { return; }
            // The key is matched against enum member names. For example, a key equal to a member's
            // name becomes that member's integer value written as text.
            var builtInParam = builtInParams.FirstOrDefault(x => x.ToString() == property.Key);
            // A match equal to the enum's default value is treated as no match, and the key stays
            // as it is.
            if (builtInParam == default) { return; }
            property.Key = $"{(int)builtInParam}";
        }

        private List<BuiltInParameter> builtInParams => _builtInParams ?? EnumExtensions.GetEnumValues<BuiltInParameter>().ToList();

        private DataMapperSettingsDlg launchDialog(DataMapperDataModel_Revit revitData)
        {
            var dlg = new DataMapperSettingsDlg(revitData);
            dlg.ShowDialog();

            // Edited settings are written back only when the dialog reports Save; otherwise the
            // changes stay in memory for this run.
            if (dlg.Save) { revitData.UpdateSettingsAndSerialize(); }

            return dlg;
        }
    }
}
