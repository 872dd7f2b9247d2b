/*
 * Turns a coordinate with nullable X, Y and Z into a Vector3, casting each axis to float. The
 * result is null if any axis is missing.
 */
using Newtonsoft.Json;
using System.Numerics;
using Newtonsoft.Json.Converters;

namespace Elements
{
    internal static class GenericCoordinateExtensions
    {
        public static Vector3? AsVector3(this IGenericCoordinate coord)
        {
            if (!coord.X.HasValue || !coord.Y.HasValue || !coord.Z.HasValue)
                return null;

            return new Vector3((float)coord.X.Value, (float)coord.Y.Value, (float)coord.Z.Value);
        }
    }
}
