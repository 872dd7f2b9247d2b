/*
 * IsHidden returns true for Arc, SetupLinked and AprilTag design points and false for every other
 * PointType value.
 */
namespace Brimeto.FieldLink.Data
{
    public static class DataExtension
    {
        public static bool IsHidden(this DesignPoint designPoint)
        {
            return designPoint.PointType == PointType.Arc ||
                   designPoint.PointType == PointType.SetupLinked ||
                   designPoint.PointType == PointType.AprilTag;
        }
    }
}
