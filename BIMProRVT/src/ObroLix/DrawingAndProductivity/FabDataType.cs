/*
 * Kinds of fabrication data, from None to ConnectorData, numbered 0 to 4.
 */
namespace ObroLix.DrawingAndProductivity
{
    internal enum FabDataType
    {
        None = 0,
        CustomData = 1,
        AncillaryData = 2,
        DimensionData = 3,
        ConnectorData = 4

    }
}
