/*
 * Holds a format specifier; "s" is .NET's sortable ISO 8601 date-time pattern.
 */
namespace Brimeto.Library.Data.Core
{
    public static class Format
    {
        public const string DATETIME_ISO_8601 = "s";
    }
}
