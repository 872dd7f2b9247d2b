/*
 * Exposes the externally threaded hangermate anchor to MEF under the PrimaryAnchor contract, tying
 * its hardware value to its dimensions type and a fixed display name.
 */
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors.Dimensions.Hangermates;
using System.ComponentModel.Composition;

namespace DirectShapeModel.PrimaryAnchors.Models
{
	[Export(typeof(PrimaryAnchor))]
	public class BraterioHangermateExternal : PrimaryAnchor<BraterioHangermateExternalDimensions>
	{
		public override RodTopHardware RodTopHardware => RodTopHardware.HangermateExternal;

		public override string GetFullName()
		{
			return "Hangermate Externally Threaded";
		}
	}
}
