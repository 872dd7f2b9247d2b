/*
 * Wraps an offset family instance as a dimensionable element that yields no dimension references.
 * GetDimensionReferences always returns a new empty list, and the constructor only stores the
 * element cast to FamilyInstance.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using ObroLix.HELPERS;

namespace Dimensions_Revit.Engine.DimensionableBIMProElements
{
    internal class DimensionableBPE_Family_Offset_4_4_2_2 : IDimensionableBIMProElement_4_4_2_2
    {
        public FamilyInstance Offset { get; set; }

        internal DimensionableBPE_Family_Offset_4_4_2_2(BIMProElement_Revit bimProElement, Dictionary<string, FamilyInstance>? existingReferencePoints)
            : base(bimProElement, existingReferencePoints, false)
        {
            Offset = bimProElement.Element as FamilyInstance;
        }

        public override List<DimensionableReference_4_4_2_2> GetDimensionReferences()
        {
            return new List<DimensionableReference_4_4_2_2>();
        }
    }
}
