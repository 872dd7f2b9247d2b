/*
 * Keeps field-point family instances positioned on the elements they belong to whenever a document
 * change is processed. performUpdate collects the modified elements of supported parent categories
 * and gathers field-point instances from two categories. It reads each new field point's owner-id
 * parameter into a parent-to-point map and folds that map into persistent parent groups. It then
 * deletes field points whose owner was deleted and moves layout, hanger and control points to a
 * coordinate taken from their parent: a numbered dimensionable reference, a connector with a
 * matching id, or the crossing of grid lines at a level's elevation. The maps and lists in fields
 * are not cleared between performUpdate calls on one instance, so groups built earlier are reused.
 */
using Autodesk.Revit.DB;
using ObroLix.FieldPoints;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using BradeLia.Data;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using Dimensions_Revit;
using BradeLia.Logging;

namespace ObroLix.HELPERS.Updaters
{
    /// <summary>
    /// Instances are built only through Create, which takes the added, deleted and modified id
    /// collections of one change and stores them for isUpdateNeeded and performUpdate.
    /// </summary>
    class FieldPoint_UpdaterAction : IBIMProUpdaterCommand
    {
        #region Static Members
        /// <summary>
        /// Owners of control field points; a control point is placed where grid lines cross, at the
        /// elevation of a level listed in its owner ids.
        /// </summary>
        private static HashSet<BuiltInCategory> _supportedControlParentCategories = new HashSet<BuiltInCategory>
        {
            BuiltInCategory.OST_Levels,
            BuiltInCategory.OST_Grids,
        };

        /// <summary>
        /// Owners of layout field points; the point id selects one of the parent's dimensionable
        /// references by its 1-based position.
        /// </summary>
        private static HashSet<BuiltInCategory> _supportedLayoutParentCategories = new HashSet<BuiltInCategory>
        {          
            BuiltInCategory.OST_FabricationDuctwork,
            BuiltInCategory.OST_FabricationPipework,
            BuiltInCategory.OST_PipeCurves,
            BuiltInCategory.OST_PipeAccessory,
            BuiltInCategory.OST_PipeFitting,
            BuiltInCategory.OST_DuctCurves,
            BuiltInCategory.OST_DuctAccessory,
            BuiltInCategory.OST_DuctFitting,
            BuiltInCategory.OST_Conduit,
            BuiltInCategory.OST_ConduitFitting,
            BuiltInCategory.OST_CableTray,
            BuiltInCategory.OST_CableTrayFitting,
        };

        /// <summary>
        /// Owners of hanger field points; the point id selects a connector by its connector id.
        /// </summary>
        private static HashSet<BuiltInCategory> _supportedHangerParentCategories = new HashSet<BuiltInCategory>
        {
            BuiltInCategory.OST_FabricationHangers,
        };

        /// <summary>
        /// Union of the three sets, used by isValidParent and by GetFilter; the three sets share no
        /// category, so each parent is handled by at most one of the three update passes.
        /// </summary>
        private static HashSet<BuiltInCategory> _supportedParentCategories = new HashSet<BuiltInCategory>(_supportedControlParentCategories.Concat(_supportedHangerParentCategories).Concat(_supportedLayoutParentCategories).Distinct());
        #endregion

        public override string Name => "FieldPoint Updater";

        /// <summary>
        /// Modified elements of supported categories for the current update only; reassigned at the
        /// start of every performUpdate.
        /// </summary>
        private List<Element> _modifiedFieldPointParents = new List<Element>();
        /// <summary>
        /// Parent id value to its group of field points; in this class entries are only ever added,
        /// so a group created in an earlier update is extended rather than rebuilt.
        /// </summary>
        private Dictionary<int, FieldPointParentGroup> _fieldPointParentMaps = new Dictionary<int, FieldPointParentGroup>();
        /// <summary>
        /// Field point id value to instance; an id is added only the first time it is seen, which
        /// is also what marks a point as new in getParentIdFieldPointIdMappings.
        /// </summary>
        private Dictionary<int, FamilyInstance> _fieldPointMaps = new Dictionary<int, FamilyInstance>();
        /// <summary>
        /// Collected field points; each performUpdate appends every matching instance in the
        /// document, and nothing here removes entries.
        /// </summary>
        private List<FamilyInstance> _modelFieldPoints = new List<FamilyInstance>();

        private FieldPoint_UpdaterAction(ICollection<ElementId> addedIds, ICollection<ElementId> deletedIds, ICollection<ElementId> modifiedIds)
        {
            this.AddedIds = addedIds;
            this.DeletedIds = deletedIds;
            this.ModifiedIds = modifiedIds;
        }

        /// <summary>
        /// Logs and returns null when construction throws, so callers must check the result for
        /// null before using it.
        /// </summary>
        public static FieldPoint_UpdaterAction Create(ICollection<ElementId> addedIds, ICollection<ElementId> deletedIds, ICollection<ElementId> modifiedIds)
        {
            FieldPoint_UpdaterAction action = null;

            try
            {
                action = new FieldPoint_UpdaterAction(addedIds, deletedIds, modifiedIds);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }

            return action;
        }

        public override bool isUpdateNeeded()
        {
            // Added ids alone never trigger an update: a newly placed field point with no modified
            // parent and no deletion yields false here.
            return (ModifiedIds.Any(p => isValidParent(Doc.GetElement(p)))       //Supported parent category was modified in some way.
                 || DeletedIds.Any());                                           //Something was deleted.
        }

        public override void performUpdate(Document doc)
        {
            // One pool is shared by the layout and hanger passes, which both wrap parents through
            // it.
            BIMProElementPool pool = new BIMProElementPool(doc);
            // Ids that no longer resolve give null, which isValidParent rejects, so the list holds
            // only live elements of supported categories.
            _modifiedFieldPointParents =                                          //Compile an assortment of all known parents in the document that we care about.
                ModifiedIds.Select(p => Doc.GetElement(p))                    
                           .Where(q => isValidParent(q)).ToList();

            // The category filter runs in the collector; the family-name test in isValidFieldPoint
            // then keeps only field-point families.
            List<FamilyInstance> _newModelFieldPoints =                          //Track family instances with the sought families and categories for processing.
                new FilteredElementCollector(Doc).OfClass(typeof(FamilyInstance))
                                                 .OfCategory(BuiltInCategory.OST_GenericModel)
                                                 .Cast<FamilyInstance>()                    
                                                 .Where(p => isValidFieldPoint(p)).ToList();

            List<FamilyInstance> _newD2RModelFieldPoints =                       //Newer field points use a different category, thus a seperate query must be used to distinguish the two sets.
                new FilteredElementCollector(Doc).OfClass(typeof(FamilyInstance))
                                                 .OfCategory(BuiltInCategory.OST_Site)
                                                 .Cast<FamilyInstance>()
                                                 .Where(p => isValidFieldPoint(p)).ToList();

            if (_newModelFieldPoints != null && _newModelFieldPoints.Any())      //Null and Any check on new model field points.
            {
                _modelFieldPoints.AddRange(_newModelFieldPoints);                //Add newly inserted/modified field point instances.
            }

            if (_newD2RModelFieldPoints != null && _newD2RModelFieldPoints.Any())//Null and Any check on new d2r field point instances.
            {
                _modelFieldPoints.AddRange(_newD2RModelFieldPoints);             //Add newly inserted/modified field point instances.
            }

            // Must run before associateNewFieldPointParents, because it fills _fieldPointMaps with
            // the new instances that the association step looks up by id.
            var currentParentIdFieldPointIdsMaps = getParentIdFieldPointIdMappings();

            // Parents are the supported-category elements visible in the active view plus every
            // level and grid in the model.
            List<Element> _fieldPointParents = getFieldPointParentElementIds();   //Returns valid parents that the update needs to add/remove/modify/respond to field point dependants.

            associateNewFieldPointParents(currentParentIdFieldPointIdsMaps,       //Sorts out the current map of known field point parent ids to their dependant instances.
                                          _fieldPointParents);

            // The three move passes that follow each filter _modifiedFieldPointParents by their
            // own category set, so their order does not change which points a parent moves.
            deleteFieldPoints();                                                  //Removes field point deletions and the model reference to them.
            updateLayoutFieldPoints(pool);                                        //Repositions Layout based field points to their parents.
            updateHangerFieldPoints(pool);                                        //Repositions Hanger  based field points to their parents.
            updateControlFieldPoints();                                           //Repositions Control based field points to their parents.
        }

        void deleteFieldPoints()                                                  //Removes field point deletions and the model reference to them.
        {
            if (DeletedIds.Count > 0)
            {
                // The key is the owner id parsed from the parameter's display value; a missing
                // parameter or a non-integer value such as a control point's "12,34" list falls
                // under key -1. Example: points 900 and 901 both owned by "345" give {345: [900,
                // 901]}.
                Dictionary<int, List<ElementId>> _deletedItemSets =                //Compile a map of owner ids to the ids of their field point instances.
                    _modelFieldPoints.GroupBy(x => int.TryParse(getFieldPointOwnerIdParam(x)?.GetParameterDisplayValue(), out int ownerId) ? ownerId : -1)
                                     .ToDictionary(x => x.Key, x => x.Select(y => y.Id).ToList());

                // Each deleted id is matched by its integer value against the owner keys, and a
                // match expands into every field-point id grouped under that owner.
                foreach (ElementId deletedId in DeletedIds.Where(x => _deletedItemSets.ContainsKey(x.GetValue_Integer()))//Only work with elements that we care about the deletion of.
                                                          .SelectMany(x => _deletedItemSets[x.GetValue_Integer()]))
                {
                    Doc.Delete(deletedId);                                         //Purge the dependants held by the deleted owners.
                }
            }
        }

        void updateHangerFieldPoints(BIMProElementPool elementPool)               //Updates hanger field points based on their parent modifications.
        {
            // Only modified parents that already have a group are considered; the group is looked
            // up by the parent's integer id.
            foreach (var fieldPointParentKey in _modifiedFieldPointParents.Where(x => _fieldPointParentMaps.ContainsKey(x.Id.GetValue_Integer())))
            {
                FieldPointParentGroup fieldPointParentGroup = _fieldPointParentMaps[fieldPointParentKey.Id.GetValue_Integer()];

                // Empty groups and groups whose owner is gone or invalidated are skipped without
                // touching any point.
                if (fieldPointParentGroup.FieldPoints.Count == 0 ||
                    fieldPointParentGroup.Owner == null ||
                    fieldPointParentGroup.Owner.IsValidObject == false)
                {
                    continue;
                }
                else
                {
                    // The cast fails for anything that is not a fabrication part, and the category
                    // test then limits the pass to fabrication hangers.
                    FabricationPart hanger = fieldPointParentGroup.Owner as FabricationPart;

                    if (hanger == null ||
                        hanger.Category == null ||
                        _supportedHangerParentCategories.Contains((BuiltInCategory)hanger.Category.Id.GetValue_Integer()) == false)
                    {
                        continue;
                    }
                    else
                    {
                        //BEGIN Update Hanger Field Points
                        updateHangerFieldPoints(hanger,
                                                fieldPointParentGroup.FieldPoints,
                                                elementPool);
                        //END Update Hanger Field Points
                    }
                }
            }
        }

        /// <summary>
        /// Moves each field point to the origin of the hanger connector whose Id equals the point's
        /// id value. The list is reordered by height, but the match is by Connector.Id, so the
        /// order never changes which connector is picked. Example: a point whose id parameter is
        /// "2" moves to the origin of the connector with Id 2; a point whose id is "7" stays put
        /// when no such connector exists.
        /// </summary>
        void updateHangerFieldPoints(FabricationPart hanger, IEnumerable<FamilyInstance> fieldPoints, BIMProElementPool elementPool)
        {
            BIMProElement_Revit hangerElement = BIMProElement_Revit.Create(hanger, elementPool);

            if (hangerElement == null)
            {
                return;
            }
            else
            {
                // A wrapper that does not report itself as a hanger leaves all its points unmoved.
                if (hangerElement.IsHanger)
                {
                    List<Connector> sortedConnectors =
                        Connectors.GetConnectorsSortedById(hangerElement.Element, true, false)
                                  .OrderBy(p => p.Origin.Z).ToList();

                    foreach (FamilyInstance _point in fieldPoints)
                    {
                        int _pointIdValue;
                        // A missing parameter or non-numeric text makes TryParse fail, and the
                        // point is skipped.
                        bool _waspointIdValue = int.TryParse(getFieldPointIdParam(_point)?.AsString(), out _pointIdValue);

                        if(_waspointIdValue)
                        {
                            Connector _connector = sortedConnectors.FirstOrDefault(p => p.Id == _pointIdValue);

                            if (_connector != null)
                            {
                                moveFieldPoint(_point, _connector.Origin);
                            }
                        }
                    }
                }
            }
        }

        void updateLayoutFieldPoints(BIMProElementPool elementPool)               //Updates layout field points based on their parent modifications.
        {
            // Keeps parents whose group owner is valid, categorised, in the layout set and has at
            // least one point, wraps them as dimensionable elements, and pairs each wrapper with
            // its group by the wrapped element's id.
            _modifiedFieldPointParents.Where(x => isInCategorySet(x, _supportedLayoutParentCategories, _fieldPointParentMaps))//Pair each dimensionable parent with its field point group.
                                     .GetDimensionableBIMProElements(elementPool, false, false)
                                     .Select(x => (x, _fieldPointParentMaps[x.Element.Id.GetValue_Integer()]))
                                     .ToList()
                                     .ForEach(x =>
                                     {
                                         updateLayoutFieldPoints(x.Item1, x.Item2.FieldPoints);
                                     });
        }

        /// <summary>
        /// Numbers the parent's references of this one reference type from 1 in enumeration order
        /// and moves each point to the Coord of the reference whose number equals its id. Example:
        /// with three such references, id "2" moves to the second one's Coord, while ids "0" or "4"
        /// match nothing and the point stays.
        /// </summary>
        void updateLayoutFieldPoints(BIMProElement_Revit _element, IEnumerable<FamilyInstance> fieldPoints)
        {
            Dictionary<int, DimensionableReference_4_4_2_2> _idReferences = new Dictionary<int, DimensionableReference_4_4_2_2>();
            int index = 1;

            foreach (DimensionableReference_4_4_2_2 dimStart in _element.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>())
                    _idReferences.Add(index++, dimStart);

            foreach (FamilyInstance _fieldPoint in fieldPoints)
            {
                string fieldPointIdString = getFieldPointIdParam(_fieldPoint)?.AsString();

                if (fieldPointIdString != null && int.TryParse(fieldPointIdString, out int fieldPointIdInt))
                {
                    if (_idReferences.ContainsKey(fieldPointIdInt))
                    {
                        DimensionableReference_4_4_2_2 dimensionableReference = _idReferences[fieldPointIdInt];
                        moveFieldPoint(_fieldPoint, dimensionableReference.Coord);
                    }
                }
            }
        }

        /// <summary>
        /// Control points are moved only when one of their level or grid owners appears among the
        /// modified parents.
        /// </summary>
        void updateControlFieldPoints()                                            //Updates control field points based on their child relationships.
        {
            foreach (var elementKey in _modifiedFieldPointParents.Where(x => _fieldPointParentMaps.ContainsKey(x.Id.GetValue_Integer())))
            {
                FieldPointParentGroup fieldPointParentGroup = _fieldPointParentMaps[elementKey.Id.GetValue_Integer()];

                if (fieldPointParentGroup.FieldPoints.Count == 0 ||
                    fieldPointParentGroup.Owner == null ||
                    fieldPointParentGroup.Owner.IsValidObject == false)
                {
                    continue;
                }
                else if (fieldPointParentGroup.Owner.Category != null &&
                         _supportedControlParentCategories.Contains((BuiltInCategory)fieldPointParentGroup.Owner.Category.Id.GetValue_Integer()))
                {

                    updateControlFieldPoints(fieldPointParentGroup.FieldPoints);
                }
            }
        }

        /// <summary>
        /// For each point the comma-separated owner ids are resolved to elements; a Level among
        /// them sets the height and the Grid elements supply lines. The point moves to the crossing
        /// of the first and last grid lines when exactly one crossing is found. Example: owners
        /// "Level, Grid A, Grid 1" with the grids crossing at X 10, Y 20 on a level at elevation 12
        /// move the point to (10, 20, 12).
        /// </summary>
        void updateControlFieldPoints(IEnumerable<FamilyInstance> fieldPoints)
        {
            foreach (FamilyInstance _fieldPoint in fieldPoints)
            {
                // Despite its name the list receives every resolved owner, levels included; the
                // Level and Grid type tests below sort them out.
                List<Element> grids = new List<Element>();
                string ownerIds = getFieldPointOwnerIdParam(_fieldPoint)?.AsString();

                if (string.IsNullOrWhiteSpace(ownerIds) == false)              //Unset/Empty owner ids add no elements; an invalid owner id returns w/o any action.
                {
                    // Pieces that are not integers are ignored, so stray text between commas does
                    // not stop the rest from resolving.
                    foreach (string _string in  ownerIds.Split(','))
                    {
                        if (int.TryParse(_string, out int result))
                        {
                            ElementId _eleid = ElementIdUtils.New(result);

                            if (_eleid != ElementId.InvalidElementId)
                                grids.Add(Doc.GetElement(_eleid));
                            else
                                return;
                        }
                    }
                }

                // When several levels are listed, only the first one found sets the elevation.
                Level level = grids.FirstOrDefault(p => p is Level) as Level;           //Retrieve the single level instance in the input identifiers.
                if (level == null)
                    continue;

                List<Line> lines = new List<Line>();                                    //Compile multiple curves lines used for determining the control point's position.

                foreach (Element grid in grids)                                     
                {
                    if (grid is Grid _g)
                    {
                        // Only the two endpoints are used, so a curved grid is replaced by the
                        // straight segment between its ends.
                        XYZ g1 = _g.Curve.GetEndPoint(0);
                        XYZ g2 = _g.Curve.GetEndPoint(1);

                        // Both ends are set to the level's elevation so every line lies in one
                        // horizontal plane and any crossing is at that height.
                        Autodesk.Revit.DB.Line _line = Autodesk.Revit.DB.Line.CreateBound(
                            new XYZ(g1.X, g1.Y, level.Elevation),
                            new XYZ(g2.X, g2.Y, level.Elevation));
                        lines.Add(_line);
                    }
                }

                if (lines.Count == 0)
                    continue;

                // The lines are bounded, so grids must cross within their drawn extents; parallel
                // or non-reaching grids give no single Overlap result and the point stays. Grids
                // between the first and the last in the list play no part.
                if (lines.FirstOrDefault().Intersect(lines.LastOrDefault(), 
                    out IntersectionResultArray resultArray) == SetComparisonResult.Overlap && resultArray != null &&
                    resultArray.Size == 1)                                  //Intersect the first and last lines. Ensure only one result is in the array.
                {
                    XYZ _point = resultArray[0].XYZPoint;
                    moveFieldPoint(_fieldPoint, _point);
                }
            }
        }

        /// <summary>
        /// Moves the instance by the difference between the target and its current location point.
        /// Instances without a location point are ignored, and a move within IsAlmostEqualTo's
        /// tolerance is skipped so the element is not modified needlessly. Example: current (1, 2,
        /// 0), target (4, 2, 0) gives a translation of (3, 0, 0).
        /// </summary>
        void moveFieldPoint(FamilyInstance fieldPoint, XYZ newCoord)
        {
            Autodesk.Revit.DB.LocationPoint fieldPointLocation = fieldPoint.Location as Autodesk.Revit.DB.LocationPoint;

            if (fieldPointLocation == null)
                return;

            XYZ currentFPcoord =
                fieldPointLocation.Point;

            XYZ translation =
                newCoord.Subtract(currentFPcoord);

            if (translation.IsAlmostEqualTo(XYZ.Zero) == false)
            {
                fieldPoint.Location.Move(translation);
            }
        }

        List<Element> getFieldPointParentElementIds()                            //Gets any and all elements in the document that can hold dependant FamilyInstances.      
        { 
            List<Element> _fieldPointParents = Doc.ActiveView != null ?           //Null view results in an empty parent list.
                new FilteredElementCollector(Doc, Doc.ActiveView.Id).WherePasses(GetFilter()).ToList() //Get all elements visible in the active view. 
                : new List<Element>();

            // Levels and grids are collected model-wide rather than per view, so control points
            // still resolve when their grids are hidden in the active view.
            LogicalOrFilter gradeLineFilter = new LogicalOrFilter(new List<ElementFilter>//Query all grid lines and levels for use in updating of control field point locations.
            {
                new ElementClassFilter(typeof(Level)),
                new ElementClassFilter(typeof(Grid))
            });

            List<Element> modelWideParents =
                new FilteredElementCollector(Doc).WherePasses(gradeLineFilter).ToList();

            // The set ensures a level or grid already found in the active view is not added a
            // second time.
            HashSet<ElementId> parentIds = new HashSet<ElementId>(_fieldPointParents.Select(p=>p.Id).Distinct());
            foreach (var modelWideParent in modelWideParents)
            {
                if (parentIds.Contains(modelWideParent.Id) == false)
                {
                    parentIds.Add(modelWideParent.Id);
                    _fieldPointParents.Add(modelWideParent);
                }
            }

            return _fieldPointParents;
        }

        /// <summary>
        /// For each parent, looks up the instances of the point ids mapped to it and either appends
        /// them to its existing group or creates a new group. The map holds only points first seen
        /// in this call, so an existing group receives only newly found points. A new parent with
        /// no points still gets an empty group, which the update passes then skip.
        /// </summary>
        void associateNewFieldPointParents                                       //Updates the mapping of field point parents created in this processing call and their dependants.
            (Dictionary<int, List<int>> _currentParentIdFieldPointIdsMaps,
             List<Element> _fieldPointParents)
        {
            foreach(Element parent in _fieldPointParents)
            {
                // Existing group: only the newly discovered dependants are appended to it.
                if(_fieldPointParentMaps.ContainsKey(parent.Id.GetValue_Integer()))//Field Point Parent has previously been computed.
                {
                    FieldPointParentGroup parentHead = _fieldPointParentMaps[parent.Id.GetValue_Integer()];
                    List<FamilyInstance> dependants = new List<FamilyInstance>();

                    if (_currentParentIdFieldPointIdsMaps.ContainsKey(parent.Id.GetValue_Integer()))
                    {
                        foreach (int _dependantId in _currentParentIdFieldPointIdsMaps[parent.Id.GetValue_Integer()])
                        {
                            if (_fieldPointMaps.ContainsKey(_dependantId))
                            {
                                FamilyInstance _fi = _fieldPointMaps[_dependantId];

                                if (_fi != null)
                                {
                                    dependants.Add(_fi);
                                }
                            }
                        }
                    }

                    parentHead.AddFieldPoints(dependants);
                }
                else                                                              //New Field Point Parent has not previously been computed.
                {
                    List<FamilyInstance> dependants = new List<FamilyInstance>();

                    if (_currentParentIdFieldPointIdsMaps.ContainsKey(parent.Id.GetValue_Integer()))
                    {
                        foreach (int _dependantId in _currentParentIdFieldPointIdsMaps[parent.Id.GetValue_Integer()])
                        {
                            if (_fieldPointMaps.ContainsKey(_dependantId))
                            {
                                FamilyInstance _fi = _fieldPointMaps[_dependantId];

                                if (_fi != null)
                                {
                                    dependants.Add(_fi);
                                }
                            }
                        }
                    }

                    FieldPointParentGroup newHead = new FieldPointParentGroup(parent, dependants);
                    _fieldPointParentMaps.Add(parent.Id.GetValue_Integer(), newHead);
                }
            }
        }

        /// <summary>
        /// Only instances not yet in _fieldPointMaps are mapped. A single integer owner gives one
        /// key, and a comma list gives one key per valid id, each pointing at the same point.
        /// Example: point 900 owned by "55" and point 901 owned by "7,8,9" give {55: [900], 7:
        /// [901], 8: [901], 9: [901]}.
        /// </summary>
        Dictionary<int, List<int>> getParentIdFieldPointIdMappings()            //Returns a map of the field point's parent to the list of field point instances that reference it.
        {
            Dictionary<int, List<int>> _currentParentIdFieldPointIdsMaps = new Dictionary<int, List<int>>();//Parent Id to the field point ids that reference it.

            foreach (FamilyInstance item in _modelFieldPoints)
            {
                // The instance is recorded even when its owner cannot be read, so it will not be
                // processed as new again.
                if (!_fieldPointMaps.ContainsKey(item.Id.GetValue_Integer()))          //New field points are added.
                {
                    _fieldPointMaps.Add(item.Id.GetValue_Integer(), item);

                    Parameter ownerIdParam = getFieldPointOwnerIdParam(item);      //Owner can be empty or not set at all.

                    // A read-only owner parameter leaves the point unmapped to any parent,
                    // although it stays in _fieldPointMaps.
                    if (ownerIdParam != null && ownerIdParam.IsReadOnly == false)
                    {
                        string ownerIdString = ownerIdParam.AsString();

                        if (int.TryParse(ownerIdString, out int ownerIdInt))
                        {
                            if (_currentParentIdFieldPointIdsMaps.ContainsKey(ownerIdInt)) //Dictionary structure used to build mapping of parent : field point id values.
                            {
                                _currentParentIdFieldPointIdsMaps[ownerIdInt].Add(item.Id.GetValue_Integer());
                            }
                            else
                            {
                                _currentParentIdFieldPointIdsMaps.Add(ownerIdInt, new List<int> { item.Id.GetValue_Integer() });//First field point found for this owner id, thus a list is made to hold said dependant's value.
                            }
                        }
                        else //ownerIdString was not an int
                        {
                            if (!string.IsNullOrWhiteSpace(ownerIdString))//Attempt to parse out the multiple gridline/ids that would comprise a control field point's components.
                            {
                                foreach (string ownerId in ownerIdString.Split(','))
                                {
                                    // Pieces that are not integers or that give InvalidElementId
                                    // are skipped, and the remaining ids still map the point.
                                    if (int.TryParse(ownerId, out int ownerId_Element) && 
                                        ElementIdUtils.New(ownerId_Element) != ElementId.InvalidElementId)
                                    {
                                        if (_currentParentIdFieldPointIdsMaps.ContainsKey(ownerId_Element))
                                        {
                                            _currentParentIdFieldPointIdsMaps[ownerId_Element].Add(item.Id.GetValue_Integer());
                                        }
                                        else
                                        {
                                            _currentParentIdFieldPointIdsMaps.Add(ownerId_Element, new List<int> { item.Id.GetValue_Integer() });
                                        }
                                    }
                                }
                            }
                        }
                    }
                }                
            }

            return _currentParentIdFieldPointIdsMaps;
        }

        /// <summary>
        /// One category filter per supported parent category, combined with OR; applied to the
        /// active-view collector.
        /// </summary>
        private static ElementFilter GetFilter()                                 //Creates an element category filtering from the created hashsets.
        {
            List<ElementFilter> _filters = new List<ElementFilter>();

            foreach (BuiltInCategory _category in _supportedParentCategories)
            {
                ElementFilter _filter = new ElementCategoryFilter(_category);
                _filters.Add(_filter);
            }

            return new LogicalOrFilter(_filters);
        }

        /// <summary>
        /// Rejects null, invalidated and uncategorised elements and any category outside the union
        /// set.
        /// </summary>
        private bool isValidParent(Element element)
        {            
            if (element == null || 
                element.IsValidObject == false ||
                element.Category == null || 
                _supportedParentCategories.Contains((BuiltInCategory)element.Category.Id.GetValue_Integer()) == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Accepts either generation of field point; each test checks both category and family
        /// name.
        /// </summary>
        private bool isValidFieldPoint(FamilyInstance familyInstance)
        {
            return (isOldFieldPointValid(familyInstance)
                 || isNewFieldPointValid(familyInstance));
        }

        /// <summary>
        /// Older generation: generic model category and an exact, case-sensitive family-name match.
        /// </summary>
        private bool isOldFieldPointValid(FamilyInstance fieldPointInstance)
        {
            return (fieldPointInstance != null &&
                    fieldPointInstance.Symbol != null &&
                    fieldPointInstance.Category != null &&
                    fieldPointInstance.Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_GenericModel &&
                    fieldPointInstance.Symbol.FamilyName == "RalriNo_FieldPoint");
        }

        /// <summary>
        /// Newer generation: site category and one of two exact family names.
        /// </summary>
        private bool isNewFieldPointValid(FamilyInstance fieldPointInstance)
        {
            return (fieldPointInstance != null &&
                    fieldPointInstance.Symbol != null &&
                    fieldPointInstance.Category != null &&
                    fieldPointInstance.Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_Site &&
                    (fieldPointInstance.Symbol.FamilyName == "m_FieldPoint" || 
                     fieldPointInstance.Symbol.FamilyName == "m_BrateRio_Robotics_Point"));
        }

        /// <summary>
        /// The newer parameter definition is used only when the instance passes the
        /// newer-generation test; every other instance, including one that fits neither generation,
        /// reads the older definition.
        /// </summary>
        private Parameter getFieldPointOwnerIdParam(FamilyInstance fieldPointInstance)//Use of deprecated is intentional because both legacy RalriNo Field Point and new BIMPro Field Points are supported.
        {
            if (isNewFieldPointValid(fieldPointInstance))
            {
                return ParameterExtensions.GetPotentiallyDepricatedFamilyParameter(KeyDefs.BIMPro.m_owner_id_new, fieldPointInstance);
            }
            else
            {
                return ParameterExtensions.GetPotentiallyDepricatedFamilyParameter(KeyDefs.BIMPro.FpOwnerId, fieldPointInstance);
            }
        }

        /// <summary>
        /// Chooses the point-id parameter by generation in the same way, looked up by the shared
        /// parameter's GUID.
        /// </summary>
        private Parameter getFieldPointIdParam(FamilyInstance fieldPointInstance)
        {
            if (isNewFieldPointValid(fieldPointInstance))
            {
                return fieldPointInstance.get_Parameter(KeyDefs.BIMPro.m_point_id_new.GUID);
            }
            else
            {
                return fieldPointInstance.get_Parameter(KeyDefs.BIMPro.FpPointId.GUID);
            }
        }

        /// <summary>
        /// Returns true only when the element has a group whose owner is valid, categorised, in the
        /// given category set and holding at least one field point. The category is read from the
        /// group's stored owner, not from the element passed in.
        /// </summary>
        private static bool isInCategorySet(Element elem, HashSet<BuiltInCategory> categories, Dictionary<int, FieldPointParentGroup> fieldPointParentMaps)
        {
            if (fieldPointParentMaps.ContainsKey(elem.Id.GetValue_Integer()) &&
                fieldPointParentMaps[elem.Id.GetValue_Integer()].Owner != null &&
                fieldPointParentMaps[elem.Id.GetValue_Integer()].Owner.IsValidObject &&
                fieldPointParentMaps[elem.Id.GetValue_Integer()].Owner.Category != null)
            {
                Category fabl_wrapper = fieldPointParentMaps[elem.Id.GetValue_Integer()].Owner.Category;

                if (fabl_wrapper != null && categories.Contains( (BuiltInCategory)fabl_wrapper.Id.GetValue_Integer()))
                {
                    return fieldPointParentMaps[elem.Id.GetValue_Integer()].FieldPoints.Count > 0;
                }
            }

            return false;
        }
    }
}
