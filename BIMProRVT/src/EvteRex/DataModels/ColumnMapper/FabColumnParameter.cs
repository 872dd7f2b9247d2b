/*
 * Describes a fabrication column that a mapping rule can target, by name, optional custom column
 * ID and target table. isAssigned separates real columns from the "<None>" placeholder, and
 * IsEqual compares all three fields.
 */
using EvteRex.DataModels.ColumnMapper;
using System;
using System.Runtime.CompilerServices;

namespace EvteRex.DataModels.ColumnMapper
{
    public class FabColumnParameter : IColumnParameter
    {
        public string FabColumnName { get; set; }
        public string TableTarget { get; set; }
        public int? CustomColumnID { get; set; }


        public FabColumnParameter(string fabColumnName, int? id, string tableTarget)
        {
            FabColumnName = fabColumnName;
            CustomColumnID = id;
            TableTarget = tableTarget;
        }

        public bool isAssigned()
        {
            // Unassigned when the name is "<None>", the ID is 0, or the table target is null or
            // empty.
            return (FabColumnName != "<None>" && CustomColumnID != 0 && !String.IsNullOrEmpty(TableTarget));
        }

        public bool IsEqual(FabColumnParameter other)
        {
            return FabColumnName == other.FabColumnName &&
                   CustomColumnID == other.CustomColumnID &&
                   TableTarget == other.TableTarget;
        }

        public FabColumnParameter()
        {
        }
    }

}
