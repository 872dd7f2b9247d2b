/*
 * Exposes the powder-pin clip anchor to MEF under the PrimaryAnchor contract, and names it by its
 * enum description. It chooses its dimension row by comparing drop length against WireLength, not
 * by matching the description text.
 */
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors.Dimensions;
using System;
using System.Linq;
using BradeLia.Net.Extensions.Primitives;
using System.ComponentModel.Composition;

namespace DirectShapeModel.PrimaryAnchors.Models
{
    [Export(typeof(PrimaryAnchor))]
    class BraterioPowderPin90Clip : PrimaryAnchor<PowderPin90ClipAssemblyDimensions>
    {
        public override RodTopHardware RodTopHardware => RodTopHardware.PowderPin;
        public override string Description => RodTopHardware.GetDescription();
        public override string GetFullName()
        {
            return RodTopHardware.GetDescription();
        }

        protected override Func<PowderPin90ClipAssemblyDimensions, bool> DimensionFilter => (d) => d.DropLength.Value > WireLength;

        /// <summary>
        /// Takes the first row, in catalog order, whose drop length strictly exceeds WireLength;
        /// failing that, it takes the row with the longest drop. For example, rows 6, 12, 18 with
        /// WireLength 10 give 12, and with 20 or 18 give 18. The result is null when the catalog is
        /// null or empty.
        /// </summary>
        protected override PowderPin90ClipAssemblyDimensions Dimension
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
