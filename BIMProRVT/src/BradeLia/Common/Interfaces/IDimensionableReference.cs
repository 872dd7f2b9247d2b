/*
 * A reference that can be dimensioned: a fixed Guid Id, a Vector3 point, the wrapped element as
 * object, and a connector shape with diameter or width and height, plus GetText and an
 * IsEquivalentTo comparison.
 */
using BradeLia.Common.Enumerations;
using System;
using System.Numerics;

namespace BradeLia.Common.Interfaces
{
    public interface IDimensionableReference
    {
        Guid Id { get; }		
		
		string GeometryObjectType { get; set; }
        Vector3 Coord { get; set; }
        object Element { get; set; }
        ConnectorShape Shape { get; set; }
        double Diameter { get; set; }
        double Width { get; set; }
        double Height { get; set; }
        string DimensionableBPE_Builder { get; set; }
        string GetText();
        bool IsEquivalentTo(IDimensionableReference other);
    }       
}
