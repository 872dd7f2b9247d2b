using System.IO;
using System;
using Microsoft.VisualBasic.FileIO;
using ObroLix.DrawingAndProductivity.UI;
using ObroLix.ProjectManagement.Views;
using Xunit;

namespace BIMPro.Tests.ProjectManagement
{
    // The drawings data validation and the missing item validation dialogs export their rows to a CSV file, one
    // line a row under the column headers.
    public class MissingDataReportCsvTests
    {
        private static string[] fields(string csvLine)
        {
            using (var parser = new TextFieldParser(new StringReader(csvLine)) { HasFieldsEnclosedInQuotes = true })
            {
                parser.SetDelimiters(",");
                return parser.ReadFields();
            }
        }

        [Fact]
        public void ADescriptionWithACommaStaysInItsColumn()
        {
            var row = new FabProObjectView(null, "SP-101", "Cut", "Pipe, Carbon Steel, Sch 40", "Carbon Steel", "2\"", "Plain End", "Plain End");

            var line = fields(row.GetCSVLine());

            Assert.Equal(fields(FabProObjectView.CSVHeader).Length, line.Length);
            Assert.Equal(new[] { "SP-101", "Cut", "Pipe, Carbon Steel, Sch 40", "Carbon Steel", "2\"", "Plain End", "Plain End" }, line);
        }

        [Fact]
        public void AMissingItemNameWithACommaStaysInItsColumn()
        {
            var row = new BIMProMajItemInfo(null, "2F4A", "Elbow, 90", "SP-101", "Domestic Cold Water", 12, "Elbow, Long Radius",
                Guid.Empty, 2522, "\"(1, 2, 3)\"", "Copper", 1.5);

            var line = fields(row.GetCSVLine());

            Assert.Equal("Elbow, 90", line[1]);
            Assert.Equal("Elbow, Long Radius", line[6]);
            Assert.Equal("Copper", line[8]);
            Assert.Equal("(1, 2, 3)", line[10]);
            // The line ends with a delimiter, so it holds one empty field more than the header.
            Assert.Equal(fields(BIMProMajItemInfo.CSVHeader).Length + 1, line.Length);
        }
    }
}
