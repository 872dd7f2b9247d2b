using BradeLia.PropertyData.PropertyDefinitions;

namespace FieldPoints
{
    /// <summary>
    /// A column of the point report: its id, fixed, and its header, which the user may rename.
    /// Imports match file headers against the header.
    /// </summary>
    public interface IPointReportingColDef
    {
        string Id { get; }

        string Header { get; set; }
    }

    /// <summary>
    /// A column for one of the point's own values.
    /// </summary>
    public class BuiltInColumn : IPointReportingColDef
    {
        public string Id { get; set; }

        public string Header { get; set; }

        public BuiltInColumn() { }

        public BuiltInColumn(string id, string header)
        {
            Id = id;
            Header = header;
        }
    }

    /// <summary>
    /// A column for one more parameter of the points. Its id is the parameter's key.
    /// </summary>
    public class CustomColumn : IPointReportingColDef
    {
        public PropertyKey PropertyKey { get; set; }

        public string Id => PropertyKey?.Key;

        public string Header { get; set; }

        /// <summary>
        /// Where the value comes from, e.g. "Shared Instance Parameter".
        /// </summary>
        public string Source { get; set; }

        public CustomColumn() { }

        public CustomColumn(PropertyKey propertyKey, string header, string source)
        {
            PropertyKey = propertyKey;
            Header = header;
            Source = source;
        }
    }
}
