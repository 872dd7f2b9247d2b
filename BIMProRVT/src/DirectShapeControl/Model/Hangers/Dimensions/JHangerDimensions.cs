/*
 * Holds a fixed table of J-hanger sizes and picks one row for a given pipe size. Each row is built
 * through the private constructor, which maps its thirteen table values onto the mono-rod
 * crossbolt base and derives the rod extension below from B, rod take-out and material thickness.
 * GetDimensionsBySize walks the table in its written, ascending order and returns the first row
 * that is large enough, falling back to the largest row; MaxMepSize reports that largest size.
 * Rows are shared static instances, and MepSize, MaterialThickness and MaterialWidth keep public
 * setters from HangerDimensions, so a change made through one caller is seen by every later
 * lookup.
 */
using System.Collections.Generic;
using System.Linq;
using DirectShapeControl.Model.Hangers.Dimensions.Base;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Hangers.Dimensions
{
    /// <summary>
    /// A J-hanger row: the lettered columns A to E plus Width and Length, on top of the rod,
    /// crossbolt and material values it passes to its base. Instances exist only as rows of the
    /// static table, because the constructor is private.
    /// </summary>
    public class JHangerDimensions : MonoRodCrossboltHangerDimensions
    {
        /// <summary>
        /// Twelve rows, ascending by pipe size from 1/2" to 8 5/8". GetDimensionsBySize depends on
        /// this order, so a new row must be inserted in sorted position or smaller sizes after it
        /// are never reached. Arguments follow the constructor order: mepSize, A, B, C, D, E,
        /// crossbolt, width, top extension, material thickness, material width, rod take-out and
        /// length. The first seven are fractional foot-inch strings and the last six are decimal
        /// feet.
        /// </summary>
        private static readonly IEnumerable<JHangerDimensions> _dimensions = new List<JHangerDimensions>
        {
            new JHangerDimensions(new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches), // Pipe size, the below are all listed table columns
                       new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                       new Length("0' 2 5/8\"", LengthUnits.FractionalFootInches),
                       new Length("0' 1\"", LengthUnits.FractionalFootInches),
                       new Length("0' 1 5/8\"", LengthUnits.FractionalFootInches),
                       new Length("0' 13/32\"", LengthUnits.FractionalFootInches),
                       new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                       new Length(0.05625, LengthUnits.DecimalFeet),
                       new Length(0.0625, LengthUnits.DecimalFeet),
                       new Length(0.007475, LengthUnits.DecimalFeet),
                       new Length(0.05625, LengthUnits.DecimalFeet),
                       new Length(0.14058333, LengthUnits.DecimalFeet),
                       new Length(0.057291666, LengthUnits.DecimalFeet)),
            new JHangerDimensions(new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches), // Pipe size, the below are all listed table columns
                       new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                       new Length("0' 2 7/8\"", LengthUnits.FractionalFootInches),
                       new Length("0' 1\"", LengthUnits.FractionalFootInches),
                       new Length("0' 1 7/8\"", LengthUnits.FractionalFootInches),
                       new Length("0' 13/32\"", LengthUnits.FractionalFootInches),
                       new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                       new Length(0.072916667, LengthUnits.DecimalFeet),
                       new Length(0.0625, LengthUnits.DecimalFeet),
                       new Length(0.007475, LengthUnits.DecimalFeet),
                       new Length(0.05625, LengthUnits.DecimalFeet),
                       new Length(0.160108333, LengthUnits.DecimalFeet),
                       new Length(0.052083333, LengthUnits.DecimalFeet)),
            new JHangerDimensions(new Length("0' 1 11/16\"", LengthUnits.FractionalFootInches), // Pipe size, the below are all listed table columns
                       new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                       new Length("0' 2 7/8\"", LengthUnits.FractionalFootInches),
                       new Length("0' 1\"", LengthUnits.FractionalFootInches),
                       new Length("0' 1 7/8\"", LengthUnits.FractionalFootInches),
                       new Length("0' 13/32\"", LengthUnits.FractionalFootInches),
                       new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                       new Length(0.072916667, LengthUnits.DecimalFeet),
                       new Length(0.0625, LengthUnits.DecimalFeet),
                       new Length(0.007475, LengthUnits.DecimalFeet),
                       new Length(0.05625, LengthUnits.DecimalFeet),
                       new Length(0.160108333, LengthUnits.DecimalFeet),
                       new Length(0.052083333, LengthUnits.DecimalFeet)),
            new JHangerDimensions(new Length("0' 1 15/16\"", LengthUnits.FractionalFootInches), // Pipe size, the below are all listed table columns
                       new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                       new Length("0' 3 9/16\"", LengthUnits.FractionalFootInches),
                       new Length("0' 1 1/16\"", LengthUnits.FractionalFootInches),
                       new Length("0' 2 1/2\"", LengthUnits.FractionalFootInches),
                       new Length("0' 13/32\"", LengthUnits.FractionalFootInches),
                       new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                       new Length(0.1041667, LengthUnits.DecimalFeet),
                       new Length(0.1041667, LengthUnits.DecimalFeet),
                       new Length(0.00871666667, LengthUnits.DecimalFeet),
                       new Length(0.09375, LengthUnits.DecimalFeet),
                       new Length(0.21208333, LengthUnits.DecimalFeet),
                       new Length(0.072916667, LengthUnits.DecimalFeet)),
            new JHangerDimensions(new Length("0' 2 3/8\"", LengthUnits.FractionalFootInches), // Pipe size, the below are all listed table columns
                       new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                       new Length("0' 3 3/4\"", LengthUnits.FractionalFootInches),
                       new Length("0' 1 1/8\"", LengthUnits.FractionalFootInches),
                       new Length("0' 2 5/8\"", LengthUnits.FractionalFootInches),
                       new Length("0' 13/32\"", LengthUnits.FractionalFootInches),
                       new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                       new Length(0.11458333, LengthUnits.DecimalFeet),
                       new Length(0.11458333, LengthUnits.DecimalFeet),
                       new Length(0.00871666667, LengthUnits.DecimalFeet),
                       new Length(0.09375, LengthUnits.DecimalFeet),
                       new Length(0.224741667, LengthUnits.DecimalFeet),
                       new Length(0.0677083333, LengthUnits.DecimalFeet)),
            new JHangerDimensions(new Length("0' 2 7/8\"", LengthUnits.FractionalFootInches), // Pipe size, the below are all listed table columns
                       new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches),
                       new Length("0' 4 7/16\"", LengthUnits.FractionalFootInches),
                       new Length("0' 1 1/8\"", LengthUnits.FractionalFootInches),
                       new Length("0' 3 5/16\"", LengthUnits.FractionalFootInches),
                       new Length("0' 9/16\"", LengthUnits.FractionalFootInches),
                       new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches),
                       new Length(0.125, LengthUnits.DecimalFeet),
                       new Length(0.125, LengthUnits.DecimalFeet),
                       new Length(0.0124583333, LengthUnits.DecimalFeet),
                       new Length(0.09375, LengthUnits.DecimalFeet),
                       new Length(0.268491667, LengthUnits.DecimalFeet),
                       new Length(0.072916667, LengthUnits.DecimalFeet)),
            new JHangerDimensions(new Length("0' 3 1/2\"", LengthUnits.FractionalFootInches), // Pipe size, the below are all listed table columns
                       new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches),
                       new Length("0' 4 7/8\"", LengthUnits.FractionalFootInches),
                       new Length("0' 1 1/8\"", LengthUnits.FractionalFootInches),
                       new Length("0' 3 3/4\"", LengthUnits.FractionalFootInches),
                       new Length("0' 9/16\"", LengthUnits.FractionalFootInches),
                       new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches),
                       new Length(0.1458333, LengthUnits.DecimalFeet),
                       new Length(0.1458333, LengthUnits.DecimalFeet),
                       new Length(0.0124583333, LengthUnits.DecimalFeet),
                       new Length(0.09375, LengthUnits.DecimalFeet),
                       new Length(0.301041667, LengthUnits.DecimalFeet),
                       new Length(0.072916667, LengthUnits.DecimalFeet)),
            new JHangerDimensions(new Length("0' 4\"", LengthUnits.FractionalFootInches), // Pipe size, the below are all listed table columns
                       new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches),
                       new Length("0' 5 3/16\"", LengthUnits.FractionalFootInches),
                       new Length("0' 1 1/8\"", LengthUnits.FractionalFootInches),
                       new Length("0' 4 1/16\"", LengthUnits.FractionalFootInches),
                       new Length("0' 9/16\"", LengthUnits.FractionalFootInches),
                       new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches),
                       new Length(0.166667, LengthUnits.DecimalFeet),
                       new Length(0.166667, LengthUnits.DecimalFeet),
                       new Length(0.0137, LengthUnits.DecimalFeet),
                       new Length(0.09375, LengthUnits.DecimalFeet),
                       new Length(0.323958333, LengthUnits.DecimalFeet),
                       new Length(0.078125, LengthUnits.DecimalFeet)),
            new JHangerDimensions(new Length("0' 4 1/2\"", LengthUnits.FractionalFootInches), // Pipe size, the below are all listed table columns
                       new Length("0' 0 5/8\"", LengthUnits.FractionalFootInches),
                       new Length("0' 6 1/8\"", LengthUnits.FractionalFootInches),
                       new Length("0' 1 1/8\"", LengthUnits.FractionalFootInches),
                       new Length("0' 5\"", LengthUnits.FractionalFootInches),
                       new Length("0' 9/16\"", LengthUnits.FractionalFootInches),
                       new Length("0' 0 5/8\"", LengthUnits.FractionalFootInches),
                       new Length(0.208333, LengthUnits.DecimalFeet),
                       new Length(0.1875, LengthUnits.DecimalFeet),
                       new Length(0.0137, LengthUnits.DecimalFeet),
                       new Length(0.1125, LengthUnits.DecimalFeet),
                       new Length(0.388541667, LengthUnits.DecimalFeet),
                       new Length(0.0833333, LengthUnits.DecimalFeet)),
            new JHangerDimensions(new Length("0' 5 5/8\"", LengthUnits.FractionalFootInches), // Pipe size, the below are all listed table columns
                       new Length("0' 0 5/8\"", LengthUnits.FractionalFootInches),
                       new Length("0' 6 3/4\"", LengthUnits.FractionalFootInches),
                       new Length("0' 1 1/8\"", LengthUnits.FractionalFootInches),
                       new Length("0' 5 5/8\"", LengthUnits.FractionalFootInches),
                       new Length("0' 9/16\"", LengthUnits.FractionalFootInches),
                       new Length("0' 0 5/8\"", LengthUnits.FractionalFootInches),
                       new Length(0.25, LengthUnits.DecimalFeet),
                       new Length(0.208333, LengthUnits.DecimalFeet),
                       new Length(0.01868333333, LengthUnits.DecimalFeet),
                       new Length(0.1125, LengthUnits.DecimalFeet),
                       new Length(0.433983333, LengthUnits.DecimalFeet),
                       new Length(0.0833333, LengthUnits.DecimalFeet)),
            new JHangerDimensions(new Length("0' 6 5/8\"", LengthUnits.FractionalFootInches), // Pipe size, the below are all listed table columns
                       new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches),
                       new Length("0' 7 3/4\"", LengthUnits.FractionalFootInches),
                       new Length("0' 1 1/4\"", LengthUnits.FractionalFootInches),
                       new Length("0' 6 1/2\"", LengthUnits.FractionalFootInches),
                       new Length("0' 9/16\"", LengthUnits.FractionalFootInches),
                       new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches),
                       new Length(0.333333, LengthUnits.DecimalFeet),
                       new Length(0.2291667, LengthUnits.DecimalFeet),
                       new Length(0.019925, LengthUnits.DecimalFeet),
                       new Length(0.13125, LengthUnits.DecimalFeet),
                       new Length(0.500258333, LengthUnits.DecimalFeet),
                       new Length(0.0989583333, LengthUnits.DecimalFeet)),
            new JHangerDimensions(new Length("0' 8 5/8\"", LengthUnits.FractionalFootInches), // Pipe size, the below are all listed table columns
                       new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches),
                       new Length("0' 9 1/4\"", LengthUnits.FractionalFootInches),
                       new Length("0' 1 1/4\"", LengthUnits.FractionalFootInches),
                       new Length("0' 8\"", LengthUnits.FractionalFootInches),
                       new Length("0' 9/16\"", LengthUnits.FractionalFootInches),
                       new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches),
                       new Length(0.416667, LengthUnits.DecimalFeet),
                       new Length(0.25, LengthUnits.DecimalFeet),
                       new Length(0.019925, LengthUnits.DecimalFeet),
                       new Length(0.13125, LengthUnits.DecimalFeet),
                       new Length(0.612758333, LengthUnits.DecimalFeet),
                       new Length(0.109375, LengthUnits.DecimalFeet))
        };

        /// <summary>
        /// Evaluated once, when the type is initialised, and only because _dimensions is declared
        /// above it: static initialisers run in text order, so moving this line higher would run
        /// Select on a null field and fail type initialisation. With the current table it yields
        /// the 8 5/8" row's size, and later edits to a row's MepSize do not change it.
        /// </summary>
        public static Length MaxMepSize { get; } = _dimensions.Select(d => d.MepSize).Max();

        /// <summary>
        /// Lettered columns kept as given. A is also passed to the base as RodSize, and B feeds the
        /// derived rod extension below; C, D and E have no derived use in this class.
        /// </summary>
        public Length A { get; protected set; }
        public Length B { get; protected set; }
        public Length C { get; protected set; }
        public Length D { get; protected set; }
        public Length E { get; protected set; }

        /// <summary>
        /// Width is the eighth table value and Length the thirteenth, both stored unchanged and
        /// used for nothing else in this class.
        /// </summary>
        public Length Width { get; protected set; }
        public Length Length { get; protected set; }

        /// <summary>
        /// Maps the table columns onto the base: A becomes RodSize, crossBolt becomes CrossBolt,
        /// materialThickness is passed twice (once as itself and once as DistanceBetweenNuts), and
        /// RodExtensionBelow is B minus rodTakeOut minus materialThickness. Because the base then
        /// adds DistanceBetweenNuts back, HangerRodLengthExtension always works out to B minus
        /// rodTakeOut.
        /// </summary>
        private JHangerDimensions(Length mepSize, Length a, Length b, Length c, Length d, Length e,
                                 Length crossBolt, Length width, Length topExtension, Length materialThickness, Length materialWidth,
                                 Length rodTakeOut, Length length)
            : base(
                mepSize, a, topExtension, materialThickness, materialWidth, crossBolt, materialThickness,
                rodTakeOut, b - rodTakeOut - materialThickness)
        {
            // The base values are already set when these assignments run. For the first row,
            // taking everything in feet, B = 2 5/8" = 0.21875, so RodExtensionBelow = 0.21875 -
            // 0.14058333 - 0.007475 = 0.07069167, and HangerRodLengthExtension = 0.07069167 +
            // 0.007475 = 0.07816667, which is B minus rod take-out.
            A = a;
            B = b;
            C = c;
            D = d;
            E = e;
            Width = width;
            Length = length;
        }

        /// <summary>
        /// Takes a raw double and compares it against each row's MepSize.Value, so the caller must
        /// pass it in the same unit that Value carries. It never returns null: it returns one of
        /// the shared table instances, so a caller that changes it changes the row for everyone.
        /// </summary>
        public static JHangerDimensions GetDimensionsBySize(double mepSize)
        {
            // Stops at the first match, so the result depends entirely on the table being sorted
            // ascending.
            foreach (var item in _dimensions)
            {
                // Using <= means an exact size returns its own row, and a size between two rows
                // rounds up to the larger. A value equal to the 3/4" row's Value returns that row;
                // one slightly above it returns the 1 11/16" row. Zero or negative input matches
                // the first row.
                if (mepSize <= item.MepSize.Value)
                    return item;
            }
            // Sizes above every row fall back to the 8 5/8" row instead of failing. A caller can
            // only tell that the size was exceeded by comparing its input against MaxMepSize.
            return _dimensions.Last();
        }
    }
}
