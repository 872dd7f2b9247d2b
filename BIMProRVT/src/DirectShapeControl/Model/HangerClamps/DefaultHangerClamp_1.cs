/*
 * Hanger clamp preset with 3/8" and 1/2" diameters, the Profile_1 clamp type and the green color
 * code, all passed to SimpleHangerClamp. Its rod-top kind is Clamp.
 */
using static DirectShapeControl.Static.Constants.Anchors;
using DirectShapeModel.Enums;
using BradeLia.Maths.Units;
using System.Collections.Generic;

namespace DirectShapeControl.Model.HangerClamps
{
    internal class DefaultHangerClamp_1 : SimpleHangerClamp
    {
        public DefaultHangerClamp_1() : this("Defult Clamp 1", "Default Clamp 1 Des.", new List<Length>() { new Length("3/8\"", LengthUnits.FractionalFootInches), new Length("1/2\"", LengthUnits.FractionalFootInches) }, ClampTypes.Profile_1, ColorCodes.GREEN)
        {
        }

        /// <summary>
        /// Lets a caller replace every preset value while keeping the Clamp kind.
        /// </summary>
        public DefaultHangerClamp_1(string name, string description, IEnumerable<Length> diameters, ClampTypes profile, string colorCode) : base(name, description, diameters, profile, colorCode)
        {

        }

        public override RodTopHardware RodTopHardware => RodTopHardware.Clamp;
    }
}
