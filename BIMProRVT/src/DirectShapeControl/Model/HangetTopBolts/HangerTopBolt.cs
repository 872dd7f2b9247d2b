/*
 * Base for hanger top bolts, holding a name, a description, a color code and a set of diameters.
 * Subclasses can reject a diameter that is not in that set.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DirectShapeModel.Enums;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.HangetTopBolts
{
    public abstract class HangerTopBolt
    {
        public string Name { get; private set; }

        public string Description { get; private set; }

        public string ColorCode { get; private set; }

        public IEnumerable<Length> Diameters { get; private set; }

        protected HangerTopBolt(string name, string description, IEnumerable<Length> diameters, string colorCode)
        {
            Name = name;
            Description = description;
            Diameters = diameters;
            ColorCode = colorCode;
        }

        /// <summary>
        /// Converts decimal feet to a Length and needs an exact match. So 0.03125 ft (3/8 in)
        /// passes only if 3/8" is listed; any other value throws ArgumentException.
        /// </summary>
        protected void ThrowIfDiameterIsNotValid(double diameter)
        {
            if (Diameters.FirstOrDefault(d => d == new Length(diameter, LengthUnits.DecimalFeet)) == null)
            {
                throw new ArgumentException("Invalid diameter");
            }
        }
    }
}
