/*
 * Exposes the power-stud anchor to MEF under the PrimaryAnchor contract, tying
 * RodTopHardware.PowerStud to its dimensions type and a fixed display name.
 */
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors.Dimensions;
using System.ComponentModel.Composition;

namespace   DirectShapeModel.PrimaryAnchors.Models
{
	[Export(typeof(PrimaryAnchor))]
    class BraterioPowerStud : PrimaryAnchor<BraterioPowerStudDimensions>
	{
		public override RodTopHardware RodTopHardware => RodTopHardware.PowerStud;

		public override string GetFullName()
		{
			return "Power-Stud+";
		}
	}
}
