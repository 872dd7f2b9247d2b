/*
 * Heavy beam clamp exported as a BeamAttachment with the Heavy rod-top kind. It derives straight
 * from BeamAttachment and keeps its own upper diameter limits and color code. Its name is the
 * description of RodTopHardware.Heavy.
 */
using DirectShapeControl.Model.HangerClamps;
using DirectShapeControl.Model.HangerClamps.Management;
using static DirectShapeControl.Static.Constants.Anchors;
using DirectShapeModel.Enums;
using BradeLia.Maths.Units;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using BradeLia.Net.Extensions.Primitives;

namespace DirectShapeControl.Model.HangerClamps
{
    [Export(typeof(BeamAttachment))]
    internal class HeavyBeamClamp : BeamAttachment
    {
        private static RodTopHardware _rodTopHardware = RodTopHardware.Heavy;

        public override RodTopHardware RodTopHardware => _rodTopHardware;

        public IEnumerable<Length> MaxDiameters { get; private set; }

        public string ColorCode { get; private set; }

        public HeavyBeamClamp() : this(_rodTopHardware.GetDescription(), "Heavy Beam Clamp with Weldless Eye Nut", new List<Length>() { new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches), new Length("1\"", LengthUnits.FractionalFootInches), new Length("1 1/2\"", LengthUnits.FractionalFootInches), new Length("1\"", LengthUnits.FractionalFootInches) }, ColorCodes.BROWN)
        {
        }

        protected HeavyBeamClamp(string name, string description, IEnumerable<Length> maxDiameters, string colorCode) : base(name, description)
        {
            MaxDiameters = maxDiameters;
            ColorCode = colorCode;
        }

        /// <summary>
        /// Takes a diameter in decimal feet and passes if any listed limit is at least that large;
        /// otherwise it throws ArgumentException. For example, 0.05 ft (0.6 in) fits under 3/4",
        /// while 0.15 ft (1.8 in) exceeds the largest limit, 1 1/2", and throws.
        /// </summary>
        protected void ThrowIfDiameterIsNotValid(double diameter)
        {
            if (MaxDiameters.FirstOrDefault(d => new Length(diameter, LengthUnits.DecimalFeet) <= d) == null)
            {
                throw new ArgumentException("Invalid diameter");
            }
        }
    }
}
