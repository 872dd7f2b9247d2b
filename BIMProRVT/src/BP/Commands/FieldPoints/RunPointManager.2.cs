/*
 * Opens the Point Manager dialog, after first checking whether field points in a Revit
 * 2023-or-newer model still carry only the older point parameters. validate runs the base checks,
 * inspects one field-point instance and may offer to run the ParameterTransitioner, but never
 * blocks the command itself. RunMethod loads PointManagerSettings from the settings folder, builds
 * the view models and the modal view around them, and writes the settings back to XML once the
 * dialog closes.
 */
using Autodesk.Revit.Attributes;
using System;
using BradeLia.UI.Extensions;
using BradeLia.Revit.Ribbon;
using BradeLia.XMLSettings;
using ObroLix.FieldPoints.PointManager.UI;
using System.Diagnostics;
using FieldPoints.PointManager.Revit;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Revit.PropertyData;
using Autodesk.Revit.UI.Selection;
using Parameter = Autodesk.Revit.DB.Parameter;
using BradeLia.ParameterTransition.Revit;
using System.Windows;
using BradeLia.Revit.Extensions;

namespace BP.Commands.FieldPoints
{
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunPointManager : ObroLix.HELPERS.IBIMProCommand
    {
        internal static string ToolTipDes = "Efficiently manage Field Points with BRADELIA BIM's Point Manager. Effortlessly place, name, and adjust points, control parameters, and export to CSV. Seamlessly works with BRADELIA BIM Hangers and nested points, featuring automatic MEP system abbreviation & Layer population.";
        internal override bool RequireNetwork { get { return false; } }
        internal override bool RequireJob { get { return false; } }
        internal override bool RequirePackage { get { return false; } }

        internal override BradeLiaButton Button
        {
            get
            {
                return new BradeLiaButton
                {
                    ButtonName = "Point\nManager",
                    ButtonID = Name,
                    GroupName = "New Field Points",
                    Order = 1,
                    // Icons light
                    SmallIcon = BradeLia.UI.Extensions.EmbeddedResource.PointManager_16.IntPtr,
                    LargeIcon = BradeLia.UI.Extensions.EmbeddedResource.PointManager_32.IntPtr,
                    // Icons dark
                    LargeDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.PointManager_32_Dark.IntPtr,
                    SmallDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.PointManager_16_Dark.IntPtr,
                    ToolTip = ToolTipDes,
                    VisibilityPredicate = () => BradeLia.Revit.Ribbon.RibbonBuilder.VisibilityDefault()
                };
            }
        }

        /// <summary>
        /// Shared-parameter GUIDs looked up on a field point to detect the older point id and point
        /// type parameters, checked alongside the PropDefs.BIMPro GUIDs for the current ones.
        /// </summary>
        private readonly Guid OldPointIdPropGuid = new Guid("aaf2a06f-863a-4193-b817-2e2aaf5ab98e");
        private readonly Guid OldPointTypePropGuid = new Guid("92466569-ea54-4d2c-a2e2-4e1268ab638d");

        private protected override bool validate()
        {
            if (!base.validate())
                return false;
            // ModelYear must parse as an integer of at least 2023: "2024" enters the check, while
            // "2022" or a non-numeric value skips straight to returning true.
            if (int.TryParse(ModelYear, out int year) && year >= 2023)
            {
                // Only the first matching generic-model family instance is examined, so the prompt
                // depends on that one sample; with no match fPoint is null and no prompt appears.
                FamilyInstance fPoint = new FilteredElementCollector(Doc)
                .OfCategory(BuiltInCategory.OST_GenericModel)
                .OfClass(typeof(FamilyInstance))
                .Cast<FamilyInstance>()
                .Where(p => isFieldPoint(p)).FirstOrDefault();

                // The prompt fires only when both old parameters exist and neither new one does,
                // so a point that already carries either new parameter counts as updated.
                if (fPoint != null && fPoint.get_Parameter(OldPointIdPropGuid) != null && fPoint.get_Parameter(OldPointTypePropGuid) != null && fPoint.get_Parameter(PropDefs.BIMPro.m_point_id.Guid) == null && fPoint.get_Parameter(PropDefs.BIMPro.m_point_type.Guid) == null)
                {
                    if (MessageBox.Show("This model was created in Revit 2022 or older. Some data may be missed. Do you want to update this project?", "Update data", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        // RunParameterTransitioner is called with true; answering No leaves the
                        // model unchanged and validation still passes.
                        ParameterTransitioner transitioner = new ParameterTransitioner(this);
                        transitioner.RunParameterTransitioner(true);
                    }
                        
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Requires a symbol, a category whose integer id equals OST_GenericModel, and the exact
        /// family name shown; each null check comes before the member read it guards.
        /// </summary>
        private bool isFieldPoint(FamilyInstance fieldPointInstance)
        {
            return fieldPointInstance.Symbol != null
                && fieldPointInstance.Category != null
                && fieldPointInstance.Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_GenericModel
                && fieldPointInstance.Symbol.FamilyName == "FabPro_FieldPoint";
        }



        private protected override Autodesk.Revit.UI.Result RunMethod()
        {
            // The stopwatch starts before the settings and view models are built and is handed to
            // the view together with the view model.
            Stopwatch watch = Stopwatch.StartNew();
            var settings = new SettingsXML<global::FieldPoints.PointManager.PointManagerSettings>(SettingsFolderPath);
            var customColumnsViewModel = new PointManagerCustomColumnsViewModel_Revit(ActiveUIDoc);
            var viewModel = new PointManagerViewModel_Revit(this, settings.XMLSettings, customColumnsViewModel);

            var view = new PointManagerView(viewModel, watch);
            // ShowDialog blocks until the window closes, so the save below runs only afterward.
            view.ShowDialog();

            settings.SerializeToXML();

            // Succeeded is returned whatever the dialog's outcome.
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
