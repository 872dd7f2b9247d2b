using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.OpenXML.Spreadsheets
{
    /// <summary>
    /// Loads every worksheet part in the order the workbook lists its sheets.
    /// </summary>
    internal class ExcelWorkbook
    {
        private WorkbookPart _workbookPart;
        internal Workbook _workbook => _workbookPart?.Workbook;

        public List<ExcelWorksheet> Worksheets { get; set; } = new List<ExcelWorksheet>();
        public ExcelWorksheet this[string sheetName] => this.Worksheets.FirstOrDefault(p => p.Name == sheetName);

        public ExcelWorkbook(WorkbookPart workbookPart) : this()
        {
            _workbookPart = workbookPart;

            // Marks the file so formulas are fully recalculated when it is next opened. Formula
            // results read here are not refreshed by this.
            if (_workbook?.CalculationProperties is not null)
            {
                this._workbook.CalculationProperties.ForceFullCalculation = true;
                this._workbook.CalculationProperties.FullCalculationOnLoad = true;
            }

            var sheetIndex = 0;

            // Each Sheet entry's own worksheet part is loaded, and sheetIndex is that entry's
            // position, which is where ExcelWorksheet gets its name.
            foreach (Sheet sheet in _workbook.Sheets.Elements<Sheet>())
            {
                if (_workbookPart.GetPartById(sheet.Id.Value) is not WorksheetPart worksheetPart)
                {
                    sheetIndex++;
                    continue;
                }

                var excelWorksheet = new ExcelWorksheet(_workbookPart, worksheetPart, sheetIndex);

                var name = excelWorksheet.Name;

                if (excelWorksheet is not null)
                {
                    this.Worksheets.Add(excelWorksheet);
                }

                sheetIndex++;
            }
        }

        public ExcelWorkbook()
        {
        }
    }
}
