/*
 * Exposes a read-only category name, Revit element type and item data set.
 */
using BradeLia;
using BradeLia.Common.Enumerations;
using BradeLia.Data;

namespace ZalraVel.Data
{
    public interface IServiceComputable
    {
        string CategoryName { get; }
        RevitElementType RevitElementType { get; }

        ItemDataSet ElementData { get; }
    }
}
