/*
 * Registers the D-clip assembly as a MEF-exported secondary anchor. Its dimensions come from the
 * catalog's DClipDimensions entries, and it accepts only wires DW1, DW2 and DW3.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DirectShapeControl.Model.CableHangerSystems;
using DirectShapeModel.CableHangerSystems.WireAttachments.Dimensions.WireAttachment;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Enums;

namespace DirectShapeModel.CableHangerSystems.WireAttachments.SecondaryAnchors
{
	[Export(typeof(SecondaryAnchor))]
	class DClipAssembly : SecondaryAnchor
	{
		public override WireSecondaryAnchorTypes WireAttachmentType => WireSecondaryAnchorTypes.D_CLIP_WIRE_COMPONENT;

		public override IEnumerable<WireAttachmentDimensions> Dimensions => CatalogRegister.Instance.GetDimensions<DClipDimensions>();

		/// <summary>
		/// A new list is built on each read, and IsAnchorAllowed matches wire abbreviations against
		/// it exactly and case-sensitively.
		/// </summary>
		protected override ICollection<string> AllowedWires => new List<string>()
		{
			"DW1",
			"DW2",
			"DW3"
		};
	}
}
