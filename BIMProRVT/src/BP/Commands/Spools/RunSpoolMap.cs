/*
 * Creates a spool map sheet for selected or picked assemblies, all inside one TransactionGroup. A
 * first transaction fetches the 18x24 title block; a dialog then supplies settings, and only
 * assemblies with a chosen service become SpoolAssembly objects. A second transaction sets
 * parameters and creates the sheet, the views and an optional schedule, laying them out on a
 * BIMProSheetGrid. The views that need annotation are then activated, and a third transaction
 * applies color codes, tags and dimensions. Finally the prior view is restored, extra views are
 * closed, the group is assimilated into one undo step, and the sheet is opened.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using static ObroLix.HELPERS.Application.FabPro1;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Families;
using ObroLix.BRADELIA.WPF;
using ObroLix.Spools;
using ObroLix.Spools.UI;
using BradeLia.Logging;
using BradeLia.UI.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using ViewFrames_Revit.Sheets;

namespace BP.Commands.Spools
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunSpoolMap : IBIMProCommand
    {
        internal static string ToolTipDes = "Create a Spool Map.";
        internal override bool RequireNetwork { get { return false; } }
        internal override bool RequireJob { get { return true; } }
        internal override bool RequirePackage { get { return false; } }

        internal override BradeLia.Revit.Ribbon.BradeLiaButton Button
        {
            get
            {
                return new BradeLia.Revit.Ribbon.BradeLiaStackedButton()
                {
                    ButtonName = "Spool\nMap",
                    ButtonID = Name,
                    GroupName = "Spools",
                    Order = 5.1,
                    SmallIcon = EmbeddedResource.SpoolMap_16.IntPtr,
                    LargeIcon = EmbeddedResource.SpoolMap_32.IntPtr,
                    LargeDarkIcon = EmbeddedResource.SpoolMap_32_Dark.IntPtr,
                    SmallDarkIcon = EmbeddedResource.SpoolMap_16_Dark.IntPtr,
                    ToolTip = ToolTipDes,
                    VisibilityPredicate = () => BradeLia.Revit.Ribbon.RibbonBuilder.VisibilityDefault()
                };

            }
        }
        /// <summary>
        /// Backing field for ElementPool, created lazily on first use.
        /// </summary>
        private BIMProElementPool _elementPool = null;
        /// <summary>
        /// One pool is built the first time Doc is available and is then shared by every
        /// BIMProElement_Revit.Create call in this command; it stays null while Doc is null.
        /// </summary>
        internal BIMProElementPool ElementPool { get { if (_elementPool == null && Doc != null) { _elementPool = new BIMProElementPool(Doc, (List<Element>)null); } return _elementPool; } }

        private protected override Result RunMethod()
        {

            // Outdated parameters open the maintenance window, but the spool map is still created
            // afterwards.
            if (!Revit_Core.Utilities.ModelMaintenanceUtils.ParametersUpToDate(ActiveUIDoc.Document))
            {
                Revit_Core.ModelMaintenance.ModelMaintenanceManager.OpenModelMaintenance(Doc);
            }
            createSpoolMap(ActiveUIDoc);

            return Result.Succeeded;
        }

        private void createSpoolMap(UIDocument uiDoc)
        {
            Document doc = uiDoc.Document;
            // Snapshot of the views open before the command, used at the end to close the views
            // opened while building the map.
            HashSet<ElementId> idsPrev = new HashSet<ElementId>(from p in uiDoc.GetOpenUIViews() select p.ViewId);
            // Remembered so the user's view can be restored once post-processing ends.
            View viewPriorToProcess = uiDoc.ActiveView;
            List<AssemblyInstance> assemblies = SpoolHelpers_Revit.GetSelectedAssemblies(uiDoc);
            if (assemblies.Count == 0)
            {
                assemblies = SpoolHelpers_Revit.SelectSpools(uiDoc);
            }

            // When no assembly is selected or picked, the method returns before any logging and
            // before the transaction group starts.
            if (assemblies.Count == 0)
            {
                return;
            }
            Log.Instance.Info("RunCreateSpoolMap start");
            Log.Instance.Info(ParameterNames.GetLogRevitModel(uiDoc));
            Log.Instance.Info(ParameterNames.GetLogCommandView(uiDoc));

            SpoolMap spoolMap = null;
            ProgressForm progressForm = null;

            /////////////////////////////////////
            // Start SpoolMapTransactionGroup
            /////////////////////////////////////
            using (TransactionGroup spoolMapTransactionGroup = new TransactionGroup(uiDoc.Document, "Create Spool Map"))
            {
                // The group collects the transactions below into one undo step named Create Spool
                // Map. An early return that skips Assimilate, such as a cancelled dialog, leaves
                // the group unfinished, so Revit rolls it back when the group is disposed.
                spoolMapTransactionGroup.Start();
                try
                {
                    using (Transaction t = new Transaction(uiDoc.Document, "Load Spool Map TitleBlocks"))
                    {
                        t.Start();

                        var titleblocks = new FilteredElementCollector(uiDoc.Document).OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_TitleBlocks).Cast<FamilySymbol>().ToList();
                        // The 18x24 symbol is looked up by file and type name inside a committed
                        // transaction before the dialog is built, so this change belongs to the
                        // group.
                        var titleblock18x24 = FamilyUtils.GetFamilySymbol(uiDoc.Document, "FabPro_SpoolMapSheet_18x24.rfa", "FabPro_SpoolMapSheet_18x24");
                        if (!titleblocks.Contains(titleblock18x24)) { titleblocks.Add(titleblock18x24); }
                        t.Commit();
                    }
                    RunCreateSpoolMapDlg _dlg = new RunCreateSpoolMapDlg(uiDoc.Document, assemblies);
                    _dlg.ShowDialog();
                    // Cancel or missing settings ends the command, and the group's rollback on
                    // disposal also undoes the title block transaction.
                    if (_dlg.Result == DialogResult.Cancel || _dlg.Settings == null)
                    {
                        return;
                    }
                    Log.Instance.Info("Settings: " + _dlg.Settings.SerializeToJSON());
                    Log.Instance.Info(ParameterNames.GetLogElementIds(assemblies.Select(p => p.Id)));
                    Log.Instance.Info("Spool Count: " + assemblies.Count.ToString());

                    var timeCount = 4;
                    // timeCount is the step total handed to the progress form; the message and
                    // step advance at each SetMessage and Increment pair.
                    progressForm = new ProgressForm(
                        "Creating Spool Map",
                        $"Creating Spool Map:{Environment.NewLine}",
                        timeCount);


                    string progressMsg = $"Get Assemblies:" + Environment.NewLine;
                    progressForm.SetMessage(progressMsg);
                    progressForm.Increment();

                    ///////////////////////////////////////////
                    // Get SpoolMapAssemblies and SpoolMapParts 
                    ///////////////////////////////////////////
                    var spoolAssemblies = new List<SpoolAssembly>();

                    foreach (var assembly in assemblies)
                    {
                        // An assembly is kept only if at least one of its services is in the
                        // dialog's ServiceNames. An assembly that reports no services is skipped,
                        // because Any on an empty sequence is false.
                        if (!SpoolHelpers_Revit.GetAssemblyServices(assembly).Any(assemblyService => _dlg.Settings.ServiceNames.Contains(assemblyService)))
                        {
                            continue;
                        }
                        // Member ids are resolved to elements and wrapped through the shared pool;
                        // members for which Create returns null are dropped from the spool.
                        SpoolAssembly spoolAssembly = new SpoolAssembly(assembly.GetMemberIds().Select(eltId => uiDoc.Document.GetElement(eltId)).ToList().Select(p => BIMProElement_Revit.Create(p, ElementPool)).Where(p => p != null).ToList(), assembly);
                        spoolAssemblies.Add(spoolAssembly);
                    }

                    progressMsg = $"Create Spool Map:" + Environment.NewLine;
                    progressForm.SetMessage(progressMsg);
                    progressForm.Increment();
                    // The map is built from the filtered list only, so assemblies removed by the
                    // service filter take no part in it.
                    spoolMap = new SpoolMap(_dlg.Settings, spoolAssemblies);

                    /////////////////////////////////////
                    // Start pretransaction LayoutAssemblies
                    /////////////////////////////////////
                    using (Transaction t = new Transaction(uiDoc.Document, "Create Spool Map"))
                    {
                        t.Start();

                        try
                        {
                            // On an invalid map the return leaves this using block with the
                            // transaction still open, so Revit rolls it back on disposal, and the
                            // group follows.
                            if (!spoolMap.IsValid()) { progressForm.Close(); return; }


                            // Parameters are written before the sheet and views are created, all
                            // in this one transaction.
                            spoolMap.SetAssemblyParameters();
                            spoolMap.SetElementParameters();
                            spoolMap.CreateSheet(doc);
                            spoolMap.CreateView(doc, spoolMap.Settings.DefaultView, true);
                            // The second view is created only when AddSecondView is set, and the
                            // layout below branches on the same flag.
                            if (spoolMap.Settings.AddSecondView)
                            {
                                spoolMap.CreateView(doc, spoolMap.Settings.SecondView, false);
                            }

                            // The grid is built over the new sheet using the title block's size
                            // and a 50 by 50 cell count; the cell spans below are requested from
                            // this grid.
                            BIMProSheetGrid sheetGrid = new BIMProSheetGrid(spoolMap.Sheet, new FamilyInstanceSize(spoolMap.Titleblock), 50, 50);
                            // The schedule is created and placed, and then assigned to the
                            // top-left position of the grid before the drawing views are assigned.
                            if (spoolMap.Settings.CreateSchedule)
                            {
                                spoolMap.CreateSchedule(doc);
                                spoolMap.PlaceScheduleOnSheet(doc);


                                SheetElementDefinition scheduleDefinition = new SheetElementDefinition(spoolMap.Sheet, sheetGrid, ViewFrames.Sheets.SheetPositionType.TopLeft, spoolMap.ScheduleInstance);
                                sheetGrid.AssignContents(scheduleDefinition);
                                scheduleDefinition.ResetContents();
                            }

                            if (spoolMap.Settings.AddSecondView)
                            {
                                // With two views, each gets a 23 by 23 span, the first on the left
                                // and the second on the right; each view's scale is then set from
                                // the span it received.
                                SheetElementDefinition drawingDefinition = new SheetElementDefinition(spoolMap.Sheet, sheetGrid, ViewFrames.Sheets.SheetPositionType.Left, spoolMap.SketchableView.View, null);
                                sheetGrid.AssignContents(drawingDefinition, 23, 23);
                                spoolMap.SetViewScaleByGridSize(spoolMap.SketchableView, drawingDefinition);

                                SheetElementDefinition drawingDefinition1 = new SheetElementDefinition(spoolMap.Sheet, sheetGrid, ViewFrames.Sheets.SheetPositionType.Right, spoolMap.SecondSketchableView.View, null);
                                sheetGrid.AssignContents(drawingDefinition1, 23, 23);
                                spoolMap.SetViewScaleByGridSize(spoolMap.SecondSketchableView, drawingDefinition1);
                            }
                            else
                            {
                                // A single view is centered with a 46 by 46 span, and its scale is
                                // set from that span.
                                SheetElementDefinition drawingDefinition = new SheetElementDefinition(spoolMap.Sheet, sheetGrid, ViewFrames.Sheets.SheetPositionType.Center, spoolMap.SketchableView.View, null);
                                sheetGrid.AssignContents(drawingDefinition, 46, 46);
                                spoolMap.SetViewScaleByGridSize(spoolMap.SketchableView, drawingDefinition);
                            }
                            // Viewports are placed only after the scales are set from the grid,
                            // and are moved after placement.
                            spoolMap.PlaceViewOnSheet(doc);
                            spoolMap.MoveViewport();
                            t.Commit();
                            /////////////////////////////////////
                            // End pretransaction
                            /////////////////////////////////////
                        }
                        catch (Exception ex)
                        {
                            // On failure this transaction is rolled back and the return leaves the
                            // group unassimilated, so it is discarded as well.
                            t.RollBack();
                            Log.Instance.Error(ex);
                            progressForm.Close();
                            return;
                        }
                    }
                    // Views that will be annotated are activated here, between the transactions,
                    // because the active view cannot be changed while a transaction is open. If
                    // both views qualify, the second is left active.
                    if (spoolMap.SketchableView?.View != null)
                    {
                        if (spoolMap.Settings.DefaultView.ColorCodeView || spoolMap.Settings.DefaultView.AddSpoolTags || spoolMap.Settings.DefaultView.LayoutDimensions)
                        {
                            uiDoc.SetActiveView_Safe(spoolMap.SketchableView.View);
                        }
                    }
                    if (spoolMap.SecondSketchableView?.View != null)
                    {
                        if (spoolMap.Settings.SecondView.ColorCodeView || spoolMap.Settings.SecondView.AddSpoolTags || spoolMap.Settings.SecondView.LayoutDimensions)
                        {
                            uiDoc.SetActiveView_Safe(spoolMap.SecondSketchableView.View);
                        }
                    }

                    /////////////////////////////////////
                    // Start post transaction
                    /////////////////////////////////////
                    using (Transaction t = new Transaction(uiDoc.Document, "Post-Process Spool Map Views"))
                    {
                        t.Start();
                        // Assembly ids rebuilt as ElementIds from each SpoolAssembly, passed to
                        // the color coding of both views.
                        var assemblyIdEltIdList = spoolAssemblies.Select(x => BradeLia.Revit.Utilities.ElementIdUtils.New(x.AssemblyId)).ToList();
                        // A failure here rolls back only the annotations; the catch does not
                        // return, so the group is still assimilated with the sheet and views kept
                        // but unannotated.
                        try
                        {
                            if (spoolMap.SketchableView?.View != null)
                            {

                                if (spoolMap.Settings.DefaultView.ColorCodeView)
                                {
                                    spoolMap.ApplyColorCode(uiDoc, spoolMap.SketchableView.View, assemblyIdEltIdList);
                                }
                                if (spoolMap.Settings.DefaultView.AddSpoolTags)
                                {
                                    spoolMap.ApplySpoolTags(doc, spoolMap.SketchableView.View);
                                }
                                if (spoolMap.Settings.DefaultView.LayoutDimensions)
                                {
                                    // Layout dimensions are applied only to plan views; any other
                                    // view type is skipped even when LayoutDimensions is set.
                                    if (spoolMap.SketchableView.View is ViewPlan)
                                    {
                                        spoolMap.ApplyLayoutDimensions(doc, spoolMap.SketchableView.View, spoolMap.Spools);
                                    }
                                }
                            }
                            if (spoolMap.SecondSketchableView?.View != null)
                            {
                                if (spoolMap.Settings.SecondView.ColorCodeView)
                                {
                                    spoolMap.ApplyColorCode(uiDoc, spoolMap.SecondSketchableView.View, assemblyIdEltIdList);
                                }
                                if (spoolMap.Settings.SecondView.AddSpoolTags)
                                {
                                    spoolMap.ApplySpoolTags(doc, spoolMap.SecondSketchableView.View);
                                }
                                if (spoolMap.Settings.SecondView.LayoutDimensions)
                                {
                                    // The same rule holds for the second view: non-plan views get
                                    // no layout dimensions.
                                    if (spoolMap.SecondSketchableView.View is ViewPlan)
                                    {
                                        spoolMap.ApplyLayoutDimensions(doc, spoolMap.SecondSketchableView.View, spoolMap.Spools);
                                    }
                                }
                            }


                            t.Commit();
                            /////////////////////////////////////
                            // End post transaction
                            /////////////////////////////////////
                        }
                        catch (Exception ex)
                        {
                            t.RollBack();
                            Log.Instance.Error(ex);
                        }
                    }

                    /////////////////////////////////////
                    // End SpoolMapTransactionGroup
                    /////////////////////////////////////
                    Log.Instance.Info("RunCreateSpoolMap end");
                    // The prior view is restored, the views opened during the process are closed,
                    // and then the group is merged into a single undo step.
                    uiDoc.SetActiveView_Safe(viewPriorToProcess);
                    uiDoc.CloseExtraViews_Safe(idsPrev);
                    spoolMapTransactionGroup.Assimilate();
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                    progressForm?.Close();
                    spoolMapTransactionGroup.RollBack();
                    return;
                }
            }

            // This is reached only after the group was assimilated, so the progress form has
            // already been created.
            progressForm.SetMessage("Open Spool Map Sheet:" + Environment.NewLine);
            progressForm.Increment();
            // The sheet is opened only if the map created one.
            if (spoolMap.Sheet != null)
            {
                try
                {
                    // Setting ActiveView directly is tried first. If that throws, the error is
                    // logged and RequestViewChange asks Revit to switch to the sheet once control
                    // returns to it.
                    uiDoc.ActiveView = spoolMap.Sheet;
                    
                    progressForm.Close();
                }
                catch(Exception ex)
                {
                    Log.Instance.Error(ex);
                    progressForm.Close();
                    uiDoc.RequestViewChange(spoolMap.Sheet);
                }
            }
        }
    }
}
