/*
 * Sheet-grid cell that carries arbitrary Contents and exposes its base column, row, grid and
 * neighbour lookup as sheet types by casting, which yields null when the base object is of another
 * type.
 */
using BIMPro;
using System.Linq;

namespace ViewFrames_Revit.Sheets
{
	internal class BIMProSheetCell : BIMProCell
	{
		public new BIMProSheetColumn Column => base.Column as BIMProSheetColumn;
		public new BIMProSheetRow Row => base.Row as BIMProSheetRow;
		public new BIMProSheetGrid Grid => base.Grid as BIMProSheetGrid;

		public object Contents { get; set; }

		public BIMProSheetCell(BIMProSheetGrid grid, BIMProColumn column, BIMProRow row)
			: base(column, row)
		{
			base.Grid = grid;
		}

		public override bool Equals(object obj)
		{
			if (!(obj is BIMProSheetCell cell)) return false;
			// Identity is the grid plus column and row index; Contents is ignored, and the summed
			// hash in GetHashCode stays consistent with this.
			return Grid.Equals(cell.Grid) && ColumnIndex == cell.ColumnIndex && RowIndex == cell.RowIndex;
		}

		public override int GetHashCode()
		{
			return Grid.GetHashCode() + ColumnIndex.GetHashCode() + RowIndex.GetHashCode();
		}

		public new BIMProSheetCell GetCellAt(CellToCellDirection direction)
		{
			return base.GetCellAt(direction) as BIMProSheetCell;
		}

		/// <summary>
		/// Null Contents is always empty; otherwise a null ignorable value means non-empty. With
		/// ignoreContentsOfSameType, a type match counts as empty, and two SheetElementDefinitions
		/// compare their first elements' types, giving false if either list is empty.
		/// </summary>
		public bool AreContentsEmpty(object ignorableContents, bool ignoreContentsOfSameType)
		{
			if (Contents == null) return true;
			else if (ignorableContents == null) return false;

			if (ignoreContentsOfSameType)
			{
				if (Contents is SheetElementDefinition oldDef && ignorableContents is SheetElementDefinition newDef)
				{
					var oldElement = oldDef.Elements.FirstOrDefault();
					var newElement = newDef.Elements.FirstOrDefault();

					return oldElement != null && newElement != null && oldElement.GetType() == newElement.GetType();
				}

				return Contents.GetType() == ignorableContents.GetType();
			}

			return Contents.Equals(ignorableContents);
		}
	}
}
