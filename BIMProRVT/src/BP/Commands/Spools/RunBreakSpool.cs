/*
 * Removes elements from spool assemblies in a Revit model from a ribbon command. RunMethod takes
 * the current selection and opens one transaction group with the hanger updater disabled and
 * break-spool warnings suppressed. Inside it, it calls breakSpools and logs the ids that were
 * deleted. breakSpools sorts the selection into assemblies to disassemble and members to detach,
 * then does the work in a single transaction. That work deletes inserted helper elements,
 * disassembles assemblies, removes spool views, detaches partial members and clears spool
 * parameters. A second transaction in restoreSpoolNames then puts back assembly type names
 * captured before members were removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DirectShapeControl.Utils.Updaters;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.Spools;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Logging;
using BradeLia.Revit.Application;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Ribbon;
using BradeLia.Revit.Utilities;
using BradeLia.UI.Extensions;
using Newtonsoft.Json;
using Revit_Core.Extensions;
using Revit_Core.Utilities;
using Spooling_Revit;
using ViewFrames_Revit.Sheets;

namespace BP.Commands.Spools
{
    /// <summary>
    /// Manual mode because the command opens its own transaction group and transactions rather than
    /// running inside one supplied by Revit.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunBreakSpool : IBIMProCommand
    {
        #region Tooltip
        /// <summary>
        /// Help text shown as the ribbon button tooltip; it is user-facing only and is not read by
        /// any logic here.
        /// </summary>
        internal static string ToolTipDes =
        "The Break Spool command allows you to manage the elements within your spools by removing them from their associated spools." +
        "\n\n" + "When you select one or more spools and click \"Break Spool,\" the elements are removed from the spool, and the spool" +
        " itself is deleted.The elements remain in the model but are no longer associated with a spool." +
        "\n\n" + "If you select one or more specific elements within a spool and click \"Break Spool,\" only the selected elements will be " +
        "removed from the existing spool, while all other elements will remain in the existing spool." +
        "\n\n" + "How to Use:" +
        "\n" + "1.   Select the spool(s) you want to break." +
        "\n" + "2.   Activate the \"Break Spool\" command." +
        "\n" + "3.   The elements will be removed from the spool, and the spool will be deleted.The elements will remain in the model " +
        "but will no longer be associated with a spool." +
        "\n" + "4.   To remove specific elements from a spool, select them and click \"Break Spool.\"Only the selected elements will be " +
        "removed from the spool, and the remaining elements will stay in the existing spool.";
        #endregion

        /// <summary>
        /// Backing field for ElementPool, created lazily on first access and then reused for the
        /// life of the command instance.
        /// </summary>
        private BIMProElementPool _elementPool;

        internal override bool RequireNetwork => false;
        internal override bool RequireJob => true;
        internal override bool RequirePackage => false;
        internal BIMProElementPool ElementPool
        {
            get
            {
                // While Doc is null nothing is cached and null is returned, so a later access
                // after Doc is set still builds the pool.
                if (_elementPool == null && Doc != null)
                {
                    _elementPool = new BIMProElementPool(Doc);
                }

                return _elementPool;
            }
        }

        /// <summary>
        /// Expression-bodied, so each read builds a new button description.
        /// </summary>
        internal override BradeLiaButton Button =>
            new BradeLiaStackedButton
            {
                ButtonName = "Break" + '\n' + "Spool",
                ButtonID = Name,
                GroupName = "Spools",
                Order = 2.1,
                SmallIcon = EmbeddedResource.BreakSpool_16.IntPtr,
                LargeIcon = EmbeddedResource.BreakSpool_32.IntPtr,
                LargeDarkIcon = EmbeddedResource.BreakSpool_32_Dark.IntPtr,
                SmallDarkIcon = EmbeddedResource.AutoSpool_16_Dark.IntPtr,
                ToolTip = ToolTipDes,
                VisibilityPredicate = () => RibbonBuilder.VisibilityDefault()
            };

        private protected override Result RunMethod()
        {
            var result = Result.Failed;
            // The selection is copied to a list before any change, so later selection updates
            // inside breakSpools do not affect the ids being processed.
            var ids = ActiveUIDoc.Selection.GetElementIds().ToList();

            using (var tg = new TransactionGroup(Doc, "Break Down Spool(s)"))
            {
                // Disabled before the group starts and re-enabled after it commits, so the hanger
                // updater does not react to the disassembly and parameter changes made inside.
                DirectShapeHangerUpdater.DisableUpdater();

                tg.Start();

                using (WarningSuppressions.SuppressBreakSpoolWarning(UIApp))
                {
                    // allDeletedElementIds is assigned on every path. After an early Cancelled
                    // return it is the empty list, so the log below records an empty JSON array.
                    result = breakSpools(ActiveUIDoc, ids, out var ids_DeletedElements);

                    var elementsToLog = ids_DeletedElements.Select(p => p.GetValue_Integer()).ToList();

                    var logString = JsonConvert.SerializeObject(elementsToLog);

                    Log.Instance.Info("Results: " + logString);
                }

                // Committing merges the inner transactions into one undoable step; when
                // breakSpools cancels early, no inner transaction has run.
                tg.Commit();

                DirectShapeHangerUpdater.EnableUpdater();
            }

            return result;
        }

        /// <summary>
        /// showDialogs lets other callers run silently; every outcome message is still written to
        /// the log either way.
        /// </summary>
        public Result breakSpools(UIDocument uiDoc, List<ElementId> ids, out List<ElementId> allDeletedElementIds,
            bool showDialogs = true)
        {
            var doc = uiDoc.Document;
            // A default OverrideGraphicSettings carries no overrides, so applying it to an element
            // resets that element's overrides in the active view.
            var hiddenOgs = new OverrideGraphicSettings();

            var deleted_count = 0;

            var workingIds = new List<ElementId>();
            // Holds the AssemblyInstance objects themselves, not ids. An assembly can be added
            // here either because it was selected or because the second pass finds nothing
            // meaningful left in it.
            var spoolAssembliesToDeleteIds = new List<AssemblyInstance>();

            //Model Spools with Removed Elements
            //Elements removed from spools can have their spool names restored
            var spoolsWithRemovedElements = new Dictionary<AssemblyInstance, string>();

            //Key: Assembly Id, Values: Ids of members directly selected (not tooled)
            var assemblyIdMembers = new Dictionary<ElementId, List<ElementId>>();
            allDeletedElementIds = new List<ElementId>();

            // Example: selecting assembly A with members 1,2,3 plus element 5 of assembly B gives
            // workingIds [1,2,3,5], A queued for deletion and assemblyIdMembers {A:[1,2,3],
            // B:[5]}.
            foreach (var id in ids)
            {
                var el = doc.GetElement(id);

                if (el is AssemblyInstance spool)
                {
                    spoolAssembliesToDeleteIds.Add(spool);
                    workingIds.AddRange(spool.GetMemberIds());

                    if (assemblyIdMembers.ContainsKey(spool.Id))
                    {
                        assemblyIdMembers[spool.Id].AddRange(spool.GetMemberIds());
                    }
                    else
                    {
                        assemblyIdMembers.Add(spool.Id, spool.GetMemberIds().ToList());
                    }

                    continue;
                }

                // An element outside any assembly only counts toward the empty check and the log;
                // it never reaches removeIds, so its parameters are left untouched.
                workingIds.Add(id);
                if (el.AssemblyInstanceId != ElementId.InvalidElementId)
                {
                    if (assemblyIdMembers.ContainsKey(el.AssemblyInstanceId))
                    {
                        assemblyIdMembers[el.AssemblyInstanceId].Add(el.Id);
                    }
                    else
                    {
                        assemblyIdMembers.Add(el.AssemblyInstanceId, new List<ElementId>{el.Id});
                    }
                }
            }

            // Zero only when nothing was selected or every selected assembly had no members.
            if (workingIds.Count == 0)
            {
                var msg = "Please select the spool or spools you wish to break down, and try again.";

                if (showDialogs)
                {
                    TaskDialog.Show("No Spools Selected!", msg);
                }

                Log.Instance.Info(msg);
                return Result.Cancelled;
            }

            Log.Instance.Info(ParameterNames.GetLogElementIds(workingIds.Concat(
                spoolAssembliesToDeleteIds.Select(p => p.Id)).ToList()));

            // Decides whether each partially selected assembly would be left with nothing
            // meaningful and should be disassembled entirely.
            foreach (var assemblyId in assemblyIdMembers.Keys)
            {
                var spool = doc.GetElement(assemblyId) as AssemblyInstance;

                if (spoolAssembliesToDeleteIds.Any(p => p.Id == assemblyId))
                {
                    continue;
                }

                // Members of the assembly that were not selected. Example: B has members [5,6] and
                // 5 is selected, so this is [6].
                var remainingMembers =
                    spool?.GetMembers(doc, false).Where(p => !assemblyIdMembers[assemblyId].Contains(p.Id)).ToList();

                if (remainingMembers.Count == 0)
                {
                    spoolAssembliesToDeleteIds.Add(spool);
                    continue;
                }

                // Continuing the example, if 6 is an instance of a dimension helper family or of
                // the FabPro_SpoolId symbol, B is queued for deletion as well.
                if (remainingMembers.All(p =>
                    p is FamilyInstance fi && (BIMProFamilyName.InsertedDimensionHelperFamilies.Contains(fi.Symbol.Name) ||
                                               fi.Symbol.Name == "FabPro_SpoolId")))
                {
                    //If the remaining members are just dimension hosts/labels, the spool should be deleted
                    //And the ramining elements should simply be removed from the spool assemblies
                    spoolAssembliesToDeleteIds.Add(spool);
                }
            }

            // Union of directly selected members and every member of each assembly queued for
            // deletion; duplicates are dropped by Distinct below.
            var removeIds = new List<ElementId>();

            foreach (var kvp in assemblyIdMembers)
            {
                removeIds.AddRange(kvp.Value);
            }

            foreach (var spool in spoolAssembliesToDeleteIds)
            {
                removeIds.AddRange(spool.GetMemberIds());
            }

            var elementsToProcess = new List<Element>();
            foreach (var id in removeIds.Distinct())
            {
                var element = doc.GetElement(id);
                // Elements that are no longer valid are skipped so later parameter writes only
                // touch live elements.
                if (element.IsValidObject)
                {
                    elementsToProcess.Add(element);
                }
            }

            using (var t = new Transaction(doc, "Break Down Spool(s)"))
            {
                t.Start();

                // Counts every assembly being disassembled, including those added by the second
                // pass, and drives the final message.
                deleted_count = spoolAssembliesToDeleteIds.Count;
                // Inserted elements are gathered while the assemblies still exist. Revit's Delete
                // returns these ids plus any elements it removed along with them.
                var elementIds = spoolAssembliesToDeleteIds.SelectMany(spool => spool.GetInsertedElements())
                    .Select(el => el.Id)
                    .ToList();

                var deletedHelperElements = doc.Delete(elementIds);

                foreach (var spool in spoolAssembliesToDeleteIds)
                {
                    try
                    {
                        // Each reset is wrapped on its own so one failure is logged without
                        // stopping the assembly's remaining members or its disassembly.
                        doc.ActiveView.SetElementOverrides(spool.Id, hiddenOgs);
                    }
                    catch (Exception ex)
                    {
                        Log.Instance.Error(ex);
                    }

                    foreach (ElementId memberId in spool.GetMemberIds())
                    {
                        try
                        {
                            doc.ActiveView.SetElementOverrides(memberId, hiddenOgs);
                        }
                        catch (Exception ex)
                        {
                            Log.Instance.Error(ex);
                        }
                    }

                    // Disassemble removes the assembly instance but keeps its members in the
                    // model.
                    spool.Disassemble();
                }

                // Regenerates so the document reflects the disassembly before the spool views are
                // removed.
                doc.Regenerate();

                var break_del_ids = SpoolBreakingService.RemoveSpoolViews(uiDoc, spoolAssembliesToDeleteIds);
                // Collects every id deleted so far; the selection step later excludes these ids so
                // it never tries to select a removed element.
                allDeletedElementIds = break_del_ids.Concat(deletedHelperElements).ToList();

                //Handle Partial Removals:
                //Any modified spools will have their elements' spool name parameters restored
                //Any elements completely removed from spools will have their Member_Spool_Name deleted
                foreach (var kvp in assemblyIdMembers)
                {
                    var spool = doc.GetElement(kvp.Key) as AssemblyInstance;

                    // Only assemblies that survive need partial removal; those queued for deletion
                    // were already disassembled above.
                    var modifiedSpool = spool != null && !spoolAssembliesToDeleteIds.Any(otherSpool => otherSpool.Id == spool.Id);
                    if (!modifiedSpool)
                    {
                        continue;
                    }

                    // The name is captured before RemoveMemberIds so restoreSpoolNames can put it
                    // back if the removal changes it.
                    spoolsWithRemovedElements.Add(spool, spool.Name); //Will not Dispose Spools here

                    spool.RemoveMemberIds(kvp.Value);

                    SpoolHelpers_Revit.SetSpoolParameters(doc, spool, null);

                    foreach (var id in kvp.Value)
                    {
                        try
                        {
                            doc.ActiveView.SetElementOverrides(id, hiddenOgs);
                            // Clears the spool color on each detached member; a missing parameter
                            // is skipped by the null-conditional call.
                            doc.GetElement(id).get_Parameter(KeyDefs.BIMPro.m_spool_color.GUID)?.Set(string.Empty);
                        }
                        catch (Exception ex)
                        {
                            Log.Instance.Error(ex);
                        }
                    }
                }

                // Filtered again because the Delete call and the disassembly may have invalidated
                // elements gathered before the transaction.
                elementsToProcess = elementsToProcess.Where(p => p.IsValidObject).ToList();
                foreach (var el in elementsToProcess)
                {
                    try
                    {
                        if (CategoryHelpers.InvalidCatsForCalcs.Contains((BuiltInCategory)el.Category.Id.GetValue_Integer()))
                        {
                            continue;
                        }

                        el.get_Parameter(KeyDefs.BIMPro.FpSpoolMap.GUID)?.Set("");
                        el.get_Parameter(KeyDefs.BIMPro.FpStatus.GUID)?.Set("");
                        el.get_Parameter(KeyDefs.BIMPro.FpElementPackageName.GUID)?.Set("");
                        // The package id is reset to "0" while the other text parameters are reset
                        // to empty strings.
                        el.get_Parameter(KeyDefs.BIMPro.FpElementPackageId.GUID)?.Set("0");

                        // set Spool Color blank
                        el.get_Parameter(KeyDefs.BIMPro.m_spool_color.GUID)?.Set(string.Empty);
                    }
                    catch (Exception ex)
                    {
                        Log.Instance.Error(ex);
                    }
                }

                // Runs once on the whole list after the per-element loop, using only the members
                // the pool selects from it.
                SpoolSheet.ClearElementParameters(Selections.GetBIMProElements(ElementPool, elementsToProcess, false),
                    true);
                elementsToProcess.OfType<FabricationPart>().ToList().SetAssemblyFabPartSpoolNames(string.Empty);
                elementsToProcess.SetAssemblyMemberSpoolNameParameters(string.Empty);

                GraphicUtils_Revit.Strip(doc.ActiveView, elementsToProcess);

                t.Commit();

                // Called after Commit, so the names are compared and restored in their own
                // transaction once member removal is already saved.
                restoreSpoolNames(spoolsWithRemovedElements);
            }

            // Only ids from assemblyIdMembers are selected. In the example this is [1,2,3,5] minus
            // any deleted id; free elements from the selection are not included.
            var elementsToSelect = assemblyIdMembers.SelectMany(kvp => kvp.Value).Distinct().Except(allDeletedElementIds).ToList();
            var selectAfter = true;

            // When the only element left is an olet or a tap, the selection is left as it was
            // instead of being set to that element.
            if (elementsToSelect.Count == 1)
            {
                var el = doc.GetElement(elementsToSelect.First());
                var elementType = el.GetFormType(el.GetRevitElementType(), false);
                if (Elements.FormTypes.IsOLet(elementType) || Elements.FormTypes.IsTap(elementType))
                {
                    selectAfter = false;
                }
            }

            if (selectAfter)
            {
                uiDoc.Selection.SetElementIds(elementsToSelect);
                uiDoc.RefreshActiveView();
            }

            var title = string.Empty;
            var content = string.Empty;

            // Example: detaching two members without deleting any assembly shows "Elements removed
            // from assemblies."; deleting one assembly shows "The selected 1 Spool has been
            // successfully broken down."
            if (elementsToSelect.Count == 0 && deleted_count == 0)
            {
                title = "Error";
                content = "No spooled elements or spools were selected.";
            }
            else if (elementsToSelect.Count > 0 && deleted_count == 0)
            {
                title = "Elements removed from assemblies.";
                content = "The " + elementsToSelect.Count +
                          " highlighted elements were removed from assemblies.";
            }
            else
            {
                title = "Operation Successful";
                var text = deleted_count == 1 ? " Spool has" : " Spools have";
                content = "The selected " + deleted_count + text + " been successfully broken down.";
            }

            if (showDialogs)
            {
                TaskDialog.Show(title, content);
            }

            Log.Instance.Info(content);
            // Once past the empty-selection check, the method returns Succeeded even when the
            // message reports an error.
            return Result.Succeeded;
        }

        /// <summary>
        /// Restores spool names after element removal
        /// </summary>
        private void restoreSpoolNames(Dictionary<AssemblyInstance, string> spoolsWithRemovedElements)
        {
            // For each recorded assembly whose current Name differs from the captured one, the
            // type name is set back to the captured value; unchanged names are left alone.
            TransactionUtils.WrapInTransaction(Doc, () =>
            {
                foreach (var kvp in spoolsWithRemovedElements)
                {
                    if (kvp.Key.Name != kvp.Value)
                    {
                        kvp.Key.AssemblyTypeName = kvp.Value;
                    }
                }
            }, "Restore Spool Names");
        }
    }
}
