/*
 * Runs spool (assembly) commands against a Revit document. These include dividing a spool,
 * renaming it and carrying the new name into its parts, member parameters, views, sheets, title
 * block, description and a "Not_" parameter filter. Other commands write spool properties, delete
 * spool views, sheets and inserted elements, close views before deletion, print a sheet set and
 * merge secondary spools into a primary one. Most members are static. An instance only supplies
 * the ViewController used by MergeSpools and the Views set used by PrintSelectedViews. Apart from
 * DivideSpool, which wraps its work in a transaction group, these methods change the document
 * without opening a transaction, so the caller must have one open, as Revit requires.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ObroLix.DrawingAndProductivity.UI;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Extensions;
using BradeLia;
using static BradeLia.Data.KeyDefs;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit;
using BradeLia.Revit.Controllers;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using BradeLia.Revit.Utilities;
using Revit_Core.Extensions;
using Spooling_Revit;
using System;
using System.Collections.Generic;
using System.Linq;
using static ViewFrames_Revit.Sheets.SpoolSheetSettings;
using static System.StringComparison;
using BradeLia.Data;

namespace ObroLix.Spools
{
    internal class SpoolManager
    {
        /// <summary>
        /// Used only by MergeSpools to clear the selection colouring. DivideSpool builds its own
        /// controller instead.
        /// </summary>
        private ViewController viewController;
        /// <summary>
        /// Used for the case-insensitive sheet number comparison in ChangeSpoolName.
        /// </summary>
        private static StringComparison _ignoreCase = StringComparison.CurrentCultureIgnoreCase;

        internal SpoolManager(ViewController viewController)
        {
            this.viewController = viewController;
        }

        /// <summary>
        /// Must be assigned before PrintSelectedViews, which stores this set into the "MyViewSet"
        /// sheet set.
        /// </summary>
        public ViewSet Views { get; set; }

        /// <summary>
        /// Returns Failed when no spool is chosen, when fewer than two members remain after the
        /// marker instances are excluded, or when the transaction group does not commit. Otherwise
        /// it returns Succeeded.
        /// </summary>
        internal static Result DivideSpool(IBradeliaCommand_Revit command)
        {
            var uiDoc = command.ActiveUIDoc;
            var viewController = new ViewController(uiDoc);

            var selectedElement = GetElementToDivide(uiDoc);

            if (selectedElement == null)
                return Result.Failed;

            var elements = GetAssemblyInstanceElements(selectedElement);

            // Marker instances are not counted, so a spool holding one pipe plus its
            // FabPro_SpoolId instance is refused here.
            if (elements.Count() < 2)
            {
                TaskDialog.Show("Divide Spools", "Spool must contain at least two elements to divide");

                return Result.Failed;
            }

            var transactionStatus = uiDoc.Document.WrapInTransactionGroup(() =>
            {
                // Members are isolated so that only this spool is visible while dividing.
                // ResetIsolate restores normal visibility once the divider returns.
                viewController.VisibilityIsolate(elements, false);

                SpoolDivider.Divide(
                command.UIApp,
                selectedElement,
                command,
                viewController);

                viewController.ResetIsolate();
            }, "Divide spools transaction group");


            // Any other status, such as a rolled-back group, is treated as failure.
            if (transactionStatus != Autodesk.Revit.DB.TransactionStatus.Committed)
                return Result.Failed;

            return Result.Succeeded;
        }

        /// <summary>
        /// Drops family instances whose type is named "FabPro_SpoolId". Non-family elements give a
        /// null name and are kept.
        /// </summary>
        static List<Element> GetAssemblyInstanceElements(AssemblyInstance assemblyInstance)
        {
            return assemblyInstance
                .GetMembers(assemblyInstance.Document)
                .Where(m => (m as FamilyInstance)?.Symbol?.Name != "FabPro_SpoolId")
                .ToList();
        }

        /// <summary>
        /// With a preselection, exactly one assembly must be among the selected elements. For
        /// example, one assembly plus three pipes returns that assembly, while two assemblies, or
        /// only pipes, show a message and return null without falling back to picking.
        /// </summary>
        static AssemblyInstance GetElementToDivide(UIDocument uiDocument)
        {
            var selection = uiDocument.Selection;
            var doc = uiDocument.Document;

            var preSelection = selection.GetElementIds();

            if (preSelection.Any())
            {
                var assemblies = doc
                        .GetElements(preSelection)
                        .OfType<AssemblyInstance>()
                        .ToList();

                if (assemblies.Count != 1)
                {
                    TaskDialog.Show("Divide spool", "One spool must be selected to use preselection");
                    return null;
                }

                return assemblies.First();
            }

            var message = "Select the Spool you want to divide";

            var filter = new AssemblyInstanceElementFilter();
            // A null reference ends the method with null.
            var reference = CustomOptionBar.Show(() => selection.PickObject_Safe(ObjectType.Element, filter, message), "Divide spools", message);
            if (reference == null)
                return null;
            return doc.GetElement(reference) as AssemblyInstance;
        }

        /// <summary>
        /// The name is trimmed of trailing whitespace, then applied in turn to the assembly type,
        /// fabrication parts, member parameters, matching views and sheets, description, the "Not_"
        /// filter and each member's schedule name.
        /// </summary>
        static internal void ChangeSpoolName(AssemblyInstance assembly, string name, bool afterDuplicateReset)
        {
            if (assembly == null)
                return;

            var document = assembly.Document;

            name = name.TrimEnd();
            // Captured before the assembly is renamed, because every later lookup of views, sheets
            // and filters matches on the old name.
            string _oldAssemblyName = assembly.AssemblyTypeName.TrimEnd();

            assembly.AssemblyTypeName = name;

            // Rename FabricationParts in Spool
            assembly.SetAssemblyFabPartSpoolNames(name);

            // Rename Item "SpoolName" in Spool Members
            assembly.SetAssemblyMemberSpoolNameParameters(name);


            // Update spool views and sheets to contain spool name
            var viewsToChange = new FilteredElementCollector(assembly.Document)
                .OfClass(typeof(View))
                .Cast<View>()
                .Where(x => x.Name.Contains(_oldAssemblyName, StringComparison.OrdinalIgnoreCase))
                .ToList();

            // A view is renamed in two cases: when its name equals the old name, or when it fits
            // "<prefix> <word> View" with a prefix equal to the old name. With old "SP-01" and new
            // "SP-02", "SP-01 Front View" becomes "SP-02 Front View". "SP-010 Front View" has the
            // prefix "SP-010" and is left alone.
            foreach (var view in viewsToChange)
            {
                if (view.Name == _oldAssemblyName)
                {
                    view.Name = view.Name.Replace(_oldAssemblyName, name);
                }
                else
                {
                    if (view.Name.Contains("View") && view.Name != ViewUtils.FPHangerViewName)
                    {
                        // The greedy first group backtracks so that the last two space-separated
                        // words are "<word> View". "A B Front View" therefore gives the prefix "A
                        // B".
                        var match = new System.Text.RegularExpressions.Regex($@"(.*)\s(\S+)\sView").Match(view.Name);

                        if (match.Success)
                        {
                            var newViewName = match.Groups[1].Value;
                            if (newViewName != _oldAssemblyName)
                                continue;

                            view.Name = view.Name.Replace(_oldAssemblyName, name);
                        }
                        else
                            continue;
                    }
                    else
                        continue;
                }

                // Only sheets go on to the sheet number and title block update; other matched
                // views are only renamed.
                if (!(view is ViewSheet sheet))
                {
                    continue;
                }

                // Keep the spool number in the title block synchronized with the sheet number.
                if (sheet.SheetNumber.Equals(_oldAssemblyName, _ignoreCase))
                {
                    var sheetNumber = sheet.SheetNumber.Replace(_oldAssemblyName, name);
                    sheet.SheetNumber = sheetNumber;

                    // Takes the first title block placed on this sheet. If that title block has
                    // the spool number parameter, it receives the updated sheet number.
                    var sn = new FilteredElementCollector(assembly.Document, view.Id)
                            .OfClass(typeof(FamilyInstance))
                            .OfCategory(BuiltInCategory.OST_TitleBlocks).FirstOrDefault();
                    if (sn is FamilyInstance fi)
                    {
                        var baseSheetNumber = KeyDefs.BIMPro.FpSpoolNumber.GetPotentiallyDepricatedFamilyParameter(fi);
                        baseSheetNumber?.Set(sheet.SheetNumber);
                    }
                }
            }

            // Set Description data
            var desciption = assembly.get_Parameter(KeyDefs.BIMPro.FpDescription.GUID);

            // Written only when the description parameter exists and is writable.
            if (desciption != null && !desciption.IsReadOnly)
            {
                desciption.Set(name);
            }



            // The filter named "Not_<old name>" gets a single rule. The rule excludes elements
            // whose fabrication assembly family mark equals assembly.Name.
            var _filterName = "Not_" + _oldAssemblyName;
            var filters = new FilteredElementCollector(document)
                .OfClass(typeof(ParameterFilterElement))
                .Cast<ParameterFilterElement>()
                .ToList();
            var names = filters.Select(filter => filter.Name);
            var filterWithEqualRuleToRename = filters.FirstOrDefault(pfe => pfe.Name == _filterName);
            if (filterWithEqualRuleToRename != null)
            {
                filterWithEqualRuleToRename.ClearRules();
                ElementFilter filter = new ElementParameterFilter(new List<FilterRule>() { ParameterFilterRuleFactory.CreateNotEqualsRule(new ElementId(BuiltInParameter.FABRICATION_PART_ASSEMBLY_FAMILY_MARK), assembly.Name, false) });
                filterWithEqualRuleToRename.SetElementFilter(filter);
                try
                {
                    var spoolFilterName = "Not_" + assembly.Name;
                    var filterWithSameName = names.Contains(spoolFilterName);
                    // When afterDuplicateReset is set, the filter is renamed directly. Otherwise,
                    // if a filter already holds the target name, that filter is first renamed "old
                    // Not_X" so the two names cannot clash. Any failure is logged and not
                    // rethrown, so the member update below still runs.
                    if (afterDuplicateReset)
                    {
                        filterWithEqualRuleToRename.Name = spoolFilterName;
                    }
                    else if (filterWithSameName)
                    {
                        var f = filters.FirstOrDefault(pfe => pfe.Name == spoolFilterName);
                        f.Name = "old " + f.Name;
                        filterWithEqualRuleToRename.Name = spoolFilterName;
                    }
                    else
                    {
                        filterWithEqualRuleToRename.Name = spoolFilterName;
                    }
                }
                catch (Exception e)
                {
                    Log.Instance.Error(filterWithEqualRuleToRename?.Name + " cannot be changed to Not_" + assembly?.Name + " \n" + e);
                }
            }

            // Update schedule "SpoolName" parameter
            foreach (var memberId in assembly.GetMemberIds())
            {
                var member = document.GetElement(memberId);
                if (member is FabricationPart fabPart &&
                    fabPart.IsWeldOrJoint())
                {
                    continue;
                }

                var property = member.LookupParameter("Schedule Assembly Name");

                if (property != null && !property.IsReadOnly)
                {
                    property.Set(name);
                }
            }
        }

        /// <summary>
        /// Does nothing when the assembly lacks the area property. The same holds for the two path
        /// setters below.
        /// </summary>
        static internal void ChangeArea(AssemblyInstance assembly, string area)
        {
            var areaProp = PropDefs.BIMPro.m_area.GetProperty(assembly);
            areaProp?.WriteValue(area);
        }

        static internal void ChangePdfPath(AssemblyInstance assembly, string pdfPath)
        {
            var pdfFileProp = PropDefs.BIMPro.m_pdf_file.GetProperty(assembly);
            pdfFileProp?.WriteValue(pdfPath);
        }

        static internal void ChangeMAJPath(AssemblyInstance assembly, string MAJPath)
        {
            var majPathProp = PropDefs.BIMPro.m_maj_path.GetProperty(assembly);
            majPathProp?.WriteValue(MAJPath);
        }

        /// <summary>
        /// Inserted elements and spool views are deleted in one Delete call. Distinct keeps an id
        /// shared by both lists from being passed twice.
        /// </summary>
        static internal void DeleteSpoolViewsAndInsertedElements(Document doc, AssemblyInstance assembly, ViewFrames_Revit.Sheets.SpoolSheetSettings settings)
        {
            var views = GetViewsToDelete(doc, assembly, settings);
            var insertedElementsIds = assembly
                .GetInsertedElements()
                .Select(p => p.Id);

            var viewIds = views
                .Select(p => p.Id);

            var ids = insertedElementsIds.Concat(viewIds).Distinct().ToList();
            doc.Delete(ids);
        }

        /// <summary>
        /// Deletes the spool sheet only when one is found and its element is still valid.
        /// </summary>
        static internal void DeleteSpoolSheet(Document doc, AssemblyInstance assembly)
        {
            var sheetToDelete = GetSheetToDelete(assembly);
            if (sheetToDelete != null && sheetToDelete.IsValidObject)
                doc.Delete(sheetToDelete.Id);
        }

        /// <summary>
        /// Returns an empty list for a null or deleted assembly. With null settings, null suffixes
        /// are passed to GetSpoolViews.
        /// </summary>
        static internal List<Autodesk.Revit.DB.View> GetViewsToDelete(Document doc, AssemblyInstance assembly, ViewFrames_Revit.Sheets.SpoolSheetSettings settings)
        {
            if (assembly == null || !assembly.IsValidObject)
            {
                return new List<View>();
            }

            var views = new FilteredElementCollector(doc)
                                .OfClass(typeof(View))
                                .Cast<View>()
                                .ToList();

            var spoolFragments = settings?.GetViewNameSuffixes();

            return assembly.GetSpoolViews(views, spoolFragments);
        }

        /// <summary>
        /// Returns null for a null or deleted assembly. Otherwise it returns whatever sheet
        /// GetSpoolViewSheet finds.
        /// </summary>
        static internal ViewSheet GetSheetToDelete(AssemblyInstance assembly)
        {
            if (assembly == null || !assembly.IsValidObject)
            {
                return null;
            }

            return assembly.GetSpoolViewSheet();
        }

        /// <summary>
        /// Views must be closed before their elements are deleted. The active view is moved first
        /// whenever every open view is about to close.
        /// </summary>
        static internal void CloseViewsForDeletion(UIDocument uiDoc, IEnumerable<ElementId> viewIdsToDelete)
        {
            Document doc = uiDoc.Document;

            // Close opened views that are set to be deleted, and remember which ones were still open
            IList<UIView> uiViews = uiDoc.GetOpenUIViews();
            var uiViewsToDelete = new List<UIView>();
            foreach (var uiView in uiViews)
            {
                if (viewIdsToDelete.Contains(uiView.ViewId))
                {
                    uiViewsToDelete.Add(uiView);
                }
            }

            // If every open view is going to be closed, activate another view first
            if (uiViews.Count == uiViewsToDelete.Count)
            {
                FilteredElementCollector collector = new FilteredElementCollector(doc);
                collector.OfClass(typeof(View));

                // Picks the last non-template view in collector order that is not being deleted.
                // If none exists, no view is activated.
                View viewToOpenInstead = collector.Cast<View>().Where(p => !p.IsTemplate && (!viewIdsToDelete.Contains(p.Id))).LastOrDefault();
                if (viewToOpenInstead != null)
                    uiDoc.SetActiveView_Safe(viewToOpenInstead);
            }

            // Close the opened sheet that we want to delete
            foreach (var openedView in uiViewsToDelete)
            {
                openedView.CloseView_Safe();
            }
        }

        /// <summary>
        /// PrintRange.Select makes the print use the current sheet set. An existing "MyViewSet" is
        /// reused and saved in place. Otherwise the current set receives the views and is saved
        /// under that name, and the print is then applied and submitted.
        /// </summary>
        internal void PrintSelectedViews(UIDocument uiDoc)
        {
            PrintManager printMang = uiDoc.Document.PrintManager;
            printMang.PrintRange = PrintRange.Select;
            ViewSheetSetting viewSheetSetting = printMang.ViewSheetSetting;

            var existingSet = new FilteredElementCollector(uiDoc.Document)
                .OfClass(typeof(ViewSheetSet))
                .Cast<ViewSheetSet>()
                .FirstOrDefault(s => s.Name == "MyViewSet");
            if (existingSet != null)
                viewSheetSetting.CurrentViewSheetSet = existingSet;
            viewSheetSetting.CurrentViewSheetSet.Views = this.Views;
            if (existingSet != null)
                viewSheetSetting.Save();
            else
                viewSheetSetting.SaveAs("MyViewSet");
            printMang.Apply();
            printMang.SubmitPrint();
        }

        /// <summary>
        /// Rejects an empty selection, or one without any assembly, with a message. It then reports
        /// the count, clears the colouring on all involved elements and hands the secondary
        /// assemblies to SpoolMerger_Revit.
        /// </summary>
        internal void MergeSpools(UIDocument uiDoc, AssemblyInstance primarySpool, List<ElementId> secondarySelection)
        {
            var selected_ids = secondarySelection;

            if (selected_ids == null || !selected_ids.Any())
            {
                TaskDialog.Show("Merge Spools", "At least one secondary spool must be selected to merge");
                return;
            }

            List<AssemblyInstance> selectedAssemblies = uiDoc.Document.GetElements(selected_ids).OfType<AssemblyInstance>().ToList();

            if (selectedAssemblies == null || !selectedAssemblies.Any())
            {
                TaskDialog.Show("Merge Spools", "You must select at least one AssemblyInstance");
                return;
            }

            TaskDialog.Show("Merge Spools", $"{selectedAssemblies.Count} spools were selected, which will be merged to the primary spool");

            // Return color in viewport to non selection state
            List<ElementId> viewIdOfSelectedElements = new List<ElementId>(secondarySelection) { primarySpool.Id };
            viewController.ResetColorChanges(viewIdOfSelectedElements);

            // Removes the primary spool in case it was also in the secondary selection, so it is
            // never merged into itself.
            selectedAssemblies.RemoveAll(a => a.Id.Equals(primarySpool.Id));
            SpoolMerger_Revit.MergeSpools(uiDoc, primarySpool, selectedAssemblies);
        }
    }

    /// <summary>
    /// Records a change to an element, storing the change type as its enum name.
    /// </summary>
    internal class SpoolManagerChange : ElementChange
    {
        public SpoolManagerChange(Element element, ChangeType eChangeType, object oNewValue)
        {
            Element = element;
            ChangeType = eChangeType.ToString();
            NewValue = oNewValue;
        }

        public SpoolManagerChange(Element element, ChangeType eChangeType)
        {
            Element = element;
            ChangeType = eChangeType.ToString();
            // Without a new value, an empty string is stored, so NewValue is never null for this
            // constructor.
            NewValue = string.Empty;
        }
    }
}
