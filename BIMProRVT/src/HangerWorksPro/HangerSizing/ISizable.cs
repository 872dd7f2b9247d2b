/*
 * Size of an element by connector shape, with height, width and diameter as Length values.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Maths.Units;

namespace HangerWorksPro.HangerSizing
{
    public interface ISizable
    {
        ConnectorShape ConnectorShape { get; }
        Length Height { get; }
        Length Width { get; }
        Length Diameter { get; }
    }
}
