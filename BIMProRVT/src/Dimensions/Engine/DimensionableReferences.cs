/*
 * An abstract director keeps a list of named criteria, each pairing a filter over BIMProElement
 * sequences with a converter to IDimensionableBIMProElement, and a pool of ITraversable objects.
 * Subclasses supply the list.
 */
using Elements;
using BradeLia.Data;
using System;
using System.Collections.Generic;

namespace Dimensions.Engine
{
    internal abstract class DimensionableReference_Director
    {
        protected List<DimensionableReferenceCriteria> ReferenceBuilderMap { get; set; }
        internal Creation.ObjectPool<ITraversable> ElementPool { get; set; }

        internal DimensionableReference_Director(Creation.ObjectPool<ITraversable> elementPool)
        {
            // The abstract initializer runs inside the base constructor before ElementPool is
            // assigned, so an override still sees ElementPool unset.
            ReferenceBuilderMap = initialize_ReferenceBuilderMap();
            ElementPool = elementPool;
        }

        protected abstract List<DimensionableReferenceCriteria> initialize_ReferenceBuilderMap();
    }

    public class DimensionableReferenceCriteria
    {
        internal Func<IEnumerable<BIMProElement>, IEnumerable<BIMProElement>> GetSelection { get; set; }
        internal Func<BIMProElement, DimensionableBIMProElements.IDimensionableBIMProElement> GetIDimensionableBIMProElement { get; set; }
        internal string Name { get; set; }
    }
}
