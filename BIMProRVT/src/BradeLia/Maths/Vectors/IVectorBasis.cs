/*
 * A local frame: three basis vectors and an origin, all single-precision Vector3.
 */
using System.Numerics;

namespace BradeLia.Maths.Vectors
{
    public interface IVectorBasis
    {
        Vector3 Basis1 { get; }
        Vector3 Basis2 { get; }
        Vector3 Basis3 { get; }
        Vector3 Origin { get; }
    }
}
