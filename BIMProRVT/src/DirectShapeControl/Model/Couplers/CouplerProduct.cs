/*
 * Describes a coupler product line by its name and supported diameters, and subclasses supply its
 * couplers and lookup by diameter. IsCompatibleWith is true when any listed diameter matches under
 * Length's == operator, and false for an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Couplers
{
    public abstract class CouplerProduct
    {
        public string Name { get; private set; }
        public IEnumerable<Length> Diameters { get; private set; }
        public abstract IEnumerable<Coupler> Couplers { get; }

        protected CouplerProduct(string name, IEnumerable<Length> diameters)
        {
            Name = name;
            Diameters = diameters;
        }

        public abstract Coupler GetCouplerByDiameter(Length diameter);

        public bool IsCompatibleWith(Length diameter)
        {
            return Diameters.Any(d => d == diameter);
        }
    }
}
