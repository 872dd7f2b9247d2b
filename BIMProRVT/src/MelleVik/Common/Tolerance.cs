using System;
using Autodesk.Revit.DB;

namespace MelleVik.Common
{
    /// <summary>
    /// Contains the collection of tolerances that the application will
    /// use to provide helpers for to take into account floating point
    /// imprecision.
    /// </summary>
    public class Tolerance
    {
        #region Public Constant
        /// <summary>
        /// Angle tolerance for comparing if 2 angles are equal to one another
        /// using the AreAnglesEqual method.
        /// </summary>
        public const double Angle = 0.01; // In degrees
        
        /// <summary>
        /// Length tolerance attribute.  We use 1/32 of an inch.
        /// </summary>
        public const double Length = 0.0026041666666666665; // In feet
        /// <summary>
        /// Length tolerance for comparing if 2 points are equal to one another
        /// using the ArePointsEqual method.
        /// </summary>
        public const double Point = 0.0001; // Leave this distance in feet regardless of units.

        /// <summary>
        /// Used by AreVectorsEqual as the tolerance for XYZ.IsAlmostEqualTo.
        /// </summary>
        public const double Vector = 0.0001;

        /// <summary>
        /// Absolute tolerance for comparing weight values.
        /// </summary>
        public const double Weight = 0.0001;
        #endregion
        /// <summary>
        /// This method rounds the value to the nearest rounto factor. For example, roundupToNearest(1.2,0.1)
        /// would yield the value 1.2
        /// </summary>
        /// <param name="passednumber">the number that needs to be rounded to the nearest value within the roundto param.  
        /// For example if you pass in (7.5, 10), you will get back 10</param>
        /// <param name="roundto">the nearest value to round </param>
        public static double RoundUpToNearest(double passednumber, double roundto)
        {
            // A zero step returns the input unchanged, which prevents division by zero.
            if (roundto == 0)
            {
                return passednumber;
            }
            // Always rounds up, toward positive infinity: (7.5, 10) gives 10 and (-7.5, 10) gives
            // -0. Float error can move an exact multiple up one step.
            return Math.Ceiling(passednumber / roundto) * roundto;
        }


        /// <summary>
        /// This method will compare that two points are equal with the floating point tolerance
        /// it will return true if all the values of the points are equal.
        /// </summary>
        /// <param name="a"> the point to compare </param>
        /// <param name="b">the point to compare to </param>
        public static bool ArePointsEqual(XYZ a, XYZ b)
        {
            // A null on either side counts as not equal, even when both are null.
            if (a == null || b == null) return false;
            // Straight distance at or under 0.0001 ft, for example points 0.00005 ft apart are
            // equal.
            return a.DistanceTo(b) <= Point;
        }

        /// <summary>
        /// This method will compare that two vectors are equal with the floating point tolerance
        /// it will return true if all the values of the points are equal.
        /// </summary>
        /// <param name="a"> the vector to compared</param>
        /// <param name="b">the vector to compare to </param>
        public static bool AreVectorsEqual(XYZ a, XYZ b)
        {
            if (a == null || b == null) return false;
            // IsAlmostEqualTo uses Revit's own tolerance check rather than the distance used in
            // ArePointsEqual.
            return a.IsAlmostEqualTo(b, Vector);
        }

        /// <summary>
        /// This method will compare that the angles are identical to within the Angle tolerance.
        /// </summary>
        /// <param name="dAngle1">Angle 1</param>
        /// <param name="dAngle2">Angle 2</param>
        public static bool AreAnglesEqual(double dAngle1, double dAngle2)
        { 
            // Strict comparison in the caller's units, so angles in radians get a much looser
            // tolerance; nothing wraps at 360.
            return (Math.Abs(dAngle1 - dAngle2) < Angle);
        }
    }
}
