/*
 * Builds fabrication spool assemblies from Revit MEP elements, then names and optionally colors
 * them, all inside one transaction group so the whole run is a single undo step. RunMethod first
 * records the selected or active-view elements and picks a grouping strategy from the overridable
 * AutoSpoolOption. Most strategies hand a SpoolAssemblySetting to SpoolAssemblyDirector through
 * GetNonRackSpools; the rack strategy does its own grouping in GetAnyTradeRackSpools. That rack
 * grouping sorts straight segments into direction sets, bands them by width and height offset,
 * walks each band along a shortest-path traversal and feeds the elements to SpoolAssemblyBuilder
 * under the setting's rules. Each stage opens its own transaction, and the catch blocks log and
 * roll back instead of rethrowing. RunMethod reports an empty result as a selection problem.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using DirectShapeControl.Utils.Updaters;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.ProjectManagement;
using ObroLix.Spools;
using ObroLix.Spools.Views;
using BradeLia;
using BradeLia.Data;
using BradeLia.Extensions;
using BradeLia.Logging;
using BradeLia.Revit;
using BradeLia.Revit.Application;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Ribbon;
using static BradeLia.Revit.Traversal.Selections;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using BradeLia.UI.Extensions;
using BradeLia.XMLSettings;
using IxviDex;
using Revit_Core.Controllers;
using Revit_Core.Extensions;
using Revit_Core.Utilities;
using SelectAllLike;
using SelectAllLike.Model;
using SelectAllLike.View;
using SelectAllLike.ViewModel;
using SelectAllLike_Revit;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using ViewFrames_Revit.Views;
using DirectShapeHangerUpdater = DirectShapeControl.Utils.Updaters.DirectShapeHangerUpdater;
using Line = Autodesk.Revit.DB.Line;
using Plane = Autodesk.Revit.DB.Plane;
using SpoolSheetSettings = ViewFrames_Revit.Sheets.SpoolSheetSettings;
using Transaction = Autodesk.Revit.DB.Transaction;
using Creation;
using BP.Commands.Spools;

namespace JALLEVIO.Commands.Spools
{
    /// <summary>
    /// Manual transaction mode leaves all transaction handling to the command, which the
    /// TransactionGroup and nested Transactions below depend on.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Manual)]
    public class RunAutoSpool : IBIMProCommand
    {
        /// <summary>
        /// This is a get-only auto-property with no initializer, so it returns false, as
        /// RequirePackage does; RequireJob is the only one of the three flags that returns true.
        /// </summary>
        internal override bool RequireNetwork { get; }

        internal override bool RequireJob { get { return true; } }
        internal override bool RequirePackage { get; }


        internal override BradeLiaButton Button
        {
            get
            {
                return new BradeLiaButton
                {
                    ButtonName = "(Dev) Auto\nSpool V22",
                    ButtonID = Name,
                    GroupName = "Spools",
                    Order = 7,
                    SmallIcon = EmbeddedResource.AutoSpool_16.IntPtr,
                    LargeIcon = EmbeddedResource.AutoSpool_32.IntPtr,
                    ToolTip = ToolTipDes,
                    VisibilityPredicate = () => { return false; }
                };
            }
        }

        internal static string ToolTipDes = "Automatically generate Spools by Rules.";

        /// <summary>
        /// The base value None sends RunMethod's switch to the default branch, so nothing is
        /// created and the error dialog is shown; a derived command overrides this to choose one of
        /// the strategies.
        /// </summary>
        internal virtual AutoSpoolOption AutoSpoolOption { get { return AutoSpoolOption.None; } }

        /// <summary>
        /// Filled at the start of RunMethod and read only by the one-argument GetNonRackSpools, so
        /// that overload must not be called before RunMethod has set it.
        /// </summary>
        private List<Element> _selectedOrActiveViewElements = new List<Element>();
        
        private protected override Result RunMethod()
        {
            // The duct-pick strategy ignores this list and passes its own picked elements; the
            // SelectAllLike strategy also re-reads the selection for its search data.
            _selectedOrActiveViewElements = Selections.GetSelectedOrActiveViewElements(ActiveUIDoc);

            // Every Transaction opened by the strategy methods and by post-processing is nested in
            // this group, and Assimilate later merges them into one undo entry.
            using (TransactionGroup tg = new TransactionGroup(Doc, "Spool Each Duct"))
            {
                tg.Start();

                try {
                    

                    // The updater stays off for the whole run, and the finally block turns it back
                    // on even after an exception, so changes made here do not fire it.
                    DirectShapeHangerUpdater.DisableUpdater();

                    Stopwatch sw = Stopwatch.StartNew();

                    List<string> output = new List<string>();
                    List<SpoolAssembly> spoolAssemblies = new List<SpoolAssembly>();

                    // Loaded before any spool is created, but read only afterwards, when spools
                    // are named and the ColorSpools flag is checked.
                    CreateSpoolSettings createSpoolSettings = new SettingsXML<CreateSpoolSettings>(SettingsFolderPath).XMLSettings;

                    // Each case returns the assemblies that its own transaction committed; the
                    // None and default cases leave the list empty.
                    switch (AutoSpoolOption)
                    {
                        case AutoSpoolOption.ByRules_BuiltIn_ElementsWithOletsAndTaps:
                            spoolAssemblies = GetDuctNonRackSpools();
                            break;
                        case AutoSpoolOption.ByRules_BuiltIn_SelectAllLike:
                            spoolAssemblies = GetSelectAllLikeNonRackSpools();
                            break;
                        case AutoSpoolOption.ByRules_BuiltIn_SelectedBreakIds:
                            spoolAssemblies = GetSelectedIdsNonRackSpools();
                            break;
                        case AutoSpoolOption.ByRules_NonRacks:
                            spoolAssemblies = GetAnyTradeNonRackSpools();
                            break;
                        case AutoSpoolOption.ByRules_Racks:
                            spoolAssemblies = GetAnyTradeRackSpools();
                            break;
                        case AutoSpoolOption.None:
                        default:
                            break;
                    }

                    sw.Stop();
                    // The timing lines are collected in output, with one entry per stage, using
                    // the running stopwatch's elapsed seconds.
                    output.Add("Create: " + spoolAssemblies.Count + " Assemblies in " + sw.Elapsed.TotalSeconds + " s");

                    // A count of zero covers a cancelled pick or dialog, an empty settings folder
                    // path, and a failure that a strategy logged and rolled back.
                    if (spoolAssemblies.Count > 0)
                    {
                        // Naming and coloring share one transaction. A failure in either rolls
                        // back both, but the assemblies committed earlier stay, because this catch
                        // does not rethrow and the group is still assimilated.
                        using(Transaction t = new Transaction(Doc, "Spool Each Duct Post-Processing"))
                        {
                            t.Start();

                            try
                            {
                                sw.Restart();
                                // Naming runs before coloring, inside the same transaction.
                                nameSpools(spoolAssemblies, createSpoolSettings);
                                output.Add("Name: " + spoolAssemblies.Count + " Assemblies in " + sw.Elapsed.TotalSeconds + " s");
                                sw.Stop();

                                sw.Restart();
                                
                                if(createSpoolSettings.ColorSpools)
                                {
                                    List<ZalraVel.ColorSelection> ColorSelections = new List<ZalraVel.ColorSelection>();
                                    SettingsXML<EvteRex.DataModels.Colors.ColorSpoolsSettings> _colorSpoolsSettings = new SettingsXML<EvteRex.DataModels.Colors.ColorSpoolsSettings>(RevitRunTime.SettingsFileLocation);

                                    // When no color settings are stored, the defaults are loaded;
                                    // SerializeToXML below then writes them out so the next run
                                    // finds saved settings.
                                    if (!_colorSpoolsSettings.XMLSettings.Settings.Any())
                                    {
                                        _colorSpoolsSettings.XMLSettings.GetDefaultSettings();
                                    }

                                    EvteRex.DataModels.Colors.ColorViewModelExtensions.convertSettingToSelection(ColorSelections, _colorSpoolsSettings.XMLSettings.Settings);
                                    // Colors are applied per assembly id, using the selections
                                    // converted from the stored color settings.
                                    Color_Controller_Revit colorController = new Color_Controller_Revit(ActiveUIDoc, ColorCommand.AutoSpool, ColorSelections, spoolAssemblies.Select(p => ElementIdUtils.New(p.AssemblyId)).ToList());
                                    colorController.ApplyColor();
                                    _colorSpoolsSettings.SerializeToXML();
                                }

                                output.Add("Color: " + spoolAssemblies.Count + " Assemblies in " + sw.Elapsed.TotalSeconds + " s");

                                sw.Stop();

                                t.Commit();

                            } catch(Exception ex) {
                                t.RollBack();
                                Log.Instance.Error(ex);
                            }

                        }
                    } else
                    {
                        TaskDialog.Show("ValteZo Error", "Select one or more families and try again.");
                    }
                }
                catch (Exception ex)
                {
                    // Rolling back ends the group, so the HasEnded check below skips Assimilate.
                    tg.RollBack();
                    Log.Instance.Error(ex);
                }
                finally
                {
                    DirectShapeHangerUpdater.EnableUpdater();
                }


                // The group is still open on the normal path, and also when an inner catch
                // swallowed an error, so the committed work is merged into one undo step.
                if (!tg.HasEnded())
                {
                    tg.Assimilate();
                }
            }

            // Success is returned in every path shown, so problems surface only through the log
            // and the dialog.
            return Result.Succeeded;
        }

        /// <summary>
        /// Limits picking to duct runs, fittings, accessories, insulation, linings, flex duct and
        /// fabrication ductwork.
        /// </summary>
        internal class DuctSpoolableElementFilter : ISelectionFilter
        {
            // Define a set of valid category types for spoolable elements
            private static HashSet<BuiltInCategory> _validCategories;

            public DuctSpoolableElementFilter()
            {
            }

            // Restrict selectable elements to those with valid categories
            public bool AllowElement(Autodesk.Revit.DB.Element elem)
            {
                // The set is static and built lazily on the first call, so every instance of this
                // filter shares it.
                if (_validCategories == null)
                {
                    _validCategories = new HashSet<BuiltInCategory>(new[]
                    {
                        BuiltInCategory.OST_DuctAccessory,
                        BuiltInCategory.OST_DuctInsulations,
                        BuiltInCategory.OST_DuctLinings,
                        BuiltInCategory.OST_DuctFitting,
                        BuiltInCategory.OST_DuctCurves,
                        BuiltInCategory.OST_FlexDuctCurves,
                        BuiltInCategory.OST_FabricationDuctwork,
                    });
                }

                // The category id is cast to BuiltInCategory, so an element without a category, or
                // whose category id is not one of the listed built-ins, is rejected.
                return elem.Category != null && _validCategories.Contains((BuiltInCategory)elem.Category.Id.GetValue_Integer());
            }

            // Allow any face, edge, or point during selection (optional restriction)
            public bool AllowReference(Reference reference, XYZ position)
            {
                // References are accepted without checks, so only the element test above limits
                // what can be picked.
                return true;
            }
        }

        /// <summary>
        /// Accepts any category that counts as an assembly category, except those listed in
        /// CategoryHelpers.InvalidCatsForCalcs.
        /// </summary>
        internal class SpoolableElementFilter : ISelectionFilter
        {
            // Define a set of valid category types for spoolable elements
            private static HashSet<BuiltInCategory> _validCategories;

            public SpoolableElementFilter()
            {
            }

            // Restrict selectable elements to those with valid categories
            public bool AllowElement(Autodesk.Revit.DB.Element elem)
            {
                if (_validCategories == null)
                {
                    // Built once from the set difference AssemblyCategories minus
                    // InvalidCatsForCalcs and shared by every instance.
                    _validCategories = new HashSet<BuiltInCategory>(CategoryHelpers.AssemblyCategories.Except(CategoryHelpers.InvalidCatsForCalcs));
                }

                return elem.Category != null && _validCategories.Contains((BuiltInCategory)elem.Category.Id.GetValue_Integer());
            }

            // Allow any face, edge, or point during selection (optional restriction)
            public bool AllowReference(Reference reference, XYZ position)
            {
                return true;
            }
        }

        /// <summary>
        /// The user picks duct elements, and only those picked elements are spooled, not the list
        /// captured in RunMethod.
        /// </summary>
        internal List<SpoolAssembly> GetDuctNonRackSpools()
        {
            DuctSpoolableElementFilter filter = new DuctSpoolableElementFilter();
            // Distinct collapses repeated picks of the same element into one entry before they
            // reach the director.
            List<Element> onlyRevitDuct = ActiveUIDoc.Selection.PickObjects_Safe(ObjectType.Element, filter, "Select Elements to Spool").Select(p => Doc.GetElement(p.ElementId))
                                                         .Distinct().ToList();

            // This setting puts olets and taps into the spool of their main and sets the top-level
            // count cap to 1, unlike the break-by-id rule, which sets that flag to false.
            SpoolAssemblySetting spoolAssemblySetting = new SpoolAssemblySetting
            {
                MaxCount = 1,
                SpoolOletsAndTapsWithMain = true
            };

            // The two-argument overload is used so the director receives the picked ducts instead
            // of _selectedOrActiveViewElements.
            return GetNonRackSpools(spoolAssemblySetting, onlyRevitDuct);
        }
        
        /// <summary>
        /// Lets the user choose a saved SelectAllLike search, turns its matches into break-at ids
        /// and spools the elements captured in RunMethod.
        /// </summary>
        internal List<SpoolAssembly> GetSelectAllLikeNonRackSpools()
        {
            // Fixed at false, so the break ids are always the search results themselves and never
            // the selection minus those results.
            bool KeepOnlySelection = false;
            HashSet<string> IdsToBreakAt = new HashSet<string>();

            // Without a settings folder there are no saved searches to load, so an empty list is
            // returned and RunMethod shows the error dialog.
            if (string.IsNullOrWhiteSpace(SettingsFolderPath))
            {
                return new List<SpoolAssembly>();
            }

            // The search data is built from the current selection, or from the active view's
            // elements when nothing is selected.
            List<ElementId> selectionIds = ObroLix.HELPERS.Selections.GetSelectedOrActiveViewElements(ActiveUIDoc).Select(p => p.Id).ToList();

            SettingsXML<SelectAllLikeSettings> selectAllLikeSettings = SelectAllLike_Revit.SelectAllLike.GetSelectAllLikeSettings(SettingsFolderPath);
            ModelSearchData revitData = new ModelSearchData(Doc, selectionIds);
            SelectAllLike_FormData_Revit viewModel = new SelectAllLike_FormData_Revit(revitData);
            SAL_Searcher revitSearcher = new SAL_Searcher(revitData);
            SelectAllLikeDlg dlg = new SelectAllLikeDlg(viewModel, selectAllLikeSettings, null, SelectionMode.Single);
            // The dialog is modal and is set to single-selection mode, so at most one search is
            // picked.
            dlg.ShowDialog();

            // Cancelling, or closing the dialog without choosing a search, produces no spools.
            if (dlg.DialogResult == false || dlg.ViewModel.SelectedSearch == null)
            {
                return new List<SpoolAssembly>();

            } else
            {
                Search _search = dlg.ViewModel.SelectedSearch;
                // A search with no criteria leaves IdsToBreakAt empty, but spooling still runs
                // with an empty break list.
                if(_search.SearchCriteria?.Any() == true)
                {
                    List<ElementId> ids = revitSearcher.GetSearchCriteriaElementIds(_search);

                    if(_search.NoPropertyKeyUpdated)
                    {
                        // The SelectAllLike settings are written back only when the search reports
                        // NoPropertyKeyUpdated.
                        selectAllLikeSettings.SerializeToXML();
                    }

                    // The ids are kept as strings because BreakByElementIdSetting.IdsToBreakAt is
                    // a string set.
                    HashSet<string> resultIds = new HashSet<string>(ids.Distinct().Select(p => p.ToString()));

                    // For example, with selection {101, 102, 103} and results {102}, the other
                    // branch would yield {101, 103}; because the flag is false, the result is
                    // {102}.
                    IdsToBreakAt = KeepOnlySelection ? new HashSet<string>(selectionIds.Select(p => p.GetValue_Integer().ToString()).Except(resultIds).Distinct()) : resultIds;
                }

                SpoolAssemblySetting spoolAssemblySetting = getBreakElementIdsRule(IdsToBreakAt);
                return GetNonRackSpools(spoolAssemblySetting);
            }
        }

        /// <summary>
        /// The user picks the spool-break elements through SpoolableElementFilter, and their ids
        /// become the break rule applied to the elements captured in RunMethod.
        /// </summary>
        internal List<SpoolAssembly> GetSelectedIdsNonRackSpools()
        {
            SpoolAssemblySetting spoolAssemblySetting = getBreakElementIdsRule(new HashSet<string>(ActiveUIDoc.Selection.PickObjects_Safe(ObjectType.Element, new SpoolableElementFilter(), "Select Elements for Spool Breaks").Select(p => p.ElementId.ToString()).Distinct()));
            return GetNonRackSpools(spoolAssemblySetting);
        }

        /// <summary>
        /// Shared by the SelectAllLike and picked-id strategies. It wraps the given id strings in a
        /// single BreakByElementIdSetting, with MaxCount 1 and KeepLastElement set.
        /// </summary>
        private static SpoolAssemblySetting getBreakElementIdsRule(HashSet<string> _idsToBreakAt)
        {
            // The top-level cap of one million is far above the duct path's cap of 1, and olets
            // and taps are not merged with their mains here.
            return new SpoolAssemblySetting
            {
                MaxCount = 1000000,
                SpoolOletsAndTapsWithMain = false,
                SpoolAssemblyBreakSettings = new List<ISpoolAssemblyBreakSetting>
                {
                    new BreakByElementIdSetting
                    {
                        IdsToBreakAt = _idsToBreakAt,
                        MaxCount = 1,
                        KeepLastElement = true
                    }
                }
            };
        }

        /// <summary>
        /// Uses the same length, width and height limits as the rack path, where MaxWidth and
        /// MaxHeight are compared with Revit model distances in internal units (feet).
        /// </summary>
        internal List<SpoolAssembly> GetAnyTradeNonRackSpools()
        {
            SpoolAssemblySetting spoolAssemblySetting = new SpoolAssemblySetting
            {
                MaxLength = 21,
                MaxWidth = 3,
                MaxHeight = 1.5
            };

            return GetNonRackSpools(spoolAssemblySetting);
        }

        /// <summary>
        /// The director reads _selectedOrActiveViewElements, so this overload relies on RunMethod
        /// having filled that field.
        /// </summary>
        internal List<SpoolAssembly> GetNonRackSpools(SpoolAssemblySetting spoolAssemblySetting)
        {
            List<SpoolAssembly> _spoolAssemblies = new List<SpoolAssembly>();

            using (Transaction t = new Transaction(Doc, "Auto Spool V2"))
            {
                t.Start();

                try
                {
                    // Creating the assemblies happens inside this transaction; a failure is logged
                    // and rolled back instead of being thrown to RunMethod.
                    SpoolAssemblyDirector spoolAssemblyDirector = new SpoolAssemblyDirector(Doc, _selectedOrActiveViewElements, spoolAssemblySetting, SettingsFolderPath);
                    _spoolAssemblies = spoolAssemblyDirector.GetSpoolAssemblies(ActiveUIDoc);


                    t.Commit();
                }
                catch (Exception ex)
                {
                    t.RollBack();
                    Log.Instance.Error(ex);
                }
            }

            return _spoolAssemblies;
        }

        /// <summary>
        /// Same as the overload above, except that the caller supplies the element list the
        /// director works on.
        /// </summary>
        internal List<SpoolAssembly> GetNonRackSpools(SpoolAssemblySetting spoolAssemblySetting, List<Element> selectedElements)
        {
            List<SpoolAssembly> _spoolAssemblies = new List<SpoolAssembly>();

            using (Transaction t = new Transaction(Doc, "Auto Spool V2"))
            {
                t.Start();

                try
                {
                    SpoolAssemblyDirector spoolAssemblyDirector = new SpoolAssemblyDirector(Doc, selectedElements, spoolAssemblySetting, SettingsFolderPath);
                    _spoolAssemblies = spoolAssemblyDirector.GetSpoolAssemblies(ActiveUIDoc);


                    t.Commit();
                }
                catch (Exception ex)
                {
                    t.RollBack();
                    Log.Instance.Error(ex);
                }
            }

            return _spoolAssemblies;
        }

        /// <summary>
        /// Groups parallel straight segments into width and height bands, orders each band by
        /// traversal, and builds spools pass by pass under the length, width and height limits.
        /// </summary>
        internal List<SpoolAssembly> GetAnyTradeRackSpools()
        {
            // Uses the current selection and falls back to every element in the active view when
            // nothing is selected.
            List<Element> selections = ElementSelections.GetSelectedElements(ActiveUIDoc, false);

            if (selections.Count == 0)
            {
                selections = Selections.GetActiveViewElements(Doc);
            }

            // Elements that already belong to an assembly are left out, so running again does not
            // spool them a second time.
            selections = selections.Where(p => p.AssemblyInstanceId == ElementId.InvalidElementId).ToList();

            BIMProElementPool _elementPool = new BIMProElementPool(Doc, (List<Element>)null);
            // The pool wraps each element; OfType drops wrappers that are not BIMProElement_Revit,
            // and the dictionary is keyed by element id.
            Dictionary<ElementId, BIMProElement_Revit> allElements = selections.Select(p => _elementPool[p]).OfType<BIMProElement_Revit>().Distinct().ToDictionary(p => p.Element.Id, p => p);

            SpoolAssemblySetting spoolAssemblySetting = new SpoolAssemblySetting
            {
                MaxLength = 21,
                MaxWidth = 3,
                MaxHeight = 1.5
            };

            // Only straight segments are sorted into direction sets, so fittings and other
            // non-straight elements take no part in the banding.
            List<List<BIMProElement_Revit>> SetsByDirection = GetSetsByDirection(allElements.Values.Where(p => p.IsStraight).ToList());
   
            List<SpoolAssembly> _spoolAssemblies = new List<SpoolAssembly>();

            using (Transaction t = new Transaction(Doc, "Create Rack Spools"))
            {
                t.Start();

                try
                {
                    HashSet<ElementId> _visited = new HashSet<ElementId>();

                    foreach (List<BIMProElement_Revit> parallel in SetsByDirection)
                    {
                        if (parallel == null || parallel.Count == 0)
                        {
                            continue;
                        }

                        // The first segment's line defines the basis for the whole set, which is
                        // valid because every member of a direction set is parallel to it.
                        Autodesk.Revit.DB.Line curve_ = ((parallel.FirstOrDefault()?.Element.Location as LocationCurve)?.Curve as Autodesk.Revit.DB.Line);

                        if (curve_ == null)
                        {
                            return null;
                        }

                        VectorBasis_Revit vb = new VectorBasis_Revit(curve_.Direction, null);
                        // Subtracting a negative multiple moves the origin 10000 feet along each
                        // basis axis. As long as the run lies within that distance, all centers
                        // are on one side of the planes, so the unsigned distances below order the
                        // segments consistently.
                        PlaneBasis_Revit planeBasis = new PlaneBasis_Revit(vb, curve_.Origin.Subtract(vb.X.Multiply(-10000)).Subtract(vb.Y.Multiply(-10000)).Subtract(vb.Z.Multiply(-10000)));

                        List<Tuple<object, XYZ>> unsorted = getGroupable(parallel.Where(p=> !_visited.Contains(p.Element.Id)));

                        // The first banding pass measures each center's distance from the XZ plane
                        // of the basis and splits the set into bands no wider than MaxWidth.
                        List<List<BIMProElement_Revit>> sets = getGrouped(planeBasis.XZ, spoolAssemblySetting.MaxWidth, unsorted);

                        List<List<BIMProElement_Revit>> grouped = new List<List<BIMProElement_Revit>>();

                        foreach (List<BIMProElement_Revit> set in sets)
                        {
                            List<Tuple<object, XYZ>> unsortedYz = getGroupable(set);
                            // Each width band is then split by distance from the XY plane into
                            // bands no taller than MaxHeight, so a final group fits within both
                            // limits.
                            List<List<BIMProElement_Revit>> groupedYz = getGrouped(planeBasis.XY, spoolAssemblySetting.MaxHeight, unsortedYz);

                            grouped.AddRange(groupedYz);
                        }

                        foreach (List<BIMProElement_Revit> thisGroup in grouped)
                        {
                            // The traversal orders the group's elements along connected paths, so
                            // consecutive members of the path become neighbors inside a spool.
                            List<ITraversable_Revit> travPath = ObroLix.HELPERS.Selections.GetActiveViewElementsByShortestPathTraversal(_elementPool, Doc, thisGroup.Select(p => p.Element).ToList(), ElementId.InvalidElementId, false);

                            int count = 0;
                            // At most 10 passes are made over the path; each pass can build one
                            // spool from the elements not yet used.
                            int max = 10;

                            HashSet<BIMProElement_Revit> _thisVisited = new HashSet<BIMProElement_Revit>();

                            // Each pass walks the path, skips elements already placed in a spool,
                            // and starts a new builder at the first element still unused.
                            do {
                                SpoolAssemblyBuilder spoolAssemblyBuilder = null;
                                foreach (BIMProElement_Revit traversable in travPath)
                                {
                                    
                                    if (_thisVisited.Contains(traversable))
                                    {
                                        continue;
                                    }

                                    if(spoolAssemblyBuilder == null)
                                    {
                                        spoolAssemblyBuilder = new SpoolAssemblyBuilder(Doc);
                                    }

                                    spoolAssemblyBuilder.Add(traversable);

                                    // An element that breaks the rules is taken out again unless
                                    // AreRulesFollowed sets keepElement; removed elements stay
                                    // unvisited and can start a later pass.
                                    if (!SpoolAssemblyDirector.AreRulesFollowed(spoolAssemblySetting, spoolAssemblyBuilder, out bool keepElement) && !keepElement)
                                    {
                                        spoolAssemblyBuilder.Remove(traversable);
                                    }
                                    
                                }

                                if(spoolAssemblyBuilder != null && spoolAssemblyBuilder.Count > 0)
                                {
                                    try
                                    {
                                        SpoolAssembly spoolAssembly = spoolAssemblyBuilder.Build();

                                        if(spoolAssembly != null)
                                        {
                                            _spoolAssemblies.Add(spoolAssembly);
                                        }

                                        // Marking every built member as visited is what lets the
                                        // while condition end once each path element belongs to a
                                        // spool.
                                        foreach (BIMProElement_Revit traversable in spoolAssembly.SpoolElements)
                                        {
                                            if (!_thisVisited.Contains(traversable))
                                            {
                                                _thisVisited.Add(traversable);
                                            }
                                        }

                                        spoolAssemblyBuilder = null;
                                    }
                                    catch (Exception)
                                    {
                                        // A failed build ends the passes for this group only;
                                        // spools already built are kept and the next group is
                                        // still processed.
                                        break;
                                    }
                                }

                                // The loop repeats until every path element is visited or 10
                                // passes have run, whichever comes first.
                                count++;
                            } while (count < max && _thisVisited.Count < travPath.Count);
                        }
                    }

                    t.Commit();

                }
                catch (Exception ex)
                {
                    // After a rollback none of the built assemblies exist in the model, so the
                    // list is cleared and the caller sees zero.
                    t.RollBack();
                    Log.Instance.Error(ex);
                    _spoolAssemblies.Clear();
                }
            }

            return _spoolAssemblies;
        }

        /// <summary>
        /// Greedily splits points into bands along the plane's normal, where each band spans at
        /// most max from the point that opened it.
        /// </summary>
        private static List<List<BIMProElement_Revit>> getGrouped(Autodesk.Revit.DB.Plane plane, double max, List<Tuple<object, XYZ>> unsorted)
        {
            List<List<BIMProElement_Revit>> sets = new List<List<BIMProElement_Revit>>();

            // Sorting by descending distance from the plane lets one forward sweep form the bands.
            // For example, with max 3, distances 10, 9, 7.5 and 6 give the bands {10, 9, 7.5} and
            // {6}.
            List<Tuple<object, XYZ>> orderedYZ = unsorted.OrderByDescending(p => p.Item2.DistanceTo(p.Item2.ProjectOnto(plane))).Select(p => new Tuple<object, XYZ>(p.Item1, p.Item2)).ToList();

            List<BIMProElement_Revit> set = null;
            Plane thisPlane = null;

            foreach (Tuple<object, XYZ> xyz in orderedYZ)
            {
                BIMProElement_Revit valtezoElement = xyz.Item1 as BIMProElement_Revit;

                // The first point opens a band and fixes a reference plane through itself,
                // parallel to the given plane.
                if (set == null)
                {
                    set = new List<BIMProElement_Revit>();
                    thisPlane = BradeLia.Revit.VectorMath.PlaneExtensions.CreateByNormalAndOrigin_Safe(plane.Normal, xyz.Item2); ;
                }

                XYZ proj = xyz.Item2.ProjectOnto(thisPlane);

                // The distance to the reference plane is the offset from the point that opened the
                // band; once it exceeds max, the current band is closed and a new one opens at
                // this point.
                if (xyz.Item2.DistanceTo(proj) <= max)
                {
                    set.Add(valtezoElement);
                }
                else
                {
                    sets.Add(set);
                    set = new List<BIMProElement_Revit>();

                    thisPlane = BradeLia.Revit.VectorMath.PlaneExtensions.CreateByNormalAndOrigin_Safe(plane.Normal, xyz.Item2);

                    set.Add(valtezoElement);
                }
            }

            // The band still open after the loop is added here, since only a point that exceeds
            // the limit closes one inside the loop.
            sets.Add(set);
            return sets;
        }

        /// <summary>
        /// Pairs each element with its center point, typed as object so getGrouped can sort by
        /// position and cast back to the element.
        /// </summary>
        private static List<Tuple<object, XYZ>> getGroupable(IEnumerable<BIMProElement_Revit> valtezoElementSet)
        {
            List<Tuple<object, XYZ>> orderable = new List<Tuple<object, XYZ>>();

            foreach (BIMProElement_Revit direc in valtezoElementSet)
            {
                orderable.Add(new Tuple<object, XYZ>(direc, direc.CenterXYZ));
            }

            return orderable;
        }

        /// <summary>
        /// Splits straight segments into sets of parallel segments, then returns the horizontal
        /// sets before the rest.
        /// </summary>
        private static List<List<BIMProElement_Revit>> GetSetsByDirection(IEnumerable<BIMProElement_Revit> straights)
        {
            List<List<BIMProElement_Revit>> ParallelSets = new List<List<BIMProElement_Revit>>();
            // This set is used only as the count that ends the loop; the loop itself walks the
            // original sequence, and _visited skips repeats.
            HashSet<BIMProElement_Revit> allElements = new HashSet<BIMProElement_Revit>(straights.Where(p => p.IsStraight).Distinct());

            if (allElements.Count == 0)
            {
                return ParallelSets;
            }

            HashSet<BIMProElement_Revit> _visited = new HashSet<BIMProElement_Revit>();

            int count = 0;
            // At most 100 passes are made, and each pass forms one direction set, so no more than
            // 100 sets come out.
            int max = 100;

            do {
                List<BIMProElement_Revit> thisParallel = new List<BIMProElement_Revit>();

                XYZ selectedDirection = XYZ.Zero;

                foreach (BIMProElement_Revit straight in straights)
                {
                    if (_visited.Contains(straight))
                    {
                        continue;
                    }
                    else
                    {
                        Autodesk.Revit.DB.Line curve = ((straight.Element.Location as LocationCurve)?.Curve as Autodesk.Revit.DB.Line);

                        if (curve == null)
                        {
                            return null;
                        }

                        // The first unvisited segment seeds the pass and fixes its direction;
                        // every later unvisited segment parallel to that direction joins the same
                        // set.
                        if (thisParallel.Count == 0)
                        {
                            thisParallel.Add(straight);
                            _visited.Add(straight);
                            selectedDirection = curve.Direction;
                        }
                        else if (selectedDirection.IsParallelTo(curve.Direction))
                        {
                            thisParallel.Add(straight);
                            _visited.Add(straight);
                        }
                    }
                }

                if (thisParallel.Count > 0)
                {
                    ParallelSets.Add(thisParallel);
                }


                // A pass that seeds a set always marks at least one segment visited, so the loop
                // keeps progressing until every segment is placed or the cap is reached.
                count++;
            } while (count < max && _visited.Count < allElements.Count);

            List<List<BIMProElement_Revit>> xParallel = new List<List<BIMProElement_Revit>>();
            List<List<BIMProElement_Revit>> zParallel = new List<List<BIMProElement_Revit>>();

            foreach (List<BIMProElement_Revit> straightSet in ParallelSets)
            {
                Autodesk.Revit.DB.Line curve = ((straightSet.FirstOrDefault()?.Element.Location as LocationCurve)?.Curve as Autodesk.Revit.DB.Line);

                if (curve == null)
                {
                    return null;
                }

                // A set counts as horizontal when its direction's Z component is below 1e-9. For
                // example, ducts along X and along Y, plus vertical risers, give the order X set,
                // Y set, risers.
                if (Math.Abs(curve.Direction.Z) < 0.000000001)
                {
                    xParallel.Add(straightSet);
                }
                else
                {
                    zParallel.Add(straightSet);
                }
            }

            return xParallel.Concat(zParallel).ToList();
        }

        private static Solid GetCenterAlignedSolid(BIMProElement_Revit straight, double maxWidth, double maxHeight, double maxLength)
        {
            if (!straight.IsStraight)
            {
                return null;
            }

            Autodesk.Revit.DB.Line curve = ((straight.Element.Location as LocationCurve)?.Curve as Autodesk.Revit.DB.Line);

            if (curve == null)
            {
                return null;
            }

            List<Autodesk.Revit.DB.Curve> newCurves = new List<Autodesk.Revit.DB.Curve>();

            VectorBasis_Revit vb = new VectorBasis_Revit(curve.Direction, null);

            XYZ centerStart = curve.Origin.Subtract(curve.Direction);
            XYZ topLeft = centerStart.Add(vb.Y.Multiply(maxWidth / 2)).Add(vb.Z.Multiply(maxHeight / 2));
            XYZ topRight = centerStart.Add(vb.Y.Multiply(-maxWidth / 2)).Add(vb.Z.Multiply(maxHeight / 2));
            XYZ bottomRight = centerStart.Add(vb.Y.Multiply(-maxWidth / 2)).Add(vb.Z.Multiply(-maxHeight / 2));
            XYZ bottomLeft = centerStart.Add(vb.Y.Multiply(maxWidth / 2)).Add(vb.Z.Multiply(-maxHeight / 2));

            newCurves.Add(Line.CreateBound(topLeft, topRight));
            newCurves.Add(Line.CreateBound(topRight, bottomRight));
            newCurves.Add(Line.CreateBound(bottomRight, bottomLeft));
            newCurves.Add(Line.CreateBound(bottomLeft, topLeft));

            CurveLoop curveLoop = CurveLoop.Create(newCurves);

            SolidOptions solidOptions = new SolidOptions(ElementId.InvalidElementId, ElementId.InvalidElementId);

            return GeometryCreationUtilities.CreateExtrusionGeometry(new[] { curveLoop }, vb.X, maxLength, solidOptions);
        }

        private static Solid GetAlignedSolid(BIMProElement_Revit straight, XYZ origin, double maxWidth, double maxHeight, double maxLength)
        {
            if (!straight.IsStraight)
            {
                return null;
            }

            Autodesk.Revit.DB.Line curve = ((straight.Element.Location as LocationCurve)?.Curve as Autodesk.Revit.DB.Line);

            if (curve == null)
            {
                return null;
            }

            List<Autodesk.Revit.DB.Curve> newCurves = new List<Autodesk.Revit.DB.Curve>();

            VectorBasis_Revit vb = new VectorBasis_Revit(curve.Direction, null);

            XYZ centerStart = origin.Subtract(curve.Direction);
            XYZ topLeft = centerStart.Add(vb.Y.Multiply(maxWidth)).Add(vb.Z.Multiply(maxHeight));
            XYZ topRight = centerStart.Add(vb.Y.Multiply(0)).Add(vb.Z.Multiply(maxHeight));
            XYZ bottomRight = centerStart.Add(vb.Y.Multiply(0)).Add(vb.Z.Multiply(0));
            XYZ bottomLeft = centerStart.Add(vb.Y.Multiply(maxWidth)).Add(vb.Z.Multiply(0));

            newCurves.Add(Line.CreateBound(topLeft, topRight));
            newCurves.Add(Line.CreateBound(topRight, bottomRight));
            newCurves.Add(Line.CreateBound(bottomRight, bottomLeft));
            newCurves.Add(Line.CreateBound(bottomLeft, topLeft));

            CurveLoop curveLoop = CurveLoop.Create(newCurves);

            SolidOptions solidOptions = new SolidOptions(ElementId.InvalidElementId, ElementId.InvalidElementId);

            return GeometryCreationUtilities.CreateExtrusionGeometry(new[] { curveLoop }, vb.X, maxLength, solidOptions);
        }

        private double getEffectiveDiameter(BIMProElement_Revit valtezoElement)
        {
            double effectiveDiameter = 0.0;

            BradeLia.Geometry.ConnectorData connectorData = valtezoElement.ConnectorDatas.FirstOrDefault();

            if (connectorData == null)
            {
                return effectiveDiameter;
            }

            effectiveDiameter = connectorData.Sizes.Sum();

            return effectiveDiameter;
        }

        /// <summary>
        /// Gives each new spool a name according to the configured generation option, optionally
        /// writes fabrication parameters, and then stores the name on the assembly type, the
        /// fabrication parts and the members.
        /// </summary>
        private void nameSpools(List<SpoolAssembly> spoolAssemblies, CreateSpoolSettings createSpoolSettings)
        {
            // All model assemblies are collected once, before the loop, and passed to each naming
            // helper.
            List<AssemblyInstance> assemblies = SpoolHelpers_Revit.GetModelAssemblies(Doc).Distinct().ToList();
            SpoolSheetSettings sheetSettings = SpoolSheetSettings.GetFromModelOrUser(Doc);

            foreach (SpoolAssembly spoolAssembly in spoolAssemblies)
            {
                List<BIMProElement_Revit> actualElements = spoolAssembly.SpoolElements;
                // The Revit elements are gathered here only to build the element pool that the
                // ByExistingSpools option needs.
                List<Element> revitElements = ElementSelections.GetElements(Doc, spoolAssembly.SpoolElements.Select(p => p.Element.Id));

                bool exact = false;
                string name = null;

                // The None and RevitDefault options, like any unknown value, set an empty name,
                // which the fallback below replaces.
                switch (createSpoolSettings.SpoolNameGenerationOption)
                {
                    case SpoolNameGenerationOption.ByServiceAbbreviation:
                        name = SpoolHelpers_Revit.CreateSpoolNameByServiceAbbreviation(actualElements, assemblies, createSpoolSettings, out exact);
                        break;
                    case SpoolNameGenerationOption.ByExistingSpools:
                        name = SpoolHelpers_Revit.CreateSpoolNameByCustomConventionMatching(actualElements, new BIMProElementPool(Doc, revitElements), Doc, assemblies, createSpoolSettings, out exact, createSpoolSettings.Prefix);
                        break;
                    case SpoolNameGenerationOption.ByPrefix:
                        name = SpoolHelpers_Revit.CreateSpoolNameByPrefix(createSpoolSettings.Prefix, assemblies, createSpoolSettings, out exact);
                        break;
                    case SpoolNameGenerationOption.None:
                    case SpoolNameGenerationOption.RevitDefault:
                    default:
                        name = string.Empty;
                        break;
                }

                // A blank name falls back to the assembly's current type name, so the later
                // assignments keep the existing name instead of clearing it.
                if (string.IsNullOrWhiteSpace(name))
                {
                    name = spoolAssembly.Assembly.AssemblyTypeName;
                }

                // Fabrication parameters use the sheet settings read from the model or from the
                // user, with calculated values on and numbering left unset.
                if (createSpoolSettings.SetFabProParameters)
                {
                    ViewFrames_Revit.Sheets.SpoolSheet.SetElementParameters(new FabProObjectFactory(Doc,
                                                                                                    new FabProObjectSettings
                                                                                                    {
                                                                                                        TreatNonBoughtOutCapsAsCuts = sheetSettings.TreatNonBoughtOutCapsAsCuts,
                                                                                                        TreatNonBoughtOutNipplesAsCuts = sheetSettings.TreatNonBoughtOutNipplesAsCuts,
                                                                                                        TreatNonBoughtOutOLetsAsCuts = sheetSettings.TreatNonBoughtOutOLetsAsCuts,
                                                                                                        UseCalculatedValues = true,
                                                                                                        UseInterpretedEndPreps = sheetSettings.UseInterpretedEndPreps
                                                                                                    }), new List<BradeLia.Controllers.FabProObject>(), spoolAssembly.SpoolElements, sheetSettings, NumberingApproach.DoNotSet, true);

                    SpoolHelpers_Revit.SetSpoolParameters(Doc, spoolAssembly);
                }

                // The same name is written in three places: the assembly type name, the
                // fabrication part spool names and the member spool-name parameters.
                spoolAssembly.Assembly.AssemblyTypeName = name;
                spoolAssembly.Assembly.SetAssemblyFabPartSpoolNames(name);
                spoolAssembly.Assembly.SetAssemblyMemberSpoolNameParameters(name);
            }
        }
    }
}
