/*
 * Holds string labels for geometry object kinds, including a separate label for each end of a
 * line.
 */
namespace Dimensions.Common.Constants;

public static class GeometryObjectTypes
{
    public static string None = "None";

    public static string Line = "Line";
    public static string LineEnd0 = "Line End 0";
    public static string LineEnd1 = "Line End 1";

    public static string PlanarFace = "Planar Face";

    public static string Point = "Point";
}
