/*
 * Defines the shared base for hanger washers: an immutable description set once by a derived
 * constructor, plus a diameter check that subclasses can call.
 */
using DirectShapeModel.Enums;
using BradeLia.Maths.Units;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Model.Hardware.HangerWashers
{
    public abstract class HangerWasher
    {
        public string Name { get; private set; }
        public string Description { get; private set; }
        public WasherTypes Type { get; private set; }
        public IEnumerable<Length> Diameters { get; private set; }
        public string ColorCode { get; private set; }

        protected HangerWasher(string name, string description, WasherTypes type, IEnumerable<Length> diameters, string colorCode)
        {
            Name = name;
            Description = description;
            Type = type;
            Diameters = diameters;
            ColorCode = colorCode;
        }
        
        protected void ThrowIfDiameterIsNotValid(double diameter)
        {
            // Treats the raw value as decimal feet, wraps it as a Length and looks for an equal
            // entry in Diameters. When the search yields null, it throws ArgumentException.
            if (Diameters.FirstOrDefault(d => d == new Length(diameter, LengthUnits.DecimalFeet)) == null)
                throw new ArgumentException("Invalid diameter");
        }
    }
}
