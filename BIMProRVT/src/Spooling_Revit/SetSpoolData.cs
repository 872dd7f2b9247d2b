/*
 * Refreshes spool data on Revit assemblies. GetResult passes the stored arguments to
 * ResetElementParameters, which uses the given assemblies or, when none are given, looks up the
 * selection, then the active view, then the whole model. All updates run in one transaction under
 * a warning suppression and a cancellable progress form. For each assembly it builds FabPro
 * objects for the members, resets the spool sheet parameters and writes spool names. A failing
 * assembly is logged and skipped, while a cancel or an outer failure rolls back every change.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Logging;
using Revit_Core.Commands;
using Revit_Core.Extensions;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Revit.Application;

namespace Spooling_Revit
{
    internal class SetSpoolData : IGetsRevitResult
    {
        private UIDocument ActiveUIDoc { get; }
        public ViewFrames_Revit.Sheets.SpoolSheetSettings SpoolSheetSettings { get; }
        private List<AssemblyInstance> Assemblies { get; }

        public Result GetResult()
        {
            return ResetElementParameters(ActiveUIDoc, SpoolSheetSettings, Assemblies);
        }

        /// <summary>
        /// With assemblies left null, the lookup happens when GetResult runs, not at construction,
        /// so it uses the selection at that time.
        /// </summary>
        public SetSpoolData(UIDocument activeUIDoc, ViewFrames_Revit.Sheets.SpoolSheetSettings spoolSheetSettings,
            List<AssemblyInstance> assemblies = null)
        {
            ActiveUIDoc = activeUIDoc;
            SpoolSheetSettings = spoolSheetSettings;
            Assemblies = assemblies;
        }

        public static Result ResetElementParameters(UIDocument ActiveUIDoc, ViewFrames_Revit.Sheets.SpoolSheetSettings spoolSheetSettings,
            List<AssemblyInstance> Assemblies = null)
        {
            var _doc = ActiveUIDoc.Document;
            // Only null triggers the lookup; a non-null empty list is used as is and leads to the
            // early return below.
            var assemblies = Assemblies ?? getAssembliesToUpdate(ActiveUIDoc);

            // With nothing to update, it succeeds without opening a transaction or showing a
            // dialog.
            if ((assemblies?.Count ?? 0) == 0)
            {
                return Result.Succeeded;
            }

            using (var swg = WarningSuppressions.SuppressCreateSpoolSheetWarning(ActiveUIDoc.Application))
            {
                using (var progress = new ObroLix.BRADELIA.WPF.ProgressForm("Manage Spools", "Refreshing Spool Data", assemblies.Count,
                    isCancellable: true))
                {
                    using (Transaction trans = new Transaction(_doc, "Spool Manager"))
                    {
                        trans.Start();

                        try
                        {
                            // Each flag is true only when settings are present and that flag is
                            // true, so null settings turn every treatment off; calculated values
                            // are always used.
                            var objSettings = new Creation.FabProObjectSettings()
                            {
                                TreatNonBoughtOutCapsAsCuts = spoolSheetSettings?.TreatNonBoughtOutCapsAsCuts == true,
                                TreatNonBoughtOutNipplesAsCuts = spoolSheetSettings?.TreatNonBoughtOutNipplesAsCuts == true,
                                TreatNonBoughtOutOLetsAsCuts = spoolSheetSettings?.TreatNonBoughtOutOLetsAsCuts == true,
                                UseInterpretedEndPreps = spoolSheetSettings?.UseInterpretedEndPreps == true,
                                UseCalculatedValues = true
                            };

                            // One factory serves all assemblies, and its ElementPool is looked up
                            // by member ID below.
                            var _factory = new ObroLix.ProjectManagement.FabProObjectFactory(_doc, objSettings);

                            foreach (var assembly in assemblies)
                            {
                                try
                                {
                                    progress.Increment();

                                    // Cancelling rolls back the single transaction, undoing
                                    // assemblies already processed as well as the current one.
                                    if (progress.IsCancelled)
                                    {
                                        return cancelAndLogReason("User cancelled via progress form.", Result.Cancelled, trans);
                                    }

                                    var memberIds = assembly.GetMemberIds();
                                    // Members not mapped to BIMProElement_Revit are dropped by
                                    // OfType, and an assembly with none left is skipped.
                                    var assemblyItems = memberIds.Select(p => _factory.ElementPool[p]).OfType<ObroLix.HELPERS.BIMProElement_Revit>().ToList();
                                    if (assemblyItems.Count <= 0)
                                    {
                                        continue;
                                    }

                                    var spoolSheet = ObroLix.Spools.SpoolHelpers_Revit.GetSpoolViewSheet(assembly);
                                    var asm = new ObroLix.Spools.SpoolAssembly(assemblyItems, assembly);
                                    var sheet = new ViewFrames_Revit.Sheets.SpoolSheet(spoolSheet, asm);

                                    sheet.ResetElementParameters(_factory, spoolSheetSettings);
                                    // Spool names are written after the parameter reset and are
                                    // taken from the assembly type name.
                                    assembly.SetAssemblyFabPartSpoolNames(assembly.AssemblyTypeName);
                                    assembly.SetAssemblyMemberSpoolNameParameters(assembly.AssemblyTypeName);
                                }
                                catch (System.Exception ex)
                                {
                                    // The changes an assembly made before throwing stay in the
                                    // shared transaction and are committed with the rest.
                                    Log.Instance.Error(ex);
                                    continue;
                                }
                            }

                            trans.Commit();

                            progress.Close();

                            // The count is the full list size, including assemblies that were
                            // skipped or threw.
                            TaskDialog.Show("Refresh Data Success!",
                                $@"Successfully updated data for {assemblies.Count()} assemblies.");
                        }
                        catch (System.Exception ex)
                        {
                            // Reached when something outside the per-assembly catch fails, such as
                            // building the factory or the commit; the whole transaction is rolled
                            // back.
                            progress.Close();
                            TaskDialog.Show("Refresh Data Failure",
                                "Data failed to refresh: "+ex.Message);
                            Log.Instance.Error(ex.Message+", "+ex.StackTrace);
                            return cancelAndLogReason(ex.Message, Result.Failed, trans);
                        }
                    }
                }
            }
            
            return Result.Succeeded;
        }

        /// <summary>
        /// Returns the first non-empty source; the model-wide result may still be empty, which the
        /// caller treats as nothing to do.
        /// </summary>
        private static List<AssemblyInstance> getAssembliesToUpdate(UIDocument activeUIDoc)
        {
            // look for selected assemblies first
            var selectedAssemblies = ObroLix.Spools.SpoolHelpers_Revit.GetSelectedAssemblies(activeUIDoc);
            if (selectedAssemblies?.Count > 0)
            {
                return selectedAssemblies;
            }

            // if nothing selected, look for visible assemblies in the current view next
            var activeViewAssemblies = ObroLix.Spools.SpoolHelpers_Revit.GetActiveViewAssemblies(activeUIDoc);
            if (activeViewAssemblies?.Count > 0)
            {
                return activeViewAssemblies;
            }

            // if still nothing, get all assemblies in the document as a last resort
            return ObroLix.Spools.SpoolHelpers_Revit.GetModelAssemblies(activeUIDoc.Document);
        }

        /// <summary>
        /// Logs Cancelled at info level and Failed at error level, logs nothing for other results,
        /// rolls back the transaction when one is given, and returns the result unchanged.
        /// </summary>
        private static Result cancelAndLogReason(string reason, Result result, Transaction _trans = null)
        {
            if (result == Result.Cancelled)
            {
                Log.Instance.Info($"Refresh Data Cancelled: {reason}");
            }
            if (result == Result.Failed)
            {
                Log.Instance.Error($"Refresh Data: {reason}");
            }
            _trans?.RollBack();
            return result;
        }
    }
}
