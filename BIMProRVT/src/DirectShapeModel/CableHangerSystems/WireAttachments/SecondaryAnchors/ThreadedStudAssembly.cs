/*
 * Registers the threaded stud assembly as a MEF-exported secondary anchor. Its dimensions come
 * from the catalog's ThreadedStudAssemblyDimensions entries, and it accepts wires DW2 and DW3.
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
	internal class ThreadedStudAssembly : SecondaryAnchor
	{
		public override WireSecondaryAnchorTypes WireAttachmentType => WireSecondaryAnchorTypes.THREADED_STUD_ASSEMBLY;

		public override IEnumerable<WireAttachmentDimensions> Dimensions => CatalogRegister.Instance.GetDimensions<ThreadedStudAssemblyDimensions>();

		/// <summary>
		/// DW1 is absent, so for a DW1 wire the anchor filter returns the D-clip but not this
		/// assembly.
		/// </summary>
		protected override ICollection<string> AllowedWires => new List<string>()
		{
			"DW2",
			"DW3"
		};
	}
}
