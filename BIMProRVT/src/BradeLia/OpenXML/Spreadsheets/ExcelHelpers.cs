using System.Linq;
using System;
using System.Collections.Generic;
using System.Data;

namespace BradeLia.OpenXML.Spreadsheets
{
    internal static class ExcelHelpers
    {
        internal static int GetRowIndex(string address)
        {
                int rowIndex;
                // Digits are collected from anywhere in the address, so "AB12" gives 12. An
                // address with no digits fails TryParse and gives 0.
                int.TryParse(new string(address.Where(c => char.IsDigit(c)).ToArray()), out rowIndex);
                return rowIndex;
        }

        /// <summary>
        /// Letters are read as bijective base 26 with A as 1. For example, "AB" gives 1*26+2=28.
        /// </summary>
        internal static int GetColumnIndex(string address)
        {
                var chars = address.Where(c => !char.IsDigit(c)).ToArray();

                var colName = new string(chars);
                colName = colName.ToUpper();

                int result = 0;
                for (int i = 0; i < colName.Length; i++)
                {
                    // The scan stops at the first character below 'A', so only the letters before
                    // such a character are counted.
                    if (colName[i] < 'A')
                    {
                        break;
                    }

                    result *= 26;
                    result += (colName[i] - 'A' + 1);
                }

                return result;
        }

        internal static string GetColumnName(int columnIndex)
        {
            int dividend = columnIndex;
                string columnName = String.Empty;
                while (dividend > 0)
                {
                    // This inverts GetColumnIndex. For 28, the modifier is 1, giving 'B', and the
                    // dividend becomes 1. Then the modifier is 0, giving 'A', and the result is
                    // "AB". An index of zero or less returns an empty string.
                    int modifier = (dividend - 1) % 26;
                    columnName = Convert.ToChar(65 + modifier).ToString() + columnName;
                    dividend = (dividend - modifier) / 26;
                }
                return columnName;
        }

        /// <summary>
        /// The first non-empty piece becomes the start, and every later piece overwrites the end.
        /// "A1" leaves the end empty, and "A1:B2:C3" ends with C3.
        /// </summary>
        internal static void SplitRangeAddress(string address, out string startCellAddress, out string endCellAddress)
        {
            startCellAddress = string.Empty;
            endCellAddress = string.Empty;

            foreach (string part in address.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (string.IsNullOrWhiteSpace(startCellAddress))
                {
                    startCellAddress = part;
                }
                else
                {
                    endCellAddress = part;
                }
            }
        }

        #region Excel import
        /// <summary>
        /// Uses the bounds the worksheet computed from its dimension reference.
        /// </summary>
        public static DataTable GetDataTableFromExcel(ExcelWorksheet worksheet, bool hasHeader)
        {
            return GetDataTableFromExcel(
                    worksheet,
                    worksheet.StartRowIndex, worksheet.EndRowIndex,
                    worksheet.StartColumnIndex, worksheet.EndColumnIndex,
                    hasHeader
                );
        }

        /// <summary>
        /// Builds a table with one string column per sheet column in the range and one DataRow per
        /// sheet row in the range. When hasHeader is true, the first row supplies the column names
        /// and is not copied as data.
        /// </summary>
        public static DataTable GetDataTableFromExcel(ExcelWorksheet worksheet, int startRow, int endRow, int startColumn, int endColumn, bool hasHeader)
        {
            var tableToAddData = new DataTable();

            try
            {
                var rows = new List<int>();

                for (int r = startRow; r <= endRow; r++)
                {
                    rows.Add(r);
                }

                var columns = new List<int>();

                for (int c = startColumn; c <= endColumn; c++)
                {
                    columns.Add(c);
                }

                var columnsContainer = new Dictionary<string, int>();

                foreach (int c in columns)
                {
                    // Header text is read from the worksheet's StartRowIndex, not from startRow.
                    // Without a header, the column number itself becomes the name.
                    string key = hasHeader ?
                        worksheet[worksheet.StartRowIndex, c].Text
                        :
                        c.ToString();

                    // A blank header gets a new GUID as its name, so the column still gets a key
                    // that differs from the others.
                    if (string.IsNullOrWhiteSpace(key))
                    {
                        key = Guid.NewGuid().ToString();
                    }

                    // A repeated header makes Columns.Add throw, and the exception is passed on
                    // to the caller.
                    tableToAddData.Columns.Add(new DataColumn(key));
                    columnsContainer.Add(key, c);
                }

                foreach (int r in rows)
                {
                    if (hasHeader && r == rows.First())
                    {
                        continue;
                    }

                    var dataRow = tableToAddData.Rows.Add();
                    foreach (var columnContainer in columnsContainer)
                    {
                        // Values are copied as the cell's Text, so every DataTable column holds
                        // strings.
                        dataRow[columnContainer.Key] = worksheet[r, columnContainer.Value].Text;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return tableToAddData;
        }
        #endregion
    }
}
