// Stand-in for Microsoft.Office.Interop.Excel (not served here: no Excel on this machine): plain objects that keep what is set on them; nothing is shown or saved.
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public bool Visible { get; set; }

        public Workbooks Workbooks { get; } = new Workbooks();
    }

    public class Workbooks
    {
        private readonly List<Workbook> _workbooks = new List<Workbook>();

        public Workbook Add(object template)
        {
            var workbook = new Workbook();
            _workbooks.Add(workbook);
            return workbook;
        }
    }

    public class Workbook
    {
        public Sheets Worksheets { get; } = new Sheets();
    }

    /// <summary>The worksheets of a workbook, numbered from 1; a new workbook has one.</summary>
    public class Sheets
    {
        private readonly List<Worksheet> _sheets = new List<Worksheet> { new Worksheet() };

        public object this[object index] => _sheets[(int)index - 1];
    }

    public class Worksheet
    {
        private readonly Dictionary<string, Range> _ranges = new Dictionary<string, Range>();

        public Worksheet()
        {
            Range = new Range(this);
        }

        /// <summary>Indexed as Range[cell1, cell2]: the same range object each time for the same cells.</summary>
        public Range Range { get; }

        public Range Columns { get; } = new Range(null);

        internal Range GetRange(object cell1, object cell2)
        {
            string key = cell1 + ":" + cell2;
            if (!_ranges.TryGetValue(key, out Range range))
            {
                range = new Range(this);
                _ranges[key] = range;
            }
            return range;
        }
    }

    public class Range
    {
        private readonly Worksheet _worksheet;

        internal Range(Worksheet worksheet)
        {
            _worksheet = worksheet;
        }

        public Range this[object cell1, object cell2] => _worksheet.GetRange(cell1, cell2);

        /// <summary>Set by the plug-in through reflection (InvokeMember "Value").</summary>
        public object Value { get; set; }

        public Font Font { get; } = new Font();

        public XlVAlign VerticalAlignment { get; set; }

        public XlHAlign HorizontalAlignment { get; set; }

        public double ColumnWidth { get; set; }
    }

    public class Font
    {
        public bool Bold { get; set; }

        public bool Underline { get; set; }
    }

    public enum XlVAlign
    {
        xlVAlignCenter
    }

    public enum XlHAlign
    {
        xlHAlignLeft,
        xlHAlignCenter
    }
}
