/*
 * Groups hanger type records under one HangerTypes value. The constructor copies the sequence with
 * ToList, so later changes to the source do not reach Types, and a null sequence throws.
 */
using System.Collections.Generic;
using System.Linq;
using DirectShapeControl.Model.Enums;

namespace DirectShapeControl.Model.DirectShapeHangerTypes
{
    internal class DirectShapeHangerTypesGroup
    {
        public HangerTypes HangerType { get; private set; }
        public IEnumerable<DirectShapeHangerType> Types { get; private set; }

        public DirectShapeHangerTypesGroup(HangerTypes hangerType, IEnumerable<DirectShapeHangerType> types)
        {
            HangerType = hangerType;
            Types = types.ToList();
        }
    }
}
