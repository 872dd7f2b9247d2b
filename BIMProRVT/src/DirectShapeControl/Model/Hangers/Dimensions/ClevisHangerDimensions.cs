/*
 * Builds a fixed table of clevis hanger dimension rows once, in the static constructor, and picks
 * one row for a requested size. Each row comes from the protected constructor. It stores the A to
 * E, overlap and bottom-material values on this class and forwards the rest to the
 * MonoRodCrossboltHangerDimensions base, together with a rod length worked out from b. Once the
 * table is built, the static constructor records the largest row size in MaxMepSize.
 * GetDimensionsBySize walks the rows in table order and returns the first one whose size reaches
 * the request, or the last row if none does. Because the table is ascending, that first match is
 * the smallest row that fits.
 */
using System.Collections.Generic;
using System.Linq;
using BradeLia.Maths.Units;
using DirectShapeControl.Model.Hangers.Dimensions.Base;

namespace DirectShapeControl.Model.Hangers.Dimensions
{
    /// <summary>
    /// Contains dimensional data for all clevis hangers in the BIMPro catalog.
    /// </summary>
    public class ClevisHangerDimensions : MonoRodCrossboltHangerDimensions
    {
        /// <summary>
        /// Gets the maximum MEP size of all clevis hanger assemblies.
        /// </summary>
        public static Length MaxMepSize { get; }

        /// <summary>
        /// Holds the single shared table of rows that every lookup reads. The declared type is
        /// IEnumerable, but the value assigned is a List, so enumerating it more than once
        /// (MaxMepSize and each GetDimensionsBySize call) walks the same stored rows and does not
        /// rebuild anything. The field is readonly, so only the static constructor can assign it.
        /// </summary>
        private static readonly IEnumerable<ClevisHangerDimensions> _dimensions;
        /// <summary>
        /// Runs once per application domain, before the first access to any static member,
        /// including MaxMepSize and GetDimensionsBySize. Any exception thrown while building the
        /// rows below, such as a Length string that fails to parse, surfaces at that first access
        /// wrapped in a TypeInitializationException. After that the type cannot be used.
        /// </summary>
        static ClevisHangerDimensions()
        {
            // Each row passes fourteen Lengths in the constructor's parameter order: mepSize, a,
            // b, c, d, e, crossBolt, overlap, rodExtnBelow, topLength, materialThickness,
            // bottomMaterialThikness, materialWidth, bottomMaterialWidth. Values mix fractional
            // foot-inch strings with decimal-foot numbers, so each one depends on how Length
            // parses or converts that unit. Rows must stay in ascending mepSize order, from 7/8"
            // up to 36". GetDimensionsBySize returns the first row that fits, so a row inserted
            // out of order would be picked ahead of smaller rows after it.
            _dimensions = new List<ClevisHangerDimensions>()
            {
                new ClevisHangerDimensions(new Length("0' 0 7/8\"", LengthUnits.FractionalFootInches),    // Minimum MEP size - 0.5 DN
                    new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches), new Length("0' 2 7/16\"", LengthUnits.FractionalFootInches),
                    new Length("0' 2 6/7\"", LengthUnits.FractionalFootInches), new Length("0' 1 1/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 2\"", LengthUnits.FractionalFootInches),     new Length("0' 0 1/4\"", LengthUnits.FractionalFootInches),
                    new Length(0.0625, LengthUnits.DecimalFeet), new Length(0.0625, LengthUnits.DecimalFeet), new Length(0.09375, LengthUnits.DecimalFeet), 
                    new Length(0.007475, LengthUnits.DecimalFeet), new Length(0.007475, LengthUnits.DecimalFeet),
                    new Length("0' 0 7/8\"", LengthUnits.FractionalFootInches), new Length("0' 0 7/8\"", LengthUnits.FractionalFootInches)),
                new ClevisHangerDimensions(new Length("0' 1 1/16\"", LengthUnits.FractionalFootInches),   // 0.75 DN
                    new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches), new Length("0' 2 5/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 3 5/32\"", LengthUnits.FractionalFootInches), new Length("0' 1 1/4\"", LengthUnits.FractionalFootInches),
                    new Length("0' 2 3/16\"", LengthUnits.FractionalFootInches), new Length("0' 0 1/4\"", LengthUnits.FractionalFootInches),
                    new Length(0.0625, LengthUnits.DecimalFeet), new Length(0.0625, LengthUnits.DecimalFeet), new Length(0.0833333, LengthUnits.DecimalFeet), 
                    new Length(0.007475, LengthUnits.DecimalFeet), new Length(0.007475, LengthUnits.DecimalFeet),
                    new Length("0' 0 7/8\"", LengthUnits.FractionalFootInches), new Length("0' 0 7/8\"", LengthUnits.FractionalFootInches)),
                new ClevisHangerDimensions(new Length("0' 1 3/8\"", LengthUnits.FractionalFootInches),      // 1.0 DN
                    new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches), new Length("0' 3 1/16\"", LengthUnits.FractionalFootInches),
                    new Length("0' 3 20/28\"", LengthUnits.FractionalFootInches), new Length("0' 1 5/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 2 5/8\"", LengthUnits.FractionalFootInches), new Length("0' 0 1/4\"", LengthUnits.FractionalFootInches),
                    new Length(0.0625, LengthUnits.DecimalFeet), new Length(0.0625, LengthUnits.DecimalFeet), new Length(0.0833333, LengthUnits.DecimalFeet), 
                    new Length(0.007475, LengthUnits.DecimalFeet), new Length(0.007475, LengthUnits.DecimalFeet),
                    new Length("0' 0 7/8\"", LengthUnits.FractionalFootInches), new Length("0' 0 7/8\"", LengthUnits.FractionalFootInches)),
                new ClevisHangerDimensions(new Length("0' 1 3/4\"", LengthUnits.FractionalFootInches),      // 1.25 DN
                    new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches), new Length("0' 3 3/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 4 7/32\"", LengthUnits.FractionalFootInches), new Length("0' 1 5/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 2 15/16\"", LengthUnits.FractionalFootInches), new Length("0' 0 1/4\"", LengthUnits.FractionalFootInches),
                    new Length(0.0625, LengthUnits.DecimalFeet), new Length(0.0625, LengthUnits.DecimalFeet), new Length(0.0833333, LengthUnits.DecimalFeet), 
                    new Length(0.007475, LengthUnits.DecimalFeet), new Length(0.007475, LengthUnits.DecimalFeet),
                    new Length("0' 0 7/8\"", LengthUnits.FractionalFootInches), new Length("0' 0 7/8\"", LengthUnits.FractionalFootInches)),
                new ClevisHangerDimensions(new Length("0' 2\"", LengthUnits.FractionalFootInches),          // 1.5 DN
                    new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches), new Length("0' 3 1/2\"", LengthUnits.FractionalFootInches),
                    new Length("0' 4 7/16\"", LengthUnits.FractionalFootInches), new Length("0' 1 1/2\"", LengthUnits.FractionalFootInches),
                    new Length("0' 3 1/16\"", LengthUnits.FractionalFootInches), new Length("0' 0 1/4\"", LengthUnits.FractionalFootInches),
                    new Length(0.0625, LengthUnits.DecimalFeet), new Length(0.0625, LengthUnits.DecimalFeet), new Length(0.1041667, LengthUnits.DecimalFeet), 
                    new Length(0.00871666667, LengthUnits.DecimalFeet), new Length(0.00871666667, LengthUnits.DecimalFeet),
                    new Length("0' 0 7/8\"", LengthUnits.FractionalFootInches), new Length("0' 0 7/8\"", LengthUnits.FractionalFootInches)),
                new ClevisHangerDimensions(new Length("0' 2 3/8\"", LengthUnits.FractionalFootInches),      // 2.0 DN
                    new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches), new Length("0' 3 3/4\"", LengthUnits.FractionalFootInches),
                    new Length("0' 4 15/16\"", LengthUnits.FractionalFootInches), new Length("0' 1 5/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 3 5/16\"", LengthUnits.FractionalFootInches), new Length("0' 0 1/4\"", LengthUnits.FractionalFootInches),
                    new Length(0.0625, LengthUnits.DecimalFeet), new Length(0.0625, LengthUnits.DecimalFeet), new Length(0.125, LengthUnits.DecimalFeet), 
                    new Length(0.00871666667, LengthUnits.DecimalFeet), new Length(0.00871666667, LengthUnits.DecimalFeet),
                    new Length("0' 0 7/8\"", LengthUnits.FractionalFootInches), new Length("0' 0 7/8\"", LengthUnits.FractionalFootInches)),
                new ClevisHangerDimensions(new Length("0' 2 7/8\"", LengthUnits.FractionalFootInches),      // 2.5 DN
                    new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches), new Length("0' 4 5/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 6 1/16\"", LengthUnits.FractionalFootInches), new Length("0' 2\"", LengthUnits.FractionalFootInches),
                    new Length("0' 4 1/16\"", LengthUnits.FractionalFootInches), new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                    new Length(0.119791667, LengthUnits.DecimalFeet), new Length(0.0833333, LengthUnits.DecimalFeet), new Length(0.1458333, LengthUnits.DecimalFeet),
                    new Length(0.0124583333, LengthUnits.DecimalFeet), new Length(0.0112083333, LengthUnits.DecimalFeet),
                    new Length("0' 1 3/16\"", LengthUnits.FractionalFootInches), new Length("0' 1 3/16\"", LengthUnits.FractionalFootInches)),
                new ClevisHangerDimensions(new Length("0' 3 1/2\"", LengthUnits.FractionalFootInches),      // 3.0 DN
                    new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches), new Length("0' 4 7/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 6 5/8\"", LengthUnits.FractionalFootInches), new Length("0' 1 13/16\"", LengthUnits.FractionalFootInches),
                    new Length("0' 4 1/4\"", LengthUnits.FractionalFootInches), new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                    new Length(0.119791667, LengthUnits.DecimalFeet), new Length(0.0833333, LengthUnits.DecimalFeet), new Length(0.1458333, LengthUnits.DecimalFeet),
                    new Length(0.0124583333, LengthUnits.DecimalFeet), new Length(0.0112083333, LengthUnits.DecimalFeet),
                    new Length("0' 1 3/16\"", LengthUnits.FractionalFootInches), new Length("0' 1 3/16\"", LengthUnits.FractionalFootInches)),
                new ClevisHangerDimensions(new Length("0' 4\"", LengthUnits.FractionalFootInches),          // 4.0 DN
                    new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches), new Length("0' 4 1/2\"", LengthUnits.FractionalFootInches),
                    new Length("0' 6 31/64\"", LengthUnits.FractionalFootInches), new Length("0' 1 1/4\"", LengthUnits.FractionalFootInches),
                    new Length("0' 3 7/8\"", LengthUnits.FractionalFootInches), new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                    new Length(0.1223958333, LengthUnits.DecimalFeet), new Length(0.0833333, LengthUnits.DecimalFeet), new Length(0.1875, LengthUnits.DecimalFeet),
                    new Length(0.0137, LengthUnits.DecimalFeet), new Length(0.0112083333, LengthUnits.DecimalFeet),
                    new Length("0' 1 3/16\"", LengthUnits.FractionalFootInches), new Length("0' 1 3/16\"", LengthUnits.FractionalFootInches)),
                new ClevisHangerDimensions(new Length("0' 4 1/2\"", LengthUnits.FractionalFootInches),      // 4.5 DN
                    new Length("0' 0 5/8\"", LengthUnits.FractionalFootInches), new Length("0' 5 1/2\"", LengthUnits.FractionalFootInches),
                    new Length("0' 7 12/16\"", LengthUnits.FractionalFootInches), new Length("0' 1 3/4\"", LengthUnits.FractionalFootInches),
                    new Length("0' 4 11/16\"", LengthUnits.FractionalFootInches), new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                    new Length(0.1171875, LengthUnits.DecimalFeet), new Length(0.1041667, LengthUnits.DecimalFeet), new Length(0.208333, LengthUnits.DecimalFeet),
                    new Length(0.0137, LengthUnits.DecimalFeet), new Length(0.0112083333, LengthUnits.DecimalFeet),
                    new Length("0' 1 3/16\"", LengthUnits.FractionalFootInches), new Length("0' 1 3/16\"", LengthUnits.FractionalFootInches)),
                new ClevisHangerDimensions(new Length("0' 5 5/8\"", LengthUnits.FractionalFootInches),      // 5.0 DN
                    new Length("0' 0 5/8\"", LengthUnits.FractionalFootInches), new Length("0' 6 1/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 8 7/8\"", LengthUnits.FractionalFootInches), new Length("0' 1 7/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 5 5/16\"", LengthUnits.FractionalFootInches), new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches),
                    new Length(0.1171875, LengthUnits.DecimalFeet), new Length(0.1041667, LengthUnits.DecimalFeet), new Length(0.25, LengthUnits.DecimalFeet),
                    new Length(0.01868333333, LengthUnits.DecimalFeet), new Length(0.0137, LengthUnits.DecimalFeet),
                    new Length("0' 1 1/4\"", LengthUnits.FractionalFootInches), new Length("0' 1 1/4\"", LengthUnits.FractionalFootInches)),
                new ClevisHangerDimensions(new Length("0' 6 5/8\"", LengthUnits.FractionalFootInches),      // 6.0 DN
                    new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches), new Length("0' 6 7/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 10 1/7\"", LengthUnits.FractionalFootInches), new Length("0' 1 5/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 6\"", LengthUnits.FractionalFootInches), new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches),
                    new Length(0.1328125, LengthUnits.DecimalFeet), new Length(0.125, LengthUnits.DecimalFeet), new Length(0.333333, LengthUnits.DecimalFeet),
                    new Length(0.019925, LengthUnits.DecimalFeet), new Length(0.0137, LengthUnits.DecimalFeet),
                    new Length("0' 1 1/2\"", LengthUnits.FractionalFootInches), new Length("0' 1 1/2\"", LengthUnits.FractionalFootInches)),
                new ClevisHangerDimensions(new Length("0' 8 5/8\"", LengthUnits.FractionalFootInches),      // 8.0 DN
                    new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches), new Length("0' 8 3/4\"", LengthUnits.FractionalFootInches),
                    new Length("0' 13 1/32\"", LengthUnits.FractionalFootInches), new Length("0' 2 1/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 7 7/8\"", LengthUnits.FractionalFootInches), new Length("0' 0 5/8\"", LengthUnits.FractionalFootInches),
                    new Length(0.1328125, LengthUnits.DecimalFeet), new Length(0.1458333, LengthUnits.DecimalFeet), new Length(0.416667, LengthUnits.DecimalFeet),
                    new Length(0.019925, LengthUnits.DecimalFeet), new Length(0.0137, LengthUnits.DecimalFeet),
                    new Length("0' 1 3/4\"", LengthUnits.FractionalFootInches), new Length("0' 1 3/4\"", LengthUnits.FractionalFootInches)),
                new ClevisHangerDimensions(new Length("0' 10 3/4\"", LengthUnits.FractionalFootInches),     // 10.0 DN
                    new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches), new Length("0' 10 3/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 15 3/4\"", LengthUnits.FractionalFootInches), new Length("0' 2 3/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 9 1/8\"", LengthUnits.FractionalFootInches), new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches),
                    new Length(0.1458333, LengthUnits.DecimalFeet), new Length(0.1458333, LengthUnits.DecimalFeet), new Length(0.5, LengthUnits.DecimalFeet),
                    new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches), new Length(0.019925, LengthUnits.DecimalFeet),
                    new Length("0' 1 3/4\"", LengthUnits.FractionalFootInches), new Length("0' 1 3/4\"", LengthUnits.FractionalFootInches)),
                new ClevisHangerDimensions(new Length("0' 12 3/4\"", LengthUnits.FractionalFootInches),     // 12 DN
                    new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches), new Length("0' 11 5/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 18\"", LengthUnits.FractionalFootInches), new Length("0' 2 1/2\"", LengthUnits.FractionalFootInches),
                    new Length("0' 10 1/2\"", LengthUnits.FractionalFootInches), new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches),
                    new Length(0.192708333, LengthUnits.DecimalFeet), new Length(0.1458333, LengthUnits.DecimalFeet), new Length(0.583333, LengthUnits.DecimalFeet),
                    new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                    new Length(0.019925, LengthUnits.DecimalFeet), new Length("0' 2\"", LengthUnits.FractionalFootInches),
                    new Length("0' 2\"", LengthUnits.FractionalFootInches)),
                new ClevisHangerDimensions(new Length("0' 14\"", LengthUnits.FractionalFootInches),         // 14.0 DN
                    new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches), new Length("0' 12 3/4\"", LengthUnits.FractionalFootInches),
                    new Length("0' 19 7/10\"", LengthUnits.FractionalFootInches), new Length("0' 2 5/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 11 1/4\"", LengthUnits.FractionalFootInches), new Length("0' 0 7/8\"", LengthUnits.FractionalFootInches),
                    new Length(0.19791667, LengthUnits.DecimalFeet), new Length(0.166667, LengthUnits.DecimalFeet), new Length(0.583333, LengthUnits.DecimalFeet),
                    new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches), new Length("0' 0 1/4\"", LengthUnits.FractionalFootInches),
                    new Length("0' 2\"", LengthUnits.FractionalFootInches), new Length("0' 2\"", LengthUnits.FractionalFootInches)),
                new ClevisHangerDimensions(new Length("0' 16\"", LengthUnits.FractionalFootInches),         // 16.0 DN
                    new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches), new Length("0' 14 1/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 22 1/8\"", LengthUnits.FractionalFootInches), new Length("0' 2 5/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 13 5/8\"", LengthUnits.FractionalFootInches), new Length("0' 1\"", LengthUnits.FractionalFootInches),
                    new Length(0.5, LengthUnits.DecimalFeet), new Length(0.166667, LengthUnits.DecimalFeet), new Length(0.666667, LengthUnits.DecimalFeet),
                    new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches), new Length("0' 0 1/4\"", LengthUnits.FractionalFootInches),
                    new Length("0' 2 1/2\"", LengthUnits.FractionalFootInches), new Length("0' 2 1/2\"", LengthUnits.FractionalFootInches)),
                new ClevisHangerDimensions(new Length("0' 18\"", LengthUnits.FractionalFootInches),         // 18.0 DN
                    new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches), new Length("0' 16 1/2\"", LengthUnits.FractionalFootInches),
                    new Length("0' 25 1/2\"", LengthUnits.FractionalFootInches), new Length("0' 3 1/2\"", LengthUnits.FractionalFootInches),
                    new Length("0' 15\"", LengthUnits.FractionalFootInches), new Length("0' 1 1/8\"", LengthUnits.FractionalFootInches),
                    new Length(0.2682291667, LengthUnits.DecimalFeet), new Length(0.166667, LengthUnits.DecimalFeet), new Length(0.75, LengthUnits.DecimalFeet),
                    new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches), new Length("0' 0 1/4\"", LengthUnits.FractionalFootInches),
                    new Length("0' 2 1/2\"", LengthUnits.FractionalFootInches), new Length("0' 2 1/2\"", LengthUnits.FractionalFootInches)),
                new ClevisHangerDimensions(new Length("0' 20\"", LengthUnits.FractionalFootInches),         // 20.0 DN
                    new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches), new Length("0' 18\"", LengthUnits.FractionalFootInches),
                    new Length("0' 28\"", LengthUnits.FractionalFootInches), new Length("0' 4 1/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 16 1/8\"", LengthUnits.FractionalFootInches), new Length("0' 1 1/4\"", LengthUnits.FractionalFootInches),
                    new Length(0.2369791667, LengthUnits.DecimalFeet), new Length(0.125, LengthUnits.DecimalFeet), new Length(0.833333, LengthUnits.DecimalFeet),
                    new Length("0' 0 5/8\"", LengthUnits.FractionalFootInches), new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 3\"", LengthUnits.FractionalFootInches), new Length("0' 3\"", LengthUnits.FractionalFootInches)),
                new ClevisHangerDimensions(new Length("0' 24\"", LengthUnits.FractionalFootInches),         // 24.0 DN
                    new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches), new Length("0' 20 1/4\"", LengthUnits.FractionalFootInches),
                    new Length("0' 32 1/4\"", LengthUnits.FractionalFootInches), new Length("0' 4 3/4\"", LengthUnits.FractionalFootInches),
                    new Length("0' 18 3/8\"", LengthUnits.FractionalFootInches), new Length("0' 1 1/4\"", LengthUnits.FractionalFootInches),
                    new Length(0.2317708333, LengthUnits.DecimalFeet), new Length(0.125, LengthUnits.DecimalFeet), new Length(0.833333, LengthUnits.DecimalFeet),
                    new Length("0' 0 5/8\"", LengthUnits.FractionalFootInches), new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 3\"", LengthUnits.FractionalFootInches), new Length("0' 3\"", LengthUnits.FractionalFootInches)),
                new ClevisHangerDimensions(new Length("0' 30\"", LengthUnits.FractionalFootInches),         // 30.0 DN
                    new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches), new Length("0' 25 1/2\"", LengthUnits.FractionalFootInches),
                    new Length("0' 40 1/2\"", LengthUnits.FractionalFootInches), new Length("0' 5 1/2\"", LengthUnits.FractionalFootInches),
                    new Length("0' 21 3/4\"", LengthUnits.FractionalFootInches), new Length("0' 1 1/4\"", LengthUnits.FractionalFootInches),
                    new Length(0.2317708333, LengthUnits.DecimalFeet), new Length(0.125, LengthUnits.DecimalFeet), new Length(1.25, LengthUnits.DecimalFeet),
                    new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches), new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 3\"", LengthUnits.FractionalFootInches), new Length("0' 3\"", LengthUnits.FractionalFootInches)),
                new ClevisHangerDimensions(new Length("0' 36\"", LengthUnits.FractionalFootInches),         // 36.0 DN
                    new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches), new Length("0' 32\"", LengthUnits.FractionalFootInches),
                    new Length("0' 50\"", LengthUnits.FractionalFootInches), new Length("0' 8 3/4\"", LengthUnits.FractionalFootInches),
                    new Length("0' 30\"", LengthUnits.FractionalFootInches), new Length("0' 1 1/2\"", LengthUnits.FractionalFootInches),
                    new Length(0.2317708333, LengthUnits.DecimalFeet), new Length(0.125, LengthUnits.DecimalFeet), new Length(1.5, LengthUnits.DecimalFeet),
                    new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches), new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 3\"", LengthUnits.FractionalFootInches), new Length("0' 3\"", LengthUnits.FractionalFootInches))
            };

            // Takes the largest mepSize across all rows. With the ascending table this is the last
            // row, the 36" entry, which is also the row GetDimensionsBySize falls back to. The
            // line must come after the table is assigned, because _dimensions is still null before
            // that and Select would throw. MaxMepSize has only a getter, so this static
            // constructor is the only place it can be set.
            MaxMepSize = _dimensions.Select(d => d.MepSize).Max();
        }
        /// <summary>
        /// Gets the maximum horizontal distance between rod and hanger attachment point (hanger width). A
        /// </summary>
        public Length A { get; protected set; }

        /// <summary>
        /// Gets the rod length below pypie centerline. Includes hanger top and CCD offsets. B
        /// </summary>
        public Length B { get; protected set; }

        /// <summary>
        /// Gets the minimum length of exposed hanger rod for assemblies with size middle bracing types. C
        /// </summary>
        public Length C { get; protected set; }

        /// <summary>
        /// Gets the lateral component of the brace parallel to hanger rod, center of bottom crossbolt to end of lateral brace. D
        /// </summary>
        public Length D { get; protected set; }

        /// <summary>
        /// Gets the lateral component of the brace perpendicular to hanger rod, center of bottom crossbolt to bottom crossbolt. E
        /// </summary>
        public Length E { get; protected set; }

        /// <summary>
        /// Gets the length of stiffener plate horizontal connection with hanger top plate. F
        /// </summary>
        public Length Overlap { get; private set; }

        /// <summary>
        /// Gets the thickness of stiffener plate horizontal leg.
        /// </summary>
        public Length BottomMaterialThickness { get; private set; }

        /// <summary>
        /// Gets the distance between attachment points of top and bottom brace.
        /// </summary>
        public Length BottomMaterialWidth { get; private set; }

        /// <summary>
        /// Initializes a new instance of ClevisHangerDimensions
        /// </summary>
        /// <param name="mepSize">The max MEP size for this set of dimensions</param>
        /// <param name="a">The max horizontal distance between rod and hanger attachment point (hanger width)</param>
        /// <param name="b">The rod length below pypie centerline. Includes hanger top and CCD offsets.</param>
        /// <param name="c">The minimum length of exposed hanger rod</param>
        /// <param name="d">The lateral component of the brace parallel to the rod</param>
        /// <param name="e">The lateral component of the brace perpendicular to the rod</param>
        /// <param name="crossBolt">The side length of cross bolt</param>
        /// <param name="overlap">The length of stiffener plate horizontal connection with hanger top plate</param>
        /// <param name="rodExtnBelow">The required length of rod below hanger bottom plate</param>
        /// <param name="topLength">The length of stiffner plate vertical connection with hanger top plate</param>
        /// <param name="materialThickness">The thickness of stiffener plate horizontal leg</param>
        /// <param name="bottomMaterialThikness">The thickness of the bottom material</param>
        /// <param name="materialWidth">The thickness of stiffener plate vertical leg</param>
        /// <param name="bottomMaterialWidth">The distance between attachment points of top and bottom brace</param>
        protected ClevisHangerDimensions(Length mepSize, Length a, Length b, Length c, Length d, Length e,
            Length crossBolt, Length overlap, Length rodExtnBelow, Length topLength, Length materialThickness,
            Length bottomMaterialThikness, Length materialWidth, Length bottomMaterialWidth)
          : base(mepSize, a, topLength, materialThickness, materialWidth, crossBolt, materialThickness, 
                b - materialThickness - rodExtnBelow, rodExtnBelow)
        {
            // These assignments run after the base constructor has already received its arguments,
            // because the base initializer always executes before this body. A through E have
            // protected setters, so a subclass may overwrite them after this constructor returns.
            // Overlap and the two bottom-material values have private setters and can change only
            // here. The base call gets a, topLength, materialThickness (passed in two positions),
            // materialWidth, crossBolt and rodExtnBelow, plus b minus materialThickness minus
            // rodExtnBelow. For the first row, with all values taken in feet, b is 2 7/16" =
            // 0.203125 ft. Subtracting 0.007475 and 0.0625 leaves 0.13315 ft.
            this.A = a;
            this.B = b;
            this.C = c;
            this.D = d;
            this.E = e;
            // bottomMaterialThikness and bottomMaterialWidth are not passed to the base
            // constructor. These two assignments are their only use, so they are reachable only
            // through this type's properties. In every row so far bottomMaterialWidth equals
            // materialWidth, and from the 2.5" row on, bottomMaterialThikness is less than or
            // equal to materialThickness.
            this.BottomMaterialThickness = bottomMaterialThikness;
            this.BottomMaterialWidth = bottomMaterialWidth;
            // Overlap is likewise kept only on this class and is not forwarded to the base. The
            // crossBolt, rodExtnBelow, topLength, materialThickness and materialWidth arguments go
            // the other way: they reach the object only through the base constructor call and are
            // not stored by this body.
            this.Overlap = overlap;
        }

        /// <summary>
        /// Gets the cheapest hanger that can accommodite the give MEP size.
        /// </summary>
        /// <param name="mepSize">The size of the equipment being supported.</param>
        /// <returns></returns>
        public static new ClevisHangerDimensions GetDimensionsBySize(double mepSize)
        {
            // Scans the rows in list order and stops at the first fit, so the result is the
            // smallest row whose mepSize is at least the request, given the ascending table. The
            // new modifier hides any inherited member of the same name. A call written against
            // MonoRodCrossboltHangerDimensions binds to that member instead, not to this table.
            foreach (var item in _dimensions)
            {
                // Compares the raw double against MepSize.Value, so the caller must pass a number
                // in whatever unit Value reports. The comparison is inclusive, so a request
                // exactly equal to a row's size picks that row and not the next larger one. If
                // Value is in decimal feet, a request of 0.1 passes the 7/8" row (about 0.0729)
                // and the 1 1/16" row (about 0.0885), then matches the 1 3/8" row (about 0.1146).
                // Zero or negative requests match the first row immediately.
                if (mepSize <= item.MepSize.Value)
                {
                    // Returns the shared table instance itself. Every caller asking for a size in
                    // the same band gets the same object, and a change made to it through a
                    // subclass's protected setters would be seen by all of them.
                    return item;
                }
            }
            // Reached when the request is larger than every row, or when it is NaN, since any
            // comparison with NaN is false. Both cases return the largest, 36" row rather than
            // null, so callers never get null back. A caller that needs to detect an oversized
            // request has to compare against MaxMepSize itself.
            return _dimensions.Last();
        }
    }
}
