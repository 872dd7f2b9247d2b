namespace DirectShapeControl.Geometry.CableHangerSystems
{
	using System.Collections.Generic;
	using System.Linq;

	using DirectShapeControl.Model.Composition;

	using DirectShapeModel.Enums;

	/// <summary>
	/// Represents a set of available wire locking device builders they may be found via MEF mechanism.
	/// </summary>
	public class WireLockingDeviceBuildersManager
	{
		/// <summary>
		/// Holds a lsit of avaliable wire locking device builders.
		/// </summary>
		private IList<IWireLockingDeviceBuilder> _wireAttachmentsBuilders;

		/// <summary>
		/// Holds a singleton instance of this class.
		/// </summary>
		private static WireLockingDeviceBuildersManager _instance;

		/// <summary>
		/// Gets the single instance for this class.
		/// </summary>
		/// <returns>
		/// The single instance.
		/// </returns>
		public static WireLockingDeviceBuildersManager GetInstance()
		{
			// Built once on first use without locking, and then reused for the life of the
			// process.
			if (_instance == null)
			{
				_instance = new WireLockingDeviceBuildersManager(
						Composition.CompositionContainer.GetExportedValues<IWireLockingDeviceBuilder>()
										.OrderBy(devideBuilder => devideBuilder.SupportedDeviceType)
										.ToList());
			}

			return _instance;
		}

		/// <summary>
		/// Gets <see cref="IWireLockingDeviceBuilder"/> instance finding it by <paramref name="deviceType"/>.
		/// </summary>
		/// <param name="deviceType">
		/// Type of deviceType the builder shall process.
		/// </param>
		/// <returns>
		/// <see cref="IWireLockingDeviceBuilder"/> instance or null if not found.
		/// </returns>
		public IWireLockingDeviceBuilder GetWireLockingDeviceBuilderByType(WireLockingDeviceTypes deviceType)
		{
			// Null when no builder supports the device type; duplicates resolve to the first in
			// sort order.
			return this._wireAttachmentsBuilders.FirstOrDefault(wab => wab.SupportedDeviceType == deviceType);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WireLockingDeviceBuildersManager"/> class.
		/// Is private to implement singleton.
		/// </summary>
		/// <param name="wireAttachmentsBuilders">
		/// A wire locking device builders that will shall be contained in this instance.
		/// </param>
		private WireLockingDeviceBuildersManager(IList<IWireLockingDeviceBuilder> wireAttachmentsBuilders)
		{
			this._wireAttachmentsBuilders = wireAttachmentsBuilders;
		}
	}
}
