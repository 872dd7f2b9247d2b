using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Families;
using ViewFrames.Sheets;

namespace ViewFrames_Revit.Sheets
{
    /// <summary>
    /// A view or schedule on a spool sheet: where it is meant to go (its position), the grid cells
    /// it holds, and its size on the sheet. A view is placed by its centre, a schedule by its top
    /// left corner.
    /// </summary>
    internal class SheetElementDefinition
    {
        internal ViewSheet Sheet { get; private set; }
        internal BIMProSheetGrid SheetGrid { get; private set; }
        internal SheetPositionType Position { get; private set; }

        /// <summary>
        /// The view or the schedule instance placed.
        /// </summary>
        internal List<Element> Elements { get; private set; } = new List<Element>();

        /// <summary>
        /// Size of an annotation placed beside the view (the north arrow), kept free in its cells.
        /// </summary>
        internal FamilySymbolSize AdditionalElementSize { get; private set; }
        internal double AdditionalWidth => AdditionalElementSize?.Width ?? 0;
        internal double AdditionalHeight => AdditionalElementSize?.Height ?? 0;

        internal BIMProSheetCell BottomLeftCell { get; set; }
        internal BIMProSheetCell TopRightCell { get; set; }

        /// <summary>
        /// Bottom left corner of the element on the sheet, and its size there.
        /// </summary>
        internal XYZ BottomLeft { get; set; } = XYZ.Zero;
        internal double Width { get; private set; }
        internal double Height { get; private set; }

        /// <summary>
        /// True when the cells were worked out from a default size rather than given by the user.
        /// </summary>
        internal bool IsCalculatedSize { get; set; }

        private bool isSchedule => Elements.FirstOrDefault() is ScheduleSheetInstance;

        internal SheetElementDefinition(ViewSheet sheet, BIMProSheetGrid sheetGrid, SheetPositionType position, Element element)
            : this(sheet, sheetGrid, position, element, null)
        {
        }

        internal SheetElementDefinition(ViewSheet sheet, BIMProSheetGrid sheetGrid, SheetPositionType position, Element element, FamilySymbolSize additionalElementSize)
        {
            Sheet = sheet;
            SheetGrid = sheetGrid;
            Position = position;
            AdditionalElementSize = additionalElementSize;
            if (element != null)
            {
                Elements.Add(element);
            }
            readBounds();
        }

        /// <summary>
        /// Reads the element's size (and, for one already on the sheet, its corner) from the
        /// sheet: a schedule instance or viewport by its box on the sheet, a view by its outline.
        /// </summary>
        private void readBounds()
        {
            var element = Elements.FirstOrDefault();
            if (element is View view)
            {
                var outline = view.Outline;
                if (outline != null)
                {
                    Width = outline.Max.U - outline.Min.U;
                    Height = outline.Max.V - outline.Min.V;
                }
                return;
            }

            var box = element?.get_BoundingBox(Sheet);
            if (box != null)
            {
                BottomLeft = new XYZ(box.Min.X, box.Min.Y, 0);
                Width = box.Max.X - box.Min.X;
                Height = box.Max.Y - box.Min.Y;
            }
        }

        /// <summary>
        /// Reads the element's box again and gives it the cells it covers now.
        /// </summary>
        internal void ResetContents()
        {
            SheetGrid.ClearContents(this);
            readBounds();
            if (isSchedule)
            {
                SheetGrid.AssignContents(this);
            }
            else if (BottomLeftCell != null && TopRightCell != null)
            {
                SheetGrid.AssignContents(this, BottomLeftCell.ColumnIndex, TopRightCell.ColumnIndex, BottomLeftCell.RowIndex, TopRightCell.RowIndex);
            }
        }

        /// <summary>
        /// Sheet coordinates of the cells' edges: the cells given to the element, or the part of
        /// the title block its position uses when it has none yet.
        /// </summary>
        private (double minX, double maxX, double minY, double maxY) getArea()
        {
            int colMin, colMax, rowMin, rowMax;
            if (BottomLeftCell != null && TopRightCell != null)
            {
                colMin = BottomLeftCell.ColumnIndex;
                colMax = TopRightCell.ColumnIndex;
                rowMin = BottomLeftCell.RowIndex;
                rowMax = TopRightCell.RowIndex;
            }
            else
            {
                (colMin, colMax, rowMin, rowMax) = SheetGrid.GetRegion(Position);
            }

            return (SheetGrid.GetColumnLeft(colMin), SheetGrid.GetColumnLeft(colMax + 1),
                SheetGrid.GetRowBottom(rowMin), SheetGrid.GetRowBottom(rowMax + 1));
        }

        /// <summary>
        /// For a view, the centre of its cells, moved up and right by half the additional element
        /// so that it keeps its place at the bottom left. For a schedule, its top left corner at
        /// the position's side of its area: left, right or centred across, top, bottom or centred
        /// up and down. The origin for None.
        /// </summary>
        internal XYZ GetInsertionPoint()
        {
            if (Position == SheetPositionType.None)
            {
                return XYZ.Zero;
            }

            var (minX, maxX, minY, maxY) = getArea();

            if (!isSchedule)
            {
                return new XYZ((minX + maxX + AdditionalWidth) / 2, (minY + maxY + AdditionalHeight) / 2, 0);
            }

            double x;
            switch (Position)
            {
                case SheetPositionType.TopLeft:
                case SheetPositionType.Left:
                case SheetPositionType.BottomLeft:
                    x = minX;
                    break;
                case SheetPositionType.TopRight:
                case SheetPositionType.Right:
                case SheetPositionType.BottomRight:
                    x = maxX - Width;
                    break;
                default:
                    x = (minX + maxX - Width) / 2;
                    break;
            }

            double y;
            switch (Position)
            {
                case SheetPositionType.TopLeft:
                case SheetPositionType.Top:
                case SheetPositionType.TopRight:
                    y = maxY;
                    break;
                case SheetPositionType.BottomLeft:
                case SheetPositionType.Bottom:
                case SheetPositionType.BottomRight:
                    y = minY + Height;
                    break;
                default:
                    y = (minY + maxY + Height) / 2;
                    break;
            }

            return new XYZ(x, y, 0);
        }

        /// <summary>
        /// Definitions other than this one in the cells a schedule with its top left corner at the
        /// point would cover.
        /// </summary>
        private List<(SheetElementDefinition definition, int row)> getOverlaps(XYZ topLeft)
        {
            var overlaps = new List<(SheetElementDefinition, int)>();
            var range = SheetGrid.GetCellRange(topLeft.X, topLeft.X + Width, topLeft.Y - Height, topLeft.Y);
            if (range == null)
            {
                return overlaps;
            }

            var (colMin, colMax, rowMin, rowMax) = range.Value;
            for (int c = colMin; c <= colMax; c++)
            {
                for (int r = rowMin; r <= rowMax; r++)
                {
                    if (SheetGrid[c, r]?.Contents is SheetElementDefinition other && !ReferenceEquals(other, this))
                    {
                        overlaps.Add((other, r));
                    }
                }
            }
            return overlaps;
        }

        /// <summary>
        /// Moves a schedule off the sheet elements its cells would overlap: below them for the top
        /// and middle positions, above them for the bottom ones, until it overlaps none or leaves
        /// the grid.
        /// </summary>
        internal XYZ AdjustScheduleInsertionPointForOverlaps(XYZ insertionPoint)
        {
            if (Position == SheetPositionType.None)
            {
                return insertionPoint;
            }

            bool moveUp = Position == SheetPositionType.BottomLeft || Position == SheetPositionType.Bottom || Position == SheetPositionType.BottomRight;
            var point = insertionPoint;
            for (int i = 0; i <= SheetGrid.Rows.Length; i++)
            {
                var overlaps = getOverlaps(point);
                if (overlaps.Count == 0)
                {
                    break;
                }

                double y = moveUp
                    ? SheetGrid.GetRowBottom(overlaps.Max(p => p.row) + 1) + Height
                    : SheetGrid.GetRowBottom(overlaps.Min(p => p.row));
                point = new XYZ(point.X, y, point.Z);
            }
            return point;
        }

        /// <summary>
        /// Centres a schedule under the nearest sheet element straight above it (sharing at least
        /// one of its columns), kept inside the grid. Unchanged when nothing is above.
        /// </summary>
        internal XYZ AlignToSheetElementAbove(XYZ insertionPoint)
        {
            var range = SheetGrid.GetCellRange(insertionPoint.X, insertionPoint.X + Width, insertionPoint.Y - Height, insertionPoint.Y);
            if (range == null)
            {
                return insertionPoint;
            }

            var (colMin, colMax, rowMin, rowMax) = range.Value;
            for (int r = rowMax + 1; r < SheetGrid.Rows.Length; r++)
            {
                for (int c = colMin; c <= colMax; c++)
                {
                    if (SheetGrid[c, r]?.Contents is SheetElementDefinition above && !ReferenceEquals(above, this))
                    {
                        double centerX = above.BottomLeftCell != null && above.TopRightCell != null && !above.isSchedule
                            ? (SheetGrid.GetColumnLeft(above.BottomLeftCell.ColumnIndex) + SheetGrid.GetColumnLeft(above.TopRightCell.ColumnIndex + 1)) / 2
                            : above.BottomLeft.X + above.Width / 2;

                        double x = centerX - Width / 2;
                        double gridMinX = SheetGrid.Origin.X;
                        double gridMaxX = SheetGrid.Origin.X + SheetGrid.OverallWidth;
                        x = Math.Max(gridMinX, Math.Min(x, gridMaxX - Width));
                        return new XYZ(x, insertionPoint.Y, insertionPoint.Z);
                    }
                }
            }
            return insertionPoint;
        }
    }
}
