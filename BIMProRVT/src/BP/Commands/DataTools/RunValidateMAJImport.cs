/*
 * Compares the items in a user-chosen text export against the fabrication parts in the open model,
 * marks the items that have no matching part, and writes custom data to the parts that do match.
 * runValidateMAJImport asks for the file and hands it to validateMajImport, which opens one
 * transaction and calls getMissedAndFoundItems to split the parsed items by part GUID. Missing
 * items get a marker family instance from insertMajItemElementInstances, and
 * createMissingItemsView prepares a 3D view that greys out everything else. Found items are passed
 * to setFoundItemsData. After the commit the view is activated and a dialog lists the missing
 * items.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Fabrication;
using Autodesk.Revit.UI;
using ObroLix.DrawingAndProductivity.UI;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Families;
using BradeLia.Logging;
using BradeLia.Revit.Data;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Ribbon;
using Revit_Core.Controllers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BIMProMajItem = Revit_Core.Controllers.ValteZoMajItem;

namespace BP.Commands.DataTools
{
    /// <summary>
    /// Ribbon command in the Data Tools group; all work runs from RunMethod into
    /// runValidateMAJImport.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunValidateMAJImport : IBIMProCommand
    {
        #region ------------------------ Command Attributes ----------------------------------
        /// <summary>
        /// No network, job or package prerequisite is declared for this command.
        /// </summary>
        internal override bool RequireNetwork { get { return false; } }
        internal override bool RequireJob { get { return false; } }
        internal override bool RequirePackage { get { return false; } }

        /// <summary>
        /// Stacked button at Order 6; the newline in ButtonName splits the label over two lines.
        /// </summary>
        internal override BradeLiaButton Button
        {
            get
            {
                return new BradeLiaStackedButton()
                {
                    ButtonName = "Validate\nMAJ Import",
                    ButtonID = Name,
                    GroupName = "Data Tools",
                    Order = 6,
                    SmallIcon = BradeLia.UI.Extensions.EmbeddedResource.ValidateMAJ_16.IntPtr,
                    LargeIcon = BradeLia.UI.Extensions.EmbeddedResource.ValidateMAJ_32.IntPtr,
                    LargeDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.ValidateMAJ_32_Dark.IntPtr,
                    SmallDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.ValidateMAJ_16_Dark.IntPtr,
                    ToolTip = ToolTipDes,
                    VisibilityPredicate = () => RibbonBuilder.VisibilityDefault()
                };
            }
        }

        internal static string ToolTipDes = "Checks imported Items against Items exported from CAD, and reports which Items didn't import and where they are located.";
        #endregion



        #region--------------------------RUN -------------------------
        /// <summary>
        /// Delegates to the public entry point, so both paths share the same error handling.
        /// </summary>
        private protected override Result RunMethod()
        {
            return runValidateMAJImport();
        }
        #endregion



        /// <summary>
        /// Returns Succeeded on cancel, on a blank path and on a normal run, and returns Failed
        /// only when an exception escapes the work below.
        /// </summary>
        public Result runValidateMAJImport()
        {
            try
            {
                string filePath = null;

                // The using block disposes the dialog before the model is touched; the filter
                // allows a single .txt file.
                using (System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog())
                {
                    dlg.Multiselect = false;
                    dlg.Title = "Select BIMPro MAJ Text File:";
                    dlg.Filter = "Text Files (*.txt) | *.txt";

                    // Cancelling only logs and ends the command, so nothing in the model changes.
                    if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    {
                        Log.Instance.Info($"{nameof(RunValidateMAJImport)} cancelled");
                        return Result.Succeeded;
                    }

                    filePath = dlg.FileName;
                }

                // A blank path is logged as a failure but is still reported as Succeeded.
                if (string.IsNullOrWhiteSpace(filePath))
                {
                    Log.Instance.Info($"{nameof(RunValidateMAJImport)} fail");
                    return Result.Succeeded;
                }

                validateMajImport(UIApp.ActiveUIDocument, filePath);
                Log.Instance.Info($"{nameof(RunValidateMAJImport)} end");
                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                // By the time an exception arrives here, validateMajImport has already rolled back
                // its transaction, so the model is unchanged.
                Log.Instance.Error(ex);
                return Result.Failed;
            }
        }

        /// <summary>
        /// Creates or modifies elements, so it must be called while a transaction is open. It
        /// reuses an existing 3D view with the item type's ViewName or creates an isometric one,
        /// then applies the same display settings and two grey filters in either case.
        /// </summary>
        private static View3D createMissingItemsView(Document doc)
        {
            View3D output = null;
            // LOOK FOR MissingItems VIEW
            output = new FilteredElementCollector(doc)
                .OfClass(typeof(View3D))
                .Cast<View3D>()
                .ToList()
                .FirstOrDefault(p => p.Name == BIMProMajItem.ViewName);

            // IF NOT FOUND - CREATE A NEW MAJ VIEW
            if (output == null)
            {
                // Takes the first view family type whose family is ThreeDimensional and uses it
                // for the new isometric view.
                var viewFamilyType = new FilteredElementCollector(doc)
                    .OfClass(typeof(ViewFamilyType))
                    .Cast<ViewFamilyType>()
                    .FirstOrDefault(vft => vft.ViewFamily == ViewFamily.ThreeDimensional);

                output = View3D.CreateIsometric(doc, viewFamilyType.Id);
                output.Name = BIMProMajItem.ViewName;
            }

            // ACTIONS TO TAKE PLACE REGARDLESS OF IF IT WAS CREATED, OR PULLED FROM DOCUMENT
            // This action requires that the View is not locked by any View Template
            if (output.ViewTemplateId != ElementId.InvalidElementId)
            {
                output.ViewTemplateId = ElementId.InvalidElementId;
            }
            // Fine detail and flat colours are set every time, so a reused view that the user
            // changed is reset.
            output.DetailLevel = ViewDetailLevel.Fine;
            output.DisplayStyle = DisplayStyle.FlatColors;

            // First throws when the document has no solid fill pattern, and that exception aborts
            // the whole transaction in validateMajImport.
            FillPatternElement solidFillPatternElem = new FilteredElementCollector(doc)
                .OfClass(typeof(FillPatternElement))
                .Cast<FillPatternElement>()
                .Where(p => p.GetFillPattern().IsSolidFill)
                .ToList()
                .First();

            // A light grey at 192,192,192 with 70 percent surface transparency. Both filters get
            // this override, so matched elements fade out while the marker instances, which
            // neither filter matches, keep their normal display.
            var colorSetting = new BradeLia.Common.Interfaces.ColorSetting()
            {
                SurfaceTransparencyPercent = 70,
                R = 192,
                G = 192,
                B = 192
            };
            OverrideGraphicSettings ogs = colorSetting.GetOverrideGraphicSettings(solidFillPatternElem);

            // Collected once and searched by name for both filters, so a filter left over from an
            // earlier run is reused instead of created again.
            var parameterFilterElements = new FilteredElementCollector(doc).OfClass(typeof(ParameterFilterElement)).Cast<ParameterFilterElement>().ToList();

            // SETUP FOR FILTER TO DISPLAY ALL ASSEMBLY VISIBLE ELEMENTS
            string _notMissingElementsFilterName = "Not_Missing_Elements";
            ParameterFilterElement pfeNotMissingElements = null;
            // An existing filter with this name is reused as it is; its categories are neither
            // checked nor updated.
            pfeNotMissingElements = parameterFilterElements.FirstOrDefault(pfe => pfe.Name == _notMissingElementsFilterName);
            if (pfeNotMissingElements == null)
            {
                #region LIST OF CATEGORIES USED TO FILTER ELEMENTS THAT ARE NOT MISSING
                // Assembly categories minus the invalid ones and minus Generic Model. Generic
                // Model is left out because the marker instances are generic models, and the
                // second filter handles that category with a rule.
                var listOfAssemblyCats = BradeLia.Revit.ElementDistillation.CategoryHelpers.AssemblyCategories
                    .Where((bic) =>
                        bic != BuiltInCategory.OST_GenericModel &&
                        !BradeLia.Revit.ElementDistillation.CategoryHelpers.InvalidCatsForAssemblyNameViewFilter.Contains(bic))
                    .Select(bic => new ElementId(bic))
                    .ToList();
                #endregion

                // Created with categories and no rule, so it matches every element in those
                // categories.
                pfeNotMissingElements = ParameterFilterElement.Create(doc, _notMissingElementsFilterName, listOfAssemblyCats);
            }

            output.AddFilter(pfeNotMissingElements.Id);
            output.SetFilterOverrides(pfeNotMissingElements.Id, ogs);


            // SETUP FOR FILTER TO DISPLAY ALL GENERIC MODEL PARTS PLACED BY MAJ IMPORT
            string _notMissingGenericsFilterName = "Not_Missing_Generics";
            ParameterFilterElement pfeNotMissingGenerics = null;
            pfeNotMissingGenerics = parameterFilterElements.FirstOrDefault(pfe => pfe.Name == _notMissingGenericsFilterName);
            if (pfeNotMissingGenerics == null)
            {
                // Limited to Generic Model, the category of the marker instances.
                var listOfCategories = new List<ElementId>() { new ElementId(BuiltInCategory.OST_GenericModel) };

                // Matches generic models whose type name is not FabPro_MissingItem; false makes
                // the comparison case-insensitive. Only non-marker generic models are greyed, and
                // markers placed by insertMajItemElementInstances stay fully visible.
                var rules = new List<FilterRule>() { ParameterFilterRuleFactory.CreateNotEqualsRule(new ElementId(BuiltInParameter.SYMBOL_NAME_PARAM), "FabPro_MissingItem", false) };
                ElementFilter elemFilter = new ElementParameterFilter(rules);

                pfeNotMissingGenerics = ParameterFilterElement.Create(doc, _notMissingGenericsFilterName, listOfCategories, elemFilter);
            }

            output.AddFilter(pfeNotMissingGenerics.Id);
            output.SetFilterOverrides(pfeNotMissingGenerics.Id, ogs);

            return output;
        }

        /// <summary>
        /// Each line of the file goes through DeSerialize, and lines that give null are skipped.
        /// Duplicates are detected by the item type's own equality; the first occurrence is kept
        /// and later ones are only logged by UniqueId.
        /// </summary>
        private static void getMissedAndFoundItems(Document doc, string fileName, out List<BIMProMajItem> foundItems, out List<BIMProMajItem> missingItems)
        {
            HashSet<BIMProMajItem> allItems = new HashSet<BIMProMajItem>();
            List<BIMProMajItem> duplicateItems = new List<BIMProMajItem>();
            foreach (string line in File.ReadLines(fileName))
            {
                BIMProMajItem item = BIMProMajItem.DeSerialize(line);

                if (item == null)
                {
                    continue;
                }

                if (!allItems.Contains(item))
                {
                    allItems.Add(item);
                }
                else
                {
                    duplicateItems.Add(item);
                }

            }

            if (duplicateItems is { Count: > 0 })
            {
                foreach (var item in duplicateItems)
                {
                    Log.Instance.Info("MAJ Duplicate Item: " + item.UniqueId);
                }
            }

            // HashSet enumeration order is not guaranteed, so the item order may differ from the
            // file order.
            List<BIMProMajItem> items = allItems.ToList();

            // Builds the lookup from part GUID to part; only the first part seen for a GUID is
            // kept. For example, three parts sharing one GUID keep the first part, and the log
            // reads guid|id2,id3.
            Dictionary<Guid, FabricationPart> _guidParts = new Dictionary<Guid, FabricationPart>();
            List<FabricationPart> allParts = new FilteredElementCollector(doc).OfClass(typeof(FabricationPart)).Cast<FabricationPart>().ToList();
            var duplicateParts = new Dictionary<Guid, List<int>>();
            foreach (var part in allParts)
            {
                if (!_guidParts.ContainsKey(part.PartGuid))
                {
                    _guidParts.Add(part.PartGuid, part);
                }
                else
                {
                    if (duplicateParts.ContainsKey(part.PartGuid))
                    {
                        duplicateParts[part.PartGuid].Add(part.Id.GetValue_Integer());
                    }
                    else
                    {
                        duplicateParts.Add(part.PartGuid, new List<int>() { part.Id.GetValue_Integer() });
                    }
                }
            }

            if (duplicateParts.Count > 0)
            {
                foreach (var dup in duplicateParts)
                {
                    Log.Instance.Info("Revit Duplicate Item: " + dup.Key.ToString() + "|" + string.Join(",", dup.Value));
                }
            }

            missingItems = new List<BIMProMajItem>();
            foundItems = new List<BIMProMajItem>();
            foreach (BIMProMajItem item in items)
            {
                // Matching links the item to its part through SetFoundPart, and setFoundItemsData
                // later reads that part as FoundPart.
                if (_guidParts.ContainsKey(item.UniqueIdGuid))
                {
                    item.SetFoundPart(_guidParts[item.UniqueIdGuid]);
                    foundItems.Add(item);
                }
                else
                {
                    missingItems.Add(item);
                }
            }

            // Recomputes both lists with the same GUID test; found items become all items except
            // the missing ones. They are the same objects that received SetFoundPart in the loop
            // above.
            missingItems = items.Where(p => !_guidParts.ContainsKey(p.UniqueIdGuid)).ToList();
            foundItems = items.Except(missingItems).ToList();
        }

        /// <summary>
        /// Places one non-structural instance of the FabPro_MissingItem symbol at each item's
        /// Center and copies the item's data into instance parameters. Each item has its own try
        /// block, so one failure is logged with its UniqueId and the remaining items continue.
        /// </summary>
        private static List<FamilyInstance> insertMajItemElementInstances(Document doc, List<BIMProMajItem> missingItems)
        {
            List<FamilyInstance> output = new List<FamilyInstance>();
            FamilySymbol fs = FamilyUtils.GetFamilySymbol(doc, "FabPro_MissingItem.rfa", "FabPro_MissingItem");
            foreach (var item in missingItems)
            {
                try
                {
                    FamilyInstance fi = doc.Create.NewFamilyInstance(item.Center, fs, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                    // No instance was created, so no marker is recorded for this item.
                    if (fi == null) continue;

                    // Each parameter is written only if the instance has it and it is writable; a
                    // family without one of these parameters simply skips it.
                    Parameter param = fi.LookupParameter("Acad Handle");
                    if (param != null && !param.IsReadOnly)
                        param.Set(item.AcadHandle);

                    param = fi.LookupParameter("Ancillaries");
                    if (param != null && !param.IsReadOnly)
                        param.Set(item.AncillariesDisplay);

                    param = fi.LookupParameter("Center Coordinate");
                    if (param != null && !param.IsReadOnly)
                        param.Set(item.CenterDisplay);

                    param = fi.LookupParameter("CID");
                    if (param != null && !param.IsReadOnly)
                        param.Set(item.CID);

                    param = fi.LookupParameter("Connectors");
                    if (param != null && !param.IsReadOnly)
                        param.Set(item.ConnectorsDisplay);

                    param = fi.LookupParameter("Custom Datas");
                    if (param != null && !param.IsReadOnly)
                        param.Set(item.CustomDatasDisplay);

                    param = fi.LookupParameter("Dimensions");
                    if (param != null && !param.IsReadOnly)
                        param.Set(item.DimensionsDisplay);

                    param = fi.LookupParameter("Gauge Specification");
                    if (param != null && !param.IsReadOnly)
                        param.Set(item.GaugeSpecification);

                    param = fi.LookupParameter("Is A Straight");
                    if (param != null && !param.IsReadOnly)
                    {
                        // Set as an integer; for a boolean value, true becomes 1 and false becomes
                        // 0.
                        int isStraight = Convert.ToInt32(item.IsAStraight);
                        param.Set(isStraight);
                    }

                    param = fi.LookupParameter("CAD Material Name");
                    if (param != null && !param.IsReadOnly)
                        param.Set(item.Material);

                    param = fi.LookupParameter("Name");
                    if (param != null && !param.IsReadOnly)
                        param.Set(item.Name);

                    param = fi.LookupParameter("Service ID");
                    if (param != null && !param.IsReadOnly)
                        param.Set(item.ServiceId);

                    param = fi.LookupParameter("Service Name");
                    if (param != null && !param.IsReadOnly)
                        param.Set(item.ServiceName);

                    param = fi.LookupParameter("Source Name");
                    if (param != null && !param.IsReadOnly)
                        param.Set(item.SourceName);

                    param = fi.LookupParameter("Spool Name");
                    if (param != null && !param.IsReadOnly)
                        param.Set(item.SpoolName);

                    param = fi.LookupParameter("Unique ID");
                    if (param != null && !param.IsReadOnly)
                        param.Set(item.UniqueId);

                    param = fi.LookupParameter("CAD Weight");
                    if (param != null && !param.IsReadOnly)
                        param.Set(item.Weight);

                    // Records the marker on the item, then adds it to the list this method
                    // returns.
                    item.SetMissingItemInstance(fi);
                    output.Add(fi);
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex, "ID: " + item.UniqueId);
                }
            }

            return output;
        }

        /// <summary>
        /// Writes custom data values from the text export onto the matched parts. It returns early
        /// when the document has no fabrication configuration or the configuration defines no
        /// custom data.
        /// </summary>
        private static void setFoundItemsData(Document doc, List<BIMProMajItem> foundItems)
        {
            var fabConfig = FabricationConfiguration.GetFabricationConfiguration(doc);
            if (fabConfig == null) return;

            var docCustomDataIds = fabConfig.GetAllPartCustomData_Safe();
            var dict_customDataTypeName = new Dictionary<int, string>();
            foreach (int id in docCustomDataIds)
            {
                // Guards against an id repeating in the configuration list, which would otherwise
                // make Add throw.
                if (!dict_customDataTypeName.ContainsKey(id))
                {
                    // Trimmed here so it compares equal to the trimmed description taken from the
                    // item.
                    var desc = fabConfig.GetPartCustomDataName(id).Trim();
                    dict_customDataTypeName.Add(id, desc);
                }
            }

            if (dict_customDataTypeName.Count == 0)
            {
                return;
            }

            // Splits a custom data name at its first colon. For example, 12:Weld Type gives id 12
            // and description Weld Type, and 12:a:b gives id 12 and description a:b.
            var cdRegex = new System.Text.RegularExpressions.Regex(@"^(?<id>.+?)\:(?<description>.+?)$");
            foreach (var item in foundItems)
            {
                // Only items that received a part during matching can be written to.
                if (item.FoundPart == null)
                {
                    continue;
                }

                foreach (var cd in item.CustomDatas)
                {
                    var match = cdRegex.Match(cd.Name);
                    if (!match.Success)
                    {
                        continue;
                    }

                    int partTypeId = -1;
                    // The id part must parse as an integer after trimming; names such as X:Weld
                    // are skipped.
                    if (!int.TryParse(match.Groups["id"].Value.Trim(), out partTypeId))
                    {
                        continue;
                    }

                    // Skipped unless the part already carries that custom data id.
                    if (!item.FoundPart.HasCustomData(partTypeId))
                    {
                        continue;
                    }

                    var description = match.Groups["description"].Value?.Trim();
                    // The description must equal the configuration's name for that id, ignoring
                    // case, so 12:weld type matches a configured Weld Type.
                    if (!dict_customDataTypeName.ContainsKey(partTypeId) ||
                        !dict_customDataTypeName[partTypeId].Equals(description, StringComparison.InvariantCultureIgnoreCase))
                    {
                        continue;
                    }

                    // The configured type decides which setter runs, and the item's value must
                    // already have the matching runtime type.
                    var cdType = fabConfig.GetPartCustomDataType(partTypeId);
                    switch (cdType)
                    {
                        case FabricationCustomDataType.Integer:
                            // Only a boxed int passes this cast; a long or double value yields
                            // null and nothing is written.
                            var intValueObj = cd.Value as int?;
                            if (!intValueObj.HasValue)
                            {
                                break;
                            }
                            item.FoundPart.SetPartCustomDataInteger(partTypeId, intValueObj.Value);
                            break;
                        case FabricationCustomDataType.Real:
                            // Only a boxed double passes this cast; an int value is skipped.
                            var realValueObj = cd.Value as double?;
                            if (!realValueObj.HasValue)
                            {
                                break;
                            }
                            item.FoundPart.SetPartCustomDataReal(partTypeId, realValueObj.Value);
                            break;
                        case FabricationCustomDataType.Text:
                            // A null or blank text is skipped, so existing text on the part is
                            // never cleared.
                            var txtValue = cd.Value as string;
                            if (string.IsNullOrWhiteSpace(txtValue))
                            {
                                break;
                            }
                            item.FoundPart.SetPartCustomDataText(partTypeId, txtValue);
                            break;
                        // Any other custom data type is left untouched.
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs matching, marker placement, view setup and custom data writing as one undoable
        /// step, then changes the UI only after that step has succeeded.
        /// </summary>
        private static void validateMajImport(UIDocument uiDoc, string filePath)
        {
            Log.Instance.Info("ValidateMAJImport start");
            var doc = uiDoc.Document;

            // The view stays null when nothing is missing, so the active view is then left
            // unchanged.
            View3D view = null;
            List<BIMProMajItem> missingItems = null;
            List<BIMProMajItem> foundItems = null;

            // Placing markers, setting up the view and writing custom data happen in one
            // transaction. Any exception rolls all of them back and is passed on to
            // runValidateMAJImport, which logs it and reports the command as failed.
            using (Transaction ts = new Transaction(doc, "Validate MAJ Import"))
            {
                ts.Start();
                try
                {
                    getMissedAndFoundItems(doc, filePath, out foundItems, out missingItems);

                    // Markers and the grey view are created only when at least one item is
                    // missing.
                    if (missingItems != null && missingItems.Count > 0)
                    {
                        insertMajItemElementInstances(doc, missingItems);
                        view = createMissingItemsView(doc);
                    }

                    // Runs even when nothing is missing; an empty found list writes nothing.
                    setFoundItemsData(doc, foundItems);

                    ts.Commit();
                }
                catch (Exception)
                {
                    // Rolls back every change made so far, then rethrows so runValidateMAJImport
                    // can log the error and return Failed.
                    ts.RollBack();
                    throw;
                }
            }

            // Revit does not allow changing the active view while a transaction is open, so the
            // view is activated here, after the commit.
            if (view != null)
            {
                uiDoc.SetActiveView_Safe(view);
            }

            // The dialog opens only after the transaction committed, when matching produced
            // missing items.
            if (missingItems != null && missingItems.Count > 0)
            {
                // The dialog is modal and receives the missing items, which hold the marker
                // instances recorded on them during placement.
                var wpfEMSBrowser = new RunValidateMAJImportDlg(uiDoc, missingItems);
                wpfEMSBrowser.ShowDialog();
            }


            Log.Instance.Info("ValidateMAJImport end");
        }
    }
}
