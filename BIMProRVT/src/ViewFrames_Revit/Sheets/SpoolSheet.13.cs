/*
 * Creates Revit spool sheets for fabrication assemblies: one sheet per assembly, holding its
 * titleblock, logo, schedules, views, viewports, dimensions and tags. CreateSpoolSheets runs the
 * whole batch inside one transaction group. It first loads the titleblock and family types. It
 * then builds a SpoolSheet for each eligible assembly inside that assembly's own transaction,
 * calling CreateSheet before the schedule, view and annotation steps. A second pass colours
 * elements and places node tags on all created sheets at once. Errors are collected per assembly
 * and shown in a dialog at the end, unless the run is headless.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.Spools;
using ObroLix.BRADELIA.WPF;
using ViewFrames_Revit.Sheets;
using ViewFrames_Revit.Views;
using ViewFrames_Revit.Schedules;
using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;
using BradeLia.Logging;
using BradeLia.Revit.Utilities;
using BradeLia.Data;
using BradeLia.Data.KeyDefs.BIMPro;
using BradeLia.Fab.Authentication;
using ViewFrames.Sheets;
using ViewFrames.Schedules;
using ObroLix.HELPERS.Families;
using ObroLix.ProjectManagement;
using ObroLix.HELPERS.Extensions;
using Revit_Core.Extensions;
using Autodesk.Revit.DB.Electrical;
using ObroLix.HELPERS.UI;
using System.Windows;

namespace ViewFrames_Revit.Sheets
{
    internal partial class SpoolSheet
    {
        internal ViewSheet Sheet { get; set; }
        internal SpoolAssembly SpoolAssembly { get; set; } = null;
        public ObroLix.HELPERS.Families.FamilyInstanceSize Titleblock { get; set; } = null;
        internal BIMProSheetGrid SheetGrid { get; set; } = null;
        internal Element Logo { get; set; } = null;

        internal List<FabProObject_Revit> FabProMaterials { get; set; } = null;
        internal List<FabProObject_Revit> FabProCuts { get; set; } = null;
        internal List<FabProObject_Revit> FabProJoints { get; set; } = null;
        internal List<FabProObject_Revit> FabProHangers { get; set; } = null;

        internal List<BIMProViewPlan> PlanViews { get; set; } = null;
        internal List<BIMProViewElevation> ElevationViews { get; set; } = null;
        internal List<BIMProViewIsometric> IsometricViews { get; set; } = null;
        /// <summary>
        /// Merges the three view lists through Union, which drops duplicates by default equality.
        /// All three lists must be non-null; the UIDocument constructor guarantees this, but the
        /// sheet/assembly constructor does not.
        /// </summary>
        internal IEnumerable<BIMProView> Views { get => PlanViews.Select(x => (BIMProView)x).Union(ElevationViews.Select(x => (BIMProView)x)).Union(IsometricViews.Select(x => (BIMProView)x)); }

        internal BOMSchedule BomSchedule { get; set; } = null;
        internal BOMSchedule SecondBomSchedule { get; set; } = null;
        internal HangerBOMSchedule HangerBomSchedule { get; set; } = null;
        internal CutListSchedule CutListSchedule { get; set; } = null;
        internal CutListSchedule SecondCutListSchedule { get; set; } = null;
        internal JointSchedule JointSchedule { get; set; } = null;

        internal string PdfPathName { get; set; } = null;



        private const int DefaultViewScale = 40;

        /// <summary>
        /// Set only by the UIDocument constructor; the other constructors leave it null.
        /// </summary>
        private UIDocument _uiDoc = null;


        #region HELP_PROPERTIES
        /// <summary>
        /// Passes through the shared parameter definitions exposed by PropDefsExtensions; no copy
        /// is made here.
        /// </summary>
        internal static List<SharedParameterDefinition> ElectricalPropDefs => BradeLia.Revit.PropertyData.PropDefsExtensions.Evolve_SharedParamDefinitions;
        #endregion

        #region Properties

        /// <summary>
        /// Per-sheet error messages. CreateSheet adds to this list, and CreateSpoolSheets moves its
        /// contents into the assembly error map after each assembly and then clears it.
        /// </summary>
        public List<string> ErrorMessages { get; set; } = null;

        internal List<(ViewFrames.Sheets.SheetPositionType, string)> ScheduleTypes = new List<(ViewFrames.Sheets.SheetPositionType, string)>();

        #endregion

        #region Constructors
        /// <summary>
        /// Allocates the view lists and ErrorMessages up front, so that Views and the error
        /// reporting in CreateSheet work on a fresh instance.
        /// </summary>
        public SpoolSheet(UIDocument uiDoc)
        {
            this._uiDoc = uiDoc;

            this.PlanViews = new List<BIMProViewPlan>();
            this.ElevationViews = new List<BIMProViewElevation>();
            this.IsometricViews = new List<BIMProViewIsometric>();

            this.ErrorMessages = new List<string>();
        }
        /// <summary>
        /// Wraps the document in a UIDocument and reuses the main constructor, so the lists are
        /// initialised the same way.
        /// </summary>
        public SpoolSheet(Document doc) : this(new UIDocument(doc))
        {
        }

        /// <summary>
        /// Sets only the sheet and assembly. The view lists and ErrorMessages stay null, so Views
        /// and ErrorMessages.Add cannot be used on such an instance until those lists are assigned.
        /// </summary>
        public SpoolSheet(ViewSheet sheet, SpoolAssembly spoolAssembly)
        {
            this.Sheet = sheet;
            this.SpoolAssembly = spoolAssembly;
        }


        #endregion


        #region Create Sheet
        /// <summary>
        /// Creates a new viewsheet in the document.
        /// </summary>
        public void CreateSheet(SpoolSheetSettings settings, Document doc, SpoolAssembly spoolAssembly, bool isBimProTitleblock)
        {
            // Any failure, including an unsupported storage option, is logged and turned into the
            // "Unable to create sheet" message rather than thrown. Callers therefore learn of
            // failure only through ErrorMessages, and Sheet may already be created when a later
            // step fails.
            try
            {
                {
                    // AssemblySheet ties the new sheet to the assembly through AssemblyViewUtils,
                    // while ProjectSheet creates an independent sheet; both use the titleblock
                    // symbol already loaded into settings.
                    if (settings.SheetStorageOption == SpoolSheetStorageOption.AssemblySheet)
                    {
                        this.Sheet = AssemblyViewUtils.CreateSheet(doc, spoolAssembly.Assembly.Id, settings.TitleblockSize.Symbol.Id);
                    }
                    else if (settings.SheetStorageOption == SpoolSheetStorageOption.ProjectSheet)
                    {
                        this.Sheet = ViewSheet.Create(doc, settings.TitleblockSize.Symbol.Id);
                    }
                    else
                    {
                        throw new NotImplementedException("Sheet Storage Location is not supported: " + settings.SheetStorageOption.ToString());
                    }

                    // Detaches any view template the new sheet received, so the later steps edit
                    // the sheet itself.
                    if (this.Sheet.ViewTemplateId != ElementId.InvalidElementId)
                    {
                        this.Sheet.ViewTemplateId = ElementId.InvalidElementId;
                    }

                    this.SpoolAssembly = spoolAssembly;

                    // The chained assignment sets SheetNumber first and then gives Name the same
                    // value, so both equal the assembly name. Revit requires sheet numbers to be
                    // unique, so a clash throws and lands in the catch below.
                    Sheet.Name = Sheet.SheetNumber = SpoolAssembly.Assembly.Name;

                    // Get the titleblock
                    this.ReadTitleblock(this.Sheet, this, settings.TitleblockMinX, settings.TitleblockMaxX, settings.TitleblockMinY, settings.TitleblockMaxY);

                    // Get the logo
                    this.ReadLogo(this.Sheet, this, string.Empty);
                }
            }
            catch (Exception ex)
            {
                ErrorMessages.Add("Unable to create sheet");
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Returns the SpoolSheets whose per-assembly transaction committed, including those with
        /// non-fatal messages. When isRunHeadless is true the final error dialog is suppressed; the
        /// family-load failure dialog is shown either way.
        /// </summary>
        internal static List<SpoolSheet> CreateSpoolSheets(UIDocument uiDoc, List<AssemblyInstance> assemblies, SpoolSheetSettings settings, DataMapDirector dataMapDirector, bool isRunHeadless = false)
        {
            Document _doc = uiDoc.Document;
            List<SpoolSheet> spoolSheets = new List<SpoolSheet>();
            // An empty assembly list returns at once, before any transaction, progress form or
            // dialog is opened.
            if (assemblies.Count < 1)
            {
                return spoolSheets;
            }
            // True when no custom titleblock is used, or when both the family and symbol names of
            // the custom map start with "Fabpro_CutSheet_". For example, UseCustomTitleblock true
            // with a null TitleblockMap gives false.
            bool isBimProTitleblock = settings.UseCustomTitleblock == false || (settings.UseCustomTitleblock == true && settings.TitleblockMap != null && settings.TitleblockMap.FamilyName.StartsWith("Fabpro_CutSheet_") && settings.TitleblockMap.SymbolName.StartsWith("Fabpro_CutSheet_"));

            // Keyed by assembly. A repeated key has its text appended after "; ", and the map
            // becomes the rows of the closing error dialog.
            Dictionary<AssemblyInstance, string> assemblyErrorMap = new Dictionary<AssemblyInstance, string>();

            try
            {
                // Snapshots the open views and the active view so they can be restored after
                // post-processing activates the node-tag views.
                HashSet<ElementId> openViews = new HashSet<ElementId>(uiDoc.GetOpenUIViews().Select(p => p.ViewId));
                View activeView = uiDoc.ActiveView;
                // Every transaction below runs inside this group; Assimilate later merges them
                // into a single undo step under the group's name.
                using (TransactionGroup transactionGroup = new TransactionGroup(_doc, "Create Spool Sheet(s)"))
                {
                    transactionGroup.Start();
                    int spoolCount = assemblies.Count;
                    ElementDataPool elementPool = new ElementDataPool(_doc);

                    // Holds only the assemblies whose sheet committed; post-command automation
                    // runs on their members.
                    List<AssemblyInstance> spooledAssemblies = new List<AssemblyInstance>();

                    using (ProgressForm progressBar = new ProgressForm("Creating Spool Sheets", "Creating your Spool Sheets...", spoolCount, true, true, true))
                    {
                        // Although named for coordinates, this transaction loads the titleblock.
                        // On failure it rolls back, logs, closes the progress form and returns the
                        // empty list without a dialog.
                        using (Transaction tx = new Transaction(_doc, "Reset Used Coordinates"))
                        {
                            tx.Start();
                            try
                            {
                                progressBar.SetMessage("Reset Used Coordinates");
                                settings.LoadTitleblock(_doc);
                                tx.Commit();
                            }
                            catch (Exception ex1)
                            {
                                tx.RollBack();
                                Log.Instance.Error(ex1);
                                progressBar.Close();
                                return spoolSheets;
                            }
                        }


                        // Used cell addresses are computed only when settings does not already
                        // hold any, and the result depends on isBimProTitleblock.
                        if (settings.UsedCellAddresses == null || settings.UsedCellAddresses.Count == 0)
                        {
                            settings.SetUsedCellAddresses(isBimProTitleblock);
                        }


                        using (Transaction tx = new Transaction(_doc, "Load Families"))
                        {
                            tx.Start();
                            try
                            {
                                progressBar.SetMessage("Loading Families" + Environment.NewLine);
                                settings.LoadFamilySymbols(_doc);
                                // Each hanger type string has the form "Family*Type" and is
                                // resolved only when the type is still unset and the string is
                                // neither "skip" nor "none" (case-insensitive). For example,
                                // "Hanger Tag*Standard" splits into family "Hanger Tag" and type
                                // "Standard". A missing family or a string with no '*' throws,
                                // which rolls back this transaction and aborts the run.
                                if (settings.HangerBomFamilyType == null && settings.HangerBomFamilyTypeString != null && !settings.HangerBomFamilyTypeString.ToLower().Equals("skip") && !settings.HangerBomFamilyTypeString.ToLower().Equals("none"))
                                {
                                    string[] HangerBomSplit = settings.HangerBomFamilyTypeString.Split('*');
                                    Family hangerBomFamily = new FilteredElementCollector(_doc).OfClass(typeof(Family)).Cast<Family>().FirstOrDefault(f => f.Name.Equals(HangerBomSplit[0]));
                                    settings.HangerBomFamilyType = (FamilySymbol)_doc.GetElement(hangerBomFamily.GetFamilySymbolIds().FirstOrDefault(id => _doc.GetElement(id).Name.Equals(HangerBomSplit[1])));
                                }
                                // Same "Family*Type" lookup as above, for the hanger part family
                                // type.
                                if (settings.HangerPartFamilyType == null && settings.HangerPartFamilyTypeString != null && !settings.HangerPartFamilyTypeString.ToLower().Equals("skip") && !settings.HangerPartFamilyTypeString.ToLower().Equals("none"))
                                {
                                    string[] HangerBomSplit = settings.HangerPartFamilyTypeString.Split('*');
                                    Family hangerBomFamily = new FilteredElementCollector(_doc).OfClass(typeof(Family)).Cast<Family>().FirstOrDefault(f => f.Name.Equals(HangerBomSplit[0]));
                                    settings.HangerPartFamilyType = (FamilySymbol)_doc.GetElement(hangerBomFamily.GetFamilySymbolIds().FirstOrDefault(id => _doc.GetElement(id).Name.Equals(HangerBomSplit[1])));
                                }
                                // Same "Family*Type" lookup as above, for the hanger line family
                                // type.
                                if (settings.HangerLineFamilyType == null && settings.HangerLineFamilyTypeString != null && !settings.HangerLineFamilyTypeString.ToLower().Equals("skip") && !settings.HangerLineFamilyTypeString.ToLower().Equals("none"))
                                {
                                    string[] HangerBomSplit = settings.HangerLineFamilyTypeString.Split('*');
                                    Family hangerBomFamily = new FilteredElementCollector(_doc).OfClass(typeof(Family)).Cast<Family>().FirstOrDefault(f => f.Name.Equals(HangerBomSplit[0]));
                                    settings.HangerLineFamilyType = (FamilySymbol)_doc.GetElement(hangerBomFamily.GetFamilySymbolIds().FirstOrDefault(id => _doc.GetElement(id).Name.Equals(HangerBomSplit[1])));
                                }
                                // Same "Family*Type" lookup as above, for the hanger symbol family
                                // type.
                                if (settings.HangerSymbolFamilyType == null && settings.HangerSymbolFamilyTypeString != null && !settings.HangerSymbolFamilyTypeString.ToLower().Equals("skip") && !settings.HangerSymbolFamilyTypeString.ToLower().Equals("none"))
                                {
                                    string[] HangerBomSplit = settings.HangerSymbolFamilyTypeString.Split('*');
                                    Family hangerBomFamily = new FilteredElementCollector(_doc).OfClass(typeof(Family)).Cast<Family>().FirstOrDefault(f => f.Name.Equals(HangerBomSplit[0]));
                                    settings.HangerSymbolFamilyType = (FamilySymbol)_doc.GetElement(hangerBomFamily.GetFamilySymbolIds().FirstOrDefault(id => _doc.GetElement(id).Name.Equals(HangerBomSplit[1])));
                                }

                                tx.Commit();
                            }
                            catch (Exception ex)
                            {
                                tx.RollBack();
                                Log.Instance.Error(ex);
                                progressBar.Close();
                                TaskDialog.Show("Load Families", "Failed to load families");
                                return spoolSheets;
                            }
                        }

                        // Counts the setup phase as one step on a bar sized by the assembly count.
                        progressBar.Increment();

                        Log.Instance.Info("Spool Count: " + assemblies.Count);

                        // Cancelling during setup keeps the titleblock and family loads by
                        // assimilating the group, then returns with no sheets.
                        if (progressBar.IsCancelled)
                        {
                            transactionGroup.Assimilate();
                            return spoolSheets;
                        }

                        //FabPro settings
                        Creation.FabProObjectSettings fabProSettings = new Creation.FabProObjectSettings
                        {
                            TreatNonBoughtOutCapsAsCuts = settings.TreatNonBoughtOutCapsAsCuts,
                            TreatNonBoughtOutNipplesAsCuts = settings.TreatNonBoughtOutNipplesAsCuts,
                            TreatNonBoughtOutOLetsAsCuts = settings.TreatNonBoughtOutOLetsAsCuts,

                            UseCalculatedValues = true,
                            UseInterpretedEndPreps = settings.UseInterpretedEndPreps,
                        };

                        // Assembly rotations are updated for the whole batch before any sheet is
                        // built.
                        Spools.SpoolData.UpdateAssembliesRotation(assemblies, true, progressBar, null, out int updated);
                        // The factory's ElementPool supplies the BIMPro element for each spoolable
                        // member in the loop below.
                        FabProObjectFactory fabProObjectFactory = new FabProObjectFactory(_doc, fabProSettings);

                        // Cleared once before the loop, not per assembly.
                        dataMapDirector.PreCommandValues.Clear();
                        foreach (AssemblyInstance assemblyInstance in assemblies)
                        {
                            // Elements which are children of the assembly
                            var members = dataMapDirector.PreCommandRunRequired || dataMapDirector.PreCommandValuesRequired ? assemblyInstance.GetMembers(_doc, true) : null;
                            // Runs for every assembly, including ones later skipped because a
                            // sheet exists or because they have a single member, since it precedes
                            // those checks.
                            dataMapDirector.ProcessPreCommandAutomation(elementPool, members);



                            SpoolSheet spoolSheet = new SpoolSheet(_doc);
                            progressBar.SetMessage("Creating your Spool Sheets: " + assemblyInstance.Name + "... ");

                            // Assemblies that already have a sheet are skipped silently: no
                            // progress step and no error entry.
                            if (assemblyInstance.SheetExists(_doc))
                            {
                                continue;
                            }

                            Log.Instance.Info($"Creating Spool Sheet for {assemblyInstance.Name}");

                            // Elements which are members, but not nested assemblies
                            List<Element> spoolmembers = assemblyInstance.GetMembers(_doc);
                            // A single-member assembly gets a sheet only when
                            // SingleElementSpoolSheets is set; like the case above, a skip here
                            // adds no progress step.
                            if (settings.SingleElementSpoolSheets || spoolmembers.Count > 1)
                            {
                                // Each assembly has its own transaction, so a failure rolls back
                                // only that assembly's sheet and the loop moves on.
                                using (Transaction t3 = new Transaction(_doc, "Create Spool Sheet"))
                                {
                                    t3.Start();
                                    try
                                    {
                                        #region Spool Sheet Creation
                                        // Get fabpro data
                                        List<BIMProElement_Revit> fabProElements = new List<BIMProElement_Revit>();
                                        // Only spoolable members that the factory pool maps to a
                                        // BIMProElement_Revit are kept for the spool data.
                                        foreach (var member in SpoolHelpers_Revit.GetSpoolableElements(spoolmembers))
                                        {
                                            if (fabProObjectFactory.ElementPool[member] is BIMProElement_Revit element)
                                            {
                                                fabProElements.Add(element);
                                            }
                                        }


                                        SpoolAssembly spoolAssembly = new SpoolAssembly(fabProElements, assemblyInstance);

                                        // Set the GUID
                                        try
                                        {
                                            // The GUID parameter is written only when it exists,
                                            // is blank and is writable, so an existing value is
                                            // kept. A failure here is logged and closes the
                                            // progress form, but sheet creation still continues.
                                            var guidParam = assemblyInstance.get_Parameter(FpServiceName.GUID);
                                            if (guidParam is not null && string.IsNullOrWhiteSpace(guidParam.AsString()) && !guidParam.IsReadOnly)
                                            {
                                                var ids = ServiceData.GetServiceDatas(fabProElements);

                                                var idString = ServiceData.GetServiceDatasNameString(ids);

                                                guidParam.Set(idString);
                                            }
                                        }
                                        catch (Exception exSet)
                                        {
                                            Log.Instance.Error(exSet);
                                            progressBar.Close();
                                        }





                                        // CreateSheet reports its own failures through
                                        // ErrorMessages rather than throwing, so the steps after
                                        // it still run for this assembly.
                                        spoolSheet.CreateSheet(settings, _doc, spoolAssembly, isBimProTitleblock);
                                        spoolSheet.ResetElementParameters(fabProObjectFactory, settings);

                                        SpoolHelpers_Revit.ResetSpoolParameters(spoolAssembly);
                                        spoolAssembly.Assembly.SetAssemblyFabPartSpoolNames(spoolAssembly.Assembly.AssemblyTypeName);
                                        spoolAssembly.Assembly.SetAssemblyMemberSpoolNameParameters(spoolAssembly.Assembly.AssemblyTypeName);

                                        // Used cells are applied before the titleblock parameters
                                        // that follow.
                                        spoolSheet.SetTitleblockUsedCells(settings);
                                        spoolSheet.SetTitleblockParameters(settings, isBimProTitleblock);

                                        // Create Logo
                                        spoolSheet.CreateLogo(settings, isBimProTitleblock);
                                        // Positioned only after CreateLogo has placed the logo.
                                        spoolSheet.SetLogoLocation(settings, isBimProTitleblock);

                                        // Extra schedules are built only when some are defined.
                                        if(settings.OtherTabSettings.OtherScheduleDefinitions.Count > 0)
                                            spoolSheet.CreateOtherSchedules(_doc, settings, assemblyInstance);

                                        // Create Conduit Schedule
                                        if (BradeLiaFabRestClient.Instance.IsFeatureEnabled(FeatureLocks.SendConduitBendsWithPreSpoolingData) ||
                                            BradeLiaFabRestClient.Instance.IsFeatureEnabled(FeatureLocks.SendConduitBendsWithRevitItems))
                                        {
                                            // Requires one of the two conduit feature locks and
                                            // the setting that places the schedule on the sheet.
                                            if (settings.ConduitScheduleSettings.PlaceOnSheet())
                                                spoolSheet.CreateConduitSchedule(_doc, settings, assemblyInstance);
                                        }

                                        // Create Schedules needed by the views and placements of the views
                                        spoolSheet.CreateSchedules(settings);

                                        // Create Views
                                        spoolSheet.CreateViews(settings);

                                        // Create Viewports
                                        if (settings.IsometricViewSettings.Count > 0 || settings.PlanViewSettings.Count > 0 || settings.ElevationViewSettings.Count > 0)
                                        {
                                            // Extents, then scales by grid size, then viewports:
                                            // each step uses the previous result. The block is
                                            // skipped when no view settings of any kind exist.
                                            spoolSheet.recalculateViewExtents(settings);
                                            spoolSheet.SetViewScalesByGridSize(settings);
                                            spoolSheet.CreateViewports(settings);
                                        }

                                        // Create Continuation Numbers for Linked Sheets
                                        spoolSheet.CreateContinuations(settings);


                                        // Place north arrows
                                        spoolSheet.CreateNorthArrows(settings);

                                        // Create Dimensions
                                        if (settings.PlanViewSettings.Count > 0 && settings.PlanViewSettings.Any(p => p.HasDimensions)
                                            || settings.ElevationViewSettings.Count > 0 && settings.ElevationViewSettings.Any(p => p.HasDimensions)
                                            || settings.IsometricViewSettings.Count > 0 && settings.IsometricViewSettings.Any(p => p.HasDimensions))
                                        {
                                            spoolSheet.CreateDimensions(settings);
                                        }
                                        spoolSheet.CreateDimensionToGrids(settings);
                                        spoolSheet.CreateSizeTags(settings);

                                        if (settings.IsometricViewSettings.Count > 0 || settings.PlanViewSettings.Count > 0 || settings.ElevationViewSettings.Count > 0)
                                        {
                                            // Overlap cleanup runs only when views were
                                            // configured.
                                            spoolSheet.CleanUpTitleblockViewOverlaps(settings);
                                        }

                                        // Committing before the message check means sheets with
                                        // non-fatal messages are kept and returned, while their
                                        // messages still reach the error map.
                                        t3.Commit();

                                        if (spoolSheet.ErrorMessages.Count > 0)
                                        {
                                            // Repeated entries for the same assembly are appended
                                            // after "; ".
                                            if (assemblyErrorMap.ContainsKey(spoolSheet.SpoolAssembly.Assembly))
                                            {
                                                assemblyErrorMap[spoolSheet.SpoolAssembly.Assembly] = assemblyErrorMap[spoolSheet.SpoolAssembly.Assembly] + "; " + string.Join("; ", spoolSheet.ErrorMessages);
                                            }
                                            else
                                            {
                                                assemblyErrorMap.Add(spoolSheet.SpoolAssembly.Assembly, string.Join("; ", spoolSheet.ErrorMessages));
                                            }
                                            spoolSheet.ErrorMessages.Clear();
                                        }
                                        #endregion
                                    }
                                    catch (Exception ex)
                                    {
                                        // The failed assembly's work is rolled back and it gets no
                                        // sheet in the result.
                                        if (t3.HasStarted())
                                        {
                                            t3.RollBack();
                                        }
                                        Log.Instance.Error(ex);
                                        progressBar.Close();
                                        // Once CreateSheet has assigned SpoolAssembly, the entry
                                        // is built from the sheet's collected messages; otherwise
                                        // the exception message is stored under the loop's
                                        // assembly.
                                        if (spoolSheet.SpoolAssembly is not null && spoolSheet.SpoolAssembly.Assembly is not null)
                                        {
                                            if (assemblyErrorMap.ContainsKey(spoolSheet.SpoolAssembly.Assembly))
                                            {
                                                assemblyErrorMap[spoolSheet.SpoolAssembly.Assembly] = assemblyErrorMap[spoolSheet.SpoolAssembly.Assembly] + "; " + string.Join("; ", spoolSheet.ErrorMessages);
                                            }
                                            else
                                            {
                                                assemblyErrorMap.Add(spoolSheet.SpoolAssembly.Assembly, string.Join("; ", spoolSheet.ErrorMessages));
                                            }
                                        }
                                        else
                                        {
                                            assemblyErrorMap.Add(assemblyInstance, ex.Message);
                                        }
                                        spoolSheet.ErrorMessages.Clear();
                                        // Skips adding to the results, the spooled list and the
                                        // progress count.
                                        continue;
                                    }
                                }
                                // A cancel after this assembly stops the loop, but the sheets
                                // already made still go through post-command automation and
                                // post-processing.
                                spoolSheets.Add(spoolSheet);
                                spooledAssemblies.Add(assemblyInstance);
                                progressBar.Increment();
                                if (progressBar.IsCancelled)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    // Post-command automation covers only the members of assemblies that received
                    // a sheet; null is passed when it is not required.
                    var members2 = dataMapDirector.PostCommandRunRequired ? spooledAssemblies.SelectMany(x => x.GetMembers(_doc, true)) : null;
                    dataMapDirector.ProcessPostCommandAutomation(elementPool, members2);

                    // The second progress form is sized by the number of created sheets.
                    using (ProgressForm progressBar = new ProgressForm("Post Processing Spool Sheets", $"Creating your Spool Sheets:{Environment.NewLine}", spoolSheets.Count, false, true, true))
                    {
                        try
                        {
                            // Post-processing runs only when some view setting asks for node tags
                            // or a colour option other than None and NoColor.
                            if (settings.ElevationViewSettings.Any(p => p.HasNodeTags || (p.ColorOption != ViewFrames.ViewColorOptions.None && p.ColorOption != ViewFrames.ViewColorOptions.NoColor))
                                || settings.IsometricViewSettings.Any(p => p.HasNodeTags || (p.ColorOption != ViewFrames.ViewColorOptions.None && p.ColorOption != ViewFrames.ViewColorOptions.NoColor))
                                || settings.PlanViewSettings.Any(p => p.HasNodeTags || (p.ColorOption != ViewFrames.ViewColorOptions.None && p.ColorOption != ViewFrames.ViewColorOptions.NoColor)))
                            {
                                List<View> views = new List<View>();
                                progressBar.SetMessage("Post-processing Elevation Views");
                                foreach (BIMProViewElevation _elevationView in spoolSheets.SelectMany(p => p.ElevationViews))
                                {
                                    // A view's setting is the first whose TitleSuffix ends the
                                    // view name. For example, suffix "Front" matches a view named
                                    // "A1 Front". Progress advances only on a match.
                                    ViewCreationElevationSetting currentViewCreationSettings = settings.ElevationViewSettings.FirstOrDefault(p => _elevationView.View.Name.EndsWith(p.TitleSuffix));

                                    if (currentViewCreationSettings != null)
                                    {
                                        if (currentViewCreationSettings.HasNodeTags)
                                        {
                                            // Only views whose settings request node tags are
                                            // collected for activation.
                                            views.Add(_elevationView.View);
                                        }
                                        progressBar.Increment();
                                    }
                                }

                                progressBar.SetMessage("Post-processing ISO Views");
                                foreach (BIMProViewIsometric _isometricView in spoolSheets.SelectMany(p => p.IsometricViews))
                                {
                                    ViewCreationIsometricSetting currentViewCreationSettings = settings.IsometricViewSettings.FirstOrDefault(p => _isometricView.View.Name.EndsWith(p.TitleSuffix));

                                    if (currentViewCreationSettings != null)
                                    {
                                        if (currentViewCreationSettings.HasNodeTags)
                                        {
                                            views.Add(_isometricView.View);
                                        }
                                        progressBar.Increment();
                                    }
                                }

                                progressBar.SetMessage("Post-processing Plan Views");
                                foreach (BIMProViewPlan _planView in spoolSheets.SelectMany(p => p.PlanViews))
                                {
                                    ViewCreationPlanSetting currentViewCreationSettings = settings.PlanViewSettings.FirstOrDefault(p => _planView.View.Name.EndsWith(p.TitleSuffix));

                                    if (currentViewCreationSettings != null)
                                    {
                                        if (currentViewCreationSettings.HasNodeTags)
                                        {
                                            views.Add(_planView.View);
                                        }
                                        progressBar.Increment();
                                    }
                                }

                                // Each node-tag view is opened in the UI before the transaction
                                // starts; the original active view and open-view set are restored
                                // afterwards.
                                foreach (var item in views)
                                {
                                    uiDoc.SetActiveView_Safe(item);
                                }
                                // One transaction covers all sheets, so any failure rolls back
                                // colouring and tags for every sheet. It is only logged and never
                                // reaches the error dialog.
                                using (Transaction tx = new Transaction(_doc, "Spool Sheet Post Processing"))
                                {
                                    tx.Start();

                                    try
                                    {
                                        progressBar.SetMessage("Post processing spool sheets...");
                                        foreach (var spoolSheet in spoolSheets)
                                        {
                                            #region
                                            // Colorize the elements

                                            spoolSheet.ColorElements(settings);

                                            // Node Tags


                                            spoolSheet.CreateNodeTags(settings);
                                            progressBar.Increment();
                                            #endregion
                                        }
                                        tx.Commit();
                                    }
                                    catch (Exception ex)
                                    {
                                        if (tx.HasStarted())
                                        {
                                            tx.RollBack();
                                        }
                                        Log.Instance.Error(ex);
                                    }
                                }
                                // Restores the active view and closes views that were not open
                                // when the run began.
                                uiDoc.SetActiveView_Safe(activeView);
                                uiDoc.CloseExtraViews_Safe(openViews);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Instance.Error(ex);
                        }
                    }
                    // Merges every committed transaction into one undo entry named "Create Spool
                    // Sheet(s)".
                    transactionGroup.Assimilate();
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
            // The dialog appears only for interactive runs that recorded at least one assembly
            // error.
            if (isRunHeadless == false && assemblyErrorMap != null && assemblyErrorMap.Count > 0)
            {
                RunErrorDlg runErrorDlg = new RunErrorDlg();
                runErrorDlg.Title = "Failed to Create Spool Sheets";
                runErrorDlg.pGroupBox.Header = runErrorDlg.Title;

                // Each map entry becomes one row holding the assembly name, type "Spool", its
                // element id and the joined error text.
                List<ErrorObject<AssemblyInstance>> errors = new List<ErrorObject<AssemblyInstance>>();
                foreach (KeyValuePair<AssemblyInstance, string> keyValue in assemblyErrorMap)
                {
                    ErrorObject<AssemblyInstance> errorObject = new ErrorObject<AssemblyInstance>();
                    errorObject.Error = keyValue.Value;
                    errorObject.ObjectName = keyValue.Key.Name;
                    errorObject.ObjectType = "Spool";
                    errorObject.ObjectID = keyValue.Key.Id.ToString();
                    errors.Add(errorObject);
                }

                runErrorDlg.PopulateTable(errors);

                // A message box announces the failure first; the detail dialog opens modally after
                // it is dismissed.
                MessageBox.Show("One or more of your Spool Sheets were not created. The following dialog will display the details.", "Sheet Creation Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);

                runErrorDlg.ShowDialog();
            }
            // Returned even after errors, so callers receive every sheet that committed.
            return spoolSheets;
        }
        #endregion
    }
}
