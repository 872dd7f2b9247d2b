/*
 * Holds a table of nine dimension rows keyed by rod diameter, from 1/4" to 1 1/2", and picks the
 * row for a requested rod size. The static constructor fills the list once before first use. Apart
 * from the first two entries, which are 3/8" then 1/4", the rows run in ascending diameter.
 * GetDimensionsBySize sorts the rows by diameter on every call and returns the smallest row whose
 * diameter covers the request, falling back to the last listed row when none does. Each column is
 * exposed through a property that only this type or a derived one can set.
 */
using System.Collections.Generic;
using System.Linq;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.WeldedBeamAttachment.WeldedBeamAttachmentDimensions
{
    internal class WeldedBeamAttachmentPofileDimensions
    {
        /// <summary>
        /// Never empty once the static constructor has run, and GetDimensionsBySize relies on that
        /// for its Last() fallback.
        /// </summary>
        private static readonly IEnumerable<WeldedBeamAttachmentPofileDimensions> _dimensions;

        /// <summary>
        /// The lookup key: GetDimensionsBySize compares requests against this property's Value.
        /// </summary>
        public Length RodDiameter { get; protected set; }
        public Length E { get; protected set; }
        public Length Ea { get; protected set; }
        public Length B { get; protected set; }
        public Length H { get; protected set; }
        public Length R { get; protected set; }
        public Length S { get; protected set; }
        public Length T { get; protected set; }
        /// <summary>
        /// Filled from the ninth argument of each row. It is 1/2" in every row except the 5/8" row,
        /// which has 3/4".
        /// </summary>
        public Length ScrewSize { get; protected set; }

        /// <summary>
        /// Each row passes nine Length values in constructor order: rod diameter, E, Ea, B, H, R,
        /// S, T, screw size. Values are written either as inches alone or as feet and inches, and
        /// all are parsed with LengthUnits.FractionalFootInches.
        /// </summary>
        static WeldedBeamAttachmentPofileDimensions()
        {
            // A new row can go anywhere for the sorted scan. The fallback, however, returns
            // whichever row is listed last, which is currently the 1 1/2" row, the largest.
            _dimensions = new List<WeldedBeamAttachmentPofileDimensions>
            {
                // ROD Dia. ,   E  ,      Ea,      B,  H,      R,     S,     T
                new WeldedBeamAttachmentPofileDimensions(new Length("3/8\"", LengthUnits.FractionalFootInches),
                    new Length("1 7/8\"", LengthUnits.FractionalFootInches),
                    new Length("2\"", LengthUnits.FractionalFootInches),
                    new Length("2\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 9/16\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 7/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 1 1/4\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 1/4\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches)),
                // ROD Dia. ,   E  ,      Ea,      B,  H,      R,     S,     T
                new WeldedBeamAttachmentPofileDimensions(new Length("1/4\"", LengthUnits.FractionalFootInches),
                    new Length("1 3/4\"", LengthUnits.FractionalFootInches),
                    new Length("2\"", LengthUnits.FractionalFootInches),
                    new Length("2\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 11/16\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 7/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 1 1/4\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 1/4\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches)),
                // ROD Dia. ,   E  ,      Ea,      B,  H,      R,     S,     T
                new WeldedBeamAttachmentPofileDimensions(new Length("1/2\"", LengthUnits.FractionalFootInches),
                    new Length("1 3/4\"", LengthUnits.FractionalFootInches),
                    new Length("2\"", LengthUnits.FractionalFootInches),
                    new Length("2\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 11/16\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 7/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 1 1/4\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 1/4\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches)),
                // ROD Dia. ,   E  ,      Ea,      B,  H,      R,     S,     T
                new WeldedBeamAttachmentPofileDimensions(new Length("5/8\"", LengthUnits.FractionalFootInches),
                    new Length("1 3/4\"", LengthUnits.FractionalFootInches),
                    new Length("2\"", LengthUnits.FractionalFootInches),
                    new Length("2\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 13/16\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 7/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 1 1/4\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 1/4\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches)),
                // ROD Dia. ,   E  ,      Ea,   B,         H,  R,  S,       T,    
                new WeldedBeamAttachmentPofileDimensions(new Length("3/4\"", LengthUnits.FractionalFootInches),
                    new Length("1 3/4\"", LengthUnits.FractionalFootInches),
                    new Length("2\"", LengthUnits.FractionalFootInches),
                    new Length("0' 2 1/2\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 15/16\"", LengthUnits.FractionalFootInches),
                    new Length("0' 1 1/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 1 3/4\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches)),
                // ROD Dia. ,   E  ,      Ea,   B,         H,  R,  S,       T
                new WeldedBeamAttachmentPofileDimensions(new Length("7/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 2 5/8\"", LengthUnits.FractionalFootInches),
                    new Length("3\"", LengthUnits.FractionalFootInches),
                    new Length("0' 2 1/2\"", LengthUnits.FractionalFootInches),
                    new Length("0' 1 1/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 1 1/4\"", LengthUnits.FractionalFootInches),
                    new Length("2\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches)),
                // ROD Dia. ,   E  ,      Ea,   B,         H,  R,  S,       T
                new WeldedBeamAttachmentPofileDimensions(new Length("1\"", LengthUnits.FractionalFootInches),
                    new Length("0' 2 3/4\"", LengthUnits.FractionalFootInches),
                    new Length("3\"", LengthUnits.FractionalFootInches),
                    new Length("3\"", LengthUnits.FractionalFootInches),
                    new Length("0' 1 1/4\"", LengthUnits.FractionalFootInches),
                    new Length("0' 1 1/2\"", LengthUnits.FractionalFootInches),
                    new Length("0' 2 1/2\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches)),
                // ROD Dia. ,   E  ,      Ea,   B,         H,  R,  S,       T
                new WeldedBeamAttachmentPofileDimensions(new Length("1 1/4\"", LengthUnits.FractionalFootInches),
                    new Length("0' 2 7/8\"", LengthUnits.FractionalFootInches),
                    new Length("3\"", LengthUnits.FractionalFootInches),
                    new Length("4\"", LengthUnits.FractionalFootInches),
                    new Length("0' 1 1/2\"", LengthUnits.FractionalFootInches),
                    new Length("2\"", LengthUnits.FractionalFootInches),
                    new Length("0' 2 1/2\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 5/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches)),
                // ROD Dia. ,  E  ,      Ea,    B,         H,  R,  S,         T
                new WeldedBeamAttachmentPofileDimensions(new Length("1 1/2\"", LengthUnits.FractionalFootInches),
                    new Length("0' 2 7/8\"", LengthUnits.FractionalFootInches),
                    new Length("4\"", LengthUnits.FractionalFootInches),
                    new Length("5\"", LengthUnits.FractionalFootInches),
                    new Length("0' 1 3/4\"", LengthUnits.FractionalFootInches),
                    new Length("0' 2 1/2\"", LengthUnits.FractionalFootInches),
                    new Length("3\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches))
            };
        }

        /// <summary>
        /// Protected, so instances come only from the table here or a derived type. The parameters
        /// are positional and all of type Length, so swapping two values in a row still compiles;
        /// keep the order E, Ea, B, H, R, S, T.
        /// </summary>
        protected WeldedBeamAttachmentPofileDimensions(Length rodDiameter, Length e, Length ea, Length b, Length h,
            Length r,
            Length s, Length t, Length screwSize)
        {
            RodDiameter = rodDiameter;
            E = e;
            Ea = ea;
            B = b;
            H = h;
            R = r;
            S = s;
            T = t;
            ScrewSize = screwSize;
        }

        /// <summary>
        /// rodDiameter is compared with RodDiameter.Value, so it must be in the same unit as that
        /// value. Because OrderBy is deferred over the static list, the sort is redone on every
        /// call.
        /// </summary>
        public static WeldedBeamAttachmentPofileDimensions GetDimensionsBySize(double rodDiameter)
        {
            // Sorted order is 1/4", 3/8", 1/2", 5/8", 3/4", 7/8", 1", 1 1/4", 1 1/2". Example: a
            // request equal to the 1/4" value returns the 1/4" row. Scanning in listed order
            // instead would return the 3/8" row, since 1/4" is not above it. A request between the
            // 3/4" and 7/8" values returns the 7/8" row.
            foreach (var dimension in _dimensions.OrderBy(d => d.RodDiameter.Value))
                if (rodDiameter <= dimension.RodDiameter.Value)
                    return dimension;
            // Reached only when the request exceeds all nine diameters. Last() takes declaration
            // order, which here yields the 1 1/2" row, so oversized rods get the largest row
            // rather than an error.
            return _dimensions.Last();
        }
    }
}
