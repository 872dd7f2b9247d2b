namespace DirectShapeControl.Geometry.CableHangerSystems
{
	using System.Collections.Generic;
	using System.Linq;

	using DirectShapeControl.Model.Composition;

	using DirectShapeModel.Enums;

	/// <summary>
	/// Represents a set of available wire attachment builders they may be found via MEF mechanism.
	/// </summary>
	public class WireAttachmentsBuildersManager
	{
		/// <summary>
		/// Holds a lsit of avaliable wire attachment uilders.
		/// </summary>
		private IList<IWireAttachmentBuilder> _wireAttachmentsBuilders;

		/// <summary>
		/// Holds a singleton instance of this class.
		/// </summary>
		private static WireAttachmentsBuildersManager _instance;

		/// <summary>
		/// Gets <see cref="IWireAttachmentBuilder"/> instance finding it by <paramref name="wireSecondaryAnchorType"/>.
		/// </summary>
		/// <param name="wireSecondaryAnchorType">
		/// A type of secondary anchor the builder shall process.
		/// </param>
		/// <returns>
		/// <see cref="IWireAttachmentBuilder"/> instance or null if not found.
		/// </returns>
		public IWireAttachmentBuilder GetWireAttachmentBuilderByType(WireSecondaryAnchorTypes wireSecondaryAnchorType)
		{
			// Returns the first match in type order; a second builder exported for the same type
			// is never returned.
			return this._wireAttachmentsBuilders.FirstOrDefault(wab => wab.WireAttachmentType == wireSecondaryAnchorType);
		}

		/// <summary>
		/// Gets <see cref="ISecondaryAnchorBuilder"/> instance finding it by <paramref name="wireSecondaryAnchorType"/>.
		/// </summary>
		/// <param name="wireSecondaryAnchorType">
		/// A type of secondary anchor the builder shall process.
		/// </param>
		/// <returns>
		/// <see cref="ISecondaryAnchorBuilder"/> instance or null of not found.
		/// </returns>
		public ISecondaryAnchorBuilder GetSecondaryAnchorBuilderByType(WireSecondaryAnchorTypes wireSecondaryAnchorType)
		{
			// Returns null both when no builder exists and when the builder found does not
			// implement ISecondaryAnchorBuilder.
			return this.GetWireAttachmentBuilderByType(wireSecondaryAnchorType) as ISecondaryAnchorBuilder;
		}

		/// <summary>
		/// Gets the single instance for this class.
		/// </summary>
		/// <returns>
		/// The single instance.
		/// </returns>
		public static WireAttachmentsBuildersManager GetInstance()
		{
			// Lazy creation without locking; two threads calling this at first use may each build
			// an instance, and the list is fixed after that.
			if (_instance == null)
			{
				// Builders are read once from the composition container, so exports added later
				// are not seen.
				_instance = new WireAttachmentsBuildersManager(
						Composition.CompositionContainer.GetExportedValues<IWireAttachmentBuilder>()
										.OrderBy(ab => ab.WireAttachmentType)
										.ToList());
			}

			return _instance;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WireAttachmentsBuildersManager"/> class.
		/// Is private to implement singleton.
		/// </summary>
		/// <param name="wireAttachmentsBuilders">
		/// A wire attachment builders that will shall be contained in this instance.
		/// </param>
		private WireAttachmentsBuildersManager(IList<IWireAttachmentBuilder> wireAttachmentsBuilders)
		{
			this._wireAttachmentsBuilders = wireAttachmentsBuilders;
		}
	}
}
