namespace DirectShapeControl.Geometry.WeldedBeamAttachments.Management
{
	using System.Collections.Generic;
	using System.Linq;

	using DirectShapeControl.Model.Composition;
	using DirectShapeControl.Model.HangerClamps.Management;
	using DirectShapeControl.Model.WeldedBeamAttachments;

	/// <summary>
	/// Represents a set of available welded beam attachment builders.
	/// It may find all available welded beam attachment builders by querying runtime assemblies for <see cref="IWeldedBeamAttachmentBuilder"/> derivities.
	/// </summary>
	public class WeldedBeamAttachmentBuilderManager : HangerClampManager
	{
		/// <summary>
		/// Holds a singleton instance of this class.
		/// </summary>
		private static WeldedBeamAttachmentBuilderManager _instance;

		/// <summary>
		/// Initializes a new instance of the <see cref="WeldedBeamAttachmentBuilderManager"/> class.
		/// Is private to implement singleton.
		/// </summary>
		/// <param name="hangerWashers">
		/// A managed welded beam attachments that will shall be contained in this instance.
		/// </param>
		private WeldedBeamAttachmentBuilderManager(IEnumerable<WeldedBeamAttachment> hangerWashers)
				: base(hangerWashers)
		{
		}

		/// <summary>
		/// Gets welded beam attachment builder by its name.
		/// </summary>
		/// <param name="name">
		/// A name to search for.
		/// </param>
		/// <returns>
		/// Found <see cref="IWeldedBeamAttachmentBuilder"/> instance.
		/// </returns>
		public IWeldedBeamAttachmentBuilder GetWeldedBeamAttachmentByName(string name)
		{
			// Null when the name is unknown or the stored clamp is not a welded beam attachment
			// builder.
			return this.GetHangerClampByName(name) as IWeldedBeamAttachmentBuilder;
		}

		/// <summary>
		/// Gets the single instance for this class.
		/// </summary>
		/// <returns>
		/// The single instance.
		/// </returns>
		public static WeldedBeamAttachmentBuilderManager GetInstance()
		{
			if (_instance == null)
			{
				// Cast throws InvalidCastException if any export does not derive from
				// WeldedBeamAttachment.
				_instance = new WeldedBeamAttachmentBuilderManager(
						Composition.CompositionContainer
								.GetExportedValues<IWeldedBeamAttachmentBuilder>()
								.Cast<WeldedBeamAttachment>()
								.ToList());
			}

			return _instance;
		}
	}
}
