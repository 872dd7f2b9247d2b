/*
 * Beam clamp exported to the container as a BeamAttachment, so HangerClampManager can find it by
 * the Clamp rod-top kind. Its name is the description text of RodTopHardware.Clamp, and it hands
 * eight diameters, the Profile_2 clamp type and the red color code to SimpleHangerClamp.
 */
using static DirectShapeControl.Static.Constants.Anchors;
using DirectShapeModel.Enums;
using BradeLia.Maths.Units;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using BradeLia.Net.Extensions.Primitives;

namespace DirectShapeControl.Model.HangerClamps
{
    [Export(typeof(BeamAttachment))]
    internal class DefaultHangerClamp_2 : SimpleHangerClamp
    {
        /// <summary>
        /// Kept static because the parameterless constructor reads it inside its this(...) call,
        /// where instance members cannot yet be used. The same value gives both the kind and the
        /// name.
        /// </summary>
        private static RodTopHardware _rodTopHardware = RodTopHardware.Clamp;

        public override RodTopHardware RodTopHardware => _rodTopHardware;

        public DefaultHangerClamp_2() : this(_rodTopHardware.GetDescription(), "Beam Clamp", new List<Length>() { new Length("5/8\"", LengthUnits.FractionalFootInches), new Length("3/8\"", LengthUnits.FractionalFootInches), new Length("1/4\"", LengthUnits.FractionalFootInches), new Length("1/2\"", LengthUnits.FractionalFootInches), new Length("3/4\"", LengthUnits.FractionalFootInches), new Length("7/8\"", LengthUnits.FractionalFootInches), new Length("1\"", LengthUnits.FractionalFootInches), new Length("1 1/4\"", LengthUnits.FractionalFootInches) }, ClampTypes.Profile_2, ColorCodes.RED)
        {
        }

        public DefaultHangerClamp_2(string name, string description, IEnumerable<Length> diameters, ClampTypes profile, string colorCode) : base(name, description, diameters, profile, colorCode)
        {

        }
    }
}
