/*
 * Numbers Revit elements chosen through a dialog by writing a prefix plus a zero-padded counter
 * into a target parameter, and can tag them afterwards. GetResult runs numberItems under a
 * duplicate-value warning suppression. numberItems loops over the RunItemNumberingDlg dialog, can
 * let the user re-pick the item set or click items in the order they should be numbered, and then
 * writes every number in one transaction. When grouping is on, each element's values for the
 * chosen fields form a signature, with two special field names for fabrication dimensions and
 * connector holes, and elements with equal signatures share one number. Tagging then runs in
 * separate transactions, placing tags on a grid sized from the tag symbol, and the lazily created
 * ElementPool is shared by every element wrapper and selection filter made here.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Fabrication;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Dimensions_Revit;
using ObroLix.DrawingAndProductivity.DataModel;
using ObroLix.DrawingAndProductivity.UI;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Annotations;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Families;
using static ObroLix.HELPERS.Selections;
using ObroLix.BRADELIA.WPF;
using BradeLia.Common.Enumerations;
using static BradeLia.Data.KeyDefs.BIMPro;
using BradeLia.Geometry;
using BradeLia.Logging;
using BradeLia.Revit.Application;
using BradeLia.Revit.Controllers;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using Revit_Core.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using Tags.Model;
using ViewFrames_Revit.Views;
using ObjectType = Autodesk.Revit.UI.Selection.ObjectType;

namespace Revit_Core.Data
{
    internal partial class NumberItems : IGetsRevitResult
    {
        /// <summary>
        /// Entry point for IGetsRevitResult; it reports Succeeded even when the user closes the
        /// dialog or cancels, because runItemNumber never returns anything else.
        /// </summary>
        public Result GetResult()
        {
            return runItemNumber();
        }

        /// <summary>
        /// Doc is read from uiDoc here, so a null uiDoc fails in this constructor; all later
        /// methods rely on UIDoc and Doc being set.
        /// </summary>
        public NumberItems(UIApplication uiApp, UIDocument uiDoc)
        {
            UIApp = uiApp;
            UIDoc = uiDoc;
            Doc = UIDoc.Document;
        }

        private UIApplication UIApp { get; }

        private UIDocument UIDoc { get; }

        private Document Doc { get; }

        /// <summary>
        /// Special field name: when a chosen field has this name and the element is a
        /// FabricationPart, the signature takes the part's dimension names and values instead of a
        /// parameter value.
        /// </summary>
        internal static string FabricationDimensions => "(All Fabrication Part Dimensions)";

        /// <summary>
        /// Special field name that makes the signature include the connector hole offsets and areas
        /// from GetDynamicHolesProperties.
        /// </summary>
        internal static string DynamicHoles => "Dynamic Holes";

        /// <summary>
        /// Created on first use and then reused, so every BIMProElement_Revit.Create call and every
        /// BIMProElementFilter in one run share the same pool; it stays null while Doc is null.
        /// </summary>
        internal BIMProElementPool ElementPool
        {
            get
            {
                if (_elementPool == null && Doc != null)
                {
                    _elementPool = new BIMProElementPool(Doc);
                }
                return _elementPool;
            }
        }

        /// <summary>
        /// The suppression scope is disposed when numberItems returns, including its early returns.
        /// Grouped elements are given identical numbers, which is the case Revit's duplicate-value
        /// warning would otherwise flag.
        /// </summary>
        private Result runItemNumber()
        {
            using (WarningSuppressions.SuppressDuplicateValueWarning(UIApp))
            {
                numberItems(UIDoc);
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Fine detail with non-visible objects included, and with no view set, so the instance
        /// geometry of the element is returned whatever the current view shows; extractFirst
        /// tolerates a null result.
        /// </summary>
        internal static GeometryElement ExtractGeometry(Element element)
        {
            return element.get_Geometry(new Options
            {
                IncludeNonVisibleObjects = true,
                DetailLevel = ViewDetailLevel.Fine
            });
        }

        /// <summary>
        /// Returns the first GeometryInstance among the top-level geometry objects, or null when
        /// there is none or the geometry itself is null.
        /// </summary>
        internal static GeometryInstance ExtractGeometryInstance(GeometryElement geometryElement)
        {
            return extractFirst<GeometryInstance>(geometryElement);
        }

        /// <summary>
        /// default is null for reference types such as GeometryInstance, so callers must check the
        /// result for null.
        /// </summary>
        private static T extractFirst<T>(GeometryElement geometryElement)
        {
            return geometryElement == null ? default : geometryElement.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Builds a flat list of four strings per hole (X, Y, Z offset and area) for every curve
        /// connector of the element, sorted by X then Y, so that two elements with the same holes
        /// produce the same list. Hangers and elements without a geometry instance yield an empty
        /// list, which adds nothing to a signature.
        /// </summary>
        private static List<string> GetDynamicHolesProperties(BIMProElement_Revit bimProObject, Document doc)
        {
            if (bimProObject.FormType == FormType.Hanger)
            {
                return new List<string>();
            }
            // The wrapper's Id is a string and is converted with Convert.ToInt32, so a non-numeric
            // Id throws FormatException; the element is then fetched from the document to reach
            // its instance transform.
            GeometryInstance geometryInstance = ExtractGeometryInstance(ExtractGeometry(doc.GetElement(ElementIdUtils.New(Convert.ToInt32(bimProObject.Id)))));
            if (geometryInstance == null)
            {
                return new List<string>();
            }
            // Inverse.OfPoint(origin) maps the instance origin back to about (0,0,0), so sub is
            // essentially the connector position in the instance's own coordinates. For a pure
            // translation to (10,5,0), a connector at (12,5,1) gives (2,0,1).
            XYZ origin = geometryInstance.Transform.Origin;
            Dictionary<XYZ, double> holeAreas = new Dictionary<XYZ, double>();
            foreach (ConnectorData connectorData in bimProObject.ConnectorDatas)
            {
                if (connectorData.RevitConnectorType == RevitConnectorType.Curve)
                {
                    XYZ point = geometryInstance.Transform.Inverse.OfPoint(new XYZ((double)connectorData.VectorCoordinate.X, (double)connectorData.VectorCoordinate.Y, (double)connectorData.VectorCoordinate.Z));
                    XYZ p = geometryInstance.Transform.Inverse.OfPoint(origin);
                    XYZ sub = point - p;
                    // Rounding to five decimals removes floating-point noise, so equal holes on
                    // different instances give equal text; the value stored is the connector's
                    // Area.
                    holeAreas.Add(new XYZ(Math.Round(sub.X, 5), Math.Round(sub.Y, 5), Math.Round(sub.Z, 5)), connectorData.Area);
                }
            }
            if (holeAreas.Count == 0)
            {
                return new List<string>();
            }

            // OrderBy is stable, so holes with equal X and Y keep their connector order; Z is not
            // part of the sort key.
            holeAreas = holeAreas
    .OrderBy(obj => obj.Key.X)
    .ThenBy(obj => obj.Key.Y)
    .ToDictionary(obj => obj.Key, obj => obj.Value);

            List<string> holeValues = new List<string>();
            // Each hole becomes four consecutive strings using the current culture's number
            // format, for example offset (2,0,1) with area 0.2 gives "2", "0", "1", "0.2".
            using (Dictionary<XYZ, double>.Enumerator enumerator2 = holeAreas.GetEnumerator())
            {
                while (enumerator2.MoveNext())
                {
                    KeyValuePair<XYZ, double> keyValuePair = enumerator2.Current;
                    holeValues.Add(keyValuePair.Key.X.ToString());
                    holeValues.Add(keyValuePair.Key.Y.ToString());
                    holeValues.Add(keyValuePair.Key.Z.ToString());
                    holeValues.Add(keyValuePair.Value.ToString());
                }
            }
            return holeValues;
        }

        /// <summary>
        /// Resolves the dialog's ids to Elements in the order of Ids. The storage indexer throws
        /// KeyNotFoundException for an id missing from storage, while null entries and items that
        /// are not Elements are skipped.
        /// </summary>
        private List<Element> GetFilteredSelectionList(List<string> Ids, Dictionary<string, ItemTagPropInfo> storage)
        {
            List<Element> list = new List<Element>();
            using (List<string>.Enumerator enumerator = Ids.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    ItemTagPropInfo itemTagPropInfo = storage[enumerator.Current];
                    if (itemTagPropInfo != null && itemTagPropInfo.Item != null && itemTagPropInfo.Item is Element)
                    {
                        list.Add(itemTagPropInfo.Item as Element);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the ids of the other elements whose field signature matches the element with
        /// string id Id; the picked element itself is left out, and callers add it back. Signatures
        /// are built the same way as in numberItems, except that here a DynamicHoles field never
        /// also looks up a parameter of that name.
        /// </summary>
        private List<ElementId> FindSame(string Id, List<BIMProElement_Revit> initialFabProObjects, List<string> fieldNames)
        {
            Dictionary<BIMProElement_Revit, List<string>> signatures = new Dictionary<BIMProElement_Revit, List<string>>();
            foreach (BIMProElement_Revit bimproElement_Revit in initialFabProObjects)
            {
                List<string> signature = new List<string>();
                using (List<string>.Enumerator enumerator2 = fieldNames.GetEnumerator())
                {
                    while (enumerator2.MoveNext())
                    {
                        string name = enumerator2.Current;
                        // A DynamicHoles field contributes only the hole strings, and nothing at
                        // all when the element has no curve connectors.
                        if (name == DynamicHoles)
                        {
                            List<string> dynamicHolesProperties = GetDynamicHolesProperties(bimproElement_Revit, Doc);
                            if (dynamicHolesProperties.Count != 0)
                            {
                                signature.AddRange(dynamicHolesProperties);
                            }
                        }
                        else
                        {
                            // For a FabricationPart the dimension texts replace the parameter
                            // lookup through continue. For any other element the code falls
                            // through and looks up a parameter literally named by
                            // FabricationDimensions.
                            if (name == FabricationDimensions)
                            {
                                Element element = bimproElement_Revit.Element;
                                FabricationPart fabricationPart;
                                if (element != null && (fabricationPart = (element as FabricationPart)) != null)
                                {
                                    List<string> dimensionTexts = new List<string>();
                                    using (IEnumerator<FabricationDimensionDefinition> enumerator3 = fabricationPart.GetDimensions().GetEnumerator())
                                    {
                                        while (enumerator3.MoveNext())
                                        {
                                            FabricationDimensionDefinition fabricationDimensionDefinition = enumerator3.Current;
                                            DimensionModel_Revit dimensionModel_Revit = DimensionModel_Revit.Create(fabricationPart, fabricationDimensionDefinition);
                                            if (dimensionModel_Revit != null)
                                            {
                                                // Each dimension adds one "Name: Value" string, in
                                                // the order GetDimensions returns them; dimensions
                                                // for which DimensionModel_Revit.Create returns null
                                                // are dropped.
                                                dimensionTexts.Add(dimensionModel_Revit.Name + ": " + dimensionModel_Revit.Value);
                                            }
                                        }
                                    }
                                    signature.AddRange(dimensionTexts);
                                    continue;
                                }
                            }
                            // Missing parameters and parameters without a value add nothing, so a
                            // missing value and an absent field look the same in the signature;
                            // storage types other than the four listed are ignored too.
                            Parameter parameter = bimproElement_Revit?.Element?.LookupParameter(name);
                            if (parameter != null && parameter.HasValue)
                            {
                                switch (parameter.StorageType)
                                {
                                    case StorageType.ElementId:
                                        signature.Add(parameter.AsElementId().ToString());
                                        break;
                                    case StorageType.String:
                                        signature.Add(parameter.AsString());
                                        break;
                                    case StorageType.Double:
                                        signature.Add(parameter.AsDouble().ToString());
                                        break;
                                    case StorageType.Integer:
                                        signature.Add(parameter.AsInteger().ToString());
                                        break;
                                }
                            }
                        }
                    }
                }
                // If the same key appears more than once in the list, its values are appended to
                // the existing signature instead of being added as a second entry.
                if (signatures.ContainsKey(bimproElement_Revit))
                {
                    signatures[bimproElement_Revit].AddRange(signature);
                }
                else
                {
                    signatures.Add(bimproElement_Revit, signature);
                }
            }
            List<string> pickedSignature = new List<string>();
            using (Dictionary<BIMProElement_Revit, List<string>>.Enumerator enumerator5 = signatures.GetEnumerator())
            {
                while (enumerator5.MoveNext())
                {
                    KeyValuePair<BIMProElement_Revit, List<string>> keyValuePair = enumerator5.Current;
                    // Ids are compared as strings, so Id must be in the same text form as the
                    // wrapper's Id. When no element matches, pickedSignature stays empty and every
                    // element with an empty signature counts as the same.
                    if (keyValuePair.Key.Id == Id)
                    {
                        pickedSignature = keyValuePair.Value;
                        // Removing the picked element here keeps it out of the results; the
                        // immediate break stops the enumerator, so the dictionary is not
                        // enumerated again after the change.
                        signatures.Remove(keyValuePair.Key);
                        break;
                    }
                }
            }
            List<ElementId> sameIds = new List<ElementId>();
            foreach (KeyValuePair<BIMProElement_Revit, List<string>> keyValuePair in signatures)
            {
                // SetEquals ignores order and repeated values, so ["A","B"] matches ["B","A"]
                // here, whereas the grouping in numberItems compares with SequenceEqual and would
                // keep them apart.
                if (new HashSet<string>(pickedSignature).SetEquals(keyValuePair.Value))
                {
                    sameIds.Add(new ElementId(Convert.ToInt32(keyValuePair.Key.Id)));
                }
            }
            return sameIds;
        }

        /// <summary>
        /// Returns 2 after a finished pick, even when nothing was picked; 1 when the user cancels
        /// with Esc; and 0 for any other exception. In each case selectionElements is assigned, and
        /// numberItems switches on these three codes.
        /// </summary>
        private int SelectionMode(BIMProElementFilter _filter, out List<Element> selectionElements)
        {
            UIDoc.Selection.GetElementIds();
            try
            {
                // The filter decides which elements can be picked, and the prompt appears in the
                // status bar while the multi-pick is active.
                IList<Reference> source = UIDoc.Selection.PickObjects(ObjectType.Element, _filter, "Select items and click Finish.");
                if (!source.Any<Reference>())
                {
                    selectionElements = new List<Element>();
                    return 2;
                }
                selectionElements = (from i in source
                                     select Doc.GetElement(i)).ToList<Element>();
                // An empty pick also returns 2 with an empty list, so the caller replaces its item
                // list with nothing.
                return 2;
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                selectionElements = new List<Element>();
                return 1;
            }
            catch (Exception)
            {
                selectionElements = new List<Element>();
                return 0;
            }
        }

        /// <summary>
        /// Builds a placement grid centred on the combined bounding box of the elements, with one
        /// cell as large as the largest scaled size of any tag type matching tagName. The elements
        /// are wrapped through ElementPool, wrappers that come back null are dropped, and the rest
        /// are assigned to the grid.
        /// </summary>
        private BIMProViewGrid BuildGridFromDataModel(List<Element> elements, string tagName, View ActiveView)
        {
            // get_BoundingBox(null) gives the model bounding box of each element rather than the
            // view-specific one.
            BoundingBoxXYZ boundingBoxXYZ = GeometryUtils_4_4_2_2.MergeBBoxes(from x in elements
                                                                      select x.get_BoundingBox(null));
            HashSet<string> _tagNames = new HashSet<string>
            {
                tagName
            };
            // tagName must be in the form produced by BIMProFamilyName.GetFullName;
            // SetTagsBySelectionTagName passes the family name, a colon and a space, then the type
            // name.
            List<FamilySymbolSize> symbolSizes = (from p in new FilteredElementCollector(Doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>()
                                           where _tagNames.Contains(BIMProFamilyName.GetFullName(p.FamilyName, p.Name))
                                           select new FamilySymbolSize(p)).ToList<FamilySymbolSize>();
            double cellHeight = 0.0;
            double cellWidth = 0.0;
            using (List<FamilySymbolSize>.Enumerator enumerator = symbolSizes.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    FamilySymbolSize familySymbolSize = enumerator.Current;
                    // Sizes depend on the view scale, so the same tag family gives larger cells in
                    // a view with a larger scale number.
                    double scaledHeight = familySymbolSize.GetScaledHeight(ActiveView.Scale);
                    if (scaledHeight > cellHeight)
                    {
                        cellHeight = scaledHeight;
                    }
                    double scaledWidth = familySymbolSize.GetScaledWidth(ActiveView.Scale);
                    if (scaledWidth > cellWidth)
                    {
                        cellWidth = scaledWidth;
                    }
                }
            }
            // A fixed 0.05 margin is added to each cell side. With symbols 0.02 and 0.03 high,
            // cellHeight becomes 0.03 + 0.05 = 0.08, and with no matching symbol both sides are
            // 0.05.
            cellHeight += 0.05;
            cellWidth += 0.05;
            BIMProViewGrid bimproViewGrid = new BIMProViewGrid(ActiveView, GeometryUtils_4_4_2_2.GetBBoxCenter(boundingBoxXYZ), cellWidth, cellHeight);
            List<BIMProElement_Revit> bimproObjects = (from p in (from x in elements
                                                                  select BIMProElement_Revit.Create(x, ElementPool))
                                                       where p != null
                                                       select p).ToList<BIMProElement_Revit>();
            bimproViewGrid.AssignContents(bimproObjects);
            return bimproViewGrid;
        }

        /// <summary>
        /// Places tags of tagSymbol on the given elements in its own transaction, after numbering
        /// has been committed. Elements whose wrapper cannot be created are skipped, and no tags
        /// are placed when none remain.
        /// </summary>
        public void SetTagsBySelectionTagName(List<Element> elements, FamilySymbol tagSymbol)
        {
            View activeView = UIApp?.ActiveUIDocument?.ActiveView;
            UIDocument uidoc = UIApp?.ActiveUIDocument;
            List<BIMProElement_Revit> bimproObjects = (from p in (from x in elements
                                                         select BIMProElement_Revit.Create(x, ElementPool))
                                              where p != null
                                              select p).ToList<BIMProElement_Revit>();
            using (Transaction transaction = new Transaction(Doc, "Seting Tags after numbering"))
            {
                transaction.Start();
                try
                {
                    View3D view3D;
                    // Revit places tags in a 3D view only when its orientation is locked, so an
                    // unlocked 3D view is given a valid name, then locked; Regenerate makes the
                    // lock take effect before the tags are added.
                    if (((view3D = (activeView as View3D)) != null) && !view3D.IsLocked)
                    {
                        string nextValidViewName = ViewFrames_Revit.Views.ViewUtils.GetNextValidViewName(uidoc.Document, ((Element)view3D).Name);
                        if (!nextValidViewName.Equals(((Element)view3D).Name))
                        {
                            ((Element)view3D).Name = nextValidViewName;
                        }
                        view3D.SaveOrientationAndLock();
                        uidoc.Document.Regenerate();
                    }

                    // The grid lookup uses "Family: Type", while the quick tag rule below receives
                    // only the type name.
                    BIMProViewGrid bimproViewGrid = this.BuildGridFromDataModel(elements, tagSymbol.FamilyName + ": " + ((Element)tagSymbol).Name, activeView);

                    if (bimproViewGrid != null && bimproObjects.Count > 0)
                    {
                        // Each tag gets a leader with an elbow and a gap, and placement tries to
                        // avoid overlapping other annotations.
                        QuickTagRule quickTagRule = new QuickTagRule
                        {
                            AddLeader = true,
                            AddLeaderElbow = true,
                            AddLeaderGap = true,
                            TagName = ((Element)tagSymbol).Name,
                            AnnotationPlacementType = AnnotationPlacementType.AvoidOverlaps
                        };
                        TagUtils.AddQuickTagNodeTags(bimproObjects, bimproViewGrid, tagSymbol, quickTagRule);
                    }
                    // If anything above throws, Commit is skipped and the empty catch ends the
                    // method; disposing a started, uncommitted Transaction rolls it back, so
                    // neither the view lock nor the tags are kept.
                    transaction.Commit();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Tags the elements with the tag family named targetAnnotationTagName. The element
        /// categories are mapped to their tag categories, every tag type in those categories is
        /// collected, and the first type whose family name matches is used.
        /// </summary>
        private void SetAnnotationTag(List<Element> elements, string targetAnnotationTagName)
        {
            HashSet<BuiltInCategory> tagCategories = new HashSet<BuiltInCategory>(from x in (from x in elements
                                                                                       where x.Category != null
                                                                                       select (BuiltInCategory)x.Category.Id.GetValue_Integer())
                                                                             where TagUtils.ElementTagCategoryMappings.ContainsKey(x)
                                                                             select TagUtils.ElementTagCategoryMappings[x]);
            List<FamilySymbol> tagSymbols = new List<FamilySymbol>();
            foreach (BuiltInCategory builtInCategory in tagCategories)
            {
                tagSymbols.AddRange(new FilteredElementCollector(Doc).OfClass(typeof(FamilySymbol)).OfCategory(builtInCategory).Cast<FamilySymbol>().ToList<FamilySymbol>());
            }
            FamilySymbol familySymbol = tagSymbols.FirstOrDefault((FamilySymbol item) => item.FamilyName == targetAnnotationTagName);
            // The chosen tag's category is mapped back to one element category, so only elements
            // of that category are tagged and elements of other categories are left untagged; when
            // no family name matches, nothing happens.
            BuiltInCategory elementCategory = (familySymbol?.Category?.Id == null)
                ? BuiltInCategory.INVALID
                : TagUtils.TagElementCategoryMappings[(BuiltInCategory)familySymbol.Category.Id.GetValue_Integer()];
            List<Element> categoryElements = (elementCategory == BuiltInCategory.INVALID)
                ? new List<Element>()
                : (from x in elements
                   where x.Category != null && (BuiltInCategory)x.Category.Id.GetValue_Integer() == elementCategory
                   select x).ToList<Element>();
            // Only one transaction runs here, since a single tag family covers a single category.
            if (categoryElements.Count != 0 && elementCategory != BuiltInCategory.INVALID)
            {
                this.SetTagsBySelectionTagName(categoryElements, familySymbol);
            }
        }

        /// <summary>
        /// For every tag category that matches the elements, uses the document's default tag type
        /// for that category and tags the elements of the corresponding element category, one
        /// SetTagsBySelectionTagName transaction per category.
        /// </summary>
        private void SetDefaultTag(List<Element> elements)
        {
            HashSet<BuiltInCategory> tagCategories = new HashSet<BuiltInCategory>(from x in (from x in elements
                                                                                       where x.Category != null
                                                                                       select (BuiltInCategory)x.Category.Id.GetValue_Integer())
                                                                             where TagUtils.ElementTagCategoryMappings.ContainsKey(x)
                                                                             select TagUtils.ElementTagCategoryMappings[x]);
            List<FamilySymbol> tagSymbols = new List<FamilySymbol>();
            foreach (BuiltInCategory builtInCategory in tagCategories)
            {
                tagSymbols.AddRange(new FilteredElementCollector(Doc).OfClass(typeof(FamilySymbol)).OfCategory(builtInCategory).Cast<FamilySymbol>().ToList<FamilySymbol>());
            }
            foreach (BuiltInCategory tagCategory in tagCategories)
            {
                ElementId defaultTypeId = Doc.GetDefaultFamilyTypeId(new ElementId(tagCategory));
                // An id value of -1 means the document has no default type for that tag category,
                // and the category is skipped.
                if (defaultTypeId.GetValue_Integer() != -1)
                {
                    FamilySymbol familySymbol = tagSymbols.FirstOrDefault((FamilySymbol x) => x.Id == defaultTypeId);
                    if (familySymbol != null)
                    {
                        BuiltInCategory elementCategory = TagUtils.TagElementCategoryMappings[(BuiltInCategory)familySymbol.Category.Id.GetValue_Integer()];
                        // IsValidObject excludes elements that have become invalid since they were
                        // collected, for example elements deleted in the meantime.
                        List<Element> categoryElements = (from x in elements
                                               where x.Category != null && x.IsValidObject && (BuiltInCategory)x.Category.Id.GetValue_Integer() == elementCategory
                                               select x).ToList<Element>();
                        if (categoryElements.Count != 0)
                        {
                            this.SetTagsBySelectionTagName(categoryElements, familySymbol);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the dialog and the optional pick-order loop, then numbers and tags the items.
        /// reopenDialog repeats the dialog, finishPressed becomes true when Finish is pressed in the
        /// pick loop, numberingCancelled cancels everything, and reuseDataModel reopens the dialog
        /// with the existing data model instead of rebuilding it.
        /// </summary>
        private void numberItems(UIDocument uiDoc)
        {
            bool reopenDialog = false;
            bool finishPressed = false;
            bool numberingCancelled = false;
            bool reuseDataModel = false;
            List<BIMProElement_Revit> itemsToNumber = new List<BIMProElement_Revit>();
            // Created once and reused across all dialog passes; its Flag is read when the
            // pick-order loop catches a non-cancel exception.
            SelectionOrderOptionBar selectionOrderOptionBar = new SelectionOrderOptionBar("Use this if you want to number the remaining items automatically", "Cancel Numbering functionality without numbering items", null, true);
            List<Element> dialogItems = null;
            // Starts from the current selection and from every element visible to a collector
            // scoped to the active view; both lists are handed to the data model.
            List<Element> itemsMainListStruct = (from id in uiDoc.Selection.GetElementIds()
                                                 select uiDoc.Document.GetElement(id)).ToList<Element>();
            List<Element> activeViewMainListStruct = (from x in new FilteredElementCollector(uiDoc.Document, uiDoc.Document.ActiveView.Id)
                                                      select x).ToList<Element>();
            NumberItemsDataModel_Revit numberItemsDataModel = new NumberItemsDataModel_Revit();
            // These four values are copied back from the dialog after each pass, so that
            // rebuilding the data model on the next pass starts from what the user already set up.
            Dictionary<string, ItemTagPropInfo> localStorage = new Dictionary<string, ItemTagPropInfo>();
            List<FilterFieldWithSource> activeViewFilterFields = new List<FilterFieldWithSource>();
            List<ItemStructure> selectionViewStructure = null;
            List<ItemStructure> activeViewStructure = null;
            // Each pass either exits, returns, or sets reopenDialog to show the dialog again.
            do
            {
                reopenDialog = false;
                if (!reuseDataModel)
                {
                    // On the first pass both structures are null; later passes rebuild the model
                    // with the updated item list unless reuseDataModel asks to keep it.
                    numberItemsDataModel = new NumberItemsDataModel_Revit(uiDoc.Document, itemsMainListStruct, activeViewMainListStruct, localStorage, activeViewFilterFields, selectionViewStructure, activeViewStructure);
                }
                RunItemNumberingDlg runItemNumberingDlg = new RunItemNumberingDlg(numberItemsDataModel);
                runItemNumberingDlg.ShowDialog();
                reuseDataModel = false;
                bool? dialogResult = runItemNumberingDlg.DialogResult;
                // A closed or cancelled dialog gives a false or null DialogResult, and
                // GetValueOrDefault treats null as false; the method then returns without changing
                // the model.
                if (!dialogResult.GetValueOrDefault() || runItemNumberingDlg.NumberItemsDataModel.Settings == null)
                {
                    return;
                }
                localStorage = (runItemNumberingDlg.NumberItemsDataModel as NumberItemsDataModel_Revit).ActiveViewLocalStorage;
                activeViewFilterFields = (runItemNumberingDlg.NumberItemsDataModel as NumberItemsDataModel_Revit).ActiveViewFilterFields;
                selectionViewStructure = (runItemNumberingDlg.NumberItemsDataModel as NumberItemsDataModel_Revit).SelectionViewStructure;
                activeViewStructure = (runItemNumberingDlg.NumberItemsDataModel as NumberItemsDataModel_Revit).ActiveViewStructure;
                // The user asked to choose a new item set. The selection is cleared so the
                // multi-pick starts empty, and continue in a do-while jumps to the loop condition,
                // which is true here, so the dialog opens again.
                if (runItemNumberingDlg.FlagSelectionIcon)
                {
                    uiDoc.Selection.SetElementIds(new List<ElementId>());
                    BIMProElementFilter _filter = new BIMProElementFilter(ElementPool, null);
                    List<Element> pickedElements = new List<Element>();
                    int selectionResult = SelectionMode(_filter, out pickedElements);
                    switch (selectionResult)
                    {
                        // Any pick failure other than Esc ends the command without numbering.
                        case 0:
                            return;
                        // Esc restores the previous selection and reopens the dialog with the
                        // unchanged data model.
                        case 1:
                            uiDoc.Selection.SetElementIds((from x in itemsMainListStruct
                                                           select x.Id).ToList<ElementId>());
                            reuseDataModel = true;
                            break;
                        // The picked elements become the new item list, and because reuseDataModel
                        // stays false the next pass builds a fresh data model from them.
                        case 2:
                            itemsMainListStruct = pickedElements;
                            uiDoc.Selection.SetElementIds((from x in pickedElements
                                                           select x.Id).ToList<ElementId>());
                            break;
                    }
                    reopenDialog = true;
                    numberingCancelled = false;
                    continue;
                }
                // Items to number come from the dialog's structure, in the order that GetIds
                // returns them, resolved through the dialog's local storage.
                dialogItems = this.GetFilteredSelectionList(numberItemsDataModel.GetIds(numberItemsDataModel.ItemsListStructure), numberItemsDataModel.LocalStorage);
                itemsToNumber = (from e in dialogItems
                        select BIMProElement_Revit.Create(e, ElementPool)).ToList<BIMProElement_Revit>();
                // In selection-order mode the user clicks items one at a time, and the click order
                // becomes the numbering order; picked items are ghosted, and clicking one again
                // un-picks it.
                if (numberItemsDataModel.Settings.SelectionOrder)
                {
                    RibbonController.ShowOptionsBar(selectionOrderOptionBar, true);
                    List<ElementId> pickedIds = new List<ElementId>();
                    ViewController viewController = new ViewController(UIDoc, null, null, null);
                    HashSet<ElementId> allowedIds = new HashSet<ElementId>(from element in dialogItems
                                                                           select element.Id);
                    // Only items that came from the dialog can be picked in this loop.
                    BIMProElementFilter _pickOrderFilter = new BIMProElementFilter(ElementPool, (Element element) => allowedIds.Contains(element.Id));
                    do
                    {
                        try
                        {
                            // With grouping on, one click picks the element together with all its
                            // FindSame matches, and a second click on the picked element removes
                            // the whole group again.
                            if (numberItemsDataModel.Settings.GroupSimilar && numberItemsDataModel.Settings.Fields.Count != 0)
                            {
                                ElementId elementId = uiDoc.Selection.PickObject(ObjectType.Element, _pickOrderFilter).ElementId;
                                if (pickedIds.Contains(elementId))
                                {
                                    List<ElementId> matchingIds = this.FindSame(elementId.ToString(), itemsToNumber, (from x in runItemNumberingDlg.NumberItemsDataModel.Settings.Fields
                                                                                                       select x.Name).ToList<string>());
                                    matchingIds.Add(elementId);
                                    // Except also removes any duplicates from pickedIds, and
                                    // ghosting is reset for every member of the group.
                                    pickedIds = pickedIds.Except(matchingIds).ToList<ElementId>();
                                    foreach (ElementId item in matchingIds)
                                    {
                                        viewController.ResetVisibilityGhostElement(item);
                                    }
                                }
                                else
                                {
                                    List<ElementId> matchingIds = this.FindSame(elementId.ToString(), itemsToNumber, (from x in runItemNumberingDlg.NumberItemsDataModel.Settings.Fields
                                                                                                       select x.Name).ToList<string>());
                                    // The clicked element is put first, so it precedes its matches
                                    // in pick order; Distinct then removes ids that were already
                                    // picked.
                                    matchingIds.Insert(0, elementId);
                                    pickedIds.AddRange(matchingIds);
                                    pickedIds = pickedIds.Distinct<ElementId>().ToList<ElementId>();
                                    viewController.VisibilityGhostElement(matchingIds);
                                }
                            }
                            else
                            {
                                Reference reference = uiDoc.Selection.PickObject(ObjectType.Element, _pickOrderFilter);
                                ElementId elementId = reference.ElementId;
                                if (pickedIds.Contains(elementId))
                                {
                                    // Without grouping, a click simply toggles that one element in
                                    // and out of the pick list.
                                    pickedIds.Remove(elementId);
                                    viewController.ResetVisibilityGhostElement(elementId);
                                }
                                else
                                {
                                    pickedIds.Add(elementId);
                                    viewController.VisibilityGhostElement(new List<ElementId>
                                    {
                                        elementId
                                    });
                                }
                            }
                        }
                        catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                        {
                            // Esc leaves the pick loop and marks the dialog to reopen; the
                            // handling after the loop restores the selection.
                            reopenDialog = true;
                            break;
                        }
                        catch (Exception)
                        {
                            // Any other exception from PickObject is treated as an option bar
                            // action, and Flag tells which one it was.
                            switch (selectionOrderOptionBar.Flag)
                            {
                                case SelectionModeState.Finish:
                                    // Finish appends every unpicked dialog item after the picked
                                    // ones, in dialog order. With five items and picks C then A,
                                    // the order becomes C, A, followed by the other three.
                                    foreach (Element dialogElement in dialogItems)
                                    {
                                        if (!pickedIds.Contains(dialogElement.Id))
                                        {
                                            pickedIds.Add(dialogElement.Id);
                                        }
                                    }
                                    // finishPressed is false whenever the loop is running, so
                                    // toggling it here sets it to true and ends the loop.
                                    finishPressed = !finishPressed;
                                    break;
                                case SelectionModeState.Cancel:
                                    numberingCancelled = true;
                                    break;
                                case SelectionModeState.IsolateEnabled:
                                    // Isolation only changes what is visible during picking; it
                                    // does not change the pick list.
                                    viewController.VisibilityIsolate<Element>(dialogItems, true);
                                    break;
                                case SelectionModeState.IsolateDisabled:
                                    viewController.ResetIsolate();
                                    break;
                            }
                        }
                    }
                    while (pickedIds.Count != dialogItems.Count && !finishPressed && !numberingCancelled);
                    // Removes ghosting and isolation before numbering or reopening the dialog.
                    viewController.ResetAll();
                    if (!numberingCancelled)
                    {
                        if (!reopenDialog)
                        {
                            // Numbering follows the pick order, replacing the dialog order
                            // computed above.
                            itemsToNumber = (from e in (from x in pickedIds
                                               select uiDoc.Document.GetElement(x)).ToList<Element>()
                                    select BIMProElement_Revit.Create(e, ElementPool)).ToList<BIMProElement_Revit>();
                        }
                        else
                        {
                            // After Esc the option bar is hidden, the dialog's items are selected
                            // again, and the current data model is reused on the next pass.
                            RibbonController.HideOptionsBar();
                            uiDoc.Selection.SetElementIds((from e in dialogItems
                                                           select e.Id).ToList<ElementId>());
                            reuseDataModel = true;
                        }
                    }
                }
            }
            while (reopenDialog && !numberingCancelled);
            // Hidden in every case, since it may have been shown during the pick-order loop.
            RibbonController.HideOptionsBar();
            // After Cancel nothing is written and no tags are placed.
            if (!numberingCancelled)
            {
                ProgressForm progressForm;
                // Three progress steps are used when tagging will follow the two numbering steps.
                if (numberItemsDataModel.NumberOfSelectedItems_Bool && numberItemsDataModel.AnnotateTagsFlag && numberItemsDataModel.AnnotateTags_Bool)
                {
                    progressForm = new ProgressForm("BIMPro Items Numbering", string.Concat("Preparing objects for numbering", Environment.NewLine), 3, false, true, true);
                }
                else
                {
                    progressForm = new ProgressForm("BIMPro Items Numbering", string.Concat("Preparing objects for numbering", Environment.NewLine), 2, false, true, true);
                }
                using (progressForm)
                {
                    using (Transaction transaction = new Transaction(uiDoc.Document, "Number Items"))
                    {
                        transaction.Start();
                        try
                        {
                            string prefix = numberItemsDataModel.Settings.Prefix;
                            string startingNumber = numberItemsDataModel.Settings.StartingNumber;
                            // int.Parse throws on text that is not a number, and the catch below
                            // rolls back. length preserves leading zeros: "007" with prefix "P-"
                            // gives "P-007", "P-008" and so on, and after "P-999" comes "P-1000",
                            // since D3 only sets a minimum width.
                            int itemNumber = int.Parse(startingNumber);
                            int length = startingNumber.Length;
                            List<string> fieldNames = new List<string>();
                            List<string> signature = new List<string>();
                            Dictionary<BIMProElement_Revit, List<string>> signatures = new Dictionary<BIMProElement_Revit, List<string>>();
                            Parameter parameter;
                            foreach (FilterFieldWithSource filterFieldWithSource in numberItemsDataModel.Settings.Fields)
                            {
                                fieldNames.Add(filterFieldWithSource.Name);
                            }
                            // Builds each element's signature from the field values in field
                            // order, the same way FindSame does, except that after the hole
                            // strings a DynamicHoles field also looks up a parameter of that name.
                            foreach (BIMProElement_Revit bimproElement_Revit in itemsToNumber)
                            {
                                signature = new List<string>();
                                using (List<string>.Enumerator enumerator6 = fieldNames.GetEnumerator())
                                {
                                    while (enumerator6.MoveNext())
                                    {
                                        string name = enumerator6.Current;
                                        if (name == FabricationDimensions)
                                        {
                                            Element element = bimproElement_Revit.Element;
                                            FabricationPart fabricationPart;
                                            if (element != null && (fabricationPart = (element as FabricationPart)) != null)
                                            {
                                                List<string> dimensionTexts = new List<string>();
                                                using (IEnumerator<FabricationDimensionDefinition> enumerator7 = fabricationPart.GetDimensions().GetEnumerator())
                                                {
                                                    while (enumerator7.MoveNext())
                                                    {
                                                        FabricationDimensionDefinition fabricationDimensionDefinition = enumerator7.Current;
                                                        DimensionModel_Revit dimensionModel_Revit = DimensionModel_Revit.Create(fabricationPart, fabricationDimensionDefinition);
                                                        if (dimensionModel_Revit != null)
                                                        {
                                                            dimensionTexts.Add(dimensionModel_Revit.Name + ": " + dimensionModel_Revit.Value);
                                                        }
                                                    }
                                                }
                                                signature.AddRange(dimensionTexts);
                                                continue;
                                            }
                                        }
                                        if (name == DynamicHoles)
                                        {
                                            List<string> dynamicHolesProperties = GetDynamicHolesProperties(bimproElement_Revit, Doc);
                                            if (dynamicHolesProperties.Count != 0)
                                            {
                                                signature.AddRange(dynamicHolesProperties);
                                            }
                                        }
                                        // A FabricationDimensions field on a non-fabrication
                                        // element and every other field reach this lookup; values
                                        // that are missing or have no value add nothing.
                                        parameter = bimproElement_Revit?.Element?.LookupParameter(name);
                                        if (parameter != null && parameter.HasValue)
                                        {
                                            switch (parameter.StorageType)
                                            {
                                                case StorageType.ElementId:
                                                    signature.Add(parameter.AsElementId().ToString());
                                                    break;
                                                case StorageType.String:
                                                    signature.Add(parameter.AsString());
                                                    break;
                                                case StorageType.Double:
                                                    signature.Add(parameter.AsDouble().ToString());
                                                    break;
                                                case StorageType.Integer:
                                                    signature.Add(parameter.AsInteger().ToString());
                                                    break;
                                            }
                                        }
                                    }
                                }
                                if (signatures.ContainsKey(bimproElement_Revit))
                                {
                                    signatures[bimproElement_Revit].AddRange(signature);
                                }
                                else
                                {
                                    signatures.Add(bimproElement_Revit, signature);
                                }
                            }
                            progressForm.SetMessage("Numbering of elements");
                            progressForm.Increment();
                            Parameter numberParameter = null;
                            // Grouped numbering walks the signatures in dictionary order. Each
                            // entry collects every not-yet-numbered element whose signature is
                            // SequenceEqual to its own, and the whole group shares one number.
                            if (numberItemsDataModel.Settings.GroupSimilar && fieldNames.Count != 0)
                            {
                                List<BIMProElement_Revit> _numbered = new List<BIMProElement_Revit>();
                                using (Dictionary<BIMProElement_Revit, List<string>>.Enumerator enumerator8 = signatures.GetEnumerator())
                                {
                                    while (enumerator8.MoveNext())
                                    {
                                        KeyValuePair<BIMProElement_Revit, List<string>> _pair = enumerator8.Current;
                                        List<BIMProElement_Revit> sameGroup = (from p in signatures
                                                                            where !_numbered.Contains(p.Key) && _pair.Value.SequenceEqual(p.Value)
                                                                            select p.Key).ToList<BIMProElement_Revit>();
                                        // For an entry already numbered as part of an earlier
                                        // group the collection is empty, so no number is used.
                                        // With A:[x], B:[y], C:[x] and starting number 1, A and C
                                        // get 1 and B gets 2.
                                        if (sameGroup.Count > 0)
                                        {
                                            using (List<BIMProElement_Revit>.Enumerator enumerator9 = sameGroup.GetEnumerator())
                                            {
                                                while (enumerator9.MoveNext())
                                                {
                                                    BIMProElement_Revit groupMember = enumerator9.Current;
                                                    // The first parameter with the target name is used;
                                                    // if the element has none, the parameter with the
                                                    // FpTagNumber GUID is used instead.
                                                    IList<Parameter> parameters = groupMember.Element.GetParameters(numberItemsDataModel.TargetParameter.Name);
                                                    if (parameters != null && parameters.Count != 0)
                                                    {
                                                        numberParameter = parameters[0];
                                                    }
                                                    else
                                                    {
                                                        numberParameter = groupMember.Element?.get_Parameter(FpTagNumber.GUID);
                                                    }
                                                    FabricationPart fabricationPart;
                                                    // Fabrication parts also get the number written to
                                                    // ItemNumber, whether or not a writable parameter
                                                    // was found.
                                                    if ((fabricationPart = (groupMember.Element as FabricationPart)) != null)
                                                    {
                                                        fabricationPart.ItemNumber = prefix + itemNumber.ToString(string.Format("D{0}", length));
                                                    }
                                                    // Read-only parameters and elements without either
                                                    // parameter are skipped without error, but they
                                                    // still count as numbered and the counter still
                                                    // moves on.
                                                    if (numberParameter != null && !numberParameter.IsReadOnly)
                                                    {
                                                        numberParameter.Set(prefix + itemNumber.ToString(string.Format("D{0}", length)));
                                                    }
                                                    _numbered.Add(groupMember);
                                                }
                                            }
                                            itemNumber++;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Without grouping, every element gets its own consecutive number,
                                // in the order of itemsToNumber, which is either pick order or
                                // dialog order.
                                foreach (BIMProElement_Revit bimproElement_Revit in itemsToNumber)
                                {
                                    IList<Parameter> parameters = bimproElement_Revit.Element.GetParameters(numberItemsDataModel.TargetParameter.Name);
                                    if (parameters == null || parameters.Count == 0)
                                    {
                                        parameter = bimproElement_Revit.Element?.get_Parameter(FpTagNumber.GUID);
                                        numberParameter = parameter;
                                    }
                                    else
                                    {
                                        numberParameter = parameters[0];
                                    }
                                    FabricationPart fabricationPart;
                                    if ((fabricationPart = (bimproElement_Revit.Element as FabricationPart)) != null)
                                    {
                                        fabricationPart.ItemNumber = prefix + itemNumber.ToString(string.Format("D{0}", length));
                                    }
                                    if (numberParameter != null && !numberParameter.IsReadOnly)
                                    {
                                        numberParameter.Set(prefix + itemNumber.ToString(string.Format("D{0}", length)));
                                    }
                                    itemNumber++;
                                }
                            }
                            transaction.Commit();
                        }
                        catch (Exception ex)
                        {
                            transaction.RollBack();
                            progressForm.Close();
                            Log.Instance.Error(ex);
                        }
                    }
                    // Tagging needs all three data-model flags set. It always runs on dialogItems,
                    // so picks made in selection-order mode do not limit which elements are
                    // tagged.
                    if (numberItemsDataModel.NumberOfSelectedItems_Bool && numberItemsDataModel.AnnotateTagsFlag && numberItemsDataModel.AnnotateTags_Bool)
                    {
                        string targetAnnotationTag = numberItemsDataModel.TargetAnnotationTag;
                        // A named tag choice takes priority over the default tag. Tagging uses
                        // dialogItems, the dialog's items, rather than the pick-order list.
                        if (!numberItemsDataModel.DefaultTag && targetAnnotationTag != null)
                        {
                            progressForm.SetMessage("Setting tags");
                            progressForm.Increment();
                            this.SetAnnotationTag(dialogItems, numberItemsDataModel.TargetAnnotationTag);
                            // Returning here means the default-tag branch below never runs in the
                            // same call.
                            return;
                        }
                        // When DefaultTag is false and no tag family name is set, no tags are
                        // placed.
                        if (numberItemsDataModel.DefaultTag)
                        {
                            progressForm.SetMessage("Setting tags");
                            progressForm.Increment();
                            this.SetDefaultTag(dialogItems);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Backing field for ElementPool, null until its first read.
        /// </summary>
        private BIMProElementPool _elementPool;
    }
}
