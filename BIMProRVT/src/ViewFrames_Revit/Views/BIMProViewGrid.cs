/*
 * Lays a row-and-column grid over a Revit view, centred on a point and set on a sketch plane
 * normal to the view direction, and maps model points to its cells. The AssignContents overloads
 * turn elements, dimensions, tags and text notes into sample points, project them onto that plane
 * and add each object to the cell under each point through the coordinate indexer. The indexer
 * measures distances from the bottom and left edge lines built in the constructors. Draw writes
 * the grid back into the view as model lines and text notes. GetNearestOpenCell, GetCellsAround
 * and GetBorderCells search the filled grid for free cells, and ResetContents swaps the tag head
 * placements held in cells. Only the two constructors that take a center set the sketch plane and
 * edge lines; grids built through the other two leave them null.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Dimensions_Revit;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Annotations;
using ObroLix.HELPERS.Extensions;
using BradeLia.Extensions;
using BradeLia.Logging;
using BradeLia.Revit;
using BradeLia.Revit.Extensions;
using static BradeLia.Revit.Traversal.Selections;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;
using ViewFrames;
using ViewFrames_Revit;

namespace ViewFrames_Revit.Views
{
    internal class BIMProViewGrid : BIMProGrid
    {
        /// <summary>
        /// Point the grid is centred on; it is also the sketch plane origin whenever no saved 3D
        /// eye position is available.
        /// </summary>
        internal XYZ Center { get; set; }
        /// <summary>
        /// Pairs the view with the sketch plane made in setSketchableView; every point is projected
        /// onto that plane, and Draw creates its model lines on it.
        /// </summary>
        internal SketchableView_Revit SketchableView { get; private set; }
        /// <summary>
        /// Grid origin on the sketch plane; every grid line, label and cell note in Draw is offset
        /// from this point.
        /// </summary>
        internal XYZ BottomLeftCoord { get; set; }
        /// <summary>
        /// Unbound line through the origin along the view's right direction; the indexer turns a
        /// point's distance from it into a row index.
        /// </summary>
        internal Line BottomLine { get; private set; }
        /// <summary>
        /// Unbound line through the origin along the view's up direction; a point's distance from
        /// it gives the column index.
        /// </summary>
        internal Line LeftLine { get; private set; }

        /// <summary>
        /// A 3D view anchors the plane at its saved eye position; any other view, or a 3D view
        /// whose saved orientation is null, falls back to Center, so Center must be assigned before
        /// this runs. With the view direction as normal, the plane lies parallel to the screen.
        /// SketchPlane.Create adds an element to the document, so a transaction must be open.
        /// </summary>
        private void setSketchableView(View view)
        {
            XYZ eyePosition = (view as View3D)?.GetSavedOrientation()?.EyePosition ?? Center;

            Plane _viewPlane = BradeLia.Revit.VectorMath.PlaneExtensions.CreateByNormalAndOrigin_Safe(view.ViewDirection, eyePosition);
            SketchPlane _viewSketchPlane = SketchPlane.Create(view.Document, _viewPlane);
            SketchableView = new SketchableView_Revit(view, _viewSketchPlane);
        }

        /// <summary>
        /// The base constructor receives the view outline's U and V bounds, the view scale and the
        /// counts, and supplies OverallHeight and OverallWidth read below. Center is set before
        /// setSketchableView because that method may read it. The origin is Center projected onto
        /// the plane, moved down half the overall height and left half the overall width; for
        /// example, a grid 20 high and 30 wide gets its origin 10 down and 15 left of the projected
        /// center.
        /// </summary>
        internal BIMProViewGrid(View view, XYZ center, int columns, int rows) : this(GridType.View, view, columns, rows)
        {
            Center = center;

            setSketchableView(view);

            //Get
            BottomLeftCoord = ViewUtils.ProjectOnto(SketchableView.Plane, Center)
                .Subtract(view.UpDirection.Multiply(0.5 * OverallHeight))
                .Subtract(view.RightDirection.Multiply(0.5 * OverallWidth));

            //Get
            BottomLine = Line.CreateUnbound(BottomLeftCoord, SketchableView.View.RightDirection);
            LeftLine = Line.CreateUnbound(BottomLeftCoord, SketchableView.View.UpDirection);
        }
        /// <summary>
        /// Sizes the grid from the view outline and scale with fixed counts, but sets no Center,
        /// sketch plane or edge lines, so the coordinate indexer and Draw cannot be used on a grid
        /// built only this way.
        /// </summary>
        public BIMProViewGrid(GridType gridType, View view, int columns, int rows) : base(gridType, view.Outline.Min.U, view.Outline.Max.U, view.Outline.Min.V, view.Outline.Max.V, view.Scale, columns, rows) { }
        /// <summary>
        /// Same as the count-based overload but with fixed cell sizes; it also leaves the sketch
        /// plane and edge lines unset.
        /// </summary>
        public BIMProViewGrid(GridType gridType, View view, double columnWidth, double rowHeight) : base(gridType, view.Outline.Min.U, view.Outline.Max.U, view.Outline.Min.V, view.Outline.Max.V, view.Scale, columnWidth, rowHeight)
        {
        }
        /// <summary>
        /// Rows and Columns are already filled by the base constructor by the time the offset below
        /// reads their lengths.
        /// </summary>
        internal BIMProViewGrid(View view, XYZ center, double columnWidth, double rowHeight) : this(GridType.View, view, columnWidth, rowHeight)
        {
            Center = center;

            setSketchableView(view);

            // This overload moves the origin half the grid down and left, like the count-based
            // constructor, so the grid is centred on Center. Example: 4 rows of height 2 gives an
            // offset of 0.5*2*4 = 4.
            BottomLeftCoord = ViewUtils.ProjectOnto(SketchableView.Plane, Center)
                    .Subtract(view.UpDirection.Multiply(0.5 * rowHeight * Rows.Length))
                    .Subtract(view.RightDirection.Multiply(0.5 * columnWidth * Columns.Length));

            BottomLine = Line.CreateUnbound(BottomLeftCoord, SketchableView.View.RightDirection);
            LeftLine = Line.CreateUnbound(BottomLeftCoord, SketchableView.View.UpDirection);
        }

        #region "Equals"

        /// <summary>
        /// Two grids are equal when their Id values are equal, whatever their cells hold; null or
        /// any object that is not a BIMProViewGrid compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as BIMProViewGrid;

            if (other == null)
                return false;

            return this.Id.Equals(other.Id);
        }
        /// <summary>
        /// Hashes the same Id that Equals compares, so equal grids always give equal hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Id.GetHashCode();
        }


        #endregion

        /// <summary>
        /// Each element contributes the points GetCoordsByGeometry returns for it; elements giving
        /// null or no points are skipped and fill no cell.
        /// </summary>
        internal void AssignContents(List<BIMProElement_Revit> elements)
        {
            var _elementCoordinates = new Dictionary<XYZ, BIMProElement_Revit>();

            foreach (var _element in elements)
            {
                var _coords = GeometryUtils_4_4_2_2.GetCoordsByGeometry(_element);

                if (_coords != null && _coords.Count != 0)
                {
                    foreach (var _coord in _coords)
                    {
                        // Projecting onto the sketch plane drops depth along the view direction,
                        // so only the on-screen position decides the cell.
                        var _coord2 = ViewUtils.ProjectOnto(SketchableView.Plane, _coord);
                        // Dictionary.Add throws ArgumentException when an equal key is already
                        // present, so two points that compare equal end the call before any cell
                        // has been filled.
                        _elementCoordinates.Add(_coord2, _element);
                    }
                }
            }

            // Cells are filled only after every point is collected; an element lands in each cell
            // that one of its points falls in, and points outside the grid are dropped by
            // assignContents.
            foreach (var _elementCoordinatePair in _elementCoordinates)
            {
                assignContents(this, _elementCoordinatePair.Key, _elementCoordinatePair.Value.Element);
            }
        }
        /// <summary>
        /// Builds a point list per dimension: first the two ends of the dimension line, then points
        /// found from its references. From these it forms the dimension line, two witness lines and
        /// two copies of the dimension line shifted by the text height. The points sampled from all
        /// five lines go into cells.
        /// </summary>
        internal void AssignContents(List<DimensionDefinition_4_4_2_2> dimensionDefintions)
        {
            // A null or empty list returns at once, which also keeps FirstOrDefault from yielding
            // a null document below.
            if (dimensionDefintions == null || dimensionDefintions.Count == 0)
                return;

            // The first definition's document is used to resolve the references of every
            // definition in the list.
            var _doc = dimensionDefintions.FirstOrDefault()?.Dimension.Document;

            var _dimensionCoordinates = new Dictionary<XYZ, Dimension>();

            foreach (var _dimensionDefinition in dimensionDefintions)
            {
                var _coords = new List<XYZ>();

                //The dimension Location is made up of a Start, End, and Origin 
                //Location
                if (_dimensionDefinition.Dimension.Curve.IsBound)
                {
                    _coords.Add(_dimensionDefinition.Dimension.Curve.GetEndPoint(0));
                    _coords.Add(_dimensionDefinition.Dimension.Curve.GetEndPoint(1));
                }
                else if (_dimensionDefinition.Dimension.Curve is Line _line)
                {
                    // An unbound dimension line gets ends at Length divided by the view scale on
                    // each side of its origin; for example, Length 12 at scale 48 places the ends
                    // 0.25 either side, 0.5 apart. A curve that is neither bound nor a line skips
                    // the whole definition.
                    var _moveVector = _line.Direction.Multiply(_dimensionDefinition.Length / _dimensionDefinition.SketchableView.View.Scale);

                    _coords.Add(_line.Origin.Add(_moveVector));
                    _coords.Add(_line.Origin.Add(_moveVector.Negate()));
                }
                else continue;

                //The references can have a non-geometry component, with a shorter stable representation
                foreach (var _reference in _dimensionDefinition.Dimension.References)
                {
                    // Each reference is resolved to its element and its stable string; candidate
                    // geometry references are converted to long references on the same element and
                    // compared against that string.
                    var _referenceElement = _doc.GetElement(_reference);
                    var _referenceLongString = _reference.ConvertToStableRepresentation(_doc);

                    if (_referenceElement is FabricationPart _fabPart)
                    {
                        var _geometry = GeometryUtils_4_4_2_2.GetGeometryObjects(_fabPart);

                        // A reference with no geometry type is matched to the first Point whose
                        // converted string equals it exactly; with no match, no point is added.
                        if (_reference.ElementReferenceType == ElementReferenceType.REFERENCE_TYPE_NONE)
                        {
                            Point _point = null;

                            foreach (var _p in _geometry.OfType<Point>())
                            {
                                if (_p.Reference != null && _p.Reference.ConvertToLongReference(_referenceElement).ConvertToStableRepresentation(_doc).Equals(_referenceLongString))
                                {
                                    _point = _p;
                                    break;
                                }
                            }

                            if (_point != null)
                            {
                                _coords.Add(_point.Coord);
                            }
                        }
                        else if (_reference.ElementReferenceType == ElementReferenceType.REFERENCE_TYPE_LINEAR)
                        {
                            Line _line = null;

                            // Linear references match by containment, not equality: the first Line
                            // whose converted string appears inside the reference string is taken.
                            foreach (var _l in _geometry.OfType<Line>())
                            {
                                if (_l.Reference != null)
                                {
                                    var _refString = _l.Reference.ConvertToLongReference(_referenceElement).ConvertToStableRepresentation(_doc);

                                    if (_referenceLongString.Contains(_refString))
                                    {
                                        _line = _l;
                                        break;
                                    }
                                }
                            }

                            if (_line != null)
                            {
                                // The reference string's final character picks the point: "0"
                                // takes the line's start, "1" its end, anything else the line's
                                // origin.
                                if (_referenceLongString.EndsWith("0"))
                                    _coords.Add(_line.GetEndPoint(0));
                                else if (_referenceLongString.EndsWith("1"))
                                    _coords.Add(_line.GetEndPoint(1));
                                else
                                    _coords.Add(_line.Origin);
                            }
                        }
                        else if (_reference.ElementReferenceType == ElementReferenceType.REFERENCE_TYPE_SURFACE)
                        {
                            PlanarFace _planarFace = null;

                            // Takes the first planar face, across all solids, whose converted
                            // string equals the reference string; the check after the inner loop
                            // leaves the outer loop as soon as it is found.
                            foreach (var _s in _geometry.OfType<Solid>())
                            {
                                foreach (Face _f in _s.Faces)
                                {
                                    if (_f is PlanarFace && _f.Reference.ConvertToLongReference(_referenceElement).ConvertToStableRepresentation(_doc).Equals(_referenceLongString))
                                    {
                                        _planarFace = (PlanarFace)_f;
                                        break;
                                    }
                                }

                                if (_planarFace != null)
                                    break;
                            }

                            if (_planarFace != null)
                            {
                                // A matched face contributes its origin.
                                _coords.Add(_planarFace.Origin);
                            }
                        }
                    }
                    else if (_referenceElement is FamilyInstance _fi)
                    {
                        // The family name decides the point: one named family gives the start of
                        // its reference point line, the other gives the definition's left and
                        // right reference coordinates. Other family instances and element types
                        // add nothing.
                        if (_fi.Symbol.FamilyName == "FabPro_ReferencePoint")
                        {
                            var _referencePointLocation = GeometryUtils_4_4_2_2.GetReferencePointLine(_fi);

                            _coords.Add(_referencePointLocation.GetEndPoint(0));
                        }
                        else if (_fi.Symbol.FamilyName == "FabPro_Box")
                        {
                            _coords.Add(_dimensionDefinition.LeftReference.Coord);
                            _coords.Add(_dimensionDefinition.RightReference.Coord);
                        }
                    }
                }

                Line _dimLine = null;

                // The code reads up to _coords[3]. A dimension whose references gave fewer than
                // four points gets stub witness lines in place of the missing ones. Ends closer
                // together than ShortCurveTolerance skip the dimension, because Line.CreateBound
                // rejects such short lines.
                if (_coords[0].DistanceTo(_coords[1]) > _doc.Application.ShortCurveTolerance)
                {

                    // Reached only when the two ends are farther apart than the tolerance, so
                    // CreateBound accepts this line.
                    _dimLine = Line.CreateBound(_coords[0], _coords[1]);

                    Line _coordLine0 = null;

                    if (_coords.Count > 2 && _coords[0].DistanceTo(_coords[2]) > _doc.Application.ShortCurveTolerance)
                    {
                        _coordLine0 = Line.CreateBound(_coords[0], _coords[2]);
                    }
                    else
                    {
                        // Crossing the dimension direction with the view direction gives a
                        // direction perpendicular to the dimension line within the view plane; the
                        // stub is 2 × ShortCurveTolerance long, twice the length the check above
                        // requires.
                        var _crossing = _dimLine.Direction.CrossProduct(_dimensionDefinition.SketchableView.View.ViewDirection);
                        var _newPoint = _coords[0] + _doc.Application.ShortCurveTolerance * 2 * _crossing;

                        _coordLine0 = Line.CreateBound(_coords[0], _newPoint);
                    }

                    Line _coordLine1 = null;

                    if (_coords.Count > 3 && _coords[1].DistanceTo(_coords[3]) > _doc.Application.ShortCurveTolerance)
                    {
                        _coordLine1 = Line.CreateBound(_coords[1], _coords[3]);
                    }
                    else
                    {
                        var _crossing = _dimLine.Direction.CrossProduct(_dimensionDefinition.SketchableView.View.ViewDirection);
                        var _newPoint = _coords[1] + _doc.Application.ShortCurveTolerance * 2 * _crossing;

                        _coordLine1 = Line.CreateBound(_coords[1], _newPoint);
                    }

                    var _lines = new List<Line>() { _dimLine, _coordLine0, _coordLine1 };

                    _dimLine.Evaluate(0.5, true);

                    // The first witness line's direction, toward the first reference point or
                    // along the stub, is the side the text offset is applied on.
                    Line _lineToMove = _coordLine0;

                    //Dimension text can be larger than the dimension line so we move it slightly

                    var _moveVectorLength = 0.0;

                    // The type's text offset and text size, lengths on paper, are summed, then
                    // scaled by the view scale into a model offset. A missing parameter adds 0.
                    var _dimensionTypeTextOffset = _dimensionDefinition.Dimension.DimensionType.get_Parameter(BuiltInParameter.DIM_TEXT_BORDER_OFFSET);

                    if (_dimensionTypeTextOffset != null)
                    {
                        _moveVectorLength += _dimensionTypeTextOffset.AsDouble();
                    }

                    var _dimensionTypeTextSize = _dimensionDefinition.Dimension.DimensionType.get_Parameter(BuiltInParameter.TEXT_SIZE);

                    if (_dimensionTypeTextSize != null)
                    {
                        _moveVectorLength += _dimensionTypeTextSize.AsDouble();
                    }

                    // For example, an offset of 0.01 and a text size of 0.02 at scale 50 give a
                    // move of 1.5 model units.
                    _moveVectorLength *= SketchableView.View.Scale;

                    // Two copies of the dimension line, one shifted each way along that direction,
                    // so cells the text may cover on either side are reached.
                    var _tempLines = new List<Line>()
                    {
                        Line.CreateBound(_dimLine.GetEndPoint(0).Add(_lineToMove.Direction.Multiply(_moveVectorLength)),   _dimLine.GetEndPoint(1).Add(_lineToMove.Direction.Multiply(_moveVectorLength))),
                        Line.CreateBound(_dimLine.GetEndPoint(0).Subtract(_lineToMove.Direction.Multiply(_moveVectorLength)),  _dimLine.GetEndPoint(1).Subtract(_lineToMove.Direction.Multiply(_moveVectorLength)))
                    };

                    _lines.AddRange(_tempLines);

                    // Points sampled from the dimension line, both witness lines and both shifted
                    // copies.
                    var _pointsToAssign = GeometryUtils_4_4_2_2.GetCoordsFromGeometry(_lines);

                    foreach (var _p in _pointsToAssign)
                    {
                        var _projected = ViewUtils.ProjectOnto(SketchableView.Plane, _p);
                        // The same Add rule applies: an equal projected point, even one from an
                        // earlier dimension, throws.
                        _dimensionCoordinates.Add(_projected, _dimensionDefinition.Dimension);
                    }
                }
            }

            // Cells receive the Revit Dimension itself, not its definition.
            foreach (var _dimensionCoordinatePair in _dimensionCoordinates)
            {
                assignContents(this, _dimensionCoordinatePair.Key, _dimensionCoordinatePair.Value);
            }
        }
        /// <summary>
        /// Each tag contributes one point, its head position, so only the cell under the head is
        /// filled; the leader and the rest of the tag are not sampled.
        /// </summary>
        internal void AssignContents(List<IndependentTag> tags)
        {
            var _tagCoordinates = new Dictionary<XYZ, IndependentTag>();

            foreach (var _tag in tags)
            {
                //Create pairs out of tag heads coordinates
                var _coord0 = ViewUtils.ProjectOnto(SketchableView.Plane, _tag.TagHeadPosition);
                // Two tags whose projected heads compare equal make Add throw before any cell is
                // filled.
                _tagCoordinates.Add(_coord0, _tag);
            }

            foreach (var _tagCoordinatePair in _tagCoordinates)
            {
                assignContents(this, _tagCoordinatePair.Key, _tagCoordinatePair.Value);
            }
        }
        /// <summary>
        /// Builds each note's box from its Coord: Height down along UpDirection and Width along
        /// BaseDirection, both times the view scale. For example, Height 0.01 and Width 0.05 at
        /// scale 100 give a box 1 high and 5 wide.
        /// </summary>
        internal void AssignContents(List<TextNote> textNotes)
        {
            var _textNoteCoordinates = new Dictionary<XYZ, TextNote>();

            foreach (var _textNote in textNotes)
            {
                var _coord0 = _textNote.Coord;
                // Corner below Coord by the scaled height.
                var _coord1 = _textNote.Coord.Subtract(_textNote.UpDirection.Multiply(_textNote.Height * SketchableView.View.Scale));
                var _coord2 = _textNote.Coord.Add(_textNote.BaseDirection.Multiply(_textNote.Width * SketchableView.View.Scale));
                var _coord3 = _textNote.Coord.Subtract(_textNote.UpDirection.Multiply(_textNote.Height * SketchableView.View.Scale)).Add(_textNote.BaseDirection.Multiply(_textNote.Width * SketchableView.View.Scale));

                var _lines = new List<Line>();

                // Four edges plus both diagonals, so points across the box interior are sampled
                // along with its outline.
                _lines.Add(Line.CreateBound(_coord1, _coord3));
                _lines.Add(Line.CreateBound(_coord3, _coord2));
                _lines.Add(Line.CreateBound(_coord2, _coord0));
                _lines.Add(Line.CreateBound(_coord0, _coord1));
                _lines.Add(Line.CreateBound(_coord2, _coord1));
                _lines.Add(Line.CreateBound(_coord0, _coord3));

                var _coords = GeometryUtils_4_4_2_2.GetCoordsFromGeometry(_lines);

                foreach (var _p in _coords)
                {
                    var _use = ViewUtils.ProjectOnto(SketchableView.Plane, _p);
                    // Add throws on an equal projected point, including one shared with an earlier
                    // note.
                    _textNoteCoordinates.Add(_use, _textNote);
                }
            }

            foreach (var _textNoteCoordinatePair in _textNoteCoordinates)
            {
                assignContents(this, _textNoteCoordinatePair.Key, _textNoteCoordinatePair.Value);
            }
        }

        /// <summary>
        /// Finds the cell through the coordinate indexer and adds the contents there; a null cell
        /// means the point lies outside the grid, and the contents are dropped without error.
        /// </summary>
        private static void assignContents(BIMProViewGrid grid, XYZ coordinate, Element contents)
        {
            var _cell = grid[coordinate];

            //Contents will be null if it is outside the bounds
            if (_cell != null)
                _cell.Contents.AddContents(contents);
        }

        /// <summary>
        /// Border cells are worked out before the view type check, and only section, 3D and plan
        /// views get drawn; any other view returns an empty list and the document is not changed.
        /// Setting the view's sketch plane and creating curves and notes change the document, so a
        /// transaction must be open. The list returned holds only the model lines; with textOnly
        /// set it is empty while row, column and cell notes are still created.
        /// </summary>
        internal List<CurveElement> Draw(bool textOnly)
        {
            // Every cell across all columns that holds at least one item.
            var _importantCells = Columns.SelectMany(x => x.Cells.Select(y => y as BIMProViewCell)).Where(x => x.Contents.Count > 0).ToList();
            // With minimumCount 0 and both flags false this is one pass: every empty cell touching
            // an occupied one, diagonals included; these are marked "BB" below.
            var _import2 = GetBorderCells(_importantCells, 0, false, false);

            var _lines = new List<ModelLine>();

            if ((!(SketchableView.View is ViewSection)) && !(SketchableView.View is View3D) && !(SketchableView.View is ViewPlan))
                return new List<CurveElement>();

            var _doc = SketchableView.View.Document;

            //Assign the SketchPlane to the View
            SketchableView.View.SketchPlane = SketchableView.SketchPlane;

            //Create Model Lines

            var _textNoteTypechordTypes = new FilteredElementCollector(_doc).OfClass(typeof(TextNoteType));
            // The first TextNoteType the collector finds is used for every note.
            var _textNoteType = _textNoteTypechordTypes.FirstOrDefault() as TextNoteType;

            var _lineList = new List<Line>();

            int _offset = 0;

            //Rows
            {
                foreach (BIMProViewRow _row in Rows)
                {
                    if (!textOnly)
                    {
                        // Row line i sits at i × that row's height above the origin and spans all
                        // columns; this matches the indexer, which uses the first row's height,
                        // only while every row shares that height.
                        var _lineStartRow = BottomLeftCoord.Add(SketchableView.View.UpDirection.Multiply(_offset * _row.Height));
                        var _lineEndRow = BottomLeftCoord.Add(SketchableView.View.UpDirection.Multiply(_offset * _row.Height)).Add(SketchableView.View.RightDirection.Multiply(Columns.Length * ColumnWidth));
                        var _lineRow = Line.CreateBound(_lineStartRow, _lineEndRow);

                        var _line = _doc.Create.NewModelCurve(_lineRow, SketchableView.SketchPlane) as ModelLine;
                        _lineList.Add(_lineRow);

                        _lines.Add(_line);

                        // After the last row an extra top edge at (i+1) × height is drawn, so n
                        // rows give n + 1 lines.
                        if (_offset == Rows.Length - 1)
                        {
                            var _lineStartRow2 = BottomLeftCoord.Add(SketchableView.View.UpDirection.Multiply((_offset + 1) * _row.Height));
                            var _lineEndRow2 = BottomLeftCoord.Add(SketchableView.View.UpDirection.Multiply((_offset + 1) * _row.Height)).Add(SketchableView.View.RightDirection.Multiply(Columns.Length * ColumnWidth));
                            var _lineRow2 = Line.CreateBound(_lineStartRow2, _lineEndRow2);

                            var _line2 = _doc.Create.NewModelCurve(_lineRow2, SketchableView.SketchPlane) as ModelLine;
                            _lineList.Add(_lineRow2);

                            _lines.Add(_line2);
                        }
                    }

                    // The row label sits three quarters up its row and half a column left of the
                    // grid, since 0.5w − w = −0.5w; for example, row 2 with height 4 gets its
                    // label 11 above the origin.
                    var _rowTextLocation = BottomLeftCoord.Add(SketchableView.View.UpDirection.Multiply(_offset * RowHeight + RowHeight * 0.75)).Add(SketchableView.View.RightDirection.Multiply(ColumnWidth * 0.5 - ColumnWidth));
                    TextNote.Create(_doc, SketchableView.View.Id, _rowTextLocation, _offset.ToString(), _textNoteType.Id);

                    _offset++;
                }
            }

            //Columns

            int _offset2 = 0;
            {
                foreach (BIMProViewColumn _column in Columns)
                {
                    if (!textOnly)
                    {
                        // Column line j sits at j × that column's width from the origin and runs
                        // the full grid height; as with rows, the last column adds the right edge,
                        // giving n + 1 lines.
                        var _lineStartCol = BottomLeftCoord.Add(SketchableView.View.RightDirection.Multiply(_offset2 * _column.Width));
                        var _lineEndCol = BottomLeftCoord.Add(SketchableView.View.RightDirection.Multiply(_offset2 * _column.Width)).Add(SketchableView.View.UpDirection.Multiply(Rows.Length * RowHeight));
                        var _lineCol = Line.CreateBound(_lineStartCol, _lineEndCol);

                        var _line = _doc.Create.NewModelCurve(_lineCol, SketchableView.SketchPlane) as ModelLine;
                        _lineList.Add(_lineCol);
                        _lines.Add(_line);

                        if (_offset2 == Columns.Length - 1)
                        {
                            var _lineStartCol2 = BottomLeftCoord.Add(SketchableView.View.RightDirection.Multiply((_offset2 + 1) * _column.Width));
                            var _lineEndCol2 = BottomLeftCoord.Add(SketchableView.View.RightDirection.Multiply((_offset2 + 1) * _column.Width)).Add(SketchableView.View.UpDirection.Multiply(Rows.Length * RowHeight));
                            var _lineCol2 = Line.CreateBound(_lineStartCol2, _lineEndCol2);

                            var _line2 = _doc.Create.NewModelCurve(_lineCol2, SketchableView.SketchPlane) as ModelLine;
                            _lineList.Add(_lineCol2);
                            _lines.Add(_line2);
                        }
                    }

                    // Column labels sit half a row above the top edge, centred over their column.
                    var _columnTextLocation = BottomLeftCoord.Add(SketchableView.View.UpDirection.Multiply(Rows.Length * RowHeight + RowHeight * 0.5)).Add(SketchableView.View.RightDirection.Multiply(_offset2 * ColumnWidth + ColumnWidth * 0.5));
                    TextNote.Create(_doc, SketchableView.View.Id, _columnTextLocation, _offset2.ToString(), _textNoteType.Id);

                    _offset2++;
                }
            }

            {
                _offset = 0;

                foreach (BIMProViewRow _row in Rows)
                {
                    var _offset2_ = 0;
                    // Walks each row's cells in the order the row holds them; _offset2_ counts the
                    // position along the row and _offset the row.
                    foreach (BIMProViewCell _cell in _row.Cells.Cast<BIMProViewCell>())
                    {
                        // Same spot as the row labels inside the cell: three quarters of the
                        // height up and half the width across.
                        var _cellTextLocation = BottomLeftCoord.Add(SketchableView.View.RightDirection.Multiply(_offset2_ * _cell.Column.Width))
                            .Add(SketchableView.View.UpDirection.Multiply(_offset * _cell.Row.Height))
                            .Add(SketchableView.View.UpDirection.Multiply(_cell.Row.Height * 0.75))
                            .Add(SketchableView.View.RightDirection.Multiply(_cell.Column.Width * 0.5));

                        // Border cells are marked before the skip below, so an empty border cell
                        // still gets its "BB" note.
                        if (_import2.Any(x => x.Address == _cell.Address))
                        {
                            TextNote.Create(_doc, SketchableView.View.Id, _cellTextLocation, "BB", _textNoteType.Id);
                        }

                        // Empty cells and cells holding a tag head placement get no count or text
                        // note.
                        if (_cell.Contents.Count == 0 || _cell.Contents.ContainsContentsOfType(ViewCellContentsType.TagHeadLocation))
                        {
                            _offset2_++;
                            continue;
                        }

                        var _cellText = string.Empty;

                        // A cell with Text contents shows the first of them as a string; any other
                        // occupied cell shows how many items it holds.
                        if (_cell.Contents.ContainsContentsOfType(ViewCellContentsType.Text))
                        {
                            _cellText = _cell.Contents.GetContentsOfType(ViewCellContentsType.Text)?.FirstOrDefault() as string;
                        }
                        else
                        {
                            _cellText = _cell.Contents.Count.ToString();
                        }

                        TextNote.Create(_doc, SketchableView.View.Id, _cellTextLocation, _cellText, _textNoteType.Id);

                        _offset2_++;
                    }

                    _offset++;
                }
            }

            return _lines.Cast<CurveElement>().ToList();
        }
        /// <summary>
        /// A cell counts as open when it is empty or holds a tag head placement. Rings of depth 1
        /// to 5 around the cell under the coordinate are searched in turn, nearest cell centre
        /// first; a ring of depth d holds at most 8d cells, so 40 at depth 5. The starting cell
        /// itself is never returned. A null coordinate, a point outside the grid, or no open cell
        /// within five rings gives null.
        /// </summary>
        internal BIMProViewCell GetNearestOpenCell(XYZ coordinate)
        {
            var _offset = 0;
            if (coordinate == null)
                return null;

            var _cell = this[coordinate];

            if (_cell == null)
                return null;

            var _openCell = default(BIMProViewCell);

            for (_offset = 1; _offset <= 5; _offset++)
            {
                _openCell = GetCellsAround(_cell, _offset)
                    .OrderBy(p => p.GetCenterCoordinate().DistanceTo(coordinate))
                    .Where(p => p.Contents.Count == 0 || p.Contents.ContainsContentsOfType(ViewCellContentsType.TagHeadLocation)).FirstOrDefault();
                if (_openCell != null) break;
            }

            return _openCell;
        }
        /// <summary>
        /// Returns the cells exactly depth steps from startCell in any direction: the top row,
        /// right column, bottom row and left column of the square spanning startCell ± depth. A
        /// depth of 0 gives an empty list.
        /// </summary>
        internal List<BIMProViewCell> GetCellsAround(BIMProViewCell startCell, int depth)
        {
            var _returnValue = new List<BIMProViewCell>();

            if (depth == 0)
                return _returnValue;

            var _rowTopIndex = startCell.RowIndex + depth;
            var _rowBottomIndex = startCell.RowIndex - depth;

            var _columnLeftIndex = startCell.ColumnIndex - depth;
            var _columnRightIndex = startCell.ColumnIndex + depth;

            var _top = new List<BIMProViewCell>();

            // A side whose row or column falls outside the grid is left out, and filtering by
            // index range keeps only cells that exist on the other sides.
            if (_rowTopIndex < Rows.Length)
            {
                _top = Rows[_rowTopIndex].Cells.Where(p => p.ColumnIndex >= _columnLeftIndex && p.ColumnIndex <= _columnRightIndex).Cast<BIMProViewCell>().ToList();
            }

            var _right = new List<BIMProViewCell>();

            if (_columnRightIndex < Columns.Length)
            {
                _right = Columns[_columnRightIndex].Cells.Where(p => p.RowIndex >= _rowBottomIndex && p.RowIndex <= _rowTopIndex).Cast<BIMProViewCell>().ToList();
                _right.Reverse();
            }

            var _bottom = new List<BIMProViewCell>();

            if (_rowBottomIndex >= 0)
            {
                _bottom = Rows[_rowBottomIndex].Cells.Where(p => p.ColumnIndex >= _columnLeftIndex && p.ColumnIndex <= _columnRightIndex).Cast<BIMProViewCell>().ToList();
                _bottom.Reverse();
            }

            var _left = new List<BIMProViewCell>();

            if (_columnLeftIndex >= 0)
            {
                _left = Columns[_columnLeftIndex].Cells.Where(p => p.RowIndex >= _rowBottomIndex && p.RowIndex <= _rowTopIndex).Cast<BIMProViewCell>().ToList();
            }

            // Corner cells appear in two sides; Distinct keeps one. For example, the cell at row
            // 0, column 0 with depth 1 has only top and right sides, giving rows/columns (1,0),
            // (1,1) and (0,1).
            _returnValue = _top.Concat(_right).Concat(_bottom).Concat(_left).Distinct().ToList();

            return _returnValue;
        }
        /// <summary>
        /// Cells holding at least one of the listed content types, grouped in the order of the
        /// types and each cell listed once; an empty type list gives an empty result.
        /// </summary>
        internal List<BIMProViewCell> GetOccupiedCells(List<ViewCellContentsType> contentsTypes)
        {
            var _wholeArray = Rows.SelectMany(p => p.Cells).OfType<BIMProViewCell>();
            var _return = new List<BIMProViewCell>();

            foreach (var _contentsType in contentsTypes)
            {
                var _these = _wholeArray.Where(p => p.Contents.ContainsContentsOfType(_contentsType)).ToList();
                _return.AddRange(_these);
            }

            _return = _return.Distinct().ToList();
            return _return;
        }

        /// <summary>
        /// Finds the empty cells among the eight neighbours of every source cell, minus the source
        /// cells themselves. The counter breaks the loop on its second turn, so the body runs once
        /// and minimumCount never causes a further pass.
        /// </summary>
        internal List<BIMProViewCell> GetBorderCells(List<BIMProViewCell> sourceCells, int minimumCount, bool ignoreCorners, bool ignorePockets)
        {
            var _border = new List<BIMProViewCell>();

            var _eliminator = new List<BIMProViewCell>();

            var _counter = 0;
            do
            {
                _counter++;

                if (_counter >= 2) break;

                if (_border.Count == 0)
                {
                    _eliminator = sourceCells;
                }
                else
                {
                    _eliminator = _border.ToList();
                    _border.Clear();
                }

                foreach (var _cell in _eliminator)
                {
                    var _other = new List<BIMProViewCell>()
                    {
                        _cell.GetCellAt(CellToCellDirection.UpLeft),
                        _cell.GetCellAt(CellToCellDirection.Up),
                        _cell.GetCellAt(CellToCellDirection.UpRight),
                        _cell.GetCellAt(CellToCellDirection.Left),
                        _cell.GetCellAt(CellToCellDirection.Right),
                        _cell.GetCellAt(CellToCellDirection.DownLeft),
                        _cell.GetCellAt(CellToCellDirection.Down),
                        _cell.GetCellAt(CellToCellDirection.DownRight)
                    }.Where(p => p != null);

                    // Only empty neighbours qualify; neighbours outside the grid are null and were
                    // dropped above.
                    var _empties = _other.Where(p => p.Contents.Count == 0);

                    _border.AddRange(_empties);
                }

                _border = _border.Distinct().Except(_eliminator).ToList();

                // A border cell with border neighbours on two adjacent sides, up with right, up
                // with left, and so on, is taken as a corner and removed. A cell is kept when one
                // of its four orthogonal neighbours was already marked earlier in this scan, so of
                // two touching corner cells only the one met first is removed.
                if (ignoreCorners)
                {
                    var _pockets = new List<BIMProViewCell>();

                    foreach (var _cell in _border)
                    {
                        var _up = _cell.GetCellAt(CellToCellDirection.Up);
                        var _right = _cell.GetCellAt(CellToCellDirection.Right);
                        var _down = _cell.GetCellAt(CellToCellDirection.Down);
                        var _left = _cell.GetCellAt(CellToCellDirection.Left);

                        var _upAdded = _up != null && _border.Contains(_up);
                        var _reghtAdded = _right != null && _border.Contains(_right);
                        var _downAdded = _down != null && _border.Contains(_down);
                        var _leftAdded = _left != null && _border.Contains(_left);

                        var _processed = (_up != null && _pockets.Contains(_up))|| (_right != null && _pockets.Contains(_right)) || (_down != null && _pockets.Contains(_down)) || (_left != null && _pockets.Contains(_left));

                        if (_upAdded && _reghtAdded && !_processed)
                            _pockets.Add(_cell);

                        if (_upAdded && _leftAdded && !_processed)
                            _pockets.Add(_cell);

                        if (_downAdded && _reghtAdded && !_processed)
                            _pockets.Add(_cell);

                        if (_downAdded && _leftAdded && !_processed)
                            _pockets.Add(_cell);
                    }

                    // A cell may be marked up to four times; Except removes it once.
                    _border = _border.Except(_pockets).ToList();
                }

                // Runs on the border left after the corner step. A border cell whose occupied
                // orthogonal neighbours cover three of its four sides, for example above, left and
                // below, is removed. A neighbour outside the grid yields null and counts as
                // unoccupied.
                if (ignorePockets)
                {
                    var _pockets = new List<BIMProViewCell>();

                    foreach (var _cell in _border)
                    {
                        bool? _upContents = _cell.GetCellAt(CellToCellDirection.Up)?.Contents.Count >= 1;
                        bool? _reghtContents = _cell.GetCellAt(CellToCellDirection.Right)?.Contents.Count >= 1;
                        bool? _downContents = _cell.GetCellAt(CellToCellDirection.Down)?.Contents.Count >= 1;
                        bool? _leftContents = _cell.GetCellAt(CellToCellDirection.Left)?.Contents.Count >= 1;

                        if (_upContents != null && _upContents.Value && _reghtContents != null && _reghtContents.Value && _downContents != null && _downContents.Value)
                        {
                            _pockets.Add(_cell);
                        }

                        if (_upContents != null && _upContents.Value && _leftContents != null && _leftContents.Value && _downContents != null && _downContents.Value)
                        {
                            _pockets.Add(_cell);
                        }

                        if (_leftContents != null && _leftContents.Value && _downContents != null && _downContents.Value && _reghtContents != null && _reghtContents.Value)
                        {
                            _pockets.Add(_cell);
                        }

                        if (_leftContents != null && _leftContents.Value && _upContents != null && _upContents.Value && _reghtContents != null && _reghtContents.Value)
                        {
                            _pockets.Add(_cell);
                        }
                    }

                    _border = _border.Except(_pockets).ToList();
                }
            }
            while (_border.Count < minimumCount);

            return _border;
        }

        public BIMProViewRow GetRow(int row)
        {
            // The as cast yields null when the base returns a row that is not a BIMProViewRow.
            return base.GetRow(row) as BIMProViewRow;
        }
        public BIMProViewColumn GetColumn(int col)
        {
            // The as cast yields null when the base column is not a BIMProViewColumn.
            return base.GetColumn(col) as BIMProViewColumn;
        }

        /// <summary>
        /// Row = floor(distance from BottomLine ÷ first row's height), column = floor(distance from
        /// LeftLine ÷ first column's width). For example, with height 2 and width 3, a point 5 from
        /// the bottom line and 7 from the left line gives 2.5 → row 2 and 2.33 → column 2.
        /// </summary>
        internal BIMProViewCell this[XYZ coordinate]
        {
            get
            {
                //Evaluate along lines
                var _horizontalDistance = BottomLine.Distance(coordinate);
                var _verticalDistance = LeftLine.Distance(coordinate);

                //Row
                //Evaluate row by dividing along the line by the grid spacing. Provides row
                var _rowDb = _horizontalDistance / Rows.First().Height;
                var _rowIndex = 0;

                // A NaN from 0 ÷ 0 leaves the index at 0.
                if (!double.IsNaN(_rowDb))
                {
                    _rowIndex = Convert.ToInt32(Math.Floor(_rowDb));
                }

                //Column
                //Evaluate coluimn by dividing along the line by the grid spacing. Provides column
                var _colDb = _verticalDistance / Columns.First().Width;
                var _colIndex = 0;

                if (!double.IsNaN(_colDb))
                {
                    _colIndex = Convert.ToInt32(Math.Floor(_colDb));
                }

                //Get the new cell
                if (_rowIndex >= 0 && _rowIndex < Rows.Length && _colIndex >= 0 && _colIndex < Columns.Length)
                    return this[_colIndex, _rowIndex] as BIMProViewCell;

                return null;
            }
        }

        /// <summary>
        /// First removes every tag head placement from the given cells only, then adds each
        /// placement to whichever grid cell lies under its HeadLocation, which may be a cell not in
        /// gridCells.
        /// </summary>
        internal static void ResetContents(BIMProViewGrid grid, IEnumerable<BIMProViewCell> gridCells, IEnumerable<TagAvoidOverlapsPlacement> tagHeadLocations)
        {
            //Clear out TagHeadLocations
            foreach (var _cell in gridCells)
            {
                if (_cell.Contents.ContainsContentsOfType(ViewCellContentsType.TagHeadLocation))
                {
                    //remove
                    var _currentTags = _cell.Contents.GetContentsOfType(ViewCellContentsType.TagHeadLocation).Cast<TagAvoidOverlapsPlacement>().ToList();

                    // Removal works from its own copy of the matches, not from the contents being
                    // changed.
                    foreach (var _tag in _currentTags.ToList())
                    {
                        _cell.Contents.RemoveContents(_tag);
                    }
                }
            }

            //Add TagHeadLocations
            foreach (var _taginfo in tagHeadLocations)
            {
                // A failure for one placement is logged and the loop goes on with the rest.
                try
                {
                    var _cell = grid[_taginfo.HeadLocation];

                    // Placements whose head lies outside the grid are dropped.
                    if (_cell != null)
                        _cell.Contents.AddContents(_taginfo);
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                }
            }
        }
    }
}
