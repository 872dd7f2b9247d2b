/*
 * Opens the Point Manager dialog for field points, after a validation pass that can migrate old
 * point parameters. validate runs the base checks first. For models whose ModelYear parses to 2023
 * or later, it finds the first generic-model family instance that isFieldPoint accepts. If that
 * instance carries both old parameter GUIDs but neither new one, the user is offered a
 * ParameterTransitioner run. RunMethod then loads the XML settings, builds the view model and
 * custom-columns view model, shows the dialog modally and writes the settings back once it closes.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using ObroLix.FieldPoints.PointManager.UI;
using ObroLix.HELPERS;
using FieldPoints.PointManager;
using FieldPoints.PointManager.Revit;
using BradeLia.ParameterTransition.Revit;
using BradeLia.Revit.Ribbon;
using BradeLia.Revit.Extensions;
using BradeLia.XMLSettings;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using BradeLia.UI.Extensions;
using Autodesk.Revit.UI;

namespace BP.Commands.FieldPoints
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunPointManager : IBIMProCommand
    {
        internal static string ToolTipDes = "Efficiently manage Field Points with BRADELIA BIM's Point Manager. Effortlessly place, name, and adjust points, control parameters, and export to CSV. Seamlessly works with BRADELIA BIM Hangers and nested points, featuring automatic MEP system abbreviation & Layer population.";

        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;

        internal override BradeLiaButton Button => new BradeLiaButton
        {
            ButtonName = "Point\nManager",
            ButtonID = Name,

            GroupName = "Field Points",

            Order = 1,

            SmallIcon = EmbeddedResource.PointManager_16.IntPtr,
            LargeIcon = EmbeddedResource.PointManager_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.PointManager_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.PointManager_16_Dark.IntPtr,

            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault()
        };

        private protected override bool validate()
        {
            // When the base checks fail, the parameter check and prompt are skipped and the
            // command stops here.
            if (!base.validate())
                return false;

            // Check - if model yer is 2023 (or greater) and element has old pins add new pins
            if (int.TryParse(ModelYear, out int modelYear) && modelYear >= 2023)
            {
                // Only the first matching field point is sampled, so one instance decides for the
                // whole model. With no field points, instance is null and no prompt appears. If
                // ModelYear does not parse as an integer, this whole block is skipped.
                FamilyInstance instance = new FilteredElementCollector(Doc)
                .OfCategory(BuiltInCategory.OST_GenericModel)
                .OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(p => isFieldPoint(p)).FirstOrDefault();

                // The prompt appears only when both old shared parameters exist and both new ones
                // are missing. An instance that already has either new parameter, or lacks either
                // old one, skips it.
                if (instance is not null && instance.get_Parameter(OldPointIdPropGuid) is not null &&
                    instance.get_Parameter(OldPointTypePropGuid) is not null &&
                    instance.get_Parameter(BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_point_id.Guid) is null &&
                    instance.get_Parameter(BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_point_type.Guid) is null)
                {
                    var answer = MessageBox.Show("This model was created in Revit 2022 or older. Some data may be missed. Do you want to update this project?",
                        "Update data", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (answer == MessageBoxResult.Yes)
                    {
                        ParameterTransitioner pT = new(this);
                        // The transition runs inside validate, before RunMethod builds the Point
                        // Manager views.
                        pT.RunParameterTransitioner(true);
                    }

                    // Validation passes whether the user answers Yes or No, so declining the
                    // update does not block the command.
                    return true;
                }
            }

            return true;
        }

        // This method is invoked by the base class and should contain all our main logic
        private protected override Result RunMethod()
        {
            // The stopwatch starts before the settings and view models are built and is handed to
            // the view, so any time it measures includes that setup.
            var stopWatch = Stopwatch.StartNew();

            // Needed for extension
            SettingsXML<PointManagerSettings> pointManagerSettings = new(SettingsFolderPath, null, null, isForBradeLia: true);
            // Needed for extension
            PointManagerCustomColumnsViewModel_Revit pointManagerCustomColumnsViewModel = new(this.ActiveUIDoc);

            // The same XMLSettings object loaded above is given to the view model, so edits made
            // in the dialog land in the object serialized afterwards.
            PointManagerView view = new(new PointManagerViewModel_Revit(this, pointManagerSettings.XMLSettings, pointManagerCustomColumnsViewModel), stopWatch);
            view.ShowDialog();
            // Serialization happens only after ShowDialog returns, so settings are written once,
            // when the modal dialog closes.
            pointManagerSettings.SerializeToXML();

            return Result.Succeeded;
        }

        /// <summary>
        /// Used by validate to pick out field points among generic-model family instances.
        /// </summary>
        private bool isFieldPoint(FamilyInstance fieldPointInstance)
        {
            // All four tests must pass: a non-null symbol, a non-null category, a category id
            // equal to the fixed integer shown, and this exact family name. The null checks come
            // first so the short-circuit prevents the Category.Id and FamilyName reads on null
            // objects.
            return fieldPointInstance.Symbol is not null
                && fieldPointInstance.Category is not null
                && fieldPointInstance.Category.Id.GetValue_Integer() == -2000151
                && fieldPointInstance.Symbol.FamilyName == "RalriNo_FieldPoint";
        }

        /// <summary>
        /// These two GUIDs identify the older point-id and point-type shared parameters. validate
        /// compares them against the m_point_id and m_point_type definitions.
        /// </summary>
        private readonly Guid OldPointIdPropGuid = new("aaf2a06f-863a-4193-b817-2e2aaf5ab98e");
        private readonly Guid OldPointTypePropGuid = new("92466569-ea54-4d2c-a2e2-4e1268ab638d");
    }
}
