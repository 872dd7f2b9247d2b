/*
 * Connector profile; Invalid is -1, so a default of 0 means Round.
 */
namespace BradeLia.Common.Enumerations
{
    public enum ConnectorShape
    {
        Invalid = -1,
        Round = 0,
        Rectangular = 1,
        Oval = 2
    }
}
