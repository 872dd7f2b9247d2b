using System.IO;
using Microsoft.VisualBasic.FileIO;
using ObroLix.ProjectManagement.Views;
using Xunit;

namespace BIMPro.Tests.ProjectManagement
{
    // The drawings data validation dialog exports its rows to a CSV file, one line a row under the column headers.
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
    }
}
