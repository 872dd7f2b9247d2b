/*
 * Wraps one spreadsheet row. It builds an ExcelCell, with its value already calculated, for each
 * child element of the stored row. The parameterless constructor creates empty placeholder rows,
 * which ExcelWorksheet fills with blank cells.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.OpenXML.Spreadsheets
{
    internal class ExcelRow
    {
        private WorkbookPart _workbookPart;
        private WorksheetPart _worksheetPart;
        private Row _row;

        public int RowIndex { get; set; }
        public List<ExcelCell> Cells { get; set;  } = new List<ExcelCell>();
        /// <summary>
        /// Does a linear search by column and returns null when the row holds no cell for that
        /// column.
        /// </summary>
        public ExcelCell this[int columnIndex] => this.Cells.FirstOrDefault(p => p.ColumnIndex == columnIndex);

        public ExcelRow(WorkbookPart workbookPart, WorksheetPart worksheetPart, Row row) : this()
        {
            _workbookPart = workbookPart;
            _worksheetPart = worksheetPart;
            _row = row;
            
            // When RowIndex is missing or cannot be parsed, RowIndex stays at 0.
            if (int.TryParse(row.RowIndex, out int rowIndex))
            {
                this.RowIndex = rowIndex;
            }

            // Every child element is treated as a Cell, and each one becomes an ExcelCell whose
            // value is computed right away.
            foreach (DocumentFormat.OpenXml.Spreadsheet.Cell cell in _row.ChildElements)
            {
                var excelCell = new ExcelCell(_workbookPart, _row, cell);
                if (excelCell is not null)
                {
                    this.Cells.Add(excelCell);
                }
            }
        }

        public ExcelRow()
        {
        }
    }
}
