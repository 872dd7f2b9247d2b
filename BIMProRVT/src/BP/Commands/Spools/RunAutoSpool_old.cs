/*
 * Groups piping elements of the active Revit selection or view into spool assemblies, one service
 * at a time, under limits the user sets in a dialog. RunMethod wraps runAutoSpool in a
 * warning-suppression handler. runAutoSpool sorts elements into buckets by service name, then for
 * each checked service starts a depth-first walk in getSpoolElementSet from each free element;
 * that walk may cut straights through cutPipeAndContinue, and createSpool turns each resulting id
 * set into an assembly. Elements left loose go through addElementsToSpoolOrCreate, and o-lets are
 * attached last by spoolOLets. The fields _existingSpoolIdWithMemberIds, _assemblies and
 * _hostIdInsulations are filled in runAutoSpool before the helpers read them, and naming, optional
 * coloring and sheets follow inside one outer transaction group.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using DataMapper_Revit;
using ObroLix.HELPERS;
using ObroLix.HELPERS.FabParts;
using ObroLix.BRADELIA.WPF;
using ObroLix.ProjectManagement;
using ObroLix.Spools;
using ObroLix.Spools.UI;
using BradeLia.Common.Enumerations;
using BradeLia.Logging;
using BradeLia.Logging.Analytics;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.FabricationParts;
using BradeLia.Revit.Ribbon;
using BradeLia.Revit.Utilities;
using ElementUtils = ObroLix.HELPERS.ElementUtils;
using BradeLia.UI.Extensions;
using BradeLia.XMLSettings;
using EvteRex.DataModels.Colors;
using Revit_Core.Controllers;
using Revit_Core.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using ViewFrames_Revit.Sheets;
using Element = Autodesk.Revit.DB.Element;

namespace BP.Commands.Spools
{
    /// <summary>
    /// With manual transaction mode Revit opens no transaction for the command, so the code below
    /// opens its own Transactions and TransactionGroups around each model change.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunAutoSpool_old : ObroLix.HELPERS.IBIMProCommand
    {
        internal static string ToolTipDes = "Establish rules for Spool creation and run a protocol-based algorithm to create Spools for specified systems.";

        /// <summary>
        /// Maps a service name to the elements that carry it. The keys are what RunAutoSpoolDlg
        /// receives, and the routing loop indexes this map with each chosen setting's SystemName,
        /// so a setting has to name one of these keys.
        /// </summary>
        private Dictionary<string, List<Element>> _serviceElementSets;
        /// <summary>
        /// Insulation and lining models keyed by the integer id of the element they sit on, filled
        /// in runAutoSpool from the whole document. cutPipeAndContinue looks up the original pipe
        /// here so the pieces created by a cut get the same insulation or lining appended.
        /// </summary>
        private Dictionary<int, List<ObroLix.HELPERS.InsulationLiningBaseModel>> _hostIdInsulations;
        /// <summary>
        /// Snapshot of spool id to member ids, taken before routing and extended after each
        /// service's routing phase. addElementsToSpoolOrCreate checks IsInSpool against this map,
        /// so spools created in the loose-element phase of the same service are not in it;
        /// createSpool builds its own fresh map instead of reading this one.
        /// </summary>
        private Dictionary<ElementId, List<ElementId>> _existingSpoolIdWithMemberIds;
        private ObroLix.ProjectManagement.FabProObjectFactory _factory = null;
        /// <summary>
        /// Naming context: seeded with the spools GetAllSpools returns and appended with each spool
        /// as it is named, so later spools in the naming loop are named with the earlier ones in
        /// view.
        /// </summary>
        private List<AssemblyInstance> _assemblies = new List<AssemblyInstance>();

        internal override bool RequireNetwork
        {
            get { return false; }
        }

        internal override bool RequireJob
        {
            get { return true; }
        }

        internal override bool RequirePackage
        {
            get { return false; }
        }

        /// <summary>
        /// Hides the base Factory with new. The factory is built on first access once Doc is set
        /// and reused afterwards; before Doc exists it returns null, and ElementPool then yields
        /// null through the conditional access.
        /// </summary>
        internal new ObroLix.ProjectManagement.FabProObjectFactory Factory
        {
            get
            {
                if (this._factory == null && this.Doc != null)
                {
                    this._factory = new ObroLix.ProjectManagement.FabProObjectFactory(this.Doc, new Creation.FabProObjectSettings());
                }

                return this._factory;
            }
        }

        internal ObroLix.HELPERS.Creation.BIMProElementPool ElementPool
        {
            // The as cast also gives null when the factory's pool is of another type.
            get { return Factory?.ElementPool as ObroLix.HELPERS.Creation.BIMProElementPool; }
        }

        /// <summary>
        /// A new button object is built on each read; ButtonID ties it to this command's Name and
        /// visibility follows RibbonBuilder's default predicate.
        /// </summary>
        internal override BradeLiaButton Button
        {
            get
            {
                return new BradeLiaStackedButton()
                {
                    ButtonName = "Auto Spool Pipe",
                    ButtonID = this.Name,
                    GroupName = "Spools",
                    Order = 2,
                    SmallIcon = EmbeddedResource.AutoSpool_16.IntPtr,
                    LargeIcon = EmbeddedResource.AutoSpool_32.IntPtr,
                    LargeDarkIcon = EmbeddedResource.AutoSpool_32_Dark.IntPtr,
                    SmallDarkIcon = EmbeddedResource.AutoSpool_16_Dark.IntPtr,
                    ToolTip = ToolTipDes,
                    VisibilityPredicate = delegate ()
                    {
                        return RibbonBuilder.VisibilityDefault();
                    }
                };
            }
        }

        /// <summary>
        /// The CreateSpool warning handler is attached for the whole run; runAutoSpool and
        /// createSpool also attach the same handler around their own work.
        /// </summary>
        private protected override Result RunMethod()
        {
            ActiveUIDoc.Application.Application.FailuresProcessing += ObroLix.HELPERS.Application.FabPro1.SuppressCreateSpoolWarning;
            Result result = this.runAutoSpool();
            ActiveUIDoc.Application.Application.FailuresProcessing -= ObroLix.HELPERS.Application.FabPro1.SuppressCreateSpoolWarning;

            return result;
        }

        /// <summary>
        /// Each return statement here gives Result.Succeeded, including the cancel exits; a failure
        /// during routing is reported by setting the ResultTracker status to Failed rather than
        /// through the return value.
        /// </summary>
        private Result runAutoSpool()
        {
            // Collections
            this._serviceElementSets = new Dictionary<string, List<Element>>();
            this._existingSpoolIdWithMemberIds = new Dictionary<ElementId, List<ElementId>>();
            // Existing spools are recorded before anything is created, both as the membership
            // snapshot and as the starting naming context in _assemblies.
            var olds = SpoolHelpers_Revit.GetAllSpools(this.Doc, false);
            foreach (var old in olds)
            {
                this._existingSpoolIdWithMemberIds.Add(old.Id, old.GetMemberIds().ToList());
            }

            if (_assemblies == null)
            {
                _assemblies = new List<AssemblyInstance>();
            }
            this._assemblies.AddRange(olds);
            List<Element> ElementsInView = new List<Element>();
            // The insulation map is created only when null; entries found below are appended to
            // whatever it already holds.
            if (_hostIdInsulations == null)
            {
                _hostIdInsulations = new Dictionary<int, List<InsulationLiningBaseModel>>();
            }
            // Declared outside the sheet branch because the sheet step near the end reads its
            // ExitState again.
            RunCreateDiySpoolSheetDlg _sheetSettings_Form = null;

            // Get selected elements, if none get all elements in view
            foreach (ElementId id in this.ActiveUIDoc.Selection.GetElementIds())
            {
                // A non-empty selection limits the run to the selected elements; only an empty
                // selection widens it to everything in the view.
                ElementsInView.Add(this.Doc.GetElement(id));
            }
            if (ElementsInView.Count == 0)
            {
                ElementsInView = ElementUtils.GetAllElementsInView(this.Doc, false);
            }

            // Every InsulationLiningBase in the document is indexed by host id, not just those in
            // the view. Example: two linings on host 1001 give one key 1001 holding a list of two
            // models.
            IEnumerable<InsulationLiningBase> ils = new FilteredElementCollector(this.Doc).OfClass(typeof(InsulationLiningBase)).Cast<InsulationLiningBase>();
            foreach (InsulationLiningBase bi in ils)
            {
                InsulationLiningBaseModel model = new InsulationLiningBaseModel(bi);
                if (_hostIdInsulations.ContainsKey(bi.HostElementId.GetValue_Integer()))
                {
                    _hostIdInsulations[bi.HostElementId.GetValue_Integer()].Add(model);
                }
                else
                {
                    _hostIdInsulations.Add(bi.HostElementId.GetValue_Integer(), new List<InsulationLiningBaseModel>() { model });
                }
            }
            StringComparison stComp = System.StringComparison.InvariantCultureIgnoreCase;
            foreach (Element elt in ElementsInView)
            {
                var name = ElementUtils.GetElementServiceName(elt, this.Doc);
                // An element is bucketed only when its service name is non-empty, does not contain
                // "Undefined" in any letter case, and its category is in MEPTraversableCategories.
                // Example: a pipe on service "Domestic Cold" joins that bucket, while a name such
                // as "UNDEFINED" or a null category drops the element.
                if (name != String.Empty && name.IndexOf("Undefined", stComp) < 0 && elt.Category!=null && CategoryHelpers.MEPTraversableCategories.Contains((BuiltInCategory)elt.Category.Id.GetValue_Integer()))
                {
                    if (this._serviceElementSets.ContainsKey(name))
                    {
                        this._serviceElementSets[name].Add(elt);
                    }
                    else
                    {
                        this._serviceElementSets.Add(name, new List<Element>() { elt });
                    }
                }
            }

            // Show settings dialog
            var runAutoSpoolDlg = new RunAutoSpoolDlg(this._serviceElementSets);
            // The dialog lists the bucket keys and returns per-service settings; nothing in the
            // model has changed yet, so cancelling here leaves the document untouched.
            runAutoSpoolDlg.ShowDialog();

            // Cancel out if dialog was cancelled
            if (!runAutoSpoolDlg.DialogResult.GetValueOrDefault())
            {
                // A null or false DialogResult both count as cancel.
                return Result.Succeeded;
            }

            // Convert values into feet for Revit
            var settings = runAutoSpoolDlg.Settings;
            // Settings are logged before the diameter limits are converted, so the log shows the
            // dialog's own values.
            Log.Instance.Info("Settings: " + settings.Serialize());
            Log.Instance.Info("View: " + this.ActiveUIDoc.ActiveView.Id.ToString());

            // Has to run before any diameter comparison below, because MinDiameter and MaxDiameter
            // are compared directly with ElementUtils.GetDiameter results.
            this.adjustDiameterSettings(settings);

            // Collect sheet settings if needed
            SpoolSheetSettings sheetSettings = null;
            // Sheet settings are asked for before any transaction starts, so an ExitState of None
            // ends the command with no model change.
            if (settings.CreateSheets)
            {
                _sheetSettings_Form = new RunCreateDiySpoolSheetDlg(ActiveUIDoc, null);
                _sheetSettings_Form.ShowDialog();
                if (_sheetSettings_Form.ExitState == ObroLix.BRADELIA.WPF.Controls.BIMProWindow.ExitState.None)
                {
                    return Result.Succeeded;
                }

                sheetSettings = _sheetSettings_Form.Settings;
            }

            // Get the settings that are checked off for routing
            var selectedSettings = settings.AutoSpoolSettings.Where(p => p.IsChecked).ToList();
            // With no checked service there is nothing to route; a warning is shown and the
            // command ends as succeeded.
            if (selectedSettings.Count <= 0)
            {
                System.Windows.Forms.MessageBox.Show("No Services selected for Spooling.", "Invalid Selection", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return Result.Succeeded;
            }

            // CreateSpoolSettings from the settings folder supply ColorSpools and the spool naming
            // option used after routing.
            var createSettings_XML = new SettingsXML<CreateSpoolSettings>(this.SettingsFolderPath).XMLSettings;

            // Prep for Progress Bar
            int count = selectedSettings.Count + 1;
            // Progress steps: one per checked service plus one for naming, two for coloring and
            // one for sheets. Example: three services with coloring and sheets give 3 + 1 + 2 + 1
            // = 7.
            if (createSettings_XML.ColorSpools)
            {
                count += 2;
            }

            if (settings.CreateSheets)
            {
                count++;
            }

            // First() cannot fail here because selectedSettings was checked to be non-empty.
            var progress = new ProgressForm("BIMPro Auto Spool", "Running BIMPro Auto Spool Routing: " + selectedSettings.First().SystemName + Environment.NewLine, count, true, true, true);
            // Used as the undo name of the outer group and of each per-service group.
            string sheetsCreated = runAutoSpoolDlg.Settings.CreateSheets ? "BIMPro Auto Spool with Spool Sheets" : "BIMPro Auto Spool";

            // Create spools
            var spoolsWithSettings = new List<Tuple<SpoolAssembly, AutoSpoolSetting>>();
            // Each spool is stored with the setting of the service that produced it, so naming can
            // use that service's Prefix.
            var assembliesToColor = new List<AssemblyInstance>();
            // Statuses set inside this block, Failed or Cancelled, are read from the tracker; the
            // cancel message getter is registered on every path before the block ends.
            using (var routingTracker = new ResultTracker($"Spools Created (sheets = {runAutoSpoolDlg.Settings.CreateSheets})", assembliesToColor))
            {
                try
                {
                    int progressValue = 0;
                    // The outer group spans routing, naming, coloring and sheets; the Assimilate
                    // at the end merges them into one undo entry.
                    using (TransactionGroup tgMain = new TransactionGroup(this.Doc, sheetsCreated))
                    {
                        tgMain.Start();

                        // The inner group holds only spool creation, so naming and later steps run
                        // outside it while still inside the outer group.
                        using (TransactionGroup tg = new TransactionGroup(this.Doc, "Create Spools"))
                        {
                            tg.Start();

                            //Handle the CreateSpoolFailure warning message. This warning message pops up when element other than Pipe, FabPart or FamilyInstance 
                            //has been added to a spool
                            ActiveUIDoc.Application.Application.FailuresProcessing += ObroLix.HELPERS.Application.FabPro1.SuppressCreateSpoolWarning;
                            // Attached again here and detached after the service loop, nested
                            // inside the subscription made by RunMethod.
                            foreach (var setting in selectedSettings)
                            {
                                // A cancel between services merges the spools made so far and
                                // leaves the loop; the HasEnded check after the loop then avoids a
                                // second Assimilate.
                                if (progress.IsCancelled)
                                {
                                    tg.Assimilate();
                                    break;
                                }
                                
                                // The indexer needs setting.SystemName to be a key of
                                // _serviceElementSets, otherwise the KeyNotFoundException ends in
                                // the outer catch. Elements for which Create gives null are
                                // dropped.
                                var filteredBimproElements = this._serviceElementSets[setting.SystemName]
                                    .Select(p => BIMProElement_Revit.Create(p, this.ElementPool)).Where(p => p != null).ToList();

                                // One group per service, so each service's spools are committed as
                                // a unit inside the inner group.
                                using (TransactionGroup tg1 = new TransactionGroup(Doc, sheetsCreated))
                                {
                                    tg1.Start();
                                    List<SpoolAssembly> spools = new List<SpoolAssembly>() { };
                                    // Serves as the visited list for this service:
                                    // getSpoolElementSet receives it by reference and adds the
                                    // elements it walks through, and rejected seeds are added here
                                    // too; the seed loop skips anything already in it.
                                    List<ElementId> ejectedLoosedElements = new List<ElementId>();
                                    // Progress is re-based on this service's element count.
                                    progress.SetNewTotal(filteredBimproElements.Count + 1);

                                    // Auto Spool Routing
                                    List<ElementId> spoolActiveAddIds = new List<ElementId>();
                                    // O-lets and taps met during routing, held back so spoolOLets
                                    // can attach them once the spools exist.
                                    List<ElementId> spoolActiveUpstreamAddIds = new List<ElementId>();
                                    List<AssemblyInstance> assembliesToAdd = new List<AssemblyInstance>(); // This is so that we can have the existing spools to be collected and if added to, reset their paramters.
                                    foreach (var bimProElt in filteredBimproElements)
                                    {
                                        try
                                        {
                                            // A cancel inside the element loop commits what this
                                            // service has built and leaves the loop; the check
                                            // after the loop then skips the loose-element and
                                            // o-let phases.
                                            if (progress.IsCancelled)
                                            {
                                                tg1.Commit();
                                                break;
                                            }


                                            // Elements that cannot join an assembly are marked
                                            // visited so the walk does not pull them in later.
                                            if (!SpoolHelpers_Revit.IsValidForAssembly(bimProElt.Element))
                                            {
                                                ElementId eltId = bimProElt.Element.Id;
                                                if (!ejectedLoosedElements.Contains(eltId))
                                                {
                                                    ejectedLoosedElements.Add(eltId);
                                                }
                                                continue;
                                            }

                                            // O-lets and taps never seed a spool; they are queued
                                            // for spoolOLets and marked visited.
                                            if (bimProElt.IsOLetOrTap || bimProElt.Element.IsOLetOrHalfCoupling())
                                            {
                                                if (!spoolActiveUpstreamAddIds.Contains(bimProElt.Element.Id))
                                                {
                                                    spoolActiveUpstreamAddIds.Add(bimProElt.Element.Id);
                                                }
                                                ejectedLoosedElements.Add(bimProElt.Element.Id);
                                                continue;
                                            }

                                            Element elt = bimProElt.Element;

                                            // See if element is valid
                                            if (!elt.IsValidObject)
                                            {
                                                // Earlier cuts and assembly edits in this loop
                                                // change the model, so an element held in the list
                                                // may no longer be valid.
                                                continue;
                                            }

                                            // Skip past any elements in the skip list
                                            if (ejectedLoosedElements.Contains(elt.Id))
                                            {
                                                // Anything taken by an earlier seed's walk or
                                                // rejected before is skipped here.
                                                continue;
                                            }


                                            var diameter = ElementUtils.GetDiameter(elt);
                                            // Seed filter: an excluded valve or equipment, a zero
                                            // diameter, or one outside MinDiameter to MaxDiameter
                                            // rejects the element and marks it visited. Example:
                                            // with limits 0.1667 and 0.5, an element of diameter
                                            // 0.6667 is rejected. Unlike getSpoolElementSet, the
                                            // diameter is not rounded here.
                                            if ((elt.IsValve() && !setting.IncludeValves) || (bimProElt.IsEquipment && !setting.SpoolEquipment)
                                                || diameter == 0 || diameter > setting.MaxDiameter || diameter < setting.MinDiameter)
                                            {
                                                ejectedLoosedElements.Add(elt.Id);
                                                continue;
                                            }

                                            // Per-seed limits. A WeightMax or MaxChangeInElevation
                                            // of zero or less switches that limit off, and the ref
                                            // values below carry length, weight, turns and the
                                            // elevation flag through every recursive call of one
                                            // walk.
                                            bool failedParsing = false;
                                            bool _maxElevationChangeHit = false;
                                            bool skipWeight = setting.WeightMax <= 0;
                                            bool skipElevation = setting.MaxChangeInElevation <= 0;
                                            double maxLengthElt = 0;
                                            double startElevation = 0;
                                            double maxWeightElt = 0;
                                            int currTurns = 0;
                                            if (!skipElevation)
                                            {
                                                startElevation = ElementUtils.GetElevation(elt);
                                                // double.MinValue from GetElevation means no
                                                // elevation is available, which also switches the
                                                // elevation limit off for this walk.
                                                skipElevation = startElevation == double.MinValue;
                                            }

                                            List<ElementId> _newSpool = getSpoolElementSet(bimProElt, settings,
                                                    setting, progress, startElevation, ref maxLengthElt, ref maxWeightElt, ref currTurns, ref ejectedLoosedElements, ref spoolActiveUpstreamAddIds,
                                                    ref skipWeight, ref skipElevation, ref _maxElevationChangeHit, filteredBimproElements);

                                            // An empty result means getSpoolElementSet refused the
                                            // seed itself.
                                            if (_newSpool == null || _newSpool.Count <= 0)
                                            {
                                                continue;
                                            }

                                            // Sets of up to three ids get the small-spool checks:
                                            // a lone weld or joint is dropped, and so is a set
                                            // whose only countable part is one fitting with no
                                            // straight, unless SingleEltSpoolsFitAcc allows it.
                                            // Dropped ids stay in the visited list.
                                            if (_newSpool.Count <= 3)
                                            {
                                                // If no single element spools are allowed
                                                // Skip spool if starting pipe is a MEP Fabrication joint
                                                // Skip spool if our singular flange is a fitting/accessory
                                                if (skipIfSingleSpoolIsJoint(_newSpool) || skipIfSingleSpoolFittingOrAccessory(setting, _newSpool, filteredBimproElements))
                                                {
                                                    continue;
                                                }
                                            }

                                            // Create Spool
                                            SpoolAssembly spool = null;

                                            // Each spool gets its own transaction inside the
                                            // service group, so a failure rolls back only that
                                            // spool and is logged.
                                            using (Transaction ta = new Transaction(Doc, "Create Spool"))
                                            {
                                                ta.Start();

                                                try
                                                {
                                                    spool = createSpool(ActiveUIDoc, _newSpool);
                                                    // createSpool returns a SpoolAssembly with an empty
                                                    // element list; the matching wrapped elements are
                                                    // attached here.
                                                    spool.SpoolElements = filteredBimproElements.Where(p => _newSpool.Contains(p.Element.Id)).ToList();
                                                    spools.Add(spool);

                                                    ta.Commit();
                                                }
                                                catch (Exception ex)
                                                {
                                                    ta.RollBack();
                                                    failedParsing = true;
                                                    Log.Instance.Error(ex);
                                                }
                                            }
                                            // Only spools whose creation committed are registered
                                            // for the membership snapshot.
                                            if (!failedParsing && spool.Assembly.IsValidObject)
                                            {
                                                assembliesToAdd.Add(spool.Assembly);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            Log.Instance.Error(ex);
                                        }
                                    }

                                    if (progress.IsCancelled)
                                    {
                                        continue;
                                    }
                                    // Commit closes the routing phase and Start reopens the same
                                    // group for the loose-element and o-let phase, which the
                                    // Assimilate below merges.
                                    tg1.Commit();
                                    tg1.Start();

                                    // Add elements to our existing assemblies
                                    foreach (var added in assembliesToAdd)
                                    {
                                        // New spools join the membership snapshot so the
                                        // loose-element phase can merge into them through
                                        // IsInSpool.
                                        if (!this._existingSpoolIdWithMemberIds.ContainsKey(added.Id))
                                        {
                                            this._existingSpoolIdWithMemberIds.Add(added.Id, added.GetMemberIds().ToList());
                                        }
                                    }

                                    // Leftovers are elements still outside any assembly that can
                                    // join one, sorted by integer id so the loose-element phase
                                    // handles them in a fixed order.
                                    List<BIMProElement_Revit> remainingBimproElements = filteredBimproElements.Where(elt => (elt.Element.AssemblyInstanceId == ElementId.InvalidElementId || elt.Element.AssemblyInstanceId == null) && SpoolHelpers_Revit.IsValidForAssembly(elt.Element))
                                        .OrderBy(elt => elt.Element.Id.GetValue_Integer()).ToList();

                                    if (remainingBimproElements.Count > 0)
                                    {
                                        List<Element> restOfParts = new List<Element>();
                                        foreach (var part in remainingBimproElements)
                                        {
                                            restOfParts.Add(part.Element);
                                        }
                                        // Spools created by the loose-element phase are added to
                                        // this service's list for naming; elements it only merges
                                        // into existing spools produce no new entry.
                                        spools.AddRange(addElementsToSpoolOrCreate(progress, restOfParts, setting, runAutoSpoolDlg.Settings.CreateSheets, filteredBimproElements));
                                    }

                                    // Spool O-Lets last
                                    if (setting.TakeOLets && spoolActiveUpstreamAddIds.Count > 0)
                                    {
                                        // O-lets go last because each one joins the spool of a
                                        // neighbour, which has to exist by this point.
                                        spoolOLets(spoolActiveUpstreamAddIds);
                                    }

                                    // Count the number of spools created
                                    foreach (var spool in spools)
                                    {
                                        // Both routing and loose-element spools of this service
                                        // are paired with its setting here.
                                        spoolsWithSettings.Add(new Tuple<SpoolAssembly, AutoSpoolSetting>(spool, setting));
                                    }

                                    tg1.Assimilate();
                                }

                                // Increment Progress Bar (Logic here because functions that do 
                                // this work are recursive or need to work on a subset of parts)
                                if (setting != selectedSettings.Last())
                                {
                                    // The message names the next service; setting is compared by
                                    // reference with the last entry to detect the final one.
                                    progress.SetMessage("Running BIMPro Auto Spool Routing: " +
                                                    selectedSettings[selectedSettings.IndexOf(setting) + 1].SystemName +
                                                    Environment.NewLine + spoolsWithSettings.Count + " Spools Created" + Environment.NewLine);
                                }
                                // The per-element totals set during routing are replaced by the
                                // overall total, and the bar is placed at this service's index
                                // before stepping on.
                                progress.SetNewTotal(count);
                                progress.SetValue(progressValue);
                                progressValue++;
                                progress.Increment();
                            }

                            // Ends the nested subscription made before the service loop.
                            ActiveUIDoc.Application.Application.FailuresProcessing -= ObroLix.HELPERS.Application.FabPro1.SuppressCreateSpoolWarning;
                            // A cancel has already merged this group.
                            if (!tg.HasEnded())
                            {
                                tg.Assimilate();
                            }
                        }

                        // Post-processing declarations
                        progress.SetMessage("Running BIMPro Auto Spool Routing: Naming Spools for the" + " " + spoolsWithSettings.Count + " Spools Created" +
                                            Environment.NewLine);
                        // One progress step covers the naming transaction.
                        progress.Increment();

                        // All naming runs in one transaction, so an exception on any spool rolls
                        // back names and parameters for all of them.
                        using (Transaction t = new Transaction(Doc, "Spool Post-Processing"))
                        {
                            t.Start();
                            try
                            {
                                foreach (var tup in spoolsWithSettings)
                                {
                                    var spool = tup.Item1;
                                    // Members are mapped through ElementPool, and OfType keeps
                                    // only BIMProElement_Revit entries.
                                    var bimProElts = spool.Assembly.GetMemberIds().Select(p =>
                                        this.Doc.GetElement(p)).Select(p => this.ElementPool[p]).OfType<BIMProElement_Revit>().Where(p => p != null).ToList();
                                    bool multiZone = false;
                                    string name = null;
                                    // ByServiceAbbreviation and ByExistingSpools use the service's
                                    // own Prefix, ByPrefix uses the single Prefix from
                                    // CreateSpoolSettings, and None or RevitDefault leave name
                                    // null so the assembly keeps the type name Revit gave it.
                                    switch (createSettings_XML.SpoolNameGenerationOption)
                                    {
                                        case SpoolNameGenerationOption.ByServiceAbbreviation:
                                            name = SpoolHelpers_Revit.CreateSpoolNameByServiceAbbreviation(bimProElts, this._assemblies, createSettings_XML, out multiZone, tup.Item2.Prefix);
                                            break;
                                        case SpoolNameGenerationOption.ByExistingSpools:
                                            name = SpoolHelpers_Revit.CreateSpoolNameByCustomConventionMatching(bimProElts, ElementPool, Doc, this._assemblies, createSettings_XML, out multiZone, tup.Item2.Prefix);
                                            break;
                                        case SpoolNameGenerationOption.ByPrefix:
                                            name = SpoolHelpers_Revit.CreateSpoolNameByPrefix(createSettings_XML.Prefix, this._assemblies, createSettings_XML, out multiZone);
                                            break;
                                        case SpoolNameGenerationOption.None:
                                            break;
                                        case SpoolNameGenerationOption.RevitDefault:
                                            break;
                                    }

                                    // Member parameters are cleared before SetSpoolParameters
                                    // writes the new spool's values.
                                    SpoolSheet.ClearElementParameters(bimProElts, true, true);

                                    SpoolHelpers_Revit.SetSpoolParameters(this.Doc, spool);

                                    // An empty or whitespace name changes nothing, so the three
                                    // setters run only with a generated name.
                                    if (!string.IsNullOrWhiteSpace(name))
                                    {
                                        spool.Assembly.AssemblyTypeName = name;
                                        spool.Assembly.SetAssemblyFabPartSpoolNames(name);
                                        spool.Assembly.SetAssemblyMemberSpoolNameParameters(name);
                                    }

                                    // Appended whether or not a name was set, so the next spool's
                                    // name is generated with this one in the context.
                                    this._assemblies.Add(spool.Assembly);
                                }

                                t.Commit();
                            }
                            catch (Exception ex)
                            {
                                t.RollBack();
                                Log.Instance.Error(ex);
                            }
                        }

                        // COLOR spools
                        if (createSettings_XML.ColorSpools && spoolsWithSettings.Count > 0)
                        {
                            // Runs only when coloring is on and at least one spool was made; the
                            // two progress steps counted for it are skipped otherwise.
                            progress.SetMessage("Running BIMPro Auto Spool Routing: Coloring Spools for the" + " " + spoolsWithSettings.Count + " Spools Created" +
                                           Environment.NewLine);
                            progress.Increment();

                            var assemblies = spoolsWithSettings.Where(p => p != null && p.Item1 != null && p.Item1.Assembly != null).Select(p => p.Item1.Assembly).ToList();
                            List<ZalraVel.ColorSelection> availableColorSelections = new List<ZalraVel.ColorSelection>();
                            var colorSettings = new SettingsXML<ColorSpoolsSettings>(BradeLia.Revit.Application.RevitRunTime.SettingsFileLocation);
                            // An empty color list is replaced by the defaults before conversion,
                            // and SerializeToXML below then writes them back to the settings file.
                            if (!colorSettings.XMLSettings.Settings.Any())
                            {
                                colorSettings.XMLSettings.GetDefaultSettings();
                            }

                            availableColorSelections.convertSettingToSelection(colorSettings.XMLSettings.Settings);

                            // Only the assemblies created in this run are colored, passed by id.
                            Color_Controller_Revit colorer = new Color_Controller_Revit(ActiveUIDoc, Revit_Core.Controllers.ColorCommand.AutoSpool, availableColorSelections, assemblies.Select(p => p.Id).ToList());
                            colorer.ApplyColor();
                            colorSettings.SerializeToXML();

                            progress.SetMessage("Running BIMPro Auto Spool Routing: " + spoolsWithSettings.Count + " Spools successfully colored" +
                                           Environment.NewLine);
                            progress.Increment();
                        }

                        // CREATE sheets
                        if (!progress.IsCancelled && settings.CreateSheets)
                        {
                            // Skipped after a cancel and when no spool was made.
                            if (spoolsWithSettings.Count > 0)
                            {
                                // An ExitState of None already ended the command earlier, so this
                                // check passes whenever this point is reached with sheets
                                // requested.
                                if (_sheetSettings_Form.ExitState != ObroLix.BRADELIA.WPF.Controls.BIMProWindow.ExitState.None)
                                {
                                    // Disable spool creation warning message
                                    // Supressing spool warnings to avoid failure when sheets are getting created
                                    ActiveUIDoc.Application.Application.FailuresProcessing += ObroLix.HELPERS.Application.FabPro1.SuppressCreateSpoolSheetWarning;
                                    // A separate handler suppresses sheet warnings for the span of
                                    // CreateSpoolSheets only.
                                    var _lstOfAssemblies = spoolsWithSettings.Where(p => p != null && p.Item1 != null && p.Item1.Assembly != null)
                                        .Select(p => p.Item1.Assembly).ToList();

                                    var dataMapper = Doc.GetDataMapDirector(this.SettingsFolderPath, ObroLix.DrawingAndProductivity.DataMapperCommands.None);
                                    SpoolSheet.CreateSpoolSheets(ActiveUIDoc, _lstOfAssemblies, sheetSettings, dataMapper, false);

                                    // Enable spool creation warning message
                                    ActiveUIDoc.Application.Application.FailuresProcessing -= ObroLix.HELPERS.Application.FabPro1.SuppressCreateSpoolSheetWarning;
                                }
                            }
                        }

                        // The main group is merged here, after a cancel too.
                        if (!tgMain.HasEnded())
                        {
                            // Merged here on both the normal and the cancel path; HasEnded guards
                            // against ending the group twice.
                            tgMain.Assimilate();
                        }
                    }

                    // The selection is cleared afterwards, so a rerun without reselecting works on
                    // the whole view.
                    progress.Close();
                    this.ActiveUIDoc.Selection.SetElementIds(new List<ElementId>());
                } // End of main try
                catch (Exception ex)
                {
                    // Any exception leaves the tracker Failed with the exception's message, and
                    // progress is closed on this path too.
                    Log.Instance.Error(ex);
                    routingTracker.Results.ResultStatus = Results.Status.Failed;
                    routingTracker.StatusMesssageGetters[Results.Status.Failed] = x => $"AutoSpool Failed: {ex.Message}";
                    progress.Close();
                }

                if (progress.IsCancelled)
                {
                    // A cancel overrides a Failed status set above, since it is assigned later.
                    routingTracker.Results.ResultStatus = Results.Status.Cancelled;
                }

                routingTracker.StatusMesssageGetters[Results.Status.Cancelled] = x => "Cancelled by user.";
            } // End of ResultTracker disposal

            return Result.Succeeded;
        }

        /// <summary>
        /// Second phase for elements the walk left loose. Each pass starts a small set from one
        /// element and its direct neighbours; if a neighbour belongs to a spool in the snapshot,
        /// the set is merged into that spool, otherwise the set becomes a new spool. After three
        /// passes, elements still outside any assembly may each become a one-element spool. Only
        /// newly created spools are returned.
        /// </summary>
        private List<SpoolAssembly> addElementsToSpoolOrCreate(ProgressForm progress, List<Element> skippedElements, AutoSpoolSetting setting, bool createSheets, List<BIMProElement_Revit> filteredBimproElements)
        {

            var spools = new List<SpoolAssembly>();
            // Integer ids already merged or spooled in any pass; checked first so later passes
            // skip what earlier ones took.
            List<int> addedIds = new List<int>();
            // The same pass runs three times over the same list.
            for (int i = 0; i < 3; i++)
            {
                // Update the Progress Bar
                progress.SetNewTotal(skippedElements.Count + 1);
                progress.SetMessage("Parsing Loose Materials from " + setting.SystemName + ":" + Environment.NewLine);

                List<ElementId> _newSpoolFromLoose = new List<ElementId>();

                foreach (var element in skippedElements)
                {
                    if (progress.IsCancelled)
                    { return spools; }

                    // _length grows as neighbours join, while initLength keeps the element's own
                    // length for the filter below.
                    double _length = ElementUtils.GetLength(element);
                    double initLength = _length;
                    double currentDiam = Math.Round(ElementUtils.GetDiameter(element), 5);
                    // Filters the starting element: already taken, longer than MaxSpoolLength
                    // alone, an o-let, an excluded valve or equipment, not valid for an assembly,
                    // or a rounded diameter that is zero or out of range. Example: a
                    // MaxSpoolLength of 20 rejects a 24-long straight before any neighbour is
                    // looked at.
                    if (addedIds.Contains(element.Id.GetValue_Integer()) || initLength > setting.MaxSpoolLength || element.IsOLetOrHalfCoupling() || (element.IsValve() && !setting.IncludeValves) || (Extension.IsEquipment(element) && !setting.SpoolEquipment) || !SpoolHelpers_Revit.IsValidForAssembly(element)
                        || currentDiam == 0 || currentDiam > setting.MaxDiameter || currentDiam < setting.MinDiameter)
                    {
                        progress.Increment();
                        continue;
                    }
                    // Seeded with the element itself so GetNextConnectedElement treats it as
                    // visited while neighbours are looked up.
                    List<ElementId> uncheckedElements = new List<ElementId>();
                    _newSpoolFromLoose.Add(element.Id);
                    uncheckedElements.Add(element.Id);
                    bool addedSomething = false;
                    // Connectors sorted by id give a fixed neighbour order, and only one hop is
                    // taken per connector, so a set holds the element and its direct neighbours.
                    foreach (var conn in Connectors.GetConnectorsSortedById(element))
                    {
                        if (progress.IsCancelled)
                        { return spools; }

                        // Connectors without an origin and size cannot be followed and are passed
                        // over.
                        if (!conn.IsValidObject || !Connectors.ConnectorHasOriginAndSize(conn))
                        {
                            progress.Increment();
                            continue;
                        }
                        Element connectedElement = InventoryUtils.GetNextConnectedElement(conn, element, ref uncheckedElements, false);
                        if (connectedElement != null)
                        {
                            // Membership comes from the snapshot map rather than from the
                            // neighbour's AssemblyInstanceId.
                            bool isInSpool = SpoolHelpers_Revit.IsInSpool(new List<ElementId>() { connectedElement.Id }, this._existingSpoolIdWithMemberIds);
                            // Neighbours never taken: o-lets, excluded valves or equipment, and,
                            // with BreakAtFlanges, a flange already in a spool.
                            if (connectedElement.IsOLetOrHalfCoupling() || (connectedElement.IsValve() && !setting.IncludeValves) ||
                            (Extension.IsEquipment(connectedElement) && !setting.SpoolEquipment) || (isInSpool && Extension.IsFlange(connectedElement) && setting.BreakAtFlanges))
                            {
                                progress.Increment();
                                continue;
                            }

                            // A neighbour that is an assembly or is in a spool becomes the merge
                            // target for the whole current set.
                            if ((connectedElement is AssemblyInstance) || isInSpool)
                            {
                                if (!(connectedElement is AssemblyInstance))
                                {
                                    // When the neighbour sits in an assembly, the pair has to pass
                                    // the change-in-direction length rule before merging.
                                    if (connectedElement.AssemblyInstanceId != null && connectedElement.AssemblyInstanceId != ElementId.InvalidElementId)
                                    {
                                        if (!checkChangeInDirectionLengthValid(element, connectedElement, setting))
                                        {
                                            continue;
                                        }
                                    }
                                }
                                AssemblyInstance specialSpool = this.Doc.GetElement(connectedElement.AssemblyInstanceId) as AssemblyInstance;
                                double spoolLength = SpoolHelpers_Revit.GetSpoolLength(specialSpool);

                                // Over MaxSpoolLength the merge is refused unless the starting
                                // element is a coupling or a weld or joint, as a fabrication part
                                // or family instance. Example: set length 3 and spool length 18
                                // with a limit of 20 give 21, so a straight is not merged but a
                                // coupling is.
                                if (_length + spoolLength > setting.MaxSpoolLength)
                                {
                                    var fabPart = element as FabricationPart;
                                    if (fabPart == null || (!fabPart.IsCoupling() && !fabPart.IsWeldOrJoint()))
                                    {
                                        var fam = element as FamilyInstance;
                                        if (fam == null || (!fam.IsCoupling() && !fam.IsWeldOrJoint()))
                                        {
                                            continue;
                                        }
                                    }
                                }

                                // The set is reduced to assembly-category elements that are in no
                                // assembly and no group before AddMemberIds.
                                var ids = _newSpoolFromLoose.Select(p => this.Doc.GetElement(p)).ToList();

                                _newSpoolFromLoose = ids.Where(p =>
                                    p.Category != null && CategoryHelpers.AssemblyCategories.Contains((BuiltInCategory)p.Category.Id.GetValue_Integer())
                                    && p.AssemblyInstanceId == ElementId.InvalidElementId
                                    && p.GroupId == ElementId.InvalidElementId).Select(p => p.Id).ToList();

                                // Create our transaction
                                using (Transaction t1 = new Transaction(this.Doc, "Add to Spool"))
                                {
                                    t1.Start();
                                    try
                                    {
                                        if (_newSpoolFromLoose.Count > 0)
                                        {
                                            // After adding, the spool's length is recomputed from
                                            // all members and written to its FpLength parameter
                                            // when that parameter exists; updateSpoolLength only
                                            // ever raises the value.
                                            specialSpool.AddMemberIds(_newSpoolFromLoose);
                                            addedSomething = true;
                                            updateSpoolLength(specialSpool.GetMemberIds().ToList(), ref spoolLength);
                                            specialSpool.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpLength.GUID)?.Set(spoolLength);
                                            // Merged ids count as taken, so no later pass starts
                                            // from them.
                                            addedIds.AddRange(_newSpoolFromLoose.Select(p => p.GetValue_Integer()));
                                        }

                                        t1.Commit();
                                    }
                                    catch (Exception ex)
                                    {
                                        t1.RollBack();
                                        Log.Instance.Error(ex);
                                    }
                                }

                                // The next connector is examined after a merge attempt;
                                // addedSomething keeps the set from also becoming a new spool.
                                continue;
                            }

                            // A free neighbour joins the new set only if it fits, with the set's
                            // length so far, within MaxSpoolLength; its length is then added to it.
                            if (ElementUtils.GetLength(connectedElement) + _length <= setting.MaxSpoolLength)
                            {
                                // The set holds the starting element unless a merge above reduced
                                // it to nothing, so the direction rule is applied here only in
                                // that case.
                                if (_newSpoolFromLoose.Count < 1 && !checkChangeInDirectionLengthValid(element, connectedElement, setting))
                                {
                                    continue;
                                }
                                // Example: set length 6 and neighbour length 5 with a limit of 10
                                // give 11, so the neighbour is not added and only a progress step
                                // is taken; with a limit of 12 it joins and the set length becomes
                                // 11.
                                _newSpoolFromLoose.Add(connectedElement.Id);
                                uncheckedElements.Add(connectedElement.Id);
                                _length += ElementUtils.GetLength(connectedElement);
                            }
                            else
                            {
                                progress.Increment();
                            }
                        }
                    }

                    // If all of our elements were added to an existing spool
                    if (!addedSomething)
                    {
                        // Same small-set checks as in the routing loop; a dropped set is not
                        // recorded in addedIds, so a later pass may try it again.
                        if (_newSpoolFromLoose.Count <= 3)
                        {
                            if (skipIfSingleSpoolIsJoint(_newSpoolFromLoose) ||
                                skipIfSingleSpoolFittingOrAccessory(setting, _newSpoolFromLoose, filteredBimproElements))
                            {
                                _newSpoolFromLoose.Clear();
                                progress.Increment();
                                continue;
                            }
                        }

                        // Each new spool has its own transaction, so one failure rolls back only
                        // that spool.
                        SpoolAssembly spool = null;
                        // Create our transaction
                        using (Transaction t = new Transaction(this.Doc, "Create Spool"))
                        {
                            t.Start();
                            try
                            {
                                spool = createSpool(this.ActiveUIDoc, _newSpoolFromLoose);
                                spool.SpoolElements = filteredBimproElements.Where(p => _newSpoolFromLoose.Contains(p.Element.Id)).ToList();
                                spools.Add(spool);

                                t.Commit();
                            }
                            catch (Exception ex)
                            {
                                t.RollBack();
                                Log.Instance.Error(ex);
                            }
                        }
                        // Recorded after the transaction whatever its outcome, so no later pass
                        // starts from these ids.
                        addedIds.AddRange(_newSpoolFromLoose.Select(p => p.GetValue_Integer()));
                    }
                    _newSpoolFromLoose.Clear();
                    progress.Increment();
                }
            }

            // Final sweep: elements of the input list still in no assembly, in integer id order.
            var remainingElements = skippedElements.Where(elt => elt.AssemblyInstanceId == ElementId.InvalidElementId || elt.AssemblyInstanceId == null)
                .OrderBy(elt => elt.Id.GetValue_Integer()).ToList();

            if (remainingElements.Count <= 0)
            {
                return spools;
            }

            progress.SetNewTotal(remainingElements.Count);
            // Each survivor may become a one-element spool. Checks in order: valid, not a lone
            // weld or joint, allowed by the single-fitting rule, not an o-let, not an excluded
            // valve, rounded diameter in range, length within MaxSpoolLength and not a Pipe.
            foreach (Element _elt in remainingElements)
            {
                if (progress.IsCancelled)
                {
                    return spools;
                }

                // Validate object
                if (!_elt.IsValidObject)
                {
                    continue;
                }

                if (skipIfSingleSpoolIsJoint(_elt))
                {
                    continue;
                }

                // With SingleEltSpoolsFitAcc off, only fabrication straights get past this check,
                // because Pipe elements are refused further down.
                if (skipIfSingleSpoolFittingOrAccessory(setting, _elt))
                {
                    continue;
                }

                if (_elt.IsOLetOrHalfCoupling())
                {
                    continue;
                }

                if (_elt.IsValve() && !setting.IncludeValves)
                {
                    continue;
                }


                var diameter = Math.Round(ElementUtils.GetDiameter(_elt), 5);
                if (diameter == 0 || diameter > setting.MaxDiameter || diameter < setting.MinDiameter)
                {
                    continue;
                }

                var length = ElementUtils.GetLength(_elt);
                if (length > setting.MaxSpoolLength || _elt is Pipe)
                {
                    continue;
                }

                var fabPart = _elt as FabricationPart;
                // A fabrication straight also needs at least MinSpoolLength; other elements only
                // need the checks above. Example: with MinSpoolLength 2, a straight of 1.5 stays
                // loose while a fabrication elbow is spooled when SingleEltSpoolsFitAcc allows it.
                if (fabPart == null || fabPart.IsAStraight() == false || length >= setting.MinSpoolLength)
                {
                    SpoolAssembly spool = null;
                    // Create our transaction
                    using (Transaction t = new Transaction(this.Doc, "Create Spool"))
                    {
                        t.Start();
                        try
                        {
                            spool = createSpool(this.ActiveUIDoc, new List<ElementId>() { _elt.Id });
                            spool.SpoolElements = new List<BIMProElement_Revit>()
                            {
                                filteredBimproElements.FirstOrDefault(p => p.Element.Id == _elt.Id)
                            };

                            spools.Add(spool);
                            t.Commit();
                        }
                        catch (Exception ex)
                        {
                            t.RollBack();
                            Log.Instance.Error(ex);
                        }
                    }

                    progress.Increment();
                }
            }
            return spools;
        }

        /// <summary>
        /// Divides the diameter limits of every setting by 12, guarded by two static flags:
        /// conversion runs only when the dialog flag is set and the process flag is not, and both
        /// flags are flipped afterwards so a second call does not divide again. Example: 6 becomes
        /// 0.5 and 0.75 becomes 0.0625.
        /// </summary>
        private void adjustDiameterSettings(AutoSpoolSettingSet settings)
        {
            if (ObroLix.HELPERS.Application.FabPro1.ConvertedValuesInAutoSpoolDialog == true && ObroLix.HELPERS.Application.FabPro1.ConvertedValuesInAutoSpoolProcess == false)
            {
                foreach (var setting in settings.AutoSpoolSettings)
                {
                    setting.MinDiameter = Math.Round(setting.MinDiameter / 12, 5);
                    setting.MaxDiameter = Math.Round(setting.MaxDiameter / 12, 5);
                }
                ObroLix.HELPERS.Application.FabPro1.ConvertedValuesInAutoSpoolProcess = true;
                ObroLix.HELPERS.Application.FabPro1.ConvertedValuesInAutoSpoolDialog = false;
            }
        }

        /// <summary>
        /// Decides whether two connected elements may sit in one set around a turn. Each is classed
        /// as a turn fitting: fabrication elbows, plus tees when OnlyElbowChangeInDirection is off,
        /// or family fittings of elbow, plus tee, fit type. Both or neither being turns is valid;
        /// if only one is, the other must be shorter than LengthAfterChangeMax. Example: an elbow
        /// next to a straight of 4 with a maximum of 3 is invalid, while a straight of 2 is valid.
        /// </summary>
        private bool checkChangeInDirectionLengthValid(Element elt1, Element elt2, AutoSpoolSetting setting)
        {
            bool elt1IsElbow = false;
            bool elt2IsElbow = false;
            bool valid = false;

            var fabPart1 = elt1 as FabricationPart;
            if (fabPart1 != null)
            {
                // Fabrication straights never count as turns.
                if (!fabPart1.IsAStraight())
                {
                    var eltType = FabPartUtils.GetFabPartType(fabPart1);
                    if (setting.OnlyElbowChangeInDirection)
                    {
                        elt1IsElbow = eltType == FpFabricationPartType.Elbow ||
                                      eltType == FpFabricationPartType.Elbow_45 ||
                                      eltType == FpFabricationPartType.Elbow_90;
                    }
                    else
                    {
                        elt1IsElbow = eltType == FpFabricationPartType.Elbow ||
                                      eltType == FpFabricationPartType.Elbow_45 ||
                                      eltType == FpFabricationPartType.Elbow_90 ||
                                      eltType == FpFabricationPartType.Tee ||
                                      eltType == FpFabricationPartType.Tee_Reducing;
                    }
                }
            }
            else
            {
                var nonFabPart1 = elt1 as FamilyInstance;

                if (nonFabPart1 != null)
                {
                    // The fit type comes from the family's part-type parameter, not from the
                    // instance.
                    var fitType = ObroLix.HELPERS.Families.FamilyUtils.GetFitType(
                        ((Element)nonFabPart1.Symbol.Family).get_Parameter(BuiltInParameter.FAMILY_CONTENT_PART_TYPE).AsInteger());

                    if (setting.OnlyElbowChangeInDirection)
                    {
                        elt1IsElbow = fitType == FITTYPE.FP_Elbow;
                    }
                    else
                    {
                        elt1IsElbow = fitType == FITTYPE.FP_Elbow || fitType == FITTYPE.FP_Tee;
                    }
                }
            }

            var fabPart2 = elt2 as FabricationPart;
            if (fabPart2 != null)
            {
                if (!fabPart2.IsAStraight())
                {
                    var eltType = FabPartUtils.GetFabPartType(fabPart2);

                    if (setting.OnlyElbowChangeInDirection)
                    {
                        elt2IsElbow = eltType == FpFabricationPartType.Elbow ||
                                      eltType == FpFabricationPartType.Elbow_45 ||
                                      eltType == FpFabricationPartType.Elbow_90;
                    }
                    else
                    {
                        elt2IsElbow = eltType == FpFabricationPartType.Elbow ||
                                      eltType == FpFabricationPartType.Elbow_45 ||
                                      eltType == FpFabricationPartType.Elbow_90 ||
                                      eltType == FpFabricationPartType.Tee ||
                                      eltType == FpFabricationPartType.Tee_Reducing;
                    }
                }
            }
            else
            {
                var nonFabPart2 = elt2 as FamilyInstance;

                if (nonFabPart2 != null)
                {
                    var fitType = ObroLix.HELPERS.Families.FamilyUtils.GetFitType(
                        ((Element)nonFabPart2.Symbol.Family).get_Parameter(BuiltInParameter.FAMILY_CONTENT_PART_TYPE).AsInteger());

                    if (setting.OnlyElbowChangeInDirection)
                    {
                        elt2IsElbow = fitType == FITTYPE.FP_Elbow;
                    }
                    else
                    {
                        elt2IsElbow = fitType == FITTYPE.FP_Elbow || fitType == FITTYPE.FP_Tee;
                    }
                }
            }

            if (elt1IsElbow && elt2IsElbow || (!elt1IsElbow && !elt2IsElbow))
            {
                valid = true;
            }
            else if (elt1IsElbow && !elt2IsElbow)
            {
                valid = ElementUtils.GetLength(elt2) < setting.LengthAfterChangeMax;
            }
            else if (!elt1IsElbow && elt2IsElbow)
            {
                valid = ElementUtils.GetLength(elt1) < setting.LengthAfterChangeMax;
            }

            return valid;
        }

        /// <summary>
        /// Depth-first walk from one element that returns the ids taken at this level and below.
        /// Length, weight, turns, visited ids, o-lets and the skip and elevation flags are passed
        /// by reference, so every recursive call updates the same running totals for the whole walk
        /// from one seed. Expansion stops once MaxSpoolLength, WeightMax, MaxChangesInDirection or
        /// MaxChangeInElevation is reached, or at a flange when BreakAtFlanges is set.
        /// </summary>
        private List<ElementId> getSpoolElementSet(BIMProElement_Revit bimProElt, AutoSpoolSettingSet settingSet, AutoSpoolSetting setting, ProgressForm progress, double startElevation,
            ref double currSpoolLength, ref double currSpoolWeight, ref int currTurns, ref List<ElementId> visited, ref List<ElementId> oLetIds,
            ref bool skipWeight, ref bool skipElevation, ref bool maxElevationChangeHit, List<BIMProElement_Revit> filteredBimproElements)
        {
            // One progress step per call.
            progress.Increment();

            List<ElementId> currSpoolSet = new List<ElementId>();
            if (!SpoolHelpers_Revit.IsValidForAssembly(bimProElt.Element))
            {
                return currSpoolSet;
            }

            // An element met after the turn limit is reached returns an empty set, which ends that
            // branch.
            if (currTurns >= setting.MaxChangesInDirection)
            {
                return currSpoolSet;
            }

            // Meeting an o-let or tap records it for spoolOLets and adds nothing to the set.
            if (bimProElt.Element.IsOLetOrHalfCoupling() || bimProElt.IsOLetOrTap)
            {
                if (!oLetIds.Contains(bimProElt.Element.Id))
                {
                    oLetIds.Add(bimProElt.Element.Id);
                }

                return currSpoolSet;
            }

            if ((bimProElt.Element.IsValve() && !setting.IncludeValves) || (bimProElt.IsEquipment && !setting.SpoolEquipment))
            {
                return currSpoolSet;
            }

            // Rounded to five places before comparing with the limits, which
            // adjustDiameterSettings rounded the same way.
            var diameter = Math.Round(ElementUtils.GetDiameter(bimProElt.Element), 5);
            if (diameter == 0 || diameter > setting.MaxDiameter || diameter < setting.MinDiameter)
            {
                return currSpoolSet;
            }

            double currEltWeight = ElementUtils.GetWeight(bimProElt.Element);
            // One element with no weight turns the weight limit off for the rest of this walk,
            // since skipWeight is shared by reference.
            if (!skipWeight)
            {
                skipWeight = currEltWeight <= 0;
            }
            double currEltLength = ElementUtils.GetLength(bimProElt.Element);

            // Turns are counted only once the visited list has entries; an empty list means
            // nothing has been walked or rejected yet in this service.
            if (visited.Count > 0)
            {
                // In elbow mode a turn is an element of elbow form, otherwise any multi-direction
                // element. Couplings and welds or joints never count, and elements that are
                // neither fabrication parts nor family instances add no turn.
                if (setting.OnlyElbowChangeInDirection)
                {
                    if (bimProElt.FormType == FormType.Elbow)
                    {
                        var fabPart = bimProElt.Element as FabricationPart;
                        if (fabPart != null)
                        {
                            if (!fabPart.IsCoupling() && !fabPart.IsWeldOrJoint())
                            {
                                currTurns += 1;
                            }
                        }
                        else
                        {
                            var fam = bimProElt.Element as FamilyInstance;
                            if (fam != null && !fam.IsCoupling() && !fam.IsWeldOrJoint())
                            {
                                currTurns += 1;
                            }
                        }
                    }
                }
                else
                {
                    if (bimProElt.IsMultiDirection)
                    {
                        var fabPart = bimProElt.Element as FabricationPart;
                        if (fabPart != null)
                        {
                            if (!fabPart.IsCoupling() && !fabPart.IsWeldOrJoint())
                            {
                                currTurns += 1;
                            }
                        }
                        else
                        {
                            var fam = bimProElt.Element as FamilyInstance;
                            if (fam != null && !fam.IsCoupling() && !fam.IsWeldOrJoint())
                            {
                                currTurns += 1;
                            }
                        }
                    }
                }
            }

            // Length gate: the element is taken only if the running length plus its own stays
            // within MaxSpoolLength. When the running length is above MinSpoolLength and the
            // element does not fit, control goes to the cut branch at the end instead. Example
            // with Min 2 and Max 20: running 1 and element 25 return an empty set with no cut,
            // while running 15 and element 8 reach the cut branch if the element is straight.
            if (currSpoolLength <= setting.MinSpoolLength || currEltLength + currSpoolLength <= setting.MaxSpoolLength)
            {
                if (currEltLength + currSpoolLength > setting.MaxSpoolLength)
                {
                    return currSpoolSet;
                }
                // The element is now taken: its length joins the total and it is marked visited
                // below.
                currSpoolLength += currEltLength;
                // Past a turn, checkSpoolWeightAndContinue counts the weight; before any, it is
                // counted here, so WeightMax also ends a run with no turns.
                if (!skipWeight && currTurns == 0) currSpoolWeight += currEltWeight;
                currSpoolSet.Add(bimProElt.Element.Id);
                visited.Add(bimProElt.Element.Id);
                // Connectors come from the wrapped element's connector data; only Revit connector
                // entries are followed.
                foreach (var conn in bimProElt.ConnectorDatas.OfType<ConnectorData_Revit>().Select(p => p.Connector).ToList())
                {
                    Element _nextElement;
                    // Limits are re-checked before each connector because recursion through
                    // earlier connectors may already have raised the totals.
                    if (currSpoolLength > setting.MaxSpoolLength || currTurns >= setting.MaxChangesInDirection
                                                                 || currSpoolWeight > setting.WeightMax || maxElevationChangeHit)
                    {
                        break;
                    }

                    // Turn elements are passed to GetNextConnectedElement with the final flag set,
                    // other elements with it cleared.
                    if ((setting.OnlyElbowChangeInDirection && bimProElt.FormType == FormType.Elbow) || (!setting.OnlyElbowChangeInDirection && bimProElt.IsMultiDirection))
                    {
                        _nextElement = InventoryUtils.GetNextConnectedElement(conn, bimProElt.Element, ref visited, false, true);
                    }
                    else
                    {
                        _nextElement = InventoryUtils.GetNextConnectedElement(conn, bimProElt.Element, ref visited, false, false);
                    }

                    if (_nextElement == null)
                    {
                        continue;
                    }

                    // With BreakAtFlanges the flange is added to the set but not to visited, and
                    // the walk ends here unless the current element is a weld or joint, in which
                    // case its other connectors are still followed.
                    if (Extension.IsFlange(_nextElement) == true && setting.BreakAtFlanges == true)
                    {
                        currSpoolSet.Add(_nextElement.Id);
                        if (bimProElt.Element.IsWeldOrJoint())
                        {
                            continue;
                        }
                        return currSpoolSet;
                    }

                    // O-lets met as neighbours are queued and not walked through.
                    if (_nextElement.IsOLetOrHalfCoupling())
                    {
                        if (!oLetIds.Contains(_nextElement.Id))
                        {
                            oLetIds.Add(_nextElement.Id);
                        }
                        continue;

                    }

                    var nextDiameter = Math.Round(ElementUtils.GetDiameter(_nextElement), 5);
                    if ((nextDiameter == 0 || nextDiameter > setting.MaxDiameter || nextDiameter < setting.MinDiameter) && !_nextElement.IsOLetOrHalfCoupling())
                    {
                        continue;
                    }

                    // The neighbour needs a wrapped entry in this service's list, preferring a
                    // valid one; neighbours outside the list, such as elements of another service,
                    // are not followed.
                    BIMProElement_Revit elt = filteredBimproElements.FirstOrDefault(p => p.Element.IsValidObject && p.Element.Id == _nextElement.Id);
                    if (elt == null)
                    {
                        elt = filteredBimproElements.FirstOrDefault(p => p.Element.Id == _nextElement.Id);
                        if (elt == null)
                        {
                            continue;
                        }
                    }

                    if ((elt.Element.IsValve() && !setting.IncludeValves) || (elt.IsEquipment && !setting.SpoolEquipment))
                    {
                        continue;
                    }

                    // Elevation is measured against the seed's starting elevation, not the
                    // previous element. Example: start 10 and limit 2 with a neighbour at 12.5
                    // give 2.5 > 2, so maxElevationChangeHit is set and each enclosing call stops
                    // at its next connector check.
                    if (!skipElevation)
                    {
                        var elevation = ElementUtils.GetElevation(_nextElement);
                        skipElevation = elevation == double.MinValue;

                        if (!skipElevation && Math.Abs(startElevation - elevation) > setting.MaxChangeInElevation)
                        {
                            maxElevationChangeHit = true;
                            return currSpoolSet;
                        }
                    }

                    // Caps are added directly, without recursion and without adding their length
                    // or weight.
                    if (elt.IsCap)
                    {
                        currSpoolSet.Add(_nextElement.Id);
                        visited.Add(_nextElement.Id);
                    }
                    else if (currTurns == 0)
                    {
                        // Before any turn, the walk simply recurses into the neighbour.
                        currSpoolSet.AddRange(getSpoolElementSet(elt, settingSet, setting, progress, startElevation, ref currSpoolLength, ref currSpoolWeight, ref currTurns, ref visited, ref oLetIds,
                    skipWeight: ref skipWeight, ref skipElevation, ref maxElevationChangeHit, filteredBimproElements));
                    }
                    else if (currTurns > 0 && currTurns <= setting.MaxChangesInDirection)
                    {
                        // Past a turn, the neighbour's length decides whether the run may
                        // continue: shorter than LengthAfterChangeMax continues, longer is
                        // skipped, and exactly equal does neither. Example with
                        // LengthAfterChangeMax 3: a neighbour of 2 is followed, 4 is skipped, and
                        // 3 is left without action.
                        double _changeInDirLength = ElementUtils.GetLength(elt.Element);
                        if (setting.OnlyElbowChangeInDirection)
                        {
                            // Handle Max Distance
                            if (bimProElt.FormType == FormType.Elbow)
                            {
                                if (_changeInDirLength < setting.LengthAfterChangeMax)
                                {
                                    if (!skipWeight)
                                    {
                                        // The current element's weight is checked against
                                        // WeightMax before following the neighbour;
                                        // checkSpoolWeightAndContinue adds the current id to the
                                        // set and visited list when it is taken.
                                        checkSpoolWeightAndContinue(currEltWeight, currEltLength, bimProElt, settingSet, setting, ref currSpoolWeight, ref currSpoolLength, ref currSpoolSet, ref visited, filteredBimproElements);
                                        currSpoolSet.AddRange(getSpoolElementSet(elt, settingSet, setting, progress, startElevation, ref currSpoolLength, ref currSpoolWeight, ref currTurns, ref visited, ref oLetIds,
                                    skipWeight: ref skipWeight, ref skipElevation, ref maxElevationChangeHit, filteredBimproElements));
                                    }
                                    else
                                    {
                                        currSpoolSet.AddRange(getSpoolElementSet(elt, settingSet, setting, progress, startElevation, ref currSpoolLength, ref currSpoolWeight, ref currTurns, ref visited, ref oLetIds,
                                    skipWeight: ref skipWeight, ref skipElevation, ref maxElevationChangeHit, filteredBimproElements));
                                    }
                                }
                                else if (_changeInDirLength > setting.LengthAfterChangeMax)
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                currSpoolSet.AddRange(getSpoolElementSet(elt, settingSet, setting, progress, startElevation, ref currSpoolLength, ref currSpoolWeight, ref currTurns, ref visited, ref oLetIds,
                                             skipWeight: ref skipWeight, ref skipElevation, ref maxElevationChangeHit, filteredBimproElements));
                            }
                        }
                        else
                        {
                            // In multi-direction mode the neighbour after a turn element is not
                            // recursed into; only the current element's weight is counted, or the
                            // element is added directly when the weight limit is off.
                            if (bimProElt.IsMultiDirection)
                            {
                                // Handle Max Distance
                                if (_changeInDirLength < setting.LengthAfterChangeMax)
                                {
                                    if (!skipWeight)
                                    {
                                        checkSpoolWeightAndContinue(currEltWeight, currEltLength, bimProElt, settingSet, setting, ref currSpoolWeight, ref currSpoolLength, ref currSpoolSet, ref visited, filteredBimproElements);
                                    }
                                    else
                                    {
                                        currSpoolSet.Add(bimProElt.Element.Id);
                                        visited.Add(bimProElt.Element.Id);
                                    }
                                }
                                else if (_changeInDirLength > setting.LengthAfterChangeMax)
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                currSpoolSet.AddRange(getSpoolElementSet(elt, settingSet, setting, progress, startElevation, ref currSpoolLength, ref currSpoolWeight, ref currTurns, ref visited, ref oLetIds,
                                             skipWeight: ref skipWeight, ref skipElevation, ref maxElevationChangeHit, filteredBimproElements));
                            }
                        }
                    }
                    else if (currTurns >= setting.MaxChangesInDirection)
                    {
                        // Beyond the turn limit, a short straight neighbour lets the current
                        // element's weight be checked, and the walk returns at this point either
                        // way.
                        if (elt.IsStraight)
                        {
                            var _changeInDirLength = ElementUtils.GetLength(elt.Element);
                            if (_changeInDirLength < setting.LengthAfterChangeMax)
                            {
                                if (!skipWeight)
                                {
                                    checkSpoolWeightAndContinue(currEltWeight, currEltLength, bimProElt, settingSet, setting, ref currSpoolWeight, ref currSpoolLength, ref currSpoolSet, ref visited, filteredBimproElements);
                                }
                                else
                                {
                                    currSpoolSet.Add(bimProElt.Element.Id);
                                    visited.Add(bimProElt.Element.Id);
                                }
                            }
                            else if (_changeInDirLength > setting.LengthAfterChangeMax)
                            {
                                continue;
                            }
                        }
                        return currSpoolSet;
                    }
                }
            }
            // CUT TO MAX LENGTH HERE
            else if (currEltLength + currSpoolLength > setting.MaxSpoolLength && bimProElt.IsStraight)
            {
                // Reached only for straights that do not fit while the running length is above
                // MinSpoolLength. TakePipe keeps the whole straight anyway, and CutPipe cuts it to
                // the length still allowed.
                switch (settingSet.IfSpoolMaxReached)
                {
                    case AutoSpoolSettingSet.SplitPipeSelect.TakePipe:
                        if (!skipWeight)
                        {
                            checkSpoolWeightAndContinue(currEltWeight, currEltLength, bimProElt, settingSet, setting,
                                ref currSpoolWeight, ref currSpoolLength, ref currSpoolSet, ref visited, filteredBimproElements);
                        }
                        else
                        {
                            currSpoolSet.Add(bimProElt.Element.Id);
                            visited.Add(bimProElt.Element.Id);
                        }

                        break;
                    case AutoSpoolSettingSet.SplitPipeSelect.CutPipe:
                        // Example: Max 20 and running 15 give a cut at 5 from the straight's first
                        // connector; with CutPipeMin 1 the cut is made, while with CutPipeMin 6
                        // nothing is cut or added.
                        double _cutLength = setting.MaxSpoolLength - currSpoolLength;
                        if (_cutLength < 0)
                        {
                            return currSpoolSet;
                        }

                        if (_cutLength > settingSet.CutPipeMin)
                        {
                            cutPipeAndContinue(bimProElt, settingSet, setting, _cutLength,
                                ref currSpoolSet, ref visited, filteredBimproElements);
                        }
                        // The running length is raised to the sum of the set's members, which now
                        // include any cut piece.
                        updateSpoolLength(currSpoolSet, ref currSpoolLength);

                        break;
                    default:
                        break;
                }
            }

            return currSpoolSet;
        }

        /// <summary>
        /// Counts one element against WeightMax. Below the limit the element is added with its
        /// weight; above it, TakePipe adds it anyway and CutPipe cuts a straight to the weight
        /// still allowed. Exactly at the limit neither branch runs, so the element is not added.
        /// Example: WeightMax 100 with running 70 and element 30 gives 100, so nothing changes.
        /// </summary>
        private void checkSpoolWeightAndContinue(double currEltWeight, double currEltLength, BIMProElement_Revit bimProElt, AutoSpoolSettingSet settingSet, AutoSpoolSetting setting,
            ref double currSpoolWeight, ref double currSpoolLength, ref List<ElementId> currSpoolSet, ref List<ElementId> visited, List<BIMProElement_Revit> filteredBimproElements)
        {
            if (currEltWeight + currSpoolWeight < setting.WeightMax)
            {
                currSpoolWeight += currEltWeight;
                currSpoolSet.Add(bimProElt.Element.Id);
                visited.Add(bimProElt.Element.Id);
            }
            else if (currEltWeight + currSpoolWeight > setting.WeightMax)
            {
                switch (settingSet.IfSpoolMaxReached)
                {
                    case AutoSpoolSettingSet.SplitPipeSelect.TakePipe:
                        currSpoolWeight += currEltWeight;
                        currSpoolSet.Add(bimProElt.Element.Id);
                        visited.Add(bimProElt.Element.Id);
                        break;
                    case AutoSpoolSettingSet.SplitPipeSelect.CutPipe:
                        // Only straights can be cut; other elements over the limit are left out.
                        if (!bimProElt.IsStraight)
                        {
                            break;
                        }

                        // The cut distance is the weight the spool may still take divided by the
                        // element's weight per length. It is clamped up to CutPipeMin, and no cut
                        // is made if the result exceeds the element's own length. Example: max
                        // 100, current 88, weight 30 and length 10 give 12 / 3 = 4. With current
                        // 94 it gives 2, and with CutPipeMin 4 the cut is made at 4.
                        double _cutLength = (setting.WeightMax - currSpoolWeight) / (currEltWeight / currEltLength);
                        if (_cutLength < settingSet.CutPipeMin)
                        {
                            _cutLength = settingSet.CutPipeMin;
                        }
                        // A cut point beyond the element's own length cannot lie on it, so no cut
                        // is made and the element is not added.
                        if (_cutLength > currEltLength)
                        {
                            break;
                        }
                        cutPipeAndContinue(bimProElt, settingSet, setting, _cutLength, ref currSpoolSet, ref visited, filteredBimproElements);
                        updateSpoolLength(currSpoolSet, ref currSpoolLength);
                        break;
                    default:
                        break;
                }
            }

            // The running length is refreshed from the set in every case.
            updateSpoolLength(currSpoolSet, ref currSpoolLength);
        }

        /// <summary>
        /// Splits a straight at cutLength measured from its lowest-id connector, inserts a joint or
        /// coupling, reconnects the neighbours, and adds the pieces to the set and visited list,
        /// inside its own transaction within the caller's group. A straight no longer than
        /// cutLength is not cut and is added whole. Fabrication parts and other MEP curves take
        /// separate branches; any other element type only commits the empty transaction.
        /// </summary>
        private void cutPipeAndContinue(BIMProElement_Revit bimProElt, AutoSpoolSettingSet settingSet, AutoSpoolSetting setting, double cutLength,
            ref List<ElementId> currSpoolSet, ref List<ElementId> visited, List<BIMProElement_Revit> filteredBimproElements)
        {
            using (Transaction t = new Transaction(this.Doc, "Apply Auto-Joint to Spool"))
            {
                t.Start();

                var fabPart = bimProElt.Element as FabricationPart;
                if (fabPart != null)
                {
                    var connectors = Connectors.GetConnectorsSortedById(fabPart);
                    // The centreline runs between the first and last connectors sorted by id, so
                    // the cut distance is measured from the lower-id end.
                    var centerline = Line.CreateBound(
                        connectors.First().Origin, connectors.Last().Origin);

                    if (centerline.Length > cutLength)
                    {
                        // Evaluate with normalized false takes the raw parameter, which for a
                        // bound line is the distance from its start. Example: a 12-long straight
                        // cut at 5 gives a point 5 from the first connector.
                        var cutPoint = centerline.Evaluate(cutLength, false);

                        var routingData = new FabricationRoutingData();
                        bool useCoupling = false;
                        // None and Joint both leave useCoupling false; only Coupling inserts a
                        // coupling.
                        switch (settingSet.PipeCutPlacementOpt)
                        {
                            case AutoSpoolSettingSet.SplitPipeJoint.None:
                                break;
                            case AutoSpoolSettingSet.SplitPipeJoint.Joint:
                                useCoupling = false;
                                break;
                            case AutoSpoolSettingSet.SplitPipeJoint.Coupling:
                                useCoupling = true;
                                break;
                            default:
                                break;
                        }

                        if (useCoupling)
                        {
                            // Joint data is first read from the existing run and falls back to
                            // ReadByOptimizeLengths when buttons are missing; a coupling needs
                            // both a joint and a coupling button, a joint only the joint button.
                            routingData.ReadByTraverseExisting(useCoupling, fabPart, this.ElementPool);
                            if (routingData.JointButton == null || routingData.CouplingButton == null)
                            {
                                routingData.ReadByOptimizeLengths(useCoupling, fabPart, this.ElementPool);
                            }
                        }
                        else
                        {
                            routingData.ReadByTraverseExisting(useCoupling, fabPart, this.ElementPool);
                            if (routingData.JointButton == null)
                            {
                                routingData.ReadByOptimizeLengths(useCoupling, fabPart, this.ElementPool);
                            }
                        }

                        routingData.SetCutThickness(useCoupling);
                        // Connector sizes and connected parts are read before BreakConnections, so
                        // ReconnectStraightEnds can restore the links afterwards.
                        var connSizeData = ConnectorSizeData.Read(fabPart);
                        // Regenerating between steps lets each following step see the geometry
                        // updated by the one before.
                        this.Doc.Regenerate();
                        var connectedParts = ModelCreationUtils.GetConnectedParts(fabPart, this.ElementPool);
                        ElementUtils.BreakConnections(fabPart);

                        List<XYZ> cutPoints = new List<XYZ>() { cutPoint };
                        var cutStraights = ModelCreationUtils.CutStraights(routingData, fabPart, cutPoints);
                        ModelCreationUtils.TrimCutStraights(routingData, cutStraights.Cast<Element>().ToList());
                        this.Doc.Regenerate();
                        var insertedElements = ModelCreationUtils.InsertAndAlignElements(useCoupling, routingData, connSizeData, cutStraights);
                        this.Doc.Regenerate();
                        ModelCreationUtils.ConnectAlignedFabParts(insertedElements);
                        this.Doc.Regenerate();

                        try
                        {
                            // A failed reconnect is logged and the cut stays in place.
                            ModelCreationUtils.ReconnectStraightEnds(insertedElements.Cast<Element>().ToList(), connectedParts, routingData.CutThickness);
                        }
                        catch (Exception ex)
                        {
                            Log.Instance.Error(ex);
                        }


                        // Only inserted parts that already have an entry in filteredBimproElements
                        // are added; others are left out of the set.
                        foreach (var _part in insertedElements)
                        {
                            if (_part != null && _part.IsValidObject)
                            {
                                BIMProElement_Revit elt = filteredBimproElements.FirstOrDefault(p => p.Element.IsValidObject && p.Element.Id == _part.Id);
                                if (elt == null)
                                {
                                    elt = filteredBimproElements.FirstOrDefault(p => p.Element.Id == _part.Id);
                                    if (elt == null)
                                    {
                                        continue;
                                    }
                                }

                                if (!filteredBimproElements.Contains(elt))
                                {
                                    filteredBimproElements.Add(elt);
                                }
                                if (!currSpoolSet.Contains(_part.Id))
                                {
                                    currSpoolSet.Add(_part.Id);
                                }
                                if (!visited.Contains(_part.Id))
                                {
                                    visited.Add(_part.Id);
                                }
                            }
                        }
                    }
                    else
                    {
                        // No cut: the whole straight goes into the set and visited list.
                        if (!filteredBimproElements.Contains(bimProElt))
                        {
                            filteredBimproElements.Add(bimProElt);
                        }
                        if (!currSpoolSet.Contains(fabPart.Id))
                        {
                            currSpoolSet.Add(fabPart.Id);
                        }
                        if (!visited.Contains(fabPart.Id))
                        {
                            visited.Add(fabPart.Id);
                        }
                    }
                    t.Commit();
                    return;
                }

                // Pipes and other MEP curves that are not fabrication parts take this branch with
                // family routing data.
                var family = bimProElt.Element as MEPCurve;
                if (family != null)
                {
                    var connectors = Connectors.GetConnectorsSortedById(family);
                    var centerline = Line.CreateBound(
                        connectors.First().Origin, connectors.Last().Origin);

                    if (centerline.Length > cutLength)
                    {
                        var cutPoint = centerline.Evaluate(cutLength, false);

                        var routingData = new FamilyRoutingData();
                        bool useCoupling = false;
                        switch (settingSet.PipeCutPlacementOpt)
                        {
                            case AutoSpoolSettingSet.SplitPipeJoint.None:
                                break;
                            case AutoSpoolSettingSet.SplitPipeJoint.Joint:
                                useCoupling = false;
                                break;
                            case AutoSpoolSettingSet.SplitPipeJoint.Coupling:
                                useCoupling = true;
                                break;
                            default:
                                break;
                        }

                        // Insulation or lining recorded for the original pipe's id is appended to
                        // the inserted pieces.
                        List<InsulationLiningBaseModel> insulations = null;
                        if (_hostIdInsulations.ContainsKey(family.Id.GetValue_Integer()))
                        {
                            insulations = _hostIdInsulations[family.Id.GetValue_Integer()];
                        }

                        routingData.ReadByTraverseExisting(useCoupling, family, this.ElementPool);
                        routingData.SetCutThickness(useCoupling);
                        var connSizeData = ConnectorSizeData.Read(family);
                        var connectedParts = ModelCreationUtils.GetConnectedParts(family, this.ElementPool);
                        ElementUtils.BreakConnections(family);
                        this.Doc.Regenerate();

                        List<XYZ> cutPoints = new List<XYZ>() { cutPoint };
                        var cutStraights = ModelCreationUtils.CutStraights_OLD(routingData, family, cutPoints);
                        ModelCreationUtils.TrimCutStraights(routingData, cutStraights.Cast<Element>().ToList());
                        // Inserted elements are aligned opposite to the pipe's curve direction;
                        // the location is cast to a line, so the pipe needs a straight location
                        // curve.
                        XYZ insertDirection = ((Line)((LocationCurve)family.Location).Curve).Direction.Negate();
                        var insertedElements = ModelCreationUtils.InsertAndAlignElements(useCoupling, routingData, connSizeData, cutStraights, insertDirection);
                        ModelCreationUtils.AppendInsulationOrLining(insertedElements, insulations);
                        ModelCreationUtils.ConnectAlignedFamilyParts(insertedElements);
                        ModelCreationUtils.ReconnectStraightEnds(insertedElements, connectedParts, routingData.CutThickness);

                        foreach (var _instance in insertedElements)
                        {
                            if (_instance != null && _instance.IsValidObject)
                            {
                                BIMProElement_Revit elt = filteredBimproElements.FirstOrDefault(p => p.Element.IsValidObject && p.Element.Id == _instance.Id);
                                if (elt == null)
                                {
                                    elt = filteredBimproElements.FirstOrDefault(p => p.Element.Id == _instance.Id);
                                    if (elt == null)
                                    {
                                        continue;
                                    }
                                }

                                if (!filteredBimproElements.Contains(elt))
                                {
                                    filteredBimproElements.Add(elt);
                                }
                                if (!currSpoolSet.Contains(_instance.Id))
                                {
                                    currSpoolSet.Add(_instance.Id);
                                }
                                if (!visited.Contains(_instance.Id))
                                {
                                    visited.Add(_instance.Id);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (!filteredBimproElements.Contains(bimProElt))
                        {
                            filteredBimproElements.Add(bimProElt);
                        }
                        if (!currSpoolSet.Contains(family.Id))
                        {
                            currSpoolSet.Add(family.Id);
                        }
                        if (!visited.Contains(family.Id))
                        {
                            visited.Add(family.Id);
                        }
                    }
                    t.Commit();
                }

                // Reached with an open transaction when the element was neither a fabrication part
                // nor an MEP curve, ending it with nothing changed.
                if (!t.HasEnded())
                {
                    t.Commit();
                }
            }
        }

        /// <summary>
        /// True for a fabrication part or family instance that is a weld or joint; any other
        /// element gives false.
        /// </summary>
        private bool skipIfSingleSpoolIsJoint(Element elt)
        {
            bool skip = false;

            var fabPart = elt as FabricationPart;
            if (fabPart != null)
            {
                if (fabPart.IsWeldOrJoint())
                {
                    skip = true;
                }
            }
            else
            {
                var nonFabPart = elt as FamilyInstance;
                if (nonFabPart != null)
                {
                    if (nonFabPart.IsWeldOrJoint())
                    {
                        skip = true;
                    }
                }
            }

            return skip;
        }

        /// <summary>
        /// Only a set of exactly one id can be dropped as a lone joint.
        /// </summary>
        private bool skipIfSingleSpoolIsJoint(List<ElementId> elements)
        {
            bool skip = false;

            if (elements.Count == 1)
            {
                skip = skipIfSingleSpoolIsJoint(Doc.GetElement(elements.First()));
            }

            return skip;
        }

        /// <summary>
        /// With SingleEltSpoolsFitAcc on nothing is skipped; otherwise only fabrication straights
        /// and Pipe elements are kept. Example: a fabrication tee is skipped, a Pipe is kept.
        /// </summary>
        private bool skipIfSingleSpoolFittingOrAccessory(AutoSpoolSetting settings, Element elt)
        {
            bool skip = true;
            if (settings.SingleEltSpoolsFitAcc)
            {
                skip = false;
            }
            else
            {
                var fabPart = elt as FabricationPart;

                if (fabPart != null)
                {
                    if (fabPart.IsAStraight())
                    {
                        skip = false;
                    }
                }
                else if (elt is Pipe)
                {
                    skip = false;
                }
            }

            return skip;
        }

        /// <summary>
        /// Counts, among ids with a wrapped entry, fittings that are not joints, straights or
        /// ignorable, and separately straights; the set is skipped only with exactly one such
        /// fitting and no straight. Example: flange and weld give 1 and 0 and are skipped, pipe and
        /// elbow give 1 and 1 and are kept, two elbows give 2 and 0 and are kept.
        /// </summary>
        private bool skipIfSingleSpoolFittingOrAccessory(AutoSpoolSetting settings, List<ElementId> elementIds, List<BIMProElement_Revit> filteredBimproElements)
        {
            int numFab = 0;
            int numPipe = 0;

            if (settings.SingleEltSpoolsFitAcc)
            {
                return false;
            }

            foreach (var eltId in elementIds)
            {
                var elt = Doc.GetElement(eltId);

                // Ids without a wrapped entry in the list count for neither total.
                BIMProElement_Revit elt2 = filteredBimproElements.FirstOrDefault(p => p.Element.Id == elt.Id);

                if (elt2 != null)
                {
                    if (!elt2.IsJoint && !elt2.IsStraight && !elt2.IsIgnorable)
                    {
                        numFab += 1;
                    }
                    if (elt2.IsStraight)
                    {
                        numPipe += 1;
                    }
                }
            }

            return (numFab == 1 && numPipe == 0);
        }
        /// <summary>
        /// Attaches each queued o-let to an existing spool of one of its neighbours. The first two
        /// neighbours found in connector-id order are compared by diameter, and the spool of the
        /// chosen one is used. An o-let whose chosen neighbour is in no assembly is left loose.
        /// Each o-let has its own transaction, and errors are logged per o-let.
        /// </summary>
        private bool spoolOLets(List<ElementId> oLetIds)
        {
            foreach (var oLetId in oLetIds)
            {
                var oLet = Doc.GetElement(oLetId);

                if (oLet != null)
                {
                    Element firstNeighbour = null;
                    Element secondNeighbour = null;
                    double diameter1 = 0;
                    double diameter2 = 0;
                    double spoolLength = 0;
                    // A fresh visited list per o-let, so neighbours are found independently of the
                    // routing walk.
                    var visited = new List<ElementId>();

                    // Get initial Elements
                    var connectors = Connectors.GetConnectorsSortedById(oLet);
                    {
                        if (connectors != null)
                        {
                            foreach (Connector conn in connectors)
                            {
                                Element connectedElement = InventoryUtils.GetNextConnectedElement(conn, oLet, ref visited, true);

                                if (connectedElement != null)
                                {
                                    if (firstNeighbour == null)
                                    {
                                        firstNeighbour = connectedElement;
                                    }
                                    else if (secondNeighbour == null)
                                    {
                                        secondNeighbour = connectedElement;
                                    }
                                }
                            }
                        }
                    }

                    // With a single neighbour of diameter 0.5, diameter2 stays 0 and 0.5 > 0 picks
                    // the first; the second neighbour is used on a tie, for example when neither
                    // reports a diameter. Example: first 0.1667 and second 0.5 picks the second.
                    if (firstNeighbour != null)
                    {
                        diameter1 = ElementUtils.GetDiameter(firstNeighbour);
                    }

                    if (secondNeighbour != null)
                    {
                        diameter2 = ElementUtils.GetDiameter(secondNeighbour);
                    }

                    // Create transaction
                    try
                    {
                        using (Transaction t = new Transaction(Doc, "Add O-Let to Spool"))
                        {
                            t.Start();
                            AssemblyInstance specialSpool = null;
                            // The O-let goes to the spool of its larger-diameter neighbour. On a
                            // tie, or when only one neighbour was found, secondNeighbour is used.
                            if (diameter1 > diameter2)
                            {
                                // skip this o-let if it has no valid
                                // spool parent or is not already part of a spool
                                if (firstNeighbour == null || firstNeighbour.AssemblyInstanceId == ElementId.InvalidElementId)
                                {
                                    // continue inside the using leaves the transaction
                                    // uncommitted, and disposing a started Revit transaction rolls
                                    // it back.
                                    continue;
                                }

                                // otherwise, get the spool parent for the o-let
                                specialSpool = Doc.GetElement(firstNeighbour.AssemblyInstanceId) as AssemblyInstance;
                            }
                            else
                            {
                                // skip this o-let if it has no valid
                                // spool parent or is not already part of a spool
                                if (secondNeighbour == null || secondNeighbour.AssemblyInstanceId == ElementId.InvalidElementId)
                                {
                                    continue;
                                }

                                // otherwise, get the spool parent for the o-let
                                specialSpool = Doc.GetElement(secondNeighbour?.AssemblyInstanceId) as AssemblyInstance;
                            }

                            // if for some reason we don't have a spool by here, skip this o-let
                            if (specialSpool == null)
                            {
                                t.RollBack();
                                continue;
                            }

                            // otherwise, add the o-let to the selected spool
                            spoolLength = SpoolHelpers_Revit.GetSpoolLength(specialSpool);
                            // The spool's length is recomputed from all members after adding.
                            specialSpool.AddMemberIds(new List<ElementId>() { oLet.Id });
                            updateSpoolLength(specialSpool.GetMemberIds().ToList(), ref spoolLength);
                            t.Commit();
                        } // end of transaction
                    }
                    catch (Exception ex)
                    {
                        Log.Instance.Error(ex);
                    }

                }// <-- END OF (O-LET !=  NULL)


            }
            // Returns true regardless of how many o-lets were attached.
            return true;
        }

        /// <summary>
        /// Sums the lengths of the ids that still resolve to elements and raises currSpoolLength to
        /// that sum; it never lowers it. Example: running 12 with members summing 10 stays 12, a
        /// sum of 14 gives 14.
        /// </summary>
        private void updateSpoolLength(List<ElementId> currSpoolSet, ref double currSpoolLength)
        {
            double totalSpoolLength = 0;
            foreach (ElementId id in currSpoolSet)
            {
                var element = Doc.GetElement(id);
                if (element != null)
                {
                    totalSpoolLength += ElementUtils.GetLength(element);
                }
            }
            if (totalSpoolLength > currSpoolLength)
            {
                currSpoolLength = totalSpoolLength;
            }
        }

        /// <summary>
        /// Turns a list of ids into a spool. After dropping elements of non-assembly categories it
        /// checks a fresh membership map: if any id is already in a spool, the free ids are added
        /// to that spool; otherwise a new assembly is created, named by the first element's
        /// category. The returned SpoolAssembly has an empty element list. It returns null on an
        /// empty list or when no spool is found, and callers then fail inside their try blocks and
        /// roll back.
        /// </summary>
        private static SpoolAssembly createSpool(UIDocument uiDoc, List<ElementId> elementIds)
        {
            // Disable the CreateSpoolFailure warnings throughout this workflow.
            uiDoc.Application.Application.FailuresProcessing += ObroLix.HELPERS.Application.FabPro1.SuppressCreateSpoolWarning;

            var doc = uiDoc.Document;
            AssemblyInstance assemblyInstance = null;
            ElementId categoryId = ElementId.InvalidElementId;
            // Ids whose element does not resolve are left in the list; only resolved elements are
            // checked by category.
            filterInvalidElements(doc, ref elementIds);

            // Gather existing spool Ids
            var existingSpoolIdWithMemberIds = new Dictionary<ElementId, List<ElementId>>();
            // Built from the document at call time, so spools created earlier in the same run are
            // included.
            foreach (var spool in SpoolHelpers_Revit.GetAllSpools(doc, false))
            {
                existingSpoolIdWithMemberIds.Add(spool.Id, spool.GetMemberIds().ToList());
            }

            if (elementIds.Count < 1)
            {
                TaskDialog.Show("Select Elements", "Please select 1 or more elements to create a new Spool");
                return null;
            }

            // AssemblyInstance.Create uses this category for naming the new assembly type.
            categoryId = getSpoolNamingCategory(doc.GetElement(elementIds.First()));
            if (SpoolHelpers_Revit.IsInSpool(elementIds, existingSpoolIdWithMemberIds))
            {
                // If one of the elements are already in a spool find the spool number of the spool it's in
                assemblyInstance = SpoolHelpers_Revit.grabSpool(doc, elementIds);
                if (assemblyInstance == null)
                    return null;

                // Check to see if we are adding the same elements to the spool again or if they are already in another spool.
                List<ElementId> ids = assemblyInstance.GetMemberIds().ToList();

                // Assembly instances, elements already in some assembly, current members and the
                // spool's own id are kept out.
                List<ElementId> toAdd = new List<ElementId>();
                foreach (var id in elementIds)
                {
                    Element element = doc.GetElement(id);
                    if (element != null)
                    {
                        // Skip if the element is an assembly
                        if (element is AssemblyInstance) continue;
                        // Skip if this id is already in another assembly
                        if (element.AssemblyInstanceId != ElementId.InvalidElementId) continue;
                        if (!ids.Contains(id) && id != assemblyInstance.Id) toAdd.Add(id);
                    }
                }

                // When nothing is left to add, only an error is logged and the existing spool is
                // returned.
                if (toAdd.Count <= 0)
                {
                    Log.Instance.Error("One or more of the Elements you attempted to add to " + assemblyInstance.Name + " are members of an existing Spool.");
                }
                else if (toAdd.Count > 0)
                {
                    // skipElements collects the ids that pass the assembly, membership and group
                    // checks, and those are the ones added.
                    List<ElementId> skipElements = new List<ElementId>();
                    foreach (var id in toAdd)
                    {
                        Element element = doc.GetElement(id);
                        if (SpoolHelpers_Revit.IsValidForAssembly(element) && element.AssemblyInstanceId == ElementId.InvalidElementId && element.GroupId == ElementId.InvalidElementId)
                        {
                            skipElements.Add(id);
                        }
                    }

                    // Apply the spool's graphic overrides to the added elements
                    OverrideGraphicSettings _newOverrides = doc.ActiveView.GetElementOverrides(assemblyInstance.Id);

                    // The spool's overrides in the active view are copied to every id in toAdd,
                    // including ones not added below.
                    foreach (var id in toAdd)
                    {
                        doc.ActiveView.SetElementOverrides(id, _newOverrides);                        
                    }

                    if (skipElements.Count > 0)
                    {
                        assemblyInstance.AddMemberIds(skipElements);
                        Log.Instance.Info("ElementIds Added: " + string.Join(",", assemblyInstance.GetMemberIds()));
                    }
                }
            }
            else
            {
                List<ElementId> filteredElementIds = new List<ElementId>();
                foreach (var id in elementIds)
                {
                    if (SpoolHelpers_Revit.IsValidForAssembly(doc.GetElement(id)))
                    {
                        filteredElementIds.Add(id);
                    }
                }
                // The naming category was taken from the first id before this IsValidForAssembly
                // filter.
                assemblyInstance = AssemblyInstance.Create(doc, filteredElementIds, categoryId);
                SpoolHelpers_Revit.AddSpoolIdFamily(assemblyInstance, null);
            }

            uiDoc.Application.Application.FailuresProcessing -= ObroLix.HELPERS.Application.FabPro1.SuppressCreateSpoolWarning;

            // The element list is empty here; callers fill SpoolElements themselves.
            return new SpoolAssembly(new List<BIMProElement_Revit>(), assemblyInstance);
        }

        /// <summary>
        /// Removes ids whose element has no category or a category outside AssemblyCategories,
        /// while still allowing assemblies. Example: a pipe stays, an element without a category is
        /// removed.
        /// </summary>
        private static void filterInvalidElements(Document doc, ref List<ElementId> elementIds)
        {
            List<Element> selElements = new List<Element>();
            List<ElementId> toRemove = new List<ElementId>();
            foreach (var eltId in elementIds)
            {
                Element e = doc.GetElement(eltId);
                if (e != null && e.IsValidObject)
                {
                    selElements.Add(e);
                }
            }
            foreach (var e in selElements)
            {
                if (e.Category == null)
                {
                    toRemove.Add(e.Id);
                    continue;
                }
                else if (!CategoryHelpers.AssemblyCategories.Contains((BuiltInCategory)e.Category.Id.GetValue_Integer()) && e.Category.Id.GetValue_Integer() != (int)BuiltInCategory.OST_Assemblies)
                {
                    toRemove.Add(e.Id);
                    continue;
                }
            }
            foreach (var id in toRemove)
            {
                if (elementIds.Contains(id))
                {
                    elementIds.Remove(id);
                }
            }
        }

        private static ElementId getSpoolNamingCategory(Element element)
        {
            return element.Category.Id;
        }

        private Element getElement(ElementId p) => this.Doc.GetElement(p);
    }

}
