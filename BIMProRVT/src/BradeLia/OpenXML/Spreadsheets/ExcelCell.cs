/*
 * Wraps one OpenXML cell together with its workbook part and turns the stored text into a typed
 * Value. The constructor parses the row and column from the cell reference and then calls
 * Calculate. Shared strings are resolved through the workbook's shared string table, booleans are
 * mapped from their stored digit, numbers are parsed as doubles, and anything else is kept as raw
 * text. The parameterless constructor is for placeholder cells whose fields the caller sets
 * directly.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Globalization;
using System.Linq;

namespace BradeLia.OpenXML.Spreadsheets
{
    internal class ExcelCell
    {
        private WorkbookPart _workbookPart;
        private Row _row;
        private DocumentFormat.OpenXml.Spreadsheet.Cell _cell;

        public int ColumnIndex { get; set; }
        public int RowIndex { get; set; }
        public string Address { get; set; }
        public object Value { get; set; }
        public string Text => Value.ToString();

        public ExcelCell(WorkbookPart workbookPart, Row row, DocumentFormat.OpenXml.Spreadsheet.Cell cell)
        {
            _workbookPart = workbookPart;
            _row = row;
            _cell = cell;
            
            Address = _cell.CellReference;
            RowIndex = ExcelHelpers.GetRowIndex(_cell.CellReference.InnerText);
            // The row digits are removed before the column is computed. For "B12", RowIndex is 12,
            // the Replace leaves "B", and ColumnIndex becomes 2.
            ColumnIndex = ExcelHelpers.GetColumnIndex(_cell.CellReference.InnerText.Replace(RowIndex.ToString(), string.Empty));
            Calculate();
        }

        public ExcelCell()
        {
        }

        public void Calculate()
        {
            Value = getCellValue(_workbookPart, _cell);
        }

        private static dynamic getCellValue(WorkbookPart workbookPart, DocumentFormat.OpenXml.Spreadsheet.Cell cell)
        {
            dynamic value = null;

            // Typed handling applies only when the cell has text and an explicit DataType. Every
            // other cell goes to the numeric and text fallbacks below.
            if (cell.InnerText.Length > 0 && cell.DataType is not null)
            {
                CellValues dataType = cell.DataType.Value;

                if (dataType == CellValues.SharedString)
                {
                    SharedStringTablePart shareStringPart = workbookPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault();

                    if (shareStringPart is not null)
                    {
                        // For shared-string cells, the stored text is a zero-based index into the
                        // shared string table, so "3" selects the fourth entry.
                        value = shareStringPart.SharedStringTable.ElementAt(int.Parse(cell.InnerText)).InnerText;
                    }
                    else
                    {
                        value = string.Empty;
                    }
                }
                else if (dataType == CellValues.Boolean)
                {
                    // Only "0" maps to false, and any other stored text maps to true.
                    if (cell.InnerText == "0")
                    {
                        value = false;
                    }
                    else
                    {
                        value = true;
                    }
                }
            }

            // The parse uses the invariant culture and allows thousands separators, so "1,234.5"
            // becomes 1234.5. The result is a double despite the variable name.
            if (value is null && double.TryParse(cell.InnerText, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var intValue))
            {
                value = intValue;
            }

            // Formula cells reach this branch only when the parse above failed. This retry uses
            // the current culture, and if it also fails the cached CellValue text is used.
            if (value is null && !string.IsNullOrWhiteSpace(cell.CellFormula?.InnerText))
            {
                if (double.TryParse(cell.InnerText, out double doubleValue))
                {
                    value = doubleValue;
                }
                else
                {
                    value = cell.CellValue?.InnerText;
                }
            }

            // Value ends up as the raw inner text whenever nothing else matched. Because of this,
            // Calculate never leaves Value null, and Text can call ToString on it.
            if (value is null)
            {
                value = cell.InnerText;
            }

            return value;
        }
    }
}
