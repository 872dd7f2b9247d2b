using BradeLia.Maths.Units;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Model.HangerClamps
{
    /// <summary>
    /// A beam attachment made in a fixed list of rod sizes and drawn in one color.
    /// </summary>
    public abstract class ColoredBeamAttachment : BeamAttachment
    {
        public IEnumerable<Length> Diameters { get; private set; }

        public string ColorCode { get; private set; }

        protected ColoredBeamAttachment(string name, string description, IEnumerable<Length> diameters, string colorCode) : base(name, description)
        {
            Diameters = diameters;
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
