/*
 * Describes one anchor catalog entry as a composable primary anchor. The constructor fixes its
 * number, description, allowed diameters, offset and color code, and the overrides report the
 * number as its name and the description as its text; concrete subclasses supply the values.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.ComponentModel.Composition;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors.Dimensions;
using DirectShapeModel.PrimaryAnchors.Models;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Anchors
{
    [Export(typeof(DirectShapeModel.PrimaryAnchors.Models.PrimaryAnchor))]
    public abstract class Anchor : PrimaryAnchor<BraterioBangItDimensions>
    {
        public override RodTopHardware RodTopHardware => RodTopHardware.Anchor;

        public string Number { get; private set; }

        public override string NameCatalog => Number;

        public IEnumerable<Length> Diameters { get; private set; }

        public Length Offset { get; private set; }

        public string ColorCode { get; private set; }

        protected Anchor(string number, string description, IEnumerable<Length> diameters, Length offset, string colorCode)
        {
            Number = number;
            Description = description;
            Diameters = diameters;
            Offset = offset;
            ColorCode = colorCode;
        }

        /// <summary>
        /// Wraps the raw double as a Length in decimal feet and looks for an equal entry in
        /// Diameters using Length equality. When nothing matches it throws ArgumentException, so
        /// callers must pass feet, not inches.
        /// </summary>
        internal void ThrowIfDiameterIsNotValid(double diameter)
        {
            if (Diameters.FirstOrDefault(d => d == new Length(diameter, LengthUnits.DecimalFeet)) == null)
                throw new ArgumentException("Invalid diameter");
        }

        public override string GetFullName()
        {
            return Number;
        }

        /// <summary>
        /// The diameter argument is ignored, so every diameter gets the same text.
        /// </summary>
        public override string GetFullDescription(double diameter)
        {
            return Description;
        }

        /// <summary>
        /// Exact, case-sensitive match against Description. A match sets the out value to Anchor
        /// and returns true; a mismatch sets null and returns false.
        /// </summary>
        public override bool TryGetRodTopHardware(string description, out RodTopHardware? rodTopHardware)
        {
            if (string.Equals(description, Description))
            {
                rodTopHardware = RodTopHardware.Anchor;
                return true;
            }
            else
            {
                rodTopHardware = null;
                return false;
            }
        }
    }
}
