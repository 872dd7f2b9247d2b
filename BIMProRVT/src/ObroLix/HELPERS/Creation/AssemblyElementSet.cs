using Autodesk.Revit.DB;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.ElementSets;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.HELPERS.Creation
{
    /// <summary>
    /// An assembly (spool) with its elements. Its basis is the basis of its first straight, so
    /// a spool without straights has none.
    /// </summary>
    internal class AssemblyElementSet : IElementSet
    {
        internal AssemblyInstance Assembly { get; }

        internal List<BIMProElement_Revit> Elements { get; }

        internal IEnumerable<BIMProElement_Revit> Straights => Elements.Where(x => x.IsStraight);

        internal VectorBasis Basis => Straights.FirstOrDefault()?.Basis;

        public Element Element => Assembly;

        public List<Element> RelatedElements => Elements.Select(x => x.Element).ToList();

        /// <summary>
        /// The assembly's member elements, taken from the pool.
        /// </summary>
        internal AssemblyElementSet(AssemblyInstance assembly, BIMProElementPool elementPool)
            : this(assembly, assembly?.GetMemberIds().Select(id => elementPool[id] as BIMProElement_Revit))
        {
        }

        /// <summary>
        /// The given elements; the assembly may be null.
        /// </summary>
        internal AssemblyElementSet(Element assembly, IEnumerable<BIMProElement_Revit> elements)
        {
            Assembly = assembly as AssemblyInstance;
            Elements = elements?.Where(x => x != null).ToList() ?? new List<BIMProElement_Revit>();
        }
    }
}
