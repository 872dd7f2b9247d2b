/*
 * Pairs one BIM parameter with one fabrication column for the item or the drawing context. Index
 * gives the rule's position.
 */
using EvteRex.DataModels.ColumnMapper;
using System;
using System.Runtime.CompilerServices;

namespace EvteRex.DataModels.ColumnMapper
{
    public class CustomColumnMapRule
    {
        #region Properties
        public CustomColumnContext Context { get; set; }
        public BIMColumnParameter BIMParameter { get; set; }
        public FabColumnParameter FabColumn { get; set; }
        public int Index { get; set; }
        #endregion
    }
}
