/*
 * Loads one worksheet into a dense grid of ExcelRow and ExcelCell objects. The bounds come from
 * the sheet's dimension reference, or are computed from stored cell references. Every row number
 * and column number inside the bounds gets an object, and gaps are filled with cells whose Value
 * is an empty string, so worksheet[r, c] finds a cell anywhere inside the bounds. The name is
 * looked up by sheet position in the workbook, and Save writes the worksheet back to its part.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.OpenXML.Spreadsheets
{
    internal class ExcelWorksheet
    {
        #region Private fields
        private WorkbookPart _workbookPart;
        private WorksheetPart _worksheetPart;
        private Worksheet _worksheet => _worksheetPart?.Worksheet;
        private int _sheetIndex;

        #endregion

        #region Public properties
        /// <summary>
        /// The name is looked up by position among all Sheet elements of the workbook, so it
        /// depends on the sheetIndex passed in.
        /// </summary>
        public string Name => _workbookPart?.Workbook.Descendants<Sheet>().ElementAt(this._sheetIndex).Name;

        private SheetDimension _sheetDimension => _worksheet?.SheetDimension;

        public int StartColumnIndex { get; set; }
        public int StartRowIndex { get; set; }
        public int EndColumnIndex { get; set; }
        public int EndRowIndex { get; set; }

        private SheetData _sheetData => _worksheet?.FirstOrDefault(p => p is SheetData) as SheetData;

        private List<ExcelRow> _rows = new List<ExcelRow>();
        public List<ExcelRow> Rows { get => _rows; set => _rows = value; }
        /// <summary>
        /// A new list is built on every access. Both indexers scan all cells linearly, so each
        /// lookup costs time in proportion to the sheet size.
        /// </summary>
        public List<ExcelCell> Cells => new List<ExcelCell>(Rows.SelectMany(p => p.Cells));
        public ExcelCell this[string address] => this.Cells.FirstOrDefault(p => p.Address == address);
        public ExcelCell this[int rowIndex, int columnIndex] => this.Cells.FirstOrDefault(p => p.RowIndex == rowIndex && p.ColumnIndex == columnIndex);


        #endregion

        public ExcelWorksheet(WorkbookPart workbookPart, WorksheetPart worksheetPart, int sheetIndex) : this()
        {
            _workbookPart = workbookPart;
            _worksheetPart = worksheetPart;
            this._sheetIndex = sheetIndex;
            
            // Bounds come from the stored dimension reference. For example, "A1:D20" gives columns
            // 1 to 4 and rows 1 to 20. A single-cell reference uses that cell as both start and end.
            // Without a dimension element, the bounds are taken from the stored cell references.
            string dimensionReference = _sheetDimension?.Reference?.InnerText;
            if (dimensionReference is null)
            {
                var cellAddresses = _sheetData?.Descendants<Cell>().Select(p => p.CellReference?.Value).Where(p => !string.IsNullOrEmpty(p)).ToList() ?? new List<string>();
                // With no cell references, the range falls back to "A1". Otherwise it is the
                // bounding box of the smallest and largest column and row. For example, cells C2
                // and B7 give "B2:C7".
                dimensionReference = cellAddresses.Count == 0 ? "A1"
                    : $"{ExcelHelpers.GetColumnName(cellAddresses.Min(p => ExcelHelpers.GetColumnIndex(p)))}{cellAddresses.Min(p => ExcelHelpers.GetRowIndex(p))}:{ExcelHelpers.GetColumnName(cellAddresses.Max(p => ExcelHelpers.GetColumnIndex(p)))}{cellAddresses.Max(p => ExcelHelpers.GetRowIndex(p))}";
            }
            ExcelHelpers.SplitRangeAddress(dimensionReference, out string startCellAddress, out string endCellAddress);
            if (string.IsNullOrEmpty(endCellAddress))
            {
                endCellAddress = startCellAddress;
            }

            this.StartColumnIndex = ExcelHelpers.GetColumnIndex(startCellAddress);
            this.StartRowIndex = ExcelHelpers.GetRowIndex(startCellAddress);

            this.EndColumnIndex = ExcelHelpers.GetColumnIndex(endCellAddress);
            this.EndRowIndex = ExcelHelpers.GetRowIndex(endCellAddress);

            var rowIndexes = new List<int>();

            // A row index is listed for every row number in range, including rows the sheet does
            // not store.
            for (int r = this.StartRowIndex; r <= this.EndRowIndex; r++)
            {
                rowIndexes.Add(r);
            }

            var columnIndexes = new List<int>();

            for (int c = this.StartColumnIndex; c <= this.EndColumnIndex; c++)
            {
                columnIndexes.Add(c);
            }

            foreach (var _rowIndex in rowIndexes)
            {
                var row = _sheetData.ChildElements.OfType<Row>()?.FirstOrDefault(p => p.RowIndex == _rowIndex);

                ExcelRow excelRow = null;

                if (row is not null)
                {
                    excelRow = new ExcelRow(_workbookPart, _worksheetPart, row);
                }
                else
                {
                    // A row that is not stored gets an empty placeholder that keeps its row number
                    // and has no cells.
                    excelRow = new ExcelRow
                    {
                        RowIndex = _rowIndex
                    };
                }

                if (excelRow is not null)
                {
                    this.Rows.Add(excelRow);
                }
            }

            // Each row is padded so it holds a cell for every column in the range. Stored cells
            // outside the range are kept as they are.
            foreach (var excelRow in this.Rows)
            {
                foreach (var excelColumnIndex in columnIndexes)
                {
                    var excelCell = excelRow[excelColumnIndex];
                    if (excelCell is null)
                    {
                        excelCell = new ExcelCell
                        {
                            Address = $"{ExcelHelpers.GetColumnName(excelColumnIndex)}{excelRow.RowIndex.ToString()}",
                            RowIndex = excelRow.RowIndex,
                            ColumnIndex = excelColumnIndex,
                            Value = string.Empty
                        };

                        excelRow.Cells.Add(excelCell);
                    }
                }
            }
        }

        public ExcelWorksheet()
        {
        }

        /// <summary>
        /// Writes the in-memory worksheet tree back to its worksheet part. Nothing is saved when
        /// the part is absent.
        /// </summary>
        public void Save()
        {
            _worksheet?.Save();
        }
    }
}
