/*
 * Holds a fixed table of conduit clamp hanger dimension sets, one for each supported conduit size
 * from 3/8" up to 4". The table also picks the set to use for a requested size. Each entry is
 * built from fractional foot-inch strings parsed by Units.Length. Its constructor forwards the
 * shared measurements to the base type and keeps four lengths of its own. The static list is
 * created once, when the type is first used. MaxMepSize is computed from that list, and it sees a
 * filled list because C# runs static field initializers in declaration order, and the list is
 * declared first. GetDimensionsBySize walks the list in its written order and returns the first
 * entry that is large enough. So the smallest-to-largest ordering of the table is a rule that
 * lookups depend on, and every caller receives one of the shared table instances rather than a new
 * object.
 */
using Units = BradeLia.Maths.Units;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Model.Hangers.Dimensions
{
    /// <summary>
    /// This class stores the dimensions which define the standard range of hangers.
    /// </summary>
    public class AS270ConduitClampHangerDimensions : Base.MonoRodCrossboltHangerDimensions
    {
        #region Static Properties

        /// <summary>
        /// These are the list of standard dimensions for the hanger.
        /// </summary>
        /// <overloads>
        /// Dimensions are listed from smallest to largest.
        /// </overloads>
        private static readonly IEnumerable<AS270ConduitClampHangerDimensions> _dimensions
            = new List<AS270ConduitClampHangerDimensions>
        {
            #region 3/8" Hanger
            new AS270ConduitClampHangerDimensions(
                //mepSize
                mepSize: new Units.Length("0' 0 3/8\"", Units.LengthUnits.FractionalFootInches),

                //rodSize
                rodSize: new Units.Length("0' 0 1/4\"", Units.LengthUnits.FractionalFootInches),

                //topExtension
                topExtension: new Units.Length("0' 0 3/8\"", Units.LengthUnits.FractionalFootInches),

                //materialThickness
                materialThickness: new Units.Length("0' 0 5/64\"", Units.LengthUnits.FractionalFootInches),

                //materialWidth (strap width)
                materialWidth: new Units.Length("0' 0 1/4\"", Units.LengthUnits.FractionalFootInches),

                //crossbolt
                crossbolt: new Units.Length("0' 0 1/4\"", Units.LengthUnits.FractionalFootInches),

                //bottomExtension
                bottomExtension: new Units.Length("0' 0 7/16\"", Units.LengthUnits.FractionalFootInches),

                //boltLength
                boltLength: new Units.Length("0' 0 3/32\"", Units.LengthUnits.FractionalFootInches),

                //headerHeight
                headerHeight: new Units.Length("0' 0 1/16\"", Units.LengthUnits.FractionalFootInches),

                //rodTakeOut
                rodTakeOut: new Units.Length("0' 0 9/32\"", Units.LengthUnits.FractionalFootInches),

                //rodExtensionBelow
                rodExtensionBelow: new Units.Length("0' 0 3/32\"", Units.LengthUnits.FractionalFootInches),

                //boltBodyRadius
                boltBodyRadius: new Units.Length("0' 0 1/8\"", Units.LengthUnits.FractionalFootInches)
                ),
            #endregion

            #region 1/2" Hanger
            new AS270ConduitClampHangerDimensions(
                //mepSize
                mepSize: new Units.Length("0' 0 1/2\"", Units.LengthUnits.FractionalFootInches),

                //rodSize
                rodSize: new Units.Length("0' 0 1/4\"", Units.LengthUnits.FractionalFootInches),

                //topExtension
                topExtension: new Units.Length("0' 0 1/2\"", Units.LengthUnits.FractionalFootInches),

                //materialThickness
                materialThickness: new Units.Length("0' 0 5/64\"", Units.LengthUnits.FractionalFootInches),

                //materialWidth (strap width)
                materialWidth: new Units.Length("0' 0 1/4\"", Units.LengthUnits.FractionalFootInches),

                //crossbolt
                crossbolt: new Units.Length("0' 0 1/4\"", Units.LengthUnits.FractionalFootInches),

                //bottomExtension
                bottomExtension: new Units.Length("0' 0 1/2\"", Units.LengthUnits.FractionalFootInches),

                //boltLength
                boltLength: new Units.Length("0' 0 1/16\"", Units.LengthUnits.FractionalFootInches),

                //headerHeight
                headerHeight: new Units.Length("0' 0 1/6\"", Units.LengthUnits.FractionalFootInches),

                //rodTakeOut
                rodTakeOut: new Units.Length("0' 0 7/16\"", Units.LengthUnits.FractionalFootInches),

                //rodExtensionBelow
                rodExtensionBelow: new Units.Length("0' 0 3/16\"", Units.LengthUnits.FractionalFootInches),

                //boltBodyRadius
                boltBodyRadius: new Units.Length("0' 0 1/8\"", Units.LengthUnits.FractionalFootInches)
                ),
            #endregion

            #region 3/4" Hanger
            new AS270ConduitClampHangerDimensions(
                //mepSize
                mepSize: new Units.Length("0' 0 3/4\"", Units.LengthUnits.FractionalFootInches),

                //rodSize
                rodSize: new Units.Length("0' 0 1/4\"", Units.LengthUnits.FractionalFootInches),

                //topExtension
                topExtension: new Units.Length("0' 0 3/4\"", Units.LengthUnits.FractionalFootInches),

                //materialThickness
                materialThickness: new Units.Length("0' 0 5/64\"", Units.LengthUnits.FractionalFootInches),

                //materialWidth (strap width)
                materialWidth: new Units.Length("0' 0 1/2\"", Units.LengthUnits.FractionalFootInches),

                //crossbolt
                crossbolt: new Units.Length("0' 0 1/4\"", Units.LengthUnits.FractionalFootInches),

                //bottomExtension
                bottomExtension: new Units.Length("0' 0 3/4\"", Units.LengthUnits.FractionalFootInches),

                //boltLength
                boltLength: new Units.Length("0' 0 1/4\"", Units.LengthUnits.FractionalFootInches),

                //headerHeight
                headerHeight: new Units.Length("0' 0 1/4\"", Units.LengthUnits.FractionalFootInches),

                //rodTakeOut
                rodTakeOut: new Units.Length("0' 0 21/32\"", Units.LengthUnits.FractionalFootInches),

                //rodExtensionBelow
                rodExtensionBelow: new Units.Length("0' 0 9/32\"", Units.LengthUnits.FractionalFootInches),

                //boltBodyRadius
                boltBodyRadius: new Units.Length("0' 0 1/8\"", Units.LengthUnits.FractionalFootInches)
                ),
            #endregion

            #region 1" Hanger
            new AS270ConduitClampHangerDimensions(
                //mepSize
                mepSize: new Units.Length("0' 1\"", Units.LengthUnits.FractionalFootInches),

                //rodSize
                rodSize: new Units.Length("0' 0 1/4\"", Units.LengthUnits.FractionalFootInches),

                //topExtension
                topExtension: new Units.Length("0' 0 3/4\"", Units.LengthUnits.FractionalFootInches),

                //materialThickness
                materialThickness: new Units.Length("0' 0 5/64\"", Units.LengthUnits.FractionalFootInches),

                //materialWidth (strap width)
                materialWidth: new Units.Length("0' 0 3/4\"", Units.LengthUnits.FractionalFootInches),

                //crossbolt
                crossbolt: new Units.Length("0' 0 1/4\"", Units.LengthUnits.FractionalFootInches),

                //bottomExtension
                bottomExtension: new Units.Length("0' 0 3/4\"", Units.LengthUnits.FractionalFootInches),

                //boltLength
                boltLength: new Units.Length("0' 0 1/4\"", Units.LengthUnits.FractionalFootInches),

                //headerHeight
                headerHeight: new Units.Length("0' 0 1/4\"", Units.LengthUnits.FractionalFootInches),

                //rodTakeOut
                rodTakeOut: new Units.Length("0' 0 13/16\"", Units.LengthUnits.FractionalFootInches),

                //rodExtensionBelow
                rodExtensionBelow: new Units.Length("0' 0 5/16\"", Units.LengthUnits.FractionalFootInches),

                //boltBodyRadius
                boltBodyRadius: new Units.Length("0' 0 1/8\"", Units.LengthUnits.FractionalFootInches)
                ),
            #endregion

            #region 1 1/4" Hanger
            new AS270ConduitClampHangerDimensions(
                //mepSize
                mepSize: new Units.Length("0' 1 1/4\"", Units.LengthUnits.FractionalFootInches),

                //rodSize
                rodSize: new Units.Length("0' 0 1/4\"", Units.LengthUnits.FractionalFootInches),

                //topExtension
                topExtension: new Units.Length("0' 0 15/16\"", Units.LengthUnits.FractionalFootInches),

                //materialThickness
                materialThickness: new Units.Length("0' 0 1/8\"", Units.LengthUnits.FractionalFootInches),

                //materialWidth (strap width)
                materialWidth: new Units.Length("0' 1\"", Units.LengthUnits.FractionalFootInches),

                //crossbolt
                crossbolt: new Units.Length("0' 0 1/4\"", Units.LengthUnits.FractionalFootInches),

                //bottomExtension
                bottomExtension: new Units.Length("0' 0 13/16\"", Units.LengthUnits.FractionalFootInches),

                //boltLength
                boltLength: new Units.Length("0' 0 3/8\"", Units.LengthUnits.FractionalFootInches),

                //headerHeight
                headerHeight: new Units.Length("0' 0 5/12\"", Units.LengthUnits.FractionalFootInches),

                //rodTakeOut
                rodTakeOut: new Units.Length("0' 0 31/32\"", Units.LengthUnits.FractionalFootInches),

                //rodExtensionBelow
                rodExtensionBelow: new Units.Length("0' 0 11/32\"", Units.LengthUnits.FractionalFootInches),

                //boltBodyRadius
                boltBodyRadius: new Units.Length("0' 0 1/8\"", Units.LengthUnits.FractionalFootInches)
                ),
            #endregion

            #region 1 1/2" Hanger
            new AS270ConduitClampHangerDimensions(
                //mepSize
                mepSize: new Units.Length("0' 1 1/2\"", Units.LengthUnits.FractionalFootInches),

                //rodSize
                rodSize: new Units.Length("0' 0 1/4\"", Units.LengthUnits.FractionalFootInches),

                //topExtension
                topExtension: new Units.Length("0' 1\"", Units.LengthUnits.FractionalFootInches),

                //materialThickness
                materialThickness: new Units.Length("0' 0 1/8\"", Units.LengthUnits.FractionalFootInches),

                //materialWidth (strap width)
                materialWidth: new Units.Length("0' 1\"", Units.LengthUnits.FractionalFootInches),

                //crossbolt
                crossbolt: new Units.Length("0' 0 1/4\"", Units.LengthUnits.FractionalFootInches),

                //bottomExtension
                bottomExtension: new Units.Length("0' 0 3/4\"", Units.LengthUnits.FractionalFootInches),

                //boltLength
                boltLength: new Units.Length("0' 0 3/8\"", Units.LengthUnits.FractionalFootInches),

                //headerHeight
                headerHeight: new Units.Length("0' 0 1/2\"", Units.LengthUnits.FractionalFootInches),

                //rodTakeOut
                rodTakeOut: new Units.Length("0' 1 1/8\"", Units.LengthUnits.FractionalFootInches),

                //rodExtensionBelow
                rodExtensionBelow: new Units.Length("0' 0 3/8\"", Units.LengthUnits.FractionalFootInches),

                //boltBodyRadius
                boltBodyRadius: new Units.Length("0' 0 1/8\"", Units.LengthUnits.FractionalFootInches)
                ),
            #endregion

            #region 2" Hanger
            new AS270ConduitClampHangerDimensions(
                //mepSize
                mepSize: new Units.Length("0' 2\"", Units.LengthUnits.FractionalFootInches),

                //rodSize
                rodSize: new Units.Length("0' 0 1/4\"", Units.LengthUnits.FractionalFootInches),

                //topExtension
                topExtension: new Units.Length("0' 1 1/4\"", Units.LengthUnits.FractionalFootInches),

                //materialThickness
                materialThickness: new Units.Length("0' 0 1/8\"", Units.LengthUnits.FractionalFootInches),

                //materialWidth (strap width)
                materialWidth: new Units.Length("0' 1\"", Units.LengthUnits.FractionalFootInches),

                //crossbolt
                crossbolt: new Units.Length("0' 0 1/4\"", Units.LengthUnits.FractionalFootInches),

                //bottomExtension
                bottomExtension: new Units.Length("0' 1\"", Units.LengthUnits.FractionalFootInches),

                //boltLength
                boltLength: new Units.Length("0' 0 1/2\"", Units.LengthUnits.FractionalFootInches),

                //headerHeight
                headerHeight: new Units.Length("0' 0 1/2\"", Units.LengthUnits.FractionalFootInches),

                //rodTakeOut
                rodTakeOut: new Units.Length("0' 1 1/4\"", Units.LengthUnits.FractionalFootInches),

                //rodExtensionBelow
                rodExtensionBelow: new Units.Length("0' 0 1/2\"", Units.LengthUnits.FractionalFootInches),

                //boltBodyRadius
                boltBodyRadius: new Units.Length("0' 0 1/8\"", Units.LengthUnits.FractionalFootInches)
                ),
            #endregion

            #region 2 1/2" Hanger
            new AS270ConduitClampHangerDimensions(
                //mepSize
                mepSize: new Units.Length("0' 2 1/2\"", Units.LengthUnits.FractionalFootInches),

                //rodSize
                rodSize: new Units.Length("0' 0 1/4\"", Units.LengthUnits.FractionalFootInches),

                //topExtension
                topExtension: new Units.Length("0' 1 1/2\"", Units.LengthUnits.FractionalFootInches),

                //materialThickness
                materialThickness: new Units.Length("0' 0 1/8\"", Units.LengthUnits.FractionalFootInches),

                //materialWidth (strap width)
                materialWidth: new Units.Length("0' 1 1/4\"", Units.LengthUnits.FractionalFootInches),

                //crossbolt
                crossbolt: new Units.Length("0' 0 1/4\"", Units.LengthUnits.FractionalFootInches),

                //bottomExtension
                bottomExtension: new Units.Length("0' 1 1/2\"", Units.LengthUnits.FractionalFootInches),

                //boltLength
                boltLength: new Units.Length("0' 0 5/8\"", Units.LengthUnits.FractionalFootInches),

                //headerHeight
                headerHeight: new Units.Length("0' 0 3/4\"", Units.LengthUnits.FractionalFootInches),

                //rodTakeOut
                rodTakeOut: new Units.Length("0' 1 3/4\"", Units.LengthUnits.FractionalFootInches),

                //rodExtensionBelow
                rodExtensionBelow: new Units.Length("0' 0 1/2\"", Units.LengthUnits.FractionalFootInches),

                //boltBodyRadius
                boltBodyRadius: new Units.Length("0' 0 1/8\"", Units.LengthUnits.FractionalFootInches)
                ),
            #endregion

            #region 3" Hanger
            new AS270ConduitClampHangerDimensions(
                //mepSize
                mepSize: new Units.Length("0' 3\"", Units.LengthUnits.FractionalFootInches),

                //rodSize
                rodSize: new Units.Length("0' 0 1/4\"", Units.LengthUnits.FractionalFootInches),

                //topExtension
                topExtension: new Units.Length("0' 1 3/4\"", Units.LengthUnits.FractionalFootInches),

                //materialThickness
                materialThickness: new Units.Length("0' 0 1/8\"", Units.LengthUnits.FractionalFootInches),

                //materialWidth (strap width)
                materialWidth: new Units.Length("0' 1 1/4\"", Units.LengthUnits.FractionalFootInches),

                //crossbolt
                crossbolt: new Units.Length("0' 0 1/4\"", Units.LengthUnits.FractionalFootInches),

                //bottomExtension
                bottomExtension: new Units.Length("0' 1 3/4\"", Units.LengthUnits.FractionalFootInches),

                //boltLength
                boltLength: new Units.Length("0' 0 3/4\"", Units.LengthUnits.FractionalFootInches),

                //headerHeight
                headerHeight: new Units.Length("0' 0 3/4\"", Units.LengthUnits.FractionalFootInches),

                //rodTakeOut
                rodTakeOut: new Units.Length("0' 2 1/4\"", Units.LengthUnits.FractionalFootInches),

                //rodExtensionBelow
                rodExtensionBelow: new Units.Length("0' 0 1/2\"", Units.LengthUnits.FractionalFootInches),

                //boltBodyRadius
                boltBodyRadius: new Units.Length("0' 0 1/8\"", Units.LengthUnits.FractionalFootInches)
                ),
            #endregion

            #region 3 1/2" Hanger
            new AS270ConduitClampHangerDimensions(
                //mepSize
                mepSize: new Units.Length("0' 3 1/2\"", Units.LengthUnits.FractionalFootInches),

                //rodSize
                rodSize: new Units.Length("0' 0 1/4\"", Units.LengthUnits.FractionalFootInches),

                //topExtension
                topExtension: new Units.Length("0' 2\"", Units.LengthUnits.FractionalFootInches),

                //materialThickness
                materialThickness: new Units.Length("0' 0 1/8\"", Units.LengthUnits.FractionalFootInches),

                //materialWidth (strap width)
                materialWidth: new Units.Length("0' 1 1/4\"", Units.LengthUnits.FractionalFootInches),

                //crossbolt
                crossbolt: new Units.Length("0' 0 1/4\"", Units.LengthUnits.FractionalFootInches),

                //bottomExtension
                bottomExtension: new Units.Length("0' 2\"", Units.LengthUnits.FractionalFootInches),

                //boltLength
                boltLength: new Units.Length("0' 0 3/4\"", Units.LengthUnits.FractionalFootInches),

                //headerHeight
                headerHeight: new Units.Length("0' 1\"", Units.LengthUnits.FractionalFootInches),

                //rodTakeOut
                rodTakeOut: new Units.Length("0' 2 3/4\"", Units.LengthUnits.FractionalFootInches),

                //rodExtensionBelow
                rodExtensionBelow: new Units.Length("0' 0 1/2\"", Units.LengthUnits.FractionalFootInches),

                //boltBodyRadius
                boltBodyRadius: new Units.Length("0' 0 1/8\"", Units.LengthUnits.FractionalFootInches)
                ),
            #endregion

            #region 4" Hanger
            new AS270ConduitClampHangerDimensions(
                //mepSize
                mepSize: new Units.Length("0' 4\"", Units.LengthUnits.FractionalFootInches),

                //rodSize
                rodSize: new Units.Length("0' 0 1/4\"", Units.LengthUnits.FractionalFootInches),

                //topExtension
                topExtension: new Units.Length("0' 2 1/4\"", Units.LengthUnits.FractionalFootInches),

                //materialThickness
                materialThickness: new Units.Length("0' 0 1/8\"", Units.LengthUnits.FractionalFootInches),

                //materialWidth (strap width)
                materialWidth: new Units.Length("0' 1 1/4\"", Units.LengthUnits.FractionalFootInches),

                //crossbolt
                crossbolt: new Units.Length("0' 0 1/4\"", Units.LengthUnits.FractionalFootInches),

                //bottomExtension
                bottomExtension: new Units.Length("0' 2 1/4\"", Units.LengthUnits.FractionalFootInches),

                //boltLength
                boltLength: new Units.Length("0' 0 3/4\"", Units.LengthUnits.FractionalFootInches),

                //headerHeight
                headerHeight: new Units.Length("0' 1\"", Units.LengthUnits.FractionalFootInches),

                //rodTakeOut
                rodTakeOut: new Units.Length("0' 3 1/4\"", Units.LengthUnits.FractionalFootInches),

                //rodExtensionBelow
                rodExtensionBelow: new Units.Length("0' 0 1/2\"", Units.LengthUnits.FractionalFootInches),

                //boltBodyRadius
                boltBodyRadius: new Units.Length("0' 0 1/8\"", Units.LengthUnits.FractionalFootInches)
                )
            #endregion
        };
        #endregion

        #region Max Conduit Size

        /// <summary>
        /// Gets the maximum mep size is restricted to 4 inches as this is the maximum conduit clip size  
        /// </summary>
        public static Units.Length MaxMepSize { get; } = _dimensions.Select(d => d.MepSize).Max();

        #endregion

        /// <summary>
        /// Overall length of the strapping screw bolt, taken unchanged from the constructor
        /// argument. In the table it grows with conduit size, from 1/16" or 3/32" for the smallest
        /// sizes to 3/4" for the 3" to 4" entries. The setter is protected, so only this type and
        /// its subclasses can replace it. Because lookups hand out the shared table objects, a
        /// reassignment made on one of them would be seen by every later caller that asks for that
        /// size.
        /// </summary>
        public Units.Length BoltLength { get; protected set; }
        /// <summary>
        /// Overall height of the hanger member, stored exactly as given. It is kept here and not
        /// passed to the base constructor. The table values are parsed from the strings as written,
        /// including the 1/6" and 5/12" entries, so whatever Units.Length produces for those
        /// fractions is what callers read back. As with the other lengths here, the instance is
        /// shared across lookups, so it should be treated as read-only data by code outside the
        /// type.
        /// </summary>
        public Units.Length HeaderHeight { get; protected set; }
        /// <summary>
        /// Radius of the bolt body. It is not described in the constructor documentation. Every
        /// entry in the table uses the same 1/8", so changing it for one size does not change the
        /// others. Like the other three lengths declared here, it has a protected setter and is
        /// filled only in this type's constructor.
        /// </summary>
        public Units.Length BoltBodyRadius { get; protected set; }
        /// <summary>
        /// Distance from the centre of the crossbolt to the bottom of the hanger, as the
        /// constructor documentation describes. Unlike the top extension, this value is not
        /// forwarded to the base constructor, so it exists only on this type. Code that holds a
        /// base-typed reference has to cast to this type to read it.
        /// </summary>
        public Units.Length BottomExtension { get; protected set; }

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="mepSize">The maximum size of the conduit (measure to outside diameter).</param>
        /// <param name="rodSize">The nominal rod diameter.</param>
        /// <param name="topExtension">The distance from the top of the header to the center of the attachement rod.</param>
        /// <param name="materialThickness">The thickness of the sheetmetal strap that is used to form the hanger header.</param>
        /// <param name="materialWidth">The width of the sheetmetal strap.</param>
        /// <param name="crossbolt">The length from the top to the bottom edge of the crossbolt.</param>
        /// <param name="bottomExtension">The distance from the centre of the crossbolt to the bottom of the hanger.</param>
        /// <param name="boltLength">The overall length of the strapping screw bolt.</param>
        /// <param name="headerHeight">The overall height of the hanger membere.</param>
        /// <param name="rodTakeOut">The distance from the top of the header to the first rod thread; this is the maximum installable extension of the factory installed rod.</param>
        /// <param name="rodExtensionBelow">The distance from the bottom of the header to the first rod thread; this is the minimum installable extension of the factory installed rod.</param>               
        public AS270ConduitClampHangerDimensions(
            Units.Length mepSize,
            Units.Length rodSize,
            Units.Length topExtension,
            Units.Length materialThickness,
            Units.Length materialWidth,
            Units.Length crossbolt,
            Units.Length bottomExtension,
            Units.Length boltLength,
            Units.Length headerHeight,
            Units.Length rodTakeOut,
            Units.Length rodExtensionBelow,
            Units.Length boltBodyRadius)
            : base(
                  mepSize: mepSize,
                  rodSize: rodSize,
                  topExtension: topExtension,
                  materialThickness: materialThickness,
                  materialWidth: materialWidth,
                  crossbolt: crossbolt,
                  distanceBetweenNuts: materialThickness,
                  rodTakeOut: rodTakeOut,
                  rodExtensionBelow: rodExtensionBelow
                  )
        {
            // These four assignments run only after the base constructor has returned, because C#
            // always runs the base initializer first. Anything executed inside the base
            // constructor therefore still sees these properties at their default values. The order
            // among the four assignments does not matter, since each one copies its own argument
            // and none reads another. Note also that materialThickness was passed to the base
            // twice, once as materialThickness and again as distanceBetweenNuts, so editing a
            // table entry's thickness changes both base values together.
            this.BottomExtension = bottomExtension;
            // The constructor copies the argument reference or value as given. It performs no
            // validation, so a null, zero or negative length is stored without complaint.
            this.BoltLength = boltLength;
            // The value is stored as parsed from the table string. The constructor applies no
            // relation to topExtension, bottomExtension or the other heights.
            this.HeaderHeight = headerHeight;
            // The same value is used in every table entry, so an edit made here affects only the
            // entry being constructed.
            this.BoltBodyRadius = boltBodyRadius;
        }

        #region Static Methods

        /// <summary>
        /// Gets the custom dimensions based on the given MEP size.
        /// </summary>
        /// <param name="mepSize">The MEP size.</param>
        /// <returns>The custom dimensions to use for the given size.</returns>
        public static AS270ConduitClampHangerDimensions GetDimensionsBySize(double mepSize)
        {
            // The scan runs in the order the list was written. This is why the table must stay
            // sorted from smallest to largest mepSize. If an entry were inserted out of order, a
            // smaller request could stop early at a larger hanger, or skip past the correct one.
            // The method reads mepSize as a plain double and compares it with MepSize.Value, which
            // is inherited from the base type. The caller must therefore pass the size in the same
            // unit that Units.Length.Value reports, or the comparison picks the wrong entry.
            foreach (AS270ConduitClampHangerDimensions dimensions in _dimensions)
            {
                // The comparison uses less-than-or-equal, so an exact match returns that entry and
                // not the next size up. For example, a request lying between the Value of the 1/2"
                // entry and that of the 3/4" entry fails the test for the 3/8" and 1/2" entries
                // and succeeds at the 3/4" entry, which is returned. A request of zero or any
                // negative number succeeds on the first comparison and returns the 3/8" entry. A
                // NaN request fails every comparison, because any comparison with NaN is false,
                // and so falls through to the final return.
                if (mepSize <= dimensions.MepSize.Value)
                {
                    // Returns the table instance itself, not a copy. Repeated calls for sizes that
                    // map to the same entry therefore return the same object, and all callers
                    // share its state.
                    return dimensions;
                }
            }
            // Reached only when the request exceeds every entry's Value, or is NaN. The largest
            // listed hanger, the 4" one, is returned instead of null, so callers never receive
            // null here. They also get no signal that the conduit is larger than any supported
            // hanger. A caller that needs to detect an oversize request can compare against
            // MaxMepSize before calling this method. With the table as written, the entry returned
            // here is the one whose MepSize is that maximum. Last() walks the IEnumerable to its
            // end, which is a cheap step for a list of this size.
            return _dimensions.Last();
        }

        #endregion
    }
}
