/*
 * Exported welded beam attachment with the Weld rod-top kind, so HangerClampManager can find it by
 * that kind. Its name is the description of RodTopHardware.Weld. It passes nine diameters from
 * 1/4" to 1 1/2" and the green color code through WeldedBeamAttachment down to
 * ColoredBeamAttachment.
 */
using DirectShapeControl.Model.HangerClamps;
using DirectShapeModel.Enums;
using BradeLia.Maths.Units;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using static DirectShapeControl.Static.Constants.Anchors;
using BradeLia.Net.Extensions.Primitives;

namespace DirectShapeControl.Model.WeldedBeamAttachments
{
    [Export(typeof(BeamAttachment))]
    class DefaultWeldedBeamAttachment : WeldedBeamAttachment
    {
        /// <summary>
        /// Static so the parameterless constructor can use it in its this(...) arguments. The same
        /// value sets both the kind and the name.
        /// </summary>
        private static RodTopHardware _rodTopHardware = RodTopHardware.Weld;

        public override RodTopHardware RodTopHardware => _rodTopHardware;

        public DefaultWeldedBeamAttachment() : this(_rodTopHardware.GetDescription(), "Welded Beam Attachment", new List<Length>() { new Length("3/8\"", LengthUnits.FractionalFootInches), new Length("1/4\"", LengthUnits.FractionalFootInches), new Length("1/2\"", LengthUnits.FractionalFootInches), new Length("5/8\"", LengthUnits.FractionalFootInches), new Length("3/4\"", LengthUnits.FractionalFootInches), new Length("7/8\"", LengthUnits.FractionalFootInches), new Length("1\"", LengthUnits.FractionalFootInches), new Length("1 1/4\"", LengthUnits.FractionalFootInches), new Length("1 1/2\"", LengthUnits.FractionalFootInches) }, ColorCodes.GREEN)
        {
        }
        

        public DefaultWeldedBeamAttachment(string name, string description, IEnumerable<Length> diameters, string colorCode) : base(name, description, diameters, colorCode)
        {
        }
    }
}
