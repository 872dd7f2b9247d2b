/*
 * Base for hanger nuts, holding a name, a description, a color code and the allowed diameters.
 * Subclasses can reject any diameter that is not exactly one of them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Hardware.HangerNuts
{
    public abstract class HangerNut
    {
        public string Name { get; private set; }

        public string Description { get; private set; }

        public IEnumerable<Length> Diameters { get; private set; }

        public string ColorCode { get; private set; }

        protected HangerNut(string name, string description, IEnumerable<Length> diameters, string colorCode)
        {
            Name = name;
            Description = description;
            Diameters = diameters;
            ColorCode = colorCode;
        }

        protected void ThrowIfDiameterIsNotValid(double diameter)
        {
            // The argument is in decimal feet: 0.125 ft is 1 1/2 in and passes only when 1 1/2" is
            // in the list. No match throws ArgumentException.
            if (Diameters.FirstOrDefault(d => d == new Length(diameter, LengthUnits.DecimalFeet)) == null)
            {
                throw new ArgumentException("Invalid diameter");
            }
        }
    }
}
