/*
 * Describes MEP model elements through interfaces. An element has an id, a vector basis and a form
 * type. Connectable elements expose connectors, each with origin, direction, connection state,
 * shape and sizes in the library's length type. An MEP element adds service, material and
 * insulation, and a straight adds a length.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Maths.Vectors;
using System.Collections.Generic;
using System.Numerics;

namespace BradeLia.Elements
{
    public interface IConnectable
    {
        List<IConnector> Connectors { get; }
    }

    public interface IConnector
    {
        int Id { get; }
        /// <summary>
        /// Origin and Direction use System.Numerics.Vector3, which holds single-precision floats.
        /// </summary>
        Vector3 Origin { get; }
        Vector3 Direction { get; }
        bool IsConnected { get; }
        string ConnectedId { get; }
        string OwnerId { get; }
        ConnectorShape ConnectorShape { get; }
        Maths.Units.Length Height { get; }
        Maths.Units.Length Width { get; }
        Maths.Units.Length EffectiveDiameter { get; }
    }

    public interface IElement
    {
        string Id { get; }
        IVectorBasis VectorBasis { get; }
        FormType FormType { get; }
    }

    public interface IElement_MEP : IElement, IConnectable
    {
        IService Service { get; }
        IMaterial Material { get; }
        IInsulation Insulation { get; }
    }

    public interface IInsulation
    {
        Maths.Units.Length InsulationThickness { get; }
    }

    public interface IMaterial
    {
        string Name { get; }
    }

    public interface IService
    {
        string Name { get; }
        Maths.Units.Weight FillWeight { get; }
    }

    public interface IStraight : IConnectable, IElement
    {
        Maths.Units.Length Length { get; }
    }
}
