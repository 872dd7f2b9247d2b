/*
 * Abstract base for an element group: it holds an integer owner id and a set of component ids,
 * which the constructor starts empty.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace ObroLix.HELPERS
{
    internal abstract class ElementGroup
    {
        internal int OwnerId { get; private protected set; }

        private protected HashSet<int> _componentIds { get; set; }

        private protected ElementGroup()
        {
            _componentIds = new HashSet<int>();
        }
    }
}
