/*
 * Holds a fixed table of split ring hanger sizes and picks the entry that fits a given pipe size.
 * Each entry is built by the protected constructor, which derives the base class's top extension
 * and rod take-out from the pipe size, the B dimension and a constant material thickness. The
 * static constructor fills the table once, before the first call to GetDimensionsBySize. Lookup
 * walks the table in order and clamps to the largest entry when nothing is big enough.
 */
using System.Linq;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Model.Hangers.Dimensions.Base;
using BradeLia.Maths.Units;
using System.Collections.Generic;
using BradeLia.Maths.Geometry;

namespace DirectShapeControl.Model.Hangers.Dimensions
{
    public class SplitRingHangerDimensions : MonoRodHangerDimensions
    {
        /// <summary>
        /// Ascending by MepSize; GetDimensionsBySize relies on this order to return the smallest
        /// entry that fits.
        /// </summary>
        private static readonly IEnumerable<SplitRingHangerDimensions> _dimensions;

        public Length B { get; private set; }
        public double SidePartSize = 0.066;
        /// <summary>
        /// The same material thickness is passed to both computed values and also directly to the
        /// base; the rod take-out is the pipe radius plus that thickness.
        /// </summary>
        protected SplitRingHangerDimensions(Length mepSize, Length rodSize, Length b) : base(mepSize, rodSize, 
            ComputeTopExtension(b, mepSize, new Length(0.02, LengthUnits.FractionalFootInches)), 
            new Length(0.02, LengthUnits.FractionalFootInches), 
            new Length(0.05, LengthUnits.FractionalFootInches), 
            new Length(0), 
            ComputeTopRodTakeOut(mepSize, new Length(0.02, LengthUnits.FractionalFootInches)), 
            new Length(0))
        {
            B = b;
        }

        /// <summary>
        /// Compares against MepSize.Value, so the argument must be in the same unit as that value;
        /// a value equal to an entry's size returns that entry.
        /// </summary>
        public static SplitRingHangerDimensions GetDimensionsBySize(double mepSize)
        {
            foreach (var item in _dimensions)
            {
                if(mepSize <= item.MepSize.Value)
                {
                    return item;
                }
            }
            // Reached when mepSize exceeds every entry, so oversized pipes get the 4" entry rather
            // than null.
            return _dimensions.Last();
        }

        static SplitRingHangerDimensions()
        {
            // Rod size is 3/8" up to the 2" pipe and 1/2" from 2 1/2" upward.
            _dimensions = new List<SplitRingHangerDimensions>
            {
                new SplitRingHangerDimensions(new Length("0' 0 3/8\""), new Length("0' 0 3/8\""), new Length("0' 0 9/16\"")),
                new SplitRingHangerDimensions(new Length("0' 0 1/2\""), new Length("0' 0 3/8\""), new Length("0' 0 11/16\"")),
                new SplitRingHangerDimensions(new Length("0' 0 3/4\""), new Length("0' 0 3/8\""), new Length("0' 0 7/8\"")),
                new SplitRingHangerDimensions(new Length("0' 1\""), new Length("0' 0 3/8\""), new Length("0' 1\"")),
                new SplitRingHangerDimensions(new Length("0' 1 1/4\""), new Length("0' 0 3/8\""), new Length("0' 1 1/8\"")),
                new SplitRingHangerDimensions(new Length("0' 1 1/2\""), new Length("0' 0 3/8\""), new Length("0' 1 5/16\"")),
                new SplitRingHangerDimensions(new Length("0' 2\""), new Length("0' 0 3/8\""), new Length("0' 1 1/2\"")),
                new SplitRingHangerDimensions(new Length("0' 2 1/2\""), new Length("0' 0 1/2\""), new Length("0' 1 7/8\"")),
                new SplitRingHangerDimensions(new Length("0' 3\""), new Length("0' 0 1/2\""), new Length("0' 2 1/8\"")),
                new SplitRingHangerDimensions(new Length("0' 4\""), new Length("0' 0 1/2\""), new Length("0' 2 3/4\""))
            };
        }

        private static Length ComputeTopExtension(Length b, Length mepSize, Length materialThickness)
        {
            // For the 3/8" entry with B = 9/16": 9/16" minus 3/16" gives 3/8", less half the
            // material thickness.
            return b - mepSize / 2 - materialThickness / 2;
        }

        private static Length ComputeTopRodTakeOut(Length mepSize, Length materialThickness)
        {
            return mepSize / 2 + materialThickness;
        }
    }
}
