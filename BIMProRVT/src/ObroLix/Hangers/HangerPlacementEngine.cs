/*
 * Runs hanger placement on horizontal fabrication straights in a Revit model, from reading the
 * selection through to the final undo entry. GetInitialSelectionSetup loads the fabrication
 * configuration and the selected ids. BuildDataModel gathers the straights, resolves the rules
 * through the settings dialog or saved settings, and pairs each valid rule with its straight sets.
 * HangerPlacement then works inside one transaction group with separate transactions for creating
 * hangers and extending rods, naming them and collecting attachments, writing attachment ids, and
 * placing field points. These calls share state through FabricationConfig, UserSelection,
 * DataModel, StraightsToProcess and StraightSetsByRule, so they must run in that order.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Families;
using ObroLix.Hangers.DataModel;
using ObroLix.Hangers.UI;
using ObroLix.BRADELIA.WPF;
using BradeLia.Data;
using BradeLia.Logging;
using static BradeLia.Revit.Traversal.Selections;
using BradeLia.Revit.Utilities;
using BradeLia.XMLSettings;
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Net.Extensions.System_Classes;

namespace ObroLix.Hangers
{
    public class HangerPlacementEngine
    {
        /// <summary>
        /// Set by GetInitialSelectionSetup and later used to look up hanger rod ids and to apply
        /// rule filters, so it must be loaded before BuildDataModel or HangerPlacement runs.
        /// </summary>
        internal FabricationConfiguration FabricationConfig;

        /// <summary>
        /// Transaction Group for the plugin. Used strictly for clean-ups in the event of a failure.
        /// </summary>
        public TransactionGroup TransGroup { get; set; }

        /// <summary>
        /// Provides the data available to the UI.
        /// </summary>
        internal HangerPlacementDataModel_Revit DataModel { get; set; }

        /// <summary>
        /// The rules to be processed for hanger placement.
        /// </summary>
        public List<(HangerPlacementRule Rule, List<IStraightSet> StraightSets)> StraightSetsByRule { get; set; }

        /// <summary>
        /// Built by BuildDataModel from the data model's element pool; GetStraightSetsByRule splits
        /// these straights into sets for each rule.
        /// </summary>
        internal List<ITraversable_Revit> StraightsToProcess { get; set; }

        /// <summary>
        /// The user selection being either the active view or elements selected.
        /// </summary>
        internal ICollection<ElementId> UserSelection { get; set; }


        /// <summary>
        /// This is for when we are running the solo picker.
        /// </summary>
        internal bool IsSinglePicker { get; set; }


        /// <summary>
        /// In single picker mode HangerPlacement places one hanger at a given point, on the set
        /// that holds the picked straight, instead of computing insertion points for every set.
        /// </summary>
        public HangerPlacementEngine(bool isSinglePicker = false)
        {
            IsSinglePicker = isSinglePicker;
        }


        /// <summary>
        /// Cancels without a dialog; only the log records the reason.
        /// </summary>
        internal Result CancelAndLogReason(string message)
        {
            return CancelAndLogReason(message, false);
        }

        /// <summary>
        /// Rolls back the group only once HangerPlacement has started it, so work already committed
        /// by its inner transactions is undone; cancels raised during BuildDataModel have nothing
        /// to roll back.
        /// </summary>
        internal Result CancelAndLogReason(string message, bool showTaskDialog)
        {
            if (TransGroup != null && TransGroup.HasStarted())
            {
                TransGroup.RollBack();
            }

            if (showTaskDialog)
            {
                TaskDialog.Show("Hanger Placement Cancelled", message);
            }

            Log.Instance.Info($"RunHangerPlacement Cancelled: {message}");
            return Result.Cancelled;
        }

        /// <summary>
        /// Ends the run without placing hangers; when Save was checked the rules have already been
        /// serialized by GetUpdatesFromUI.
        /// </summary>
        internal Result SaveAndCloseLog()
        {
            Log.Instance.Info($"RunHangerPlacement Succeeded: User Saved and Closed");
            return Result.Succeeded;
        }

        /// <summary>
        /// Needs GetInitialSelectionSetup to have run first, since it reads UserSelection and
        /// passes FabricationConfig into the data model; Succeeded here means StraightsToProcess
        /// and StraightSetsByRule are ready for HangerPlacement.
        /// </summary>
        internal Result BuildDataModel(IBradeliaCommand_Revit Command)
        {
            var doc = Command.ActiveUIDoc.Document;

            // Get all straights in the selection or active view filtered for horizontal straights.
            var selectedStraights =
                !Command.HasUI && UserSelection.Count == 0
                    ? HangerHelpers.GetHorizontalStraights(Command.ActiveUIDoc,
                        ObroLix.HELPERS.Selections.GetActiveViewElements(doc).Select(x => x.Id))
                    : HangerHelpers.GetHorizontalStraights(Command.ActiveUIDoc, UserSelection);

            var settings = new SettingsXML<HangerPlacementSettings>(Command.SettingsFolderPath, null, null, true);

            // Building the data model can itself be cancelled by the user, which is checked right
            // after.
            var loadForm =
                new HangerPlacementDataModel_Revit(FabricationConfig, settings, selectedStraights, doc);

            if (loadForm.IsCancelled)
                return CancelAndLogReason("User Cancelled During Form Load.");

            // Without UI the rules saved in settings are used as they are, and the dialog is shown
            // only when none of them is valid.
            if (!Command.HasUI)
            {
                // If we get a false from here it means that the user had to change something.
                DataModel = loadForm.SelectedRules.Any(x => x.IsValidRule)
                    ? loadForm
                    : GetUpdatesFromUI(loadForm) as HangerPlacementDataModel_Revit;
            }
            else
            {
                // With UI the settings dialog is always shown, even when the saved rules are
                // already valid.
                DataModel = GetUpdatesFromUI(loadForm) as HangerPlacementDataModel_Revit;
            }

            // All we care about here is the rules, nothing else that may have changed should have been serialized if save was checked. If cancel == false close form we can continue processing if cancel==true then clean up and close
            if (Command.HasUI)
            {
                // Save and Close is checked before PlaceHangers; GetUpdatesFromUI sets it only
                // when Run was not chosen, so it never hides a placement request.
                if (DataModel.IsSaveAndClose)
                    return SaveAndCloseLog();

                if (!DataModel.PlaceHangers)
                    return CancelAndLogReason("User clicked Cancel.");
            }

            // Run init routine.
            var selectedRules = DataModel.SelectedRules.Where(x => x.IsValidRule).ToList();

            // For example, three selected rules that all fail IsValidRule leave this list empty
            // and stop the run with a dialog.
            if (selectedRules.Count == 0)
            {
                return CancelAndLogReason("No valid rules selected.", showTaskDialog: true);
            }

            // An empty selection falls back to the horizontal straights of the active view; each
            // id is mapped through the element pool and entries that are not ITraversable_Revit
            // are dropped.
            StraightsToProcess = selectedStraights.Any()
                ? selectedStraights.Select(p => DataModel.ElementPool[p]).OfType<ITraversable_Revit>().ToList()
                : HangerHelpers.GetHorizontalStraights(Command.ActiveUIDoc,
                        ObroLix.HELPERS.Selections.GetActiveViewElements(doc).Select(x => x.Id))
                    .Select(p => DataModel.ElementPool[p]).OfType<ITraversable_Revit>().ToList();

            if (StraightsToProcess.Count == 0)
            {
                return CancelAndLogReason("No straights in selection or view.", showTaskDialog: true);
            }

            // With several valid rules the single picker must settle on one, so a dialog picks it
            // and IsSelected is then set true only on rules whose RuleName matches that choice.
            if (IsSinglePicker && selectedRules.Count() > 1)
            {
                var rulesWindow = new HangerRulesSelectionDlg(DataModel, selectedRules.ToList());
                rulesWindow.ShowDialog();

                if (!DataModel.PlaceHangers)
                {
                    return CancelAndLogReason("User clicked Cancel or Save and Close.");
                }

                DataModel.HangerPlacementRules.ForEach(x => x.IsSelected = x.RuleName == rulesWindow.SelectedRule.RuleName);
            }

            // pair each rule to a collection of continuous straight sets that meet the rule's conditions
            StraightSetsByRule = GetStraightSetsByRule();

            // GetStraightSetsByRule gives one entry for each valid selected rule even when its set
            // list is empty, so zero here means no valid rule is left after the picker step.
            if (StraightSetsByRule.Count == 0)
            {
                return CancelAndLogReason("No valid rules selected.", showTaskDialog: true);
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Names each fabrication hanger with its base name plus a number counted per rule; the
        /// counter is read, then incremented, so the first hanger gets the suffix value itself.
        /// With SuffixNumber "007" the padding is 3 and the names run Base007, Base008; past 999
        /// the D3 format simply widens to Base1000.
        /// </summary>
        internal List<Tuple<FamilyInstance, string, string>> SetHangerInstancesParameters(Document doc,
          List<IHangerDefinition> hangerDefinitions, Dictionary<HangerPlacementRule, int> settingHangerNumbers)
        {
            var attachementTuple = new List<Tuple<FamilyInstance, string, string>>();

            // Give hangers names.
            foreach (HangerDefinition_Fabrication hangerDefinition in hangerDefinitions)
            {
                if (hangerDefinition.FabricationPartHanger is FabricationPart fabricationPartHanger)
                {
                    var hangerNumber = 0;
                    // set the number for the hanger.
                    if (settingHangerNumbers.ContainsKey(hangerDefinition.HangerPlacementRule))
                    {
                        // HangerPlacement seeds this dictionary for every rule, so during a full
                        // run this branch is the usual path and the parse below serves only rules
                        // not seen there.
                        hangerNumber = settingHangerNumbers[hangerDefinition.HangerPlacementRule];
                    }
                    else
                    {
                        // A suffix that does not parse leaves the start at 0 while its length
                        // still sets the padding.
                        int.TryParse(hangerDefinition.HangerPlacementRule.SuffixNumber, out hangerNumber);
                        settingHangerNumbers.Add(hangerDefinition.HangerPlacementRule, hangerNumber);
                    }
                    // do this afterwards for hanger groups that start at 0
                    settingHangerNumbers[hangerDefinition.HangerPlacementRule]++;

                    var padding = hangerDefinition.HangerPlacementRule.SuffixNumber.Length;
                    var name = hangerDefinition.HangerBaseName + hangerNumber.ToString($"D{padding}");

                    // Set parameters.

                    var param = fabricationPartHanger.get_Parameter(KeyDefs.BIMPro.FpHangerName.GUID);

                    // The name is written only when the hanger carries the shared parameter and it
                    // is writable; otherwise the hanger stays unnamed without an error.
                    if (param != null && !param.IsReadOnly)
                    {
                        param.Set(name);
                    }
                }
            }

            return attachementTuple;
        }

        /// <summary>
        /// Groups the definitions by rule and keeps only hangers that are FabricationPart, so the
        /// attachment factory sees each rule's parts together; each result is flattened into the
        /// support instance, hanger id and connector id that HangerPlacement later writes.
        /// </summary>
        internal IEnumerable<(FamilyInstance, string, string)> GetAttachments(
            List<IHangerDefinition> hangerDefinitions)
        {
            var hangerAttachments = new HangerAttachmentFactory(
                hangerDefinitions.GroupBy(x => x.HangerPlacementRule).ToDictionary(x => (IHangerAttachmentRule)x.Key,
                    x => x.Select(y => y.Hanger).OfType<FabricationPart>().ToList()));

            return hangerAttachments.Attachments.Select(x => (x.Item1, x.Item2.HangerID, x.Item2.ConnectorID));
        }

        /// <summary>
        /// Also assigns the property it returns, so calling it again rebuilds the pairs from the
        /// current selected rules and StraightsToProcess.
        /// </summary>
        internal List<(HangerPlacementRule, List<IStraightSet>)> GetStraightSetsByRule()
        {
            return StraightSetsByRule = DataModel.SelectedRules.Where(x => x.IsValidRule)
                .Select(x => (x, HangerHelpers.GetStraightSets(x, StraightsToProcess))).ToList();
        }

        /// <summary>
        /// Maps the dialog buttons onto the data model: Run sets PlaceHangers, Save without Run
        /// means Save and Close, and Save with Run both saves the rules and goes on to placement.
        /// The same object passed in is returned.
        /// </summary>
        internal IHangerPlacementDataModel GetUpdatesFromUI(HangerPlacementDataModel_Revit revitData)
        {
            var settings = new HangerPlacementSettingsDlg(revitData);
            settings.ShowDialog();

            revitData.PlaceHangers = settings.Run;
            revitData.IsSaveAndClose = settings.Save && !settings.Run;

            if (settings.Save)
                revitData.SerializeRulesToSettings();

            return revitData;
        }

        /// <summary>
        /// Must be the first call of a run; its result gates BuildDataModel, and an empty selection
        /// later makes the active view the source of straights.
        /// </summary>
        internal Result GetInitialSelectionSetup(UIDocument ActiveUIDoc)
        {
            // Get Fabrication Configuration
            FabricationConfig = FabricationConfiguration.GetFabricationConfiguration(ActiveUIDoc.Document);

            // Ensure fabrication configuration is valid for application.
            if (!FabricationConfig.HasValidConfiguration())
            {
                return CancelAndLogReason("Hanger Placement cannot be run in non-fabrication models", showTaskDialog: true);
            }

            // retrieve elements selected from UI
            UserSelection = ActiveUIDoc.Selection.GetElementIds();
            return Result.Succeeded;
        }

        /// <summary>
        /// Places field points for one rule's hangers. The family symbol is activated first because
        /// Revit needs an active symbol before it can place instances of it.
        /// </summary>
        internal Result PlaceHangerFieldPoints(Document doc, 
            (HangerPlacementRule, List<IHangerDefinition>) ruleDefinitionPair)
        {
            var fpFamilyType =
                FamilyUtils.GetFamilySymbol(doc, "FabPro_FieldPoint.rfa",
                    "FabPro_FieldPoint");

            // ensure the field point family is activated
            if (fpFamilyType != null && !fpFamilyType.IsActive)
                fpFamilyType.Activate();

            // Convert the hangers into ValteZoElement_Revits so they can be used in post-processing in techdata and the protocol.
            var hangersValteZo = ruleDefinitionPair.Item2?.Where(x => x.Hanger != null)
                .Select(x => BIMProElement_Revit.Create(x.Hanger as Element, DataModel.ElementPool))
                .Where(x => x != null).ToList();

            // Null occurs only when the rule had no definition list; an empty list still reaches
            // placement.
            if (hangersValteZo == null)
            {
                return CancelAndLogReason("Point placement failed because no hangers were provided.");
            }

            // create a list of field point FamilyInstances.
            ObroLix.FieldPoints.FieldPointHelpers.PlaceHangerPoints(doc, hangersValteZo, ruleDefinitionPair.Item1, fpFamilyType);

            return Result.Succeeded;
        }

        /// <summary>
        /// Needs BuildDataModel to have succeeded. singleHangerPoint and pickedStraight are used
        /// only in single picker mode. Every cancel rolls back the whole group, while a failure
        /// rolls back only the transaction that was running.
        /// </summary>
        internal Result HangerPlacement(IBradeliaCommand_Revit Command, XYZ singleHangerPoint = null,
            ElementId pickedStraight = null)
        {
            var hangerAnchorsAndDefinitions = new Dictionary<HangerPlacementRule, List<IHangerDefinition>>();

            var doc = Command.ActiveUIDoc.Document;

            // Per-rule hanger counters, seeded from each rule's suffix here and advanced while
            // naming in post-processing.
            var dictNumbers = new Dictionary<HangerPlacementRule, int>();

            // Start Transaction
            TransGroup = new TransactionGroup(doc, "Hanger Placement");

            // Every step below runs in this group so that a cancel can undo them all and a full
            // success can merge them into one undo entry.
            using (TransGroup)
            {
                TransGroup.Start();

                // The first total is the number of rules; it is reset for each later phase.
                var progressForm = new ProgressForm("Placing Hangers", "Processing Rules:" + Environment.NewLine,
                    StraightSetsByRule.Count, true, true, true);


                // set the view to a common view where it is likely to be visable if in a section view
                // retain user view
                var hangerView = ViewUtils.GetHangerView(doc);


                // Switching to the hanger view and back to the user's view is meant to keep new
                // hangers visible when placement starts from a section view.
                var currentView = Command.ActiveView;

                // Set to hanger view for visibility if outside 3dView
                ViewExtensions.SetActiveView_Safe(Command.ActiveUIDoc, hangerView);
                // Reset view to user's view for visibility
                ViewExtensions.SetActiveView_Safe(Command.ActiveUIDoc, currentView);


                using (var hangerTransaction = new Transaction(doc, "Create Hangers"))
                {
                    hangerTransaction.Start();

                    try
                    {
                        foreach (var (rule, sets) in StraightSetsByRule)
                        {
                            // One definition list for each rule, which later phases read by rule
                            // key.
                            hangerAnchorsAndDefinitions.Add(rule, new List<IHangerDefinition>());

                            // get the base rod element id from the name of the rod
                            if (rule.HangerRod == "Default")
                            {
                                rule.HangerRodId = 0;
                            }
                            else
                            {
                                rule.HangerRodId =
                                    HangerHelpers.GetAncillaryIdByName(rule.HangerRod, FabricationConfig);
                            }


                            // Seeds the naming counter with the parsed suffix, or 0 when it does
                            // not parse.
                            if (!dictNumbers.ContainsKey(rule))
                            {
                                int.TryParse(rule.SuffixNumber, out var startingNumber);

                                dictNumbers.Add(rule, startingNumber);
                            }


                            // Single picker mode keeps only the first set that contains the picked
                            // straight.
                            var ruleResults = !IsSinglePicker
                                ? sets
                                : new List<IStraightSet>
                                {
                                    sets.FirstOrDefault(x => x.Straights.Any(y => y.Id == pickedStraight))
                                };

                            // do each rule
                            foreach (var ruleResult in ruleResults)
                            {
                                // Filters can remove straights from the set, and a set left empty
                                // produces no hangers.
                                HangerHelpers.ApplyFilters(FabricationConfig, ruleResult, rule, DataModel.ElementPool);

                                if (ruleResult.Straights.Count() == 0)
                                {
                                    continue;
                                }

                                List<XYZ> anchorPoints = null;

                                // Single picker mode uses the picked point as the only anchor.
                                anchorPoints = !IsSinglePicker
                                    ? HangerHelpers.GetHangerInsertionPoints(ruleResult, rule)
                                    : new List<XYZ>() { singleHangerPoint };

                                // used to hold just the hanger family instances (filled with nulls)
                                var ruleAnchors = HangerHelpers.GetHangerDefinitions(doc, DataModel, anchorPoints, rule,
                                    ruleResult, DataModel.ElementPool);

                                // Definitions are collected here and instances are created only
                                // after all sets of the rule are processed.
                                hangerAnchorsAndDefinitions[rule].AddRange(ruleAnchors);

                                // Cancel is checked after every set, so at most one set's
                                // definitions are built after the user cancels.
                                if (progressForm != null)
                                {
                                    if (progressForm.IsCancelled)
                                    {
                                        return CancelAndLogReason("User cancelled during placement.");
                                    }

                                    progressForm.Increment();
                                }
                            }

                            // It is easier to read when you create the empties and then place them afterwards.
                            progressForm?.SetMessage("Placing Hangers for:\n" + rule.RuleName);

                            // The total becomes this rule's definition count plus one for the
                            // creation step.
                            progressForm?.SetNewTotal(hangerAnchorsAndDefinitions[rule].Count + 1);

                            HangerHelpers.CreateHangerInstances(doc, hangerAnchorsAndDefinitions[rule]);

                            if (progressForm != null && progressForm.IsCancelled)
                            {
                                return CancelAndLogReason("User cancelled via progress bar while placing hangers.");
                            }

                            progressForm?.Increment();
                        }

                        // Regenerating brings the new instances into the model before rod
                        // extension works on them.
                        doc.Regenerate();
                        
                        //Report the results
                        var results = hangerAnchorsAndDefinitions.Values.SelectMany(x => x).Where(x => x.Hanger != null).ToList();
                        Command.ResultTracker.ResultList = results;


                        // Extend hanger rods as needed.
                        progressForm?.SetMessage("Extending Hanger Rods");

                        progressForm?.SetNewTotal(results.Count);

                        // Each rod is extended using the first host of its definition and the
                        // hanger view.
                        foreach (HangerDefinition_Fabrication definition in results)
                        {
                            progressForm?.Increment();

                            if (progressForm != null && progressForm.IsCancelled)
                            {
                                return CancelAndLogReason("User cancelled via progress bar while placing hangers.");
                            }

                            HangerHelpers.ExtendHangerRods(doc, definition.HangerPlacementRule,
                                definition.Hosts.FirstOrDefault(), hangerView, definition.FabricationPartHanger);
                        }

                        hangerTransaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Only this transaction is rolled back here; the result is Failed.
                        hangerTransaction.RollBack();
                        Log.Instance.Error(ex);
                        progressForm?.Close();
                        return Result.Failed;
                    }

                }

                // Start "post" processing
                // Reset ProgressBar
                progressForm?.SetNewTotal(hangerAnchorsAndDefinitions.Values.Count + 2);

                var hangerAttachments = new List<(FamilyInstance, string, string)>();

                using (Transaction postProcessing = new Transaction(doc, "Hanger Post-Processing"))
                {
                    postProcessing.Start();

                    try
                    {
                        progressForm?.SetMessage("Post-Processing:" + Environment.NewLine);
                        progressForm?.Increment();

                        // Rules are walked in StraightSetsByRule order, so numbers follow
                        // placement order; definitions without a fabrication hanger are skipped
                        // while naming.
                        foreach (var rule in StraightSetsByRule.Select(x => x.Item1))
                        {
                            SetHangerInstancesParameters(doc, hangerAnchorsAndDefinitions[rule], dictNumbers);

                            if (rule.AddAttachment)
                            {
                                hangerAttachments.AddRange(GetAttachments(hangerAnchorsAndDefinitions[rule]));
                            }
                        }

                        postProcessing.Commit();
                    }
                    catch (Exception ex)
                    {
                        postProcessing.RollBack();
                        Log.Instance.Error(ex);
                        progressForm?.Close();
                        return Result.Failed;
                    }
                }

                // Attachment ids are written in their own transaction, and only when at least one
                // rule asked for attachments.
                if (hangerAttachments.Count > 0)
                {
                    if (progressForm != null && progressForm.IsCancelled)
                    {
                        return CancelAndLogReason("User cancelled via progress bar while updating attachemnts.");
                    }

                    progressForm?.SetMessage("Updating Attachments:" + Environment.NewLine);
                    progressForm?.Increment();


                    using (var attachmentIds = new Transaction(doc, "Hanger Attachment Ids"))
                    {
                        attachmentIds.Start();

                        try
                        {
                            foreach (var (attachmentSupport, hangerId, rodConnectorId) in hangerAttachments)
                            {
                                HangerHelpers.SetAttachmentId(attachmentSupport, hangerId, rodConnectorId);
                            }

                            attachmentIds.Commit();
                        }
                        catch (Exception ex)
                        {
                            attachmentIds.RollBack();
                            Log.Instance.Error(ex);
                            progressForm?.Close();
                            return Result.Failed;
                        }
                    }
                }

                // Only rules with AddFieldPoint and at least one definition get field points, each
                // in its own transaction.
                foreach (var ruleDefinitionPair in hangerAnchorsAndDefinitions.Where(x => x.Key.AddFieldPoint).Where(x => x.Value.Any(y => y != null)).Select(x => (x.Key, x.Value)))
                {
                    if (progressForm != null && progressForm.IsCancelled)
                    {
                        return CancelAndLogReason("User cancelled via progress bar while adding field points.");
                    }

                    progressForm?.SetMessage("Field Points Placement:" + Environment.NewLine);
                    progressForm?.Increment();

                    using (var fieldPointPlacement = new Transaction(doc, "Hanger Field Points Placement"))
                    {
                        fieldPointPlacement.Start();

                        try
                        {
                            PlaceHangerFieldPoints(doc, ruleDefinitionPair);
                            fieldPointPlacement.Commit();
                        }
                        catch (Exception ex)
                        {
                            fieldPointPlacement.RollBack();
                            Log.Instance.Error(ex);
                            progressForm?.Close();
                            return Result.Failed;
                        }
                    }
                }

                progressForm?.Close();

                // Assimilate merges the committed transactions into one undo entry named "Hanger
                // Placement".
                TransGroup.Assimilate();
            }

            return Result.Succeeded;
        }
    }
}
