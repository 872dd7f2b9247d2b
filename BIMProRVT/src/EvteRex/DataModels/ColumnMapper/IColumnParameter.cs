/*
 * Declares one check that reports whether a column parameter is assigned.
 */
namespace EvteRex.DataModels.ColumnMapper
{
    internal interface IColumnParameter
    {
        bool isAssigned();
    }
}
