/*
 * Builds, shows and saves the hanger placement rule dialogs for a Revit document, and lets the
 * user pick rules before hangers are placed. The static half turns the host and linked documents'
 * fabrication settings and the stored rules into a rules view model, wires its import and export
 * events, and saves on Apply or Close only after duplicate-name, rule-count and empty-name checks
 * pass. The instance half builds the place-hangers window and one rule parser per selected group.
 * It re-parses the allowable rules whenever the run mode, the hanger type or the saved rules
 * change, and returns one result per group when the user applies.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Rules;
using static DirectShapeControl.Static.Constants;
using DirectShapeControl.UI.ViewModel.Rules;
using DirectShapeControl.UI.Views.Rules;
using DirectShapeControl.Utils.Model;
using ObroLix.Rules.Import.UI;
using ObroLix.Rules.Prompt.UI;
using ObroLix.Rules.UI;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Net.Utilities;
using BradeLia.Revit.FabricationServices;
using EvteRex.DataModels.Rules.Import;
using EvteRex.DataModels.Rules.Prompt;
using CydeVio.Utils;
using Rules;
using Rules.Model;

namespace DirectShapeControl.Utils
{
    internal class HangerPlacementRuleWindowUtils
    {
        /// <summary>
        /// Collects fabrication settings from the host document and every linked document into one
        /// FabSettings, then wraps it with the rules stored in the host document to form the view
        /// model shown by the rules window.
        /// </summary>
        internal static PlacementRulesCollection_ViewModel GetPlacementRulesCollection(Document document)
        {
            // The host document is always first, followed by each linked document that the
            // collector returns.
            List<Document> documentsWithFabrication = new List<Document> { document };

            FabSettings fabSettings = GetFabSettingsByDocument(document);
            LinkedDocumentCollector linkedDocCollector = new LinkedDocumentCollector(document);
            List<Document> allLinkedDocuments = linkedDocCollector.GetAllLinkedDocuments();
            documentsWithFabrication.AddRange(allLinkedDocuments);

            // Select is lazy, so the linked documents' settings are only built when AddRange
            // enumerates this sequence on the next line.
            IEnumerable<FabSettings> fabSettingList = allLinkedDocuments.Select(doc => GetFabSettingsByDocument(doc));

            // Linked documents' settings are merged into the host's FabSettings instance, so the
            // view model sees categories, services and parameters from all documents together.
            fabSettings.AddRange(fabSettingList);

            var pipeSlopes = documentsWithFabrication
                .SelectMany(doc =>
                {
                    PipeSettings pipeSettings = PipeSettings.GetPipeSettings(doc);
                    return pipeSettings.GetPipeSlopes();
                })
                .Distinct(new BradeLia.Net.Utilities.DoubleComparer())
                .OrderBy(d => d)
                .Select(slope => new InchesPerFeetSlope(slope))
                .ToList();

            HangerPlacementRuleStoringUtils hangerPlacementRuleStoringUtils = new HangerPlacementRuleStoringUtils();

            // Cast throws InvalidCastException if any stored setting is not this exact generic
            // rules model type; the stored order is kept.
            var hangerRules = hangerPlacementRuleStoringUtils
                .GetSettings(document)
                .Cast<RulesModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>>>().ToList();

            PlacementRulesCollection_ViewModel viewModel = new PlacementRulesCollection_ViewModel(hangerRules, fabSettings);

            // Import and export open their own dialogs against this same view model, so imported
            // rules land directly in its PlacementRules collection.
            viewModel.Imported += (sender, args) => ImportRules(viewModel);
            viewModel.Exported += (sender, args) => ExportRules(viewModel);

            return viewModel;
        }

        /// <summary>
        /// Convenience overload for opening the rules window on its own, with no owner window and
        /// no save callback.
        /// </summary>
        internal static void SetupPlacementRules(UIDocument activeUIDoc) => SetupPlacementRules(GetPlacementRulesCollection(activeUIDoc.Document), activeUIDoc.Document);

        /// <summary>
        /// Shows the rules window modally and returns only after it closes; onSave, when given,
        /// runs after the built-in save handler on both Apply and Close.
        /// </summary>
        internal static void SetupPlacementRules(PlacementRulesCollection_ViewModel viewModel, Document document, Window? owner = null, EventHandler? onSave = null)
        {
            RulesWindow rulesWindow = new RulesWindow();
            HangerPlacementRuleStoringUtils hangerPlacementRuleStoringUtils = new HangerPlacementRuleStoringUtils();

            // Captured by both handlers below: it is the rule count at the last save and is
            // compared with the current count so that removing every rule asks for confirmation.
            int initialRulesCount = viewModel.Model.Count;


            viewModel.Applied += (sender, args) =>
            {
                (bool valid, List<HangerPlacementRulesModel> hangerPlacementRules) = RuleCountAndNameValidation(
                    initialRulesCount, 
                    viewModel.Model,
                    "Continue saving?\n(Rules without name will not be saved)");

                if (!valid)
                    return;

                hangerPlacementRuleStoringUtils.SaveSettings(document, hangerPlacementRules);

                // Updating the baseline after each Apply means that, for example, applying 3 rules
                // and then deleting all 3 still triggers the removed-all prompt, while a window
                // that has already saved an empty list does not ask again.
                initialRulesCount = hangerPlacementRules.Count;

                // The popup is owned by the rules window because that window stays open after
                // Apply.
                CydeVio.Utils.DialogUtils.DisplayNotificationPopUp("Hanger rules have been successfully saved", 2, 100, 75, rulesWindow);
            };

            // Subscribed after the save handler, so a callback such as re-parsing the allowable
            // rules runs once the save handler has finished.
            viewModel.Applied += onSave;

            // Close validates and saves like Apply, then closes the window; if validation fails,
            // the window stays open.
            viewModel.Closed += (sender, args) =>
            {
                (bool valid, List<HangerPlacementRulesModel> hangerPlacementRules) = RuleCountAndNameValidation(initialRulesCount, viewModel.Model, "Continue saving?\n(Rules without name will not be saved)");

                if (!valid)
                    return;

                hangerPlacementRuleStoringUtils.SaveSettings(document, hangerPlacementRules);

                // The popup uses the caller's owner rather than rulesWindow, because rulesWindow
                // is closed right after.
                CydeVio.Utils.DialogUtils.DisplayNotificationPopUp("Hanger rules have been successfully saved", 2, 100, 75, owner);

                rulesWindow.Close();
            };

            viewModel.Closed += onSave;

            viewModel.Canceled += (sender, args) => rulesWindow.Close();

            // The window binds to the view model, and all of its buttons reach this code only
            // through the Applied, Closed and Canceled events wired above.
            rulesWindow.DataContext = viewModel;

            rulesWindow.ShowDialog();
        }

        /// <summary>
        /// Builds one document's fabrication settings by querying FabricationUtils with the
        /// MepFilter category sets for supported, size-type-changeable, clampable and
        /// insulation-insertable elements, plus service, material and system parameter data.
        /// </summary>
        private static FabSettings GetFabSettingsByDocument(Document document)
        {
            var fabCategoriesConditionList = FabricationUtils.GetCategoriesGroupedByCondition(document, Galrinix.Revit.Filters.MepFilter.SUPPORTED_FAB_GALRINIX, Galrinix.Revit.Filters.MepFilter.SUPPORTED_SYSTEM_GALRINIX);

            var fabSizeTypeCategoryList = FabricationUtils.GetCategories(document, Galrinix.Revit.Filters.MepFilter.SIZE_TYPE_CHANGEABLE_GALRINIX);

            var fabClampableCategories = FabricationUtils.GetCategories(document, Galrinix.Revit.Filters.MepFilter.CLAMPABLE_GALRINIX);

            var fabInsulationInsertableCategories = FabricationUtils.GetCategories(document, Galrinix.Revit.Filters.MepFilter.INSULATION_INSERTABLE_GALRINIX);

            var fabCategorieServiceMaterialList = FabricationUtils.GetFabricationServicesAndMaterials(document, Galrinix.Revit.Filters.MepFilter.SUPPORTED_FAB_GALRINIX);

            var sysParameters = FabricationUtils.GetParametersAndPossibleValues(document, Galrinix.Revit.Filters.MepFilter.SUPPORTED_SYSTEM_GALRINIX);

            return new FabSettings(
                fabCategorieServiceMaterialList,
                fabCategoriesConditionList,
                sysParameters,
                fabSizeTypeCategoryList,
                fabClampableCategories,
                fabInsulationInsertableCategories);
        }

        /// <summary>
        /// Reads rules from a file through the storing utilities, drops unnamed ones after the user
        /// confirms, and shows the import window listing each remaining rule for selection.
        /// </summary>
        private static void ImportRules(PlacementRulesCollection_ViewModel viewModel)
        {
            var (valid, imports) = RuleEmptyNameValidation(
                HangerPlacementRuleStoringUtils.ImportRules(), 
                "Import Hangers Rules",
                "Some of the rules do not have name.",
                "Rules without a name cannot be imported.",
                "Continue importing? (Rules without name will not be imported)",
                "Please select another file and try again");

            // A file with no rules, or a user who declines the unnamed-rules prompt, ends the
            // import without opening the window.
            if (!valid || imports.IsNullOrEmpty())
                return;

            ImportRulesWindow importExportRulesWindow = new ImportRulesWindow();
            
            ImportRules_ViewModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>> importViewModel = new ImportRules_ViewModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>>
            {
                RulesList = new System.Collections.ObjectModel.ObservableCollection<RuleItem_ViewModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>>>(imports.Select(model => new RuleItem_ViewModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>>(model)))
            };

            // The import window closes only when every selected rule was handled; rules whose
            // duplicate prompt was dismissed stay listed so the user can try again.
            importViewModel.Applied += (sender, args) =>
            {
                if(TryAddImportedRules(viewModel, importViewModel))
                    importExportRulesWindow.Close();
            };

            importViewModel.Canceled += (sender, args) =>
            {
                importExportRulesWindow.Close();
            };

            importExportRulesWindow.DataContext = importViewModel;

            importExportRulesWindow.ShowDialog();
        }

        /// <summary>
        /// Adds each selected imported rule to the collection, asking how to resolve any name that
        /// already exists; returns false if any duplicate prompt closed without Apply.
        /// </summary>
        private static bool TryAddImportedRules(PlacementRulesCollection_ViewModel viewModel, ImportRules_ViewModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>> importViewModel)
        {
            bool shouldRemoveImports = true;
            // The selection is copied to a list because RulesList is changed inside the loop.
            var rulesToImport = importViewModel.RulesList.Where(rl => rl.IsSelected).ToList();

            // The name list is a snapshot of the current rules that grows as rules are added, so
            // two imported rules with the same name in one batch also trigger the duplicate prompt
            // for the second one.
            List<string> existenceRules = viewModel.PlacementRules.Select(pr => pr.Name).ToList();

            foreach (var rule in rulesToImport)
            {
                bool ruleProcessed = true;
                var duplicate = rule.Rules as HangerPlacementRulesModel;
                DuplicateAction duplicateAction = DuplicateAction.None;

                // Names are matched exactly here, with ordinal string equality and no space
                // normalization, unlike the duplicate check applied when saving.
                if (existenceRules.Contains(duplicate.Name))
                {
                    ruleProcessed = false;

                    DuplicateRulePrompt_ViewModel duplicate_ViewModel = new DuplicateRulePrompt_ViewModel();
                    duplicate_ViewModel.Message = string.Format(DirectShapeControl.Static.Constants.UI.DUPLICATE_RULE_MESSAGE, duplicate.Name);

                    DuplicateRulePromptWindow prompt = new DuplicateRulePromptWindow();

                    prompt.DataContext = duplicate_ViewModel;

                    // ruleProcessed becomes true only when the prompt is applied; closing it any
                    // other way leaves the rule unprocessed and in the import list.
                    duplicate_ViewModel.Applied += (sender, args) =>
                    {
                        ruleProcessed = true;
                        duplicateAction = duplicate_ViewModel.DuplicateAction;

                        prompt.Close();
                    };

                    prompt.ShowDialog();
                }

                if (ruleProcessed)
                {
                    AddImportedRule(viewModel, duplicate, existenceRules, duplicateAction);

                    // Each handled rule is removed from the import list, so a retry after a
                    // dismissed prompt only offers the rules that are left.
                    importViewModel.RulesList.Remove(rule);
                }
                else
                    shouldRemoveImports = false;
            }

            return shouldRemoveImports;
        }

        /// <summary>
        /// Applies the chosen action; None means no name clash was found, so the rule is added as
        /// it is and its name is recorded for later clashes in the same batch.
        /// </summary>
        private static void AddImportedRule(PlacementRulesCollection_ViewModel viewModel, HangerPlacementRulesModel duplicate, List<string> existenceRules, DuplicateAction duplicateAction)
        {
            switch (duplicateAction)
            {
                case DuplicateAction.Replace:
                    ReplaceDuplicate(viewModel, duplicate);
                    break;
                case DuplicateAction.Create:
                    CreateDuplicate(viewModel, duplicate, existenceRules);
                    break;
                case DuplicateAction.Skip:
                    break;
                case DuplicateAction.None:
                default:
                    existenceRules.Add(duplicate.Name);
                    viewModel.PlacementRules.Add(new HangerPlacementRules_ViewModel(duplicate, viewModel));
                    break;
            }
        }

        /// <summary>
        /// Swaps the existing rule with the same name for the imported one at the same index,
        /// keeping the list order; it relies on a rule with that exact name being present, which
        /// the caller's name check ensures.
        /// </summary>
        private static void ReplaceDuplicate(PlacementRulesCollection_ViewModel viewModel, HangerPlacementRulesModel duplicate)
        {
            var existingRule = viewModel.PlacementRules.FirstOrDefault(pr => pr.Name.Equals(duplicate.Name));

            int existingRuleIndex = viewModel.PlacementRules.IndexOf(existingRule);

            viewModel.PlacementRules.RemoveAt(existingRuleIndex);
            viewModel.PlacementRules.Insert(existingRuleIndex, new HangerPlacementRules_ViewModel(duplicate, viewModel));
        }

        /// <summary>
        /// Renames the imported model in place so it avoids every known name, then records the new
        /// name so later imports in the batch are checked against it too.
        /// </summary>
        private static void CreateDuplicate(PlacementRulesCollection_ViewModel viewModel, HangerPlacementRulesModel duplicate, List<string> existenceRules)
        {
            duplicate.IncrementNameByExistenceRules(existenceRules);

            existenceRules.Add(duplicate.Name);

            viewModel.PlacementRules.Add(new HangerPlacementRules_ViewModel(duplicate, viewModel));
        }

        /// <summary>
        /// Exports only named rules; if every rule is unnamed, or the user declines the prompt,
        /// nothing is written.
        /// </summary>
        private static void ExportRules(PlacementRulesCollection_ViewModel viewModel)
        {
            (bool valid, List<HangerPlacementRulesModel> hangerPlacementRules) = RuleEmptyNameValidation(
                viewModel.Model, 
                "Export Hangers Rules", 
                "Some of the rules do not have name.", 
                "Rules without name cannot be exported.", 
                "Continue exporting? (Rules without name will not be exporting)", 
                "Please rename all rules and try again.");

            if (!valid)
                return;

            HangerPlacementRuleStoringUtils.ExportRules(hangerPlacementRules);
        }

        /// <summary>
        /// Runs the checks in order: duplicate names block the save outright, the rule-count check
        /// handles an emptied list, and otherwise the empty-name check decides what is kept.
        /// </summary>
        private static (bool valid, List<HangerPlacementRulesModel>) RuleCountAndNameValidation(int initialRulesCount, List<HangerPlacementRulesModel> hangerPlacementRules, string firstSecondaryMsgDlg)
        {
            if (!RuleDuplicateNameValidation(hangerPlacementRules))
                return new(false, new());

            (bool valid, bool result) = RuleCountValidation(initialRulesCount, hangerPlacementRules);

            // Only a non-empty rule list reaches the empty-name check.
            if (valid)
                return RuleEmptyNameValidation(
                    hangerPlacementRules,
                    "Save Hangers Rules", 
                    "Some of the rules do not have name.",
                    "Rules without name cannot be saved.",
                    firstSecondaryMsgDlg,
                    "Please rename all rules and try again.");

            return new(result, new());
        }

        /// <summary>
        /// Returns whether the empty-name check should still run, and the outcome to use when it
        /// should not.
        /// </summary>
        private static (bool valid, bool) RuleCountValidation(int initialRulesCount, List<HangerPlacementRulesModel> hangerPlacementRules)
        {
            if (initialRulesCount != 0 && hangerPlacementRules.Count == 0)
            {
                BRADELIA.WPF.Dialogs.BradeLiaMessageDlg messageDlg = new BRADELIA.WPF.Dialogs.BradeLiaMessageDlg(new CydeVio.Dialogs.ViewModels.Message.BradeLiaMessage_ViewModel(
                   "Save Hangers Rules",
                   "Continue saving?\n(After saving, the rules will be lost)",
                   "You have removed all existing rules",
                   "",
                   null,
                   null,
                   null), false, TextAlignment.Center);

                messageDlg.ShowDialog();

                return new(false, messageDlg.DialogResult.GetValueOrDefault());
            } 

            // Nothing existed and nothing exists, so there is nothing to confirm; the caller saves
            // the empty list.
            if(initialRulesCount == 0 && hangerPlacementRules.Count == 0)
                return new(false, true);

            return new(true, true);
        }

        /// <summary>
        /// Names are grouped after RemoveExtraSpaces, so names that differ only in what that
        /// normalization removes count as duplicates and block the save.
        /// </summary>
        private static bool RuleDuplicateNameValidation(List<HangerPlacementRulesModel> hangerPlacementRules)
        {
            if (hangerPlacementRules.GroupBy(obj => obj.Name.RemoveExtraSpaces()).Any(g => g.Count() > 1))
            {
                BRADELIA.WPF.Dialogs.BradeLiaMessageDlg messageDlg = new BRADELIA.WPF.Dialogs.BradeLiaMessageDlg(new CydeVio.Dialogs.ViewModels.Message.BradeLiaMessage_ViewModel(
                  "Save Hangers Rules", 
                  "Please rename the rules with identical names and try again",
                  "Duplicate names issue", 
                  "",
                  null,
                  "Ok", 
                  null), true, TextAlignment.Center);

                messageDlg.ShowDialog();

                return false;
            }

            return true;
        }

        /// <summary>
        /// Keeps only rules whose name is neither empty nor only spaces: for 5 rules with 2 blank
        /// names, the user is asked to confirm and, on yes, the 3 named rules are returned.
        /// </summary>
        private static (bool valid, List<HangerPlacementRulesModel>) RuleEmptyNameValidation(
            List<HangerPlacementRulesModel> hangerPlacementRules, 
            string titleDlg, 
            string firstPrimaryMsgDlg, 
            string secondPrimaryMsgDlg, 
            string firstSecondaryMsgDlg, 
            string secondSecondaryMsgDlg, 
            bool oneButtonMode = false)
        {
            // Null or empty input passes with an empty list, so no dialog appears.
            if(hangerPlacementRules.IsNullOrEmpty())
                return new(true,new());

            var hangerPlacementRulesWithValidNames = hangerPlacementRules
                .Where(r => !r.Name.IsNullOrEmpty() && !r.Name.IsOnlySpaces())
                .ToList();

            // When every name is blank there is nothing to keep, so the user is told and the
            // operation fails.
            if (hangerPlacementRulesWithValidNames.Count == 0)
            {
                BRADELIA.WPF.Dialogs.BradeLiaMessageDlg messageDlg = new BRADELIA.WPF.Dialogs.BradeLiaMessageDlg(new CydeVio.Dialogs.ViewModels.Message.BradeLiaMessage_ViewModel(
                    titleDlg,
                    secondSecondaryMsgDlg,
                    secondPrimaryMsgDlg,
                    "",
                    null,
                    "Ok",
                    null), true, TextAlignment.Center);

                messageDlg.ShowDialog();

                return new(false, new());
            }
            
            if (hangerPlacementRulesWithValidNames.Count != hangerPlacementRules.Count)
            {
                BRADELIA.WPF.Dialogs.BradeLiaMessageDlg messageDlg = new BRADELIA.WPF.Dialogs.BradeLiaMessageDlg(new CydeVio.Dialogs.ViewModels.Message.BradeLiaMessage_ViewModel(
                    titleDlg,
                    firstSecondaryMsgDlg,
                    firstPrimaryMsgDlg,
                    "",
                    null,
                    null,
                    null), false, TextAlignment.Center);
                messageDlg.ShowDialog();

                // A dialog closed without a result counts as declined, because GetValueOrDefault
                // gives false.
                return new(messageDlg.DialogResult.GetValueOrDefault(), hangerPlacementRulesWithValidNames);
            }

            return new(true, hangerPlacementRulesWithValidNames);
        }

        #region Task 2: Get Possible Rules
        /// <summary>
        /// The instance members below back the place-hangers flow, which is used once per
        /// constructed object.
        /// </summary>
        private readonly PlaceHangersWindow placeHangersWindow;
        private readonly List<PlacementRulesUtils> placementRulesParsers;
        private readonly UIDocument activeUIDoc;
        /// <summary>
        /// Holds one rule sequence per selected group, in the same order as placementRulesParsers,
        /// and is replaced on every re-parse.
        /// </summary>
        private List<IEnumerable<HangerPlacementRulesModel>> parsedRules;

        /// <summary>
        /// Creates the place-hangers window with the stored placement settings and the given hanger
        /// type, and one rules parser per selected group built from that group's document and
        /// element ids.
        /// </summary>
        internal HangerPlacementRuleWindowUtils(UIDocument activeUIDoc, List<SelectedGroup> selectedGroups, HangerRuleAssignment currentHangerType)
        {
            this.activeUIDoc = activeUIDoc;

            placeHangersWindow = new(Stopwatch.StartNew());

            placeHangersWindow.DataContext = new PlaceHangers_ViewModel(
                    new PlacementSettingStoringUtils().GetSettings(),
                    currentHangerType);

            placementRulesParsers = selectedGroups.Select(sg => new PlacementRulesUtils(
                activeUIDoc, sg.Document, sg.ElementIds, false
            )).ToList();

        }

        /// <summary>
        /// Shows the place-hangers dialog modally and returns one result per selected group if the
        /// user applies, or a single cancelled result otherwise.
        /// </summary>
        internal List<SelectPlacementRulesResult> SelectPlacementRules()
        {
            // Stays as the cancelled default unless Applied replaces it, for example when the
            // dialog is cancelled or closed.
            IEnumerable<SelectPlacementRulesResult> rules = new List<SelectPlacementRulesResult> { SelectPlacementRulesResult.CreateCancelled() };

            var viewModel = placeHangersViewModel;

            // Parsing before the dialog opens fills AutoDetectedRules for its first display.
            ParseAllowableRules();

            viewModel.Applied += (sender, args) =>
            {
                // The projection is lazy and runs at the final ToList, after the dialog has
                // closed, reading parsedRules and the view model's settings at that moment.
                rules = parsedRules.Select(pr => new SelectPlacementRulesResult(
                    pr,
                    viewModel.RunMode,
                    viewModel.SpacingOptions,
                    viewModel.CurrentHangerType,
                    viewModel.TierStrutAttachmentSettings.Model,
                    viewModel.RodAttachmentSettings));

                // Placement settings are saved only on Apply, so a cancelled dialog keeps the
                // previously stored settings.
                new PlacementSettingStoringUtils().SaveSettings(viewModel.Model);

                placeHangersWindow.Close();
            };

            viewModel.Canceled += (sender, args) =>
            {
                placeHangersWindow.Close();
            };

            // Editing rules from this dialog opens the rules window, and saving there re-parses
            // through the same handler used below.
            viewModel.OpenRulesSettingsHandler += OpenRulesSettingsHandler;

            // Run mode and hanger type both filter the parsed rules, so changing either re-parses
            // them.
            viewModel.RunModeChanged += ParseAllowableRulesHandler;

            viewModel.HangerTypeChanged += ParseAllowableRulesHandler;

            placeHangersWindow.DataContext = viewModel;

            ShowPlaceHangerDialog();

            return rules.ToList();
        }

        private PlaceHangers_ViewModel placeHangersViewModel => placeHangersWindow.DataContext as PlaceHangers_ViewModel;

        /// <summary>
        /// Reloads the stored rules from the active document on every call, so rules just saved in
        /// the rules window are picked up, and lets each group's parser keep the ones that fit the
        /// current run mode and hanger type.
        /// </summary>
        private void ParseAllowableRules()
        {
            PlaceHangers_ViewModel viewModel = placeHangersViewModel;

            var rules = new HangerPlacementRuleStoringUtils().GetSettings(activeUIDoc.Document);

            parsedRules = placementRulesParsers.Select(parser
                      => parser.ParseAllowableRules(viewModel.RunMode, viewModel.CurrentHangerType, rules)).ToList();

            // The dialog shows the distinct union across all groups, while parsedRules keeps them
            // per group for the results.
            viewModel.AutoDetectedRules = parsedRules.SelectMany(pr => pr).Distinct().ToList();
        }

        private void ShowPlaceHangerDialog()
        {
            placeHangersWindow.ShowDialog();
        }

        /// <summary>
        /// Opens the rules window owned by the currently active WPF window, or by none if there is
        /// no application or active window, and passes the re-parse handler as the save callback.
        /// </summary>
        private void OpenRulesSettingsHandler(object? sender, EventArgs args)
        {
            var hangerPlacementRulesCollection_ViewModel = GetPlacementRulesCollection(activeUIDoc.Document);

            SetupPlacementRules(hangerPlacementRulesCollection_ViewModel, activeUIDoc.Document, System.Windows.Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive), ParseAllowableRulesHandler);
        }

        private void ParseAllowableRulesHandler(object? sender, EventArgs args) => ParseAllowableRules();
        #endregion
    }
}
