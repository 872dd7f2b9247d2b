/*
 * Wraps an opened SpreadsheetDocument and builds an ExcelWorkbook from its workbook part at
 * construction, which reads every sheet, row and cell right away.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Packaging;

namespace BradeLia.OpenXML.Spreadsheets
{
    internal class ExcelDocument
    {
        private SpreadsheetDocument _spreadsheetDocument;

        public ExcelWorkbook Workbook { get; set; }

        public ExcelDocument(SpreadsheetDocument spreadsheetDocument) : this()
        {
            _spreadsheetDocument = spreadsheetDocument;
            this.Workbook = new ExcelWorkbook(_spreadsheetDocument.WorkbookPart);
        }
        public ExcelDocument()
        {
        }
    }
}
