/*
 * Pulls the spooling records (RevitItem) for the job and package stored in the document from the
 * cloud service and matches each record to a model element by UniqueId or numeric ElementId. It
 * then reconciles the model's assembly instances with the records' drawing names and copies the
 * cloud item properties onto element parameters. RunMethod runs SetUp, GetFabProItems,
 * SyncWithFabProRevitItems, AssignFabProParametersToElements and DisplayResultsDialog in that
 * order, inside one transaction group. The instance fields revitItems, matchedElements_RevitItems,
 * missingFabElementDrawings and DataConflicts carry results from one step to the next. The static
 * JobId, PackageId and DrawingIds are set by GetFabProItems and read later, when parameters are
 * assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using System.Reflection;
using Newtonsoft.Json;
using PriraFen.Controllers_2_5;
using Revit_Core.Extensions;
using BradeLia.Logging;
using System.Windows;
using Autodesk.Revit.DB.ExtensibleStorage;
using BradeLia.Common.Enumerations;
using BradeLia.Revit.SharedParameters;
using ObroLix.BRADELIA.WPF;
using ProgressForm = ObroLix.BRADELIA.WPF.ProgressForm;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.ElementDistillation;
using static BradeLia.Revit.ElementDistillation.CategoryHelpers;
using WarningSuppressions = BradeLia.Revit.Application.WarningSuppressions;
using BradeLia.Revit.Application;
using BP.Commands.Spools;
using Autodesk.Revit.UI;

namespace BP.Commands.ProjectManagement
{
    /// <summary>
    /// Manual transaction mode: every model change below opens its own Transaction, and RunMethod
    /// gathers them under one TransactionGroup.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunSyncFromCloud : ObroLix.HELPERS.IBIMProCommand
    {
        internal static string ToolTipDes = @"Sync Spooling Data from BRADELIA Fab";

        /// <summary>
        /// Static, so the value outlives the command instance. GetFabProItems sets it and
        /// AssignFabProParametersToElements reads it, so the second must run after the first.
        /// </summary>
        private static int JobId;
        private static int PackageId;
        private static List<int> DrawingIds;
        /// <summary>
        /// Reset at the start of each SyncWithFabProRevitItems run. AddConflict merges entries that
        /// share a drawing name.
        /// </summary>
        private List<Spooling.DataConflict> DataConflicts = new List<Spooling.DataConflict>();
        private List<RevitItem> revitItems = new List<RevitItem>();
        /// <summary>
        /// Filled by DetectMembersNoLongExistConflicts with each record whose element could be
        /// found in the document, keyed by that element.
        /// </summary>
        private Dictionary<Element, RevitItem> matchedElements_RevitItems = new Dictionary<Element, RevitItem>();
        /// <summary>
        /// Drawing names of records that resolved to no element, deduplicated after resolution.
        /// Their groups are excluded from re-spooling.
        /// </summary>
        private List<string> missingFabElementDrawings = new List<string>();
        /// <summary>
        /// Configured in SetUp and passed both to SpoolElementRetriever and to SpoolCreator when
        /// unassembled drawings are spooled.
        /// </summary>
        private ObroLix.Spools.CreateSpoolSettings settingsColorOnly = new ObroLix.Spools.CreateSpoolSettings();

        /// <summary>
        /// All five Require* overrides return true, declaring that the command needs product
        /// access, a job, a package, login and network.
        /// </summary>
        internal override bool RequireProductAccess
        {
            get
            {
                return true;
            }
        }

        internal override bool RequireJob
        {
            get
            {
                return true;
            }
        }

        internal override bool RequirePackage
        {
            get
            {
                return true;
            }
        }

        internal override bool RequireLogin
        {
            get
            {
                return true;
            }
        }

        internal override bool RequireNetwork
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Builds a new button description on every get. ButtonID reuses the command's Name and the
        /// tooltip reuses ToolTipDes.
        /// </summary>
        internal override BradeLia.Revit.Ribbon.BradeLiaButton Button
        {
            get
            {

                return new BradeLia.Revit.Ribbon.BradeLiaButton
                {
                    ButtonName = @"Sync From
Cloud",
                    ButtonID = Name,
                    GroupName = @"Project",
                    Order = 1,
                    SmallIcon = BradeLia.UI.Extensions.EmbeddedResource.SyncFromCloud_16.IntPtr,
                    LargeIcon = BradeLia.UI.Extensions.EmbeddedResource.SyncFromCloud_32.IntPtr,
                    LargeDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.SyncFromCloud_32_Dark.IntPtr,
                    SmallDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.SyncFromCloud_16_Dark.IntPtr,
                    ToolTip = ToolTipDes,
                    VisibilityPredicate = BradeLia.Revit.Ribbon.RibbonBuilder.VisiblityEnabledBIMProClassic
                };

            }
        }

        /// <summary>
        /// Assimilate at the end merges every inner transaction (spool naming, parameter values)
        /// into a single undo step named "Sync From Cloud".
        /// </summary>
        private protected override Result RunMethod()
        {
            using (var transGroup = new TransactionGroup(Doc))
            {
                transGroup.Start("Sync From Cloud");

                // Must precede the sync, because the color-only settings it fills are used when
                // spools are created.
                SetUp();
                revitItems = GetFabProItems();

                // With no records for the job and package, only a message is shown and the group
                // is assimilated with no changes.
                if (revitItems.Any() == false)
                {
                    MessageBox.Show("No Assemblies found to sync with the current Job and Package", "No Items");
                }
                else
                {
                    // The returned list is ignored here; DisplayResultsDialog reads the
                    // DataConflicts field that this call refills.
                    SyncWithFabProRevitItems();
                    AssignFabProParametersToElements();

                    DisplayResultsDialog(DataConflicts);
                }
                transGroup.Assimilate();
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Keeps one conflict per cloud drawing name. A later call for the same drawing appends its
        /// ids and assembly name and deduplicates both lists, but keeps the first conflict type.
        /// Example: ("D1", [a,b], "A1") then ("D1", [b,c], "A2") yields one entry with UniqueIDs
        /// [a,b,c] and RevitDrawings [A1,A2].
        /// </summary>
        public void AddConflict(ConflictType conflictType, string fabProDrawing, List<string> elementUniqueIds, string assemblyName)
        {
            var matchingConflict = DataConflicts.Where(c => c.FabProDrawing == fabProDrawing).FirstOrDefault();
            if (matchingConflict == null)
            {
                Spooling.DataConflict dataConflict = new Spooling.DataConflict();
                dataConflict.ConflictType = conflictType;
                dataConflict.FabProDrawing = fabProDrawing;
                dataConflict.UniqueIDs.AddRange(elementUniqueIds);
                dataConflict.RevitDrawings.Add(assemblyName);

                DataConflicts.Add(dataConflict);
            }
            else
            {
                matchingConflict.UniqueIDs.AddRange(elementUniqueIds);
                matchingConflict.UniqueIDs = matchingConflict.UniqueIDs.Distinct().ToList();

                matchingConflict.RevitDrawings.Add(assemblyName);
                matchingConflict.RevitDrawings = matchingConflict.RevitDrawings.Distinct().ToList();

            }
        }

        /// <summary>
        /// Spools are only colored, not point-to-point, with no nested families and no FabPro
        /// parameters written. The default Revit name is replaced with the drawing name after
        /// creation.
        /// </summary>
        public void SetUp()
        {

            settingsColorOnly.ColorSpools = true;
            settingsColorOnly.UsePointToPointSpooling = false;
            settingsColorOnly.SetFabProParameters = false;
            settingsColorOnly.NestedFamilyOption = ObroLix.Spools.NestedFamilyOption.NoNestedFamilies;
            settingsColorOnly.SpoolNameGenerationOption = ObroLix.Spools.SpoolNameGenerationOption.RevitDefault;

        }

        /// <summary>
        /// Resolves every record to an element, preferring UniqueId and otherwise parsing
        /// ElementId. A record with neither value, or whose element is gone, counts as missing. A
        /// non-numeric ElementId makes Int32.Parse throw.
        /// </summary>
        public void DetectMembersNoLongExistConflicts()
        {

            //If the SpoolableElements (DrawingData.UniqueIds) no longer exist, then we need to record it for alert display and conflict carete
            missingFabElementDrawings = new List<string>();
            matchedElements_RevitItems = new Dictionary<Element, RevitItem>();

            // The total equals the number of records, so each Increment in the loop advances one
            // step.
            ProgressForm progressForm = new ProgressForm("Syncing Cloud Spooling Data With Current data", "Detecting Missing Members" + Environment.NewLine, revitItems?.Count ?? 0, true, true, false);


            foreach (var drawingData in revitItems)
            {
                Element ele = null;
                if (!string.IsNullOrEmpty(drawingData.UniqueId))
                {
                    ele = Doc.GetElement(drawingData.UniqueId);
                }
                else if (!string.IsNullOrEmpty(drawingData.ElementId))
                {
                    var eleId = ElementIdUtils.New(Int32.Parse(drawingData.ElementId));
                    ele = Doc.GetElement(eleId);
                }

                if (ele == null)
                {
                    missingFabElementDrawings.Add(drawingData.DrawingName);
                }
                else
                {
                    matchedElements_RevitItems.Add(ele, drawingData);
                }

                progressForm.Increment();
            }

            // Several records can share a drawing, so names are deduplicated before the conflict
            // is built.
            missingFabElementDrawings = missingFabElementDrawings.Distinct().ToList();

            if (missingFabElementDrawings.Count > 0)
            {
                // All missing drawings go into a single NoExist conflict whose FabProDrawing joins
                // them with newlines, e.g. "D3\nD7".
                Spooling.DataConflict conflict = new Spooling.DataConflict();
                conflict.FabProDrawing = string.Join("\n", missingFabElementDrawings);
                conflict.ConflictType = ConflictType.NoExist;

                DataConflicts.Add(conflict);
            }
            progressForm.Close();

        }

        /// <summary>
        /// Runs in three passes. First, it flags drawings whose elements sit in an assembly with a
        /// different name. Next, for drawings not yet flagged, it compares the first same-named
        /// assembly's members with the drawing's elements. Finally, drawings that are neither
        /// missing, conflicting nor verified are spooled and renamed. The results dialog also calls
        /// this through a callback, so it resets DataConflicts itself.
        /// </summary>
        public List<Spooling.DataConflict> SyncWithFabProRevitItems() //Called up above
        {
            //Account for members no longer existing;
            DataConflicts = new List<Spooling.DataConflict>();
            DetectMembersNoLongExistConflicts();


            //Element IDs included in revitItems that currently exist in the model
            Dictionary<string, List<KeyValuePair<Element, RevitItem>>> spoolableElementGroups = matchedElements_RevitItems.GroupBy(p => p.Value.DrawingName).ToDictionary(p => p.Key, p => p.ToList());
            ProgressForm progressForm = new ProgressForm("Syncing Cloud Spooling Data With Current data", "Detecting Conflicts" + Environment.NewLine, spoolableElementGroups.Count, false, true, false);


            foreach (var drawingName_drawingData in spoolableElementGroups)
            {
                foreach (var kvp in drawingName_drawingData.Value)
                {
                    AssemblyInstance assembly = null;
                    // Elements outside any assembly yield no AssemblyInstance here and skip the
                    // check.
                    if (kvp.Key.AssemblyInstanceId != null)
                    {
                        assembly = Doc.GetElement(kvp.Key.AssemblyInstanceId) as AssemblyInstance;
                    }

                    // Example: an element of drawing D1 inside assembly "D5" records a D1 conflict
                    // listing every D1 element and "D5". The same check on the other D1 elements
                    // merges into that entry.
                    if (assembly != null && assembly.AssemblyTypeName != kvp.Value.DrawingName)
                    {
                        var elementUniqueIds = spoolableElementGroups[kvp.Value.DrawingName].Select(x => x.Key.UniqueId).ToList();
                        AddConflict(ConflictType.Conflict, kvp.Value.DrawingName, elementUniqueIds, assembly.AssemblyTypeName);
                    }
                }
                progressForm.Increment();
            }


            //Now check for each existing drawingName that the matching elements are actual matches

            List<string> checkedDrawingNames = new List<string>();
            var drawingNames = matchedElements_RevitItems.Select(x => x.Value.DrawingName).Distinct().ToList();
            // Drawings already in conflict are not verified a second time.
            DataConflicts.ForEach(conflict => drawingNames.Remove(conflict.FabProDrawing)); //get rid of the drawing names that already conflict;

            //Other checks --> ElementIds should be the same...if not --> conflict;
            var assemblies = new FilteredElementCollector(Doc).OfClass(typeof(AssemblyInstance)).Cast<AssemblyInstance>().ToList();

            foreach (var drawningName in drawingNames)
            {
                // Only the first assembly whose type name equals the drawing name is compared.
                var assembly = assemblies.Where(x => x.AssemblyTypeName == drawningName).FirstOrDefault();
                if (assembly != null)
                {
                    // Keeps only members outside the disallowed traversal categories, not
                    // ignorable and not in InvalidCatsForCalcs, so that only spoolable members are
                    // compared.
                    List<Element> assemblyMemberIds = BradeLia.Revit.Utilities.ElementSelections.GetMembers(assembly, Doc, false).Where(ele => ConnectorData_Revit.DisallowedTraversalCategoryIds.Contains(ele.Category.Id.GetValue_Integer()) == false).Where(ele => ele.IsIgnorable() == false).Where(ele => InvalidCatsForCalcs.Contains((BuiltInCategory)ele.Category.Id.GetValue_Integer()) == false).ToList();

                    // Several records can point to one element, so elements are deduplicated by Id
                    // before comparing.
                    var spoolableElements = spoolableElementGroups[drawningName].Select(x => x.Key).GroupBy(g => g.Id).Select(p => p.First()).ToList();;

                    //Get Ids
                    List<int> assemblyMemberIds_ = assemblyMemberIds.Select(x => x.Id.GetValue_Integer()).ToList();
                    assemblyMemberIds_.Sort();

                    List<int> SpoolElementIds_ = spoolableElements.Select(x => x.Id.GetValue_Integer()).ToList();
                    SpoolElementIds_.Sort();

                    //if they match this revitElement matches the element with this same name. 
                    if (SpoolElementIds_.SequenceEqual(assemblyMemberIds_))
                    {
                        checkedDrawingNames.Add(drawningName);
                    }
                    else
                    {
                        var elementUniqueIds = spoolableElementGroups[drawningName].Select(x => x.Key.UniqueId).ToList();
                        // Here the Revit drawing recorded is the drawing name itself, since the
                        // assembly bears that name.
                        AddConflict(ConflictType.Conflict, drawningName, elementUniqueIds, drawningName);
                    }
                }

            }

            /// SetSpoolNames Section --> Aka get the Spoolable element that was not the model and Spool it and change the name to drawing name
            ///Remove the missingFabElementDrawings from the spoolableElementGroups
            missingFabElementDrawings.ForEach(noExistName => spoolableElementGroups.Remove(noExistName));

            //Remove Drawing names not in the model
            DataConflicts.ForEach(conflict => spoolableElementGroups.Remove(conflict.FabProDrawing));
            checkedDrawingNames.Distinct().ToList().ForEach(drawingName => spoolableElementGroups.Remove(drawingName));

            // What remains are drawings with found elements but no assembly of that name, whose
            // elements are not in a differently named assembly.
            if (spoolableElementGroups.Count > 0)
            {

                //Spool the Remaining Spoolable Elements
                List<string> CreationFails = new List<string>();
                // Reuses the conflict-detection progress form, re-titled and re-totalled for the
                // spooling pass.
                progressForm.SetMessage("Spooling Matching Elements");
                progressForm.SetNewTotal(spoolableElementGroups.Count);

                //Spool the Remaining Spoolable Elements and name them the drawingName;
                foreach (var drawingName_DrawingData in spoolableElementGroups)
                {
                    var drawingName = drawingName_DrawingData.Key;

                    var mySE = new ObroLix.Spools.SpoolElementRetriever(Doc, drawingName_DrawingData.Value.Select(x => x.Key).ToList(), settingsColorOnly);
                    var spool = ObroLix.Spools.SpoolCreator.runCreateSpool(ActiveUIDoc, mySE, settingsColorOnly, false);

                    // A null spool counts as a creation failure, and the drawing is listed in the
                    // message after the loop.
                    if (spool == null)
                    {
                        CreationFails.Add(drawingName);
                    }
                    else
                    {
                        //If assembly exists or was made --> set the member properties
                        using (Transaction transaction = new Transaction(Doc, "Name Spool from Cloud"))
                        {
                            try
                            {
                                transaction.Start("Modify Assembly Instance");
                                // Giving the assembly the drawing name lets a later sync find it
                                // in the verification pass.
                                spool.AssemblyTypeName = drawingName;
                                spool.SetAssemblyFabPartSpoolNames(drawingName);
                                transaction.Commit();
                            }
                            catch (Exception e)
                            {
                                Log.Instance.Error(e.Message, new System.Diagnostics.StackTrace());
                                CreationFails.Add(drawingName);
                            }
                        }
                    }

                    progressForm.Increment();
                }

                if (CreationFails.Any())
                {
                    MessageBox.Show("Failure to create spools:\n " + string.Join(", ", CreationFails), "Spool Creation Failures");
                }

            }



            progressForm.Close();
            // Returned so the dialog's resync callback receives the fresh conflicts.
            return DataConflicts;
        }

        /// <summary>
        /// Picks the Set overload from the parameter's storage type. A null value is written as a
        /// null string for text parameters and skipped for numbers. Numeric values are unboxed, so
        /// a boxed type other than int or double throws and is logged, e.g. 3.5 for an Integer
        /// parameter. Other storage types, such as ElementId, are left unchanged.
        /// </summary>
        private void SetElementParameter(Parameter elementParam, object item_pvalue)
        {

            try
            {
                switch (elementParam.StorageType)
                {
                    case StorageType.String:
                        elementParam.Set(item_pvalue?.ToString());
                        break;
                    case StorageType.Integer:
                        if (item_pvalue != null)
                            elementParam.Set((int)item_pvalue);
                        break;
                    case StorageType.Double:
                        if (item_pvalue != null)
                            elementParam.Set((double)item_pvalue);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                Log.Instance.Error(e);
            }

        }

        /// <summary>
        /// Requests cloud items for the stored job, package and drawings and pairs each item with a
        /// record through RevitItemId. Every JSON-named property is copied to the parameter mapped
        /// for it in FabProPropertyMap. All writes share one transaction. An exception anywhere is
        /// logged and skips Commit, so everything set so far rolls back. Cancelling stops the loop
        /// but still commits.
        /// </summary>
        public void AssignFabProParametersToElements()
        {
            //Set the RevitParameters according to the Matching FabProDrawings;
            var items = ItemRequestData.GetItems(new ItemRequestData(JobId, PackageId, DrawingIds));

            // The total counts records while the loop increments once per cloud item, so the two
            // counts can differ.
            ProgressForm progressForm = new ProgressForm("Syncing FabPro Data with Revit Elements", "Pulling and Setting Data from FabPro" + Environment.NewLine, revitItems?.Count ?? 0, true, true, false);

            using (Transaction transaction = new Transaction(Doc, "Set Parameter Values"))
            {
                try
                {
                    transaction.Start();
                    foreach (var item in items)
                    {
                        if (progressForm.IsCancelled)
                        {
                            break;
                        }

                        // Only the first record with a matching Id is used.
                        RevitItem revitItem = revitItems.Where(x => x.Id == item.RevitItemId).FirstOrDefault();

                        if (revitItem != null)
                        {
                            // A null UniqueId falls back to the numeric ElementId, but an empty
                            // UniqueId does not.
                            string uOrElementId = revitItem.UniqueId ?? revitItem.ElementId;
                            if (!string.IsNullOrEmpty(uOrElementId))
                            {
                                // A non-null UniqueId is looked up directly. Otherwise the
                                // ElementId text is parsed as an integer.
                                Element revitElement = revitItem.UniqueId != null ? Doc.GetElement(uOrElementId) : Doc.GetElement(ElementIdUtils.New(Int32.Parse(uOrElementId)));
                                if (revitElement != null)
                                {

                                    //Get properties of Item
                                    var itemProps = item.GetType().GetProperties();  
                                    foreach (var itemProp in itemProps)
                                    {
                                        //Get name of json attribute. This should is the MSUITEFAB Property name
                                        string jsonName = itemProp.GetCustomAttribute<JsonPropertyAttribute>().PropertyName;

                                        //Find the Mapping of the FabProProperty
                                        string parameterName = FabProPropertyMap.AllMappings.Where(x => x.JsonPropertyName == jsonName)?.FirstOrDefault()?.ParameterName_New;
                                        if (!string.IsNullOrEmpty(parameterName))
                                        {
                                            //Find the Parameter - Lookup-per attribute/parameter
                                            Parameter elementParam = revitElement.GetParameters(parameterName).FirstOrDefault();

                                            if (elementParam != null)
                                            {
                                                object item_pvalue = itemProp.GetValue(item);

                                                //find the type of the parameter and match
                                                SetElementParameter(elementParam, item_pvalue);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        progressForm.Increment();
                    }

                    transaction.Commit();
                }
                catch (Exception e)
                {
                    Log.Instance.Error(e);
                }

                progressForm.Close();
            }
        }

        /// <summary>
        /// With no conflicts, only a success message is shown. Otherwise the dialog model gets the
        /// conflicts and three callbacks (resync, break spools, reassign parameters) bound to this
        /// instance, whose fields still hold the last run's state. Conflict views are created
        /// before the modal dialog opens, while the transaction group is still open.
        /// </summary>
        public void DisplayResultsDialog(List<Spooling.DataConflict> Conflicts)
        {
            if (Conflicts.Any() == false)
            {
                MessageBox.Show("No Conflicts Occurred", "Success");
                return;
            }

            Spooling.SyncFabProModel_Revit syncFabProModel_Revit = new Spooling.SyncFabProModel_Revit
                (Conflicts,
                ActiveUIDoc,
                   () => { return this.SyncWithFabProRevitItems(); },
                   (members) => { return this.BreakSpools(members); },
                   () => { this.AssignFabProParametersToElements(); }
                );

            syncFabProModel_Revit.CreateConflictViews(Conflicts);

            ObroLix.Spools.UI.SyncFromFabPro syncFromFabProUI = new ObroLix.Spools.UI.SyncFromFabPro(syncFabProModel_Revit);
            syncFromFabProUI.ShowDialog();



        }

        /// <summary>
        /// For each given id, finds the first assembly whose dependent elements contain it and
        /// appends that assembly's id, so the assembly is broken along with its members. Example:
        /// [e1, e2] both in A9 become [e1, e2, A9, A9], then distinct [e1, e2, A9]. Returns the ids
        /// that RunBreakSpool reports as not broken.
        /// </summary>
        public List<ElementId> BreakSpools(List<ElementId> eleList)
        {
            //Use collection of all ids to find what Assembly Instance they belong to
            var AssemblyInstances = (new FilteredElementCollector(Doc)).OfClass(typeof(AssemblyInstance));
            Dictionary<AssemblyInstance, List<ElementId>> AssemblyElements = new Dictionary<AssemblyInstance, List<ElementId>>();

            foreach (AssemblyInstance assembly in AssemblyInstances)
            {
                // A null filter returns every dependent element of the assembly.
                var dependents = assembly.GetDependentElements(null).ToList();
                AssemblyElements[assembly] = dependents;
            }

            //If I find an ele Id
            foreach (ElementId id in new List<ElementId>(eleList))
            {
                foreach (var pair in AssemblyElements)
                {
                    if (pair.Value.Contains(id))
                    {
                        Element originAssembly = Doc.GetElement(pair.Key.Id);
                        eleList.Add(originAssembly.Id);
                        //Now the ElementId of each element you analyzed, is also here with the assembly
                        break;
                    }
                }
            }

            // The break-spool warning is suppressed only while the break runs; the using block
            // ends the suppression on return.
            using (WarningSuppressions.SuppressBreakSpoolWarning(RevitRunTime.UiApp))

            {
                // After this reassignment the caller's list keeps its duplicates; only the local
                // copy is distinct.
                eleList = eleList.Distinct().ToList();
                RunBreakSpool breakSpoolsCommands = new RunBreakSpool();

                List<ElementId> idsNotBroken;
                breakSpoolsCommands.breakSpools(UIApp.ActiveUIDocument, eleList, out idsNotBroken, false);
                return idsNotBroken;
            }
        }

        /// <summary>
        /// Reads the job id, stored as text and parsed, and the package id, stored as an int, from
        /// the document's extensible storage into the static fields. It then fetches the package's
        /// drawing ids and the records filtered by job, package and drawings. The progress total of
        /// 2 matches the two Increment calls.
        /// </summary>
        public List<RevitItem> GetFabProItems()
        {
            ProgressForm progressForm = new ProgressForm("Retrieving Spooling Data from Cloud", "", 2, true, true, false);

            //Get JobId, PackageId Drawing Ids
            progressForm.SetMessage("Getting Package Data");
            // int.Parse throws FormatException if the stored job id is not numeric.
            JobId = int.Parse((string)ObroLix.HELPERS.Application.BimProExtensibleStorageManager.Instance.GetValue(ObroLix.HELPERS.Application.BimProExtensibleStorageManager.Settings.JobID));
            PackageId = (int)ObroLix.HELPERS.Application.BimProExtensibleStorageManager.Instance.GetValue(ObroLix.HELPERS.Application.BimProExtensibleStorageManager.Settings.PackageID);

            var package = Package.GetMany(JobId);

            //Get DrawingIds;
            progressForm.SetMessage("Getting Drawing Data");
            // Each drawing's Id must have a value; Value on an empty one throws.
            DrawingIds = Drawing.GetMany(PackageId).Select(x => x.Id.Value).ToList();
            progressForm.Increment();


            //Get DrawingData
            progressForm.SetMessage("Getting RevitItem Data");
            List<RevitItem> revitItems = RevitItem.GetMany(new List<int>() { JobId },
                                                            new List<int>() { PackageId },
                                                            DrawingIds);
            progressForm.Increment();
            progressForm.Close();
            return revitItems;
        }

    }
}
