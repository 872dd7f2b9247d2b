/*
 * Exposes the stick pin clip anchor to MEF under the PrimaryAnchor contract, and names it by its
 * enum description. It chooses its dimension row by comparing drop length against WireLength, not
 * by matching the description text.
 */
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors.Dimensions;
using BradeLia.Net.Extensions.Primitives;
using System;
using System.ComponentModel.Composition;
using System.Linq;

namespace DirectShapeModel.PrimaryAnchors.Models
{
    [Export(typeof(PrimaryAnchor))]
    class BraterioStickEPin90Clip : PrimaryAnchor<StickPin90ClipAssemblyDimensions>
    {
        public override RodTopHardware RodTopHardware => RodTopHardware.StickE;
        public override string Description => RodTopHardware.GetDescription();
        public override string GetFullName()
        {
            return RodTopHardware.GetDescription();
        }

        protected override Func<StickPin90ClipAssemblyDimensions, bool> DimensionFilter => (d) => d.DropLength.Value > WireLength;

        /// <summary>
        /// Takes the first row, in catalog order, whose drop length strictly exceeds WireLength;
        /// failing that, it takes the row with the longest drop. For example, rows 6, 12, 18 with
        /// WireLength 10 give 12, and with 20 give 18. The result is null when the catalog is null
        /// or empty.
        /// </summary>
        protected override StickPin90ClipAssemblyDimensions Dimension
        {
            get
            {
                var dim = _dimensions?.FirstOrDefault(DimensionFilter);

                if (dim == null)
                    dim = _dimensions?.OrderBy(d => d.DropLength.Value).LastOrDefault();

                return dim;
            }
        }
    }
}
