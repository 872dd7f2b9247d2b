/*
 * Writes Tab objects into an .xlsx file with the Open XML SDK and can later widen its columns to
 * fit their text. SaveWorkbook builds one worksheet per tab and gives each cell an explicit
 * reference. It also collects every distinct pair of font size and boldness as it goes, so the
 * stylesheet is built only once all tabs are done. AutoFitColumns is a separate pass run after
 * SaveWorkbook: it reopens the saved file, measures each column's longest line and writes the
 * column widths.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace ZalraVel.Excel
{
   /// <summary>
   /// Writes tabs into an .xlsx workbook, one worksheet a tab, and sizes its columns afterwards.
   /// </summary>
   public static class WorkbookBuilder
   {
      /// <summary>
      /// Excel's limit on worksheet name length, applied in GetSheetName.
      /// </summary>
      private const int MaxSheetNameLength = 31;
      /// <summary>
      /// Bounds for AutoFitColumns: no column is set narrower than the minimum, and widths for
      /// longer text are capped at the maximum.
      /// </summary>
      private const double MinColumnWidth = 8.43;
      private const double MaxColumnWidth = 80;

      /// <summary>
      /// Creates (or overwrites) the workbook at filePath. Numbers are written as numbers, anything
      /// else as its text; bold cells and font sizes become cell styles.
      /// </summary>
      public static void SaveWorkbook(string filePath, IEnumerable<Tab> tabs)
      {
         using (var document = SpreadsheetDocument.Create(filePath, SpreadsheetDocumentType.Workbook))
         {
            var workbookPart = document.AddWorkbookPart();
            workbookPart.Workbook = new Workbook();
            var sheets = workbookPart.Workbook.AppendChild(new Sheets());

            // Index 0 holds the default font. Each list position becomes the CellFormat at the
            // same index, which is what a cell's StyleIndex points to.
            var styles = new List<(double FontSize, bool IsBold)> { (ExcelConstants.DefaultFontSize, ExcelConstants.DefaultIsBold) };
            var usedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            uint sheetId = 1;

            foreach (var tab in tabs ?? Enumerable.Empty<Tab>())
            {
               var sheetData = new SheetData();
               uint rowIndex = 1;
               foreach (var cells in tab.Rows)
               {
                  var row = new Row { RowIndex = rowIndex };
                  int columnIndex = 0;
                  foreach (var tabCell in cells)
                  {
                     var style = (tabCell.FontSize, tabCell.IsBold);
                     // Tuples compare by value, so cells with equal size and boldness share one
                     // style.
                     int styleIndex = styles.IndexOf(style);
                     if (styleIndex < 0)
                     {
                        styles.Add(style);
                        styleIndex = styles.Count - 1;
                     }

                     var cell = CreateCell(tabCell.Value);
                     // Columns are counted from zero, so the fourth cell of row 2 gets D2.
                     cell.CellReference = GetColumnName(columnIndex) + rowIndex;
                     cell.StyleIndex = (uint)styleIndex;
                     row.Append(cell);
                     columnIndex++;
                  }

                  sheetData.Append(row);
                  rowIndex++;
               }

               var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
               worksheetPart.Worksheet = new Worksheet(sheetData);
               sheets.Append(new Sheet
               {
                  Id = workbookPart.GetIdOfPart(worksheetPart),
                  SheetId = sheetId,
                  Name = GetSheetName(tab.Title, sheetId, usedNames)
               });
               sheetId++;
            }

            // Added after all tabs, because the style list grows while cells are written.
            var stylesPart = workbookPart.AddNewPart<WorkbookStylesPart>();
            stylesPart.Stylesheet = CreateStylesheet(styles);
            workbookPart.Workbook.Save();
         }
      }

      /// <summary>
      /// Sets each column of every worksheet as wide as its longest text, within sensible bounds.
      /// </summary>
      public static void AutoFitColumns(string filePath)
      {
         using (var document = SpreadsheetDocument.Open(filePath, true))
         {
            foreach (var worksheetPart in document.WorkbookPart.WorksheetParts)
            {
               var worksheet = worksheetPart.Worksheet;
               var sheetData = worksheet.GetFirstChild<SheetData>();
               if (sheetData == null)
               {
                  continue;
               }

               var widths = new Dictionary<int, double>();
               foreach (var row in sheetData.Elements<Row>())
               {
                  int columnIndex = 0;
                  foreach (var cell in row.Elements<Cell>())
                  {
                     // Number cells are measured by their stored text and inline strings by their
                     // text; an empty cell counts as zero characters plus the padding.
                     var text = cell.InlineString?.InnerText ?? cell.CellValue?.Text ?? string.Empty;
                     var width = text.Split('\n').Max(line => line.Length) + 2d;
                     // Columns are counted by position within the row; this matches the references
                     // SaveWorkbook writes, since it leaves no gaps.
                     widths[columnIndex] = Math.Max(widths.TryGetValue(columnIndex, out var current) ? current : MinColumnWidth, Math.Min(width, MaxColumnWidth));
                     columnIndex++;
                  }
               }

               if (!widths.Any())
               {
                  continue;
               }

               worksheet.RemoveAllChildren<Columns>();
               var columns = new Columns();
               foreach (var width in widths.OrderBy(w => w.Key))
               {
                  columns.Append(new Column { Min = (uint)width.Key + 1, Max = (uint)width.Key + 1, Width = width.Value, CustomWidth = true });
               }

               // The Columns element has to come before SheetData for the worksheet to follow the
               // spreadsheet schema; any earlier column widths were removed just above.
               worksheet.InsertBefore(columns, sheetData);
               worksheet.Save();
            }
         }
      }

      private static Cell CreateCell(object value)
      {
         switch (value)
         {
            // Null becomes an empty cell with no type; it still takes its place in the row and its
            // style.
            case null:
               return new Cell();
            case int _:
            case long _:
            case double _:
            case float _:
            case decimal _:
               return new Cell
               {
                  DataType = CellValues.Number,
                  CellValue = new CellValue(Convert.ToString(value, CultureInfo.InvariantCulture))
               };
            // Any other type, bools and dates included, is stored as its ToString text, with
            // spaces kept.
            default:
               return new Cell
               {
                  DataType = CellValues.InlineString,
                  InlineString = new InlineString(new Text(value.ToString()) { Space = SpaceProcessingModeValues.Preserve })
               };
         }
      }

      private static Stylesheet CreateStylesheet(List<(double FontSize, bool IsBold)> styles)
      {
         var fonts = new Fonts();
         var cellFormats = new CellFormats();
         foreach (var style in styles)
         {
            var font = new Font();
            if (style.IsBold)
            {
               font.Append(new Bold());
            }

            font.Append(new FontSize { Val = style.FontSize });
            fonts.Append(font);
            // FontId points at the font just appended, so font and format indexes both equal the
            // style's position in the list.
            cellFormats.Append(new CellFormat { FontId = (uint)(fonts.Count() - 1), FillId = 0, BorderId = 0, ApplyFont = true });
         }

         return new Stylesheet(
            fonts,
            new Fills(new Fill(new PatternFill { PatternType = PatternValues.None }), new Fill(new PatternFill { PatternType = PatternValues.Gray125 })),
            new Borders(new Border()),
            cellFormats);
      }

      /// <summary>
      /// Worksheet names are at most 31 characters, unique, and hold none of : \ / ? * [ ].
      /// </summary>
      private static string GetSheetName(string title, uint sheetId, HashSet<string> usedNames)
      {
         // Characters not allowed in sheet names are removed: the title Q1/Q2 becomes Q1Q2.
         var name = new string((title ?? string.Empty).Where(c => ":\\/?*[]".IndexOf(c) < 0).ToArray()).Trim();
         if (string.IsNullOrEmpty(name))
         {
            name = $"Sheet{sheetId}";
         }

         if (name.Length > MaxSheetNameLength)
         {
            name = name.Substring(0, MaxSheetNameLength);
         }

         var uniqueName = name;
         // Names compare without regard to case, so a second Q1Q2 becomes "Q1Q2 (2)". A full
         // 31-character name is cut to 27 characters before " (2)" is added, so the result stays
         // within the limit.
         for (int suffix = 2; usedNames.Contains(uniqueName); suffix++)
         {
            var ending = $" ({suffix})";
            uniqueName = name.Substring(0, Math.Min(name.Length, MaxSheetNameLength - ending.Length)) + ending;
         }

         usedNames.Add(uniqueName);
         return uniqueName;
      }

      private static string GetColumnName(int columnIndex)
      {
         var name = string.Empty;
         // Bijective base 26, so columnIndex 27 starts at 28: (28 - 1) % 26 = 1 gives B, then (28
         // - 1) / 26 = 1 gives A, producing AB.
         for (int index = columnIndex + 1; index > 0; index = (index - 1) / 26)
         {
            name = (char)('A' + (index - 1) % 26) + name;
         }

         return name;
      }
   }
}
