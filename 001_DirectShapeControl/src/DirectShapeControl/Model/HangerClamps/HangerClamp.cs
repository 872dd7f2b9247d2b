using DirectShapeModel.Enums;
using BradeLia.Maths.Units;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Model.HangerClamps
{
    public abstract class HangerClamp
    {
        public string Name { get; private set; }
        public string Description { get; private set; }

        public ClampTypes Profile { get; private set; }

        public IEnumerable<Length> Diameters { get; private set; }

        public string ColorCode { get; private set; }

        protected HangerClamp(string name, string description, IEnumerable<Length> diameters, ClampTypes profile, string colorCode)
        {
            Name = name;
            Description = description;
            Diameters = diameters;
            Profile = profile;
            ColorCode = colorCode;
        }

        protected void ThrowIfDiameterIsNotValid(double diameter)
        {
            // Compares Length values rather than raw doubles, so the diameter is read as decimal
            // feet; for example 0.5 matches only if a listed diameter equals half a foot.
            if (Diameters.FirstOrDefault(d => d == new Length(diameter, LengthUnits.DecimalFeet)) == null)
            {
                throw new ArgumentException("Invalid diameter");
            }
        }
    }
}
