using System;
using System.Collections.Generic;
using System.Linq;
using DirectShapeControl.DirectShapeUtils;
using DirectShapeControl.Model.CableHangerSystems;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Hangers;
using DirectShapeModel.CableHangerSystems.WireAttachments.Dimensions.WireAttachment;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Enums;

namespace DirectShapeModel.CableHangerSystems.WireAttachments.SecondaryAnchors
{
	/// <summary>
	/// Lazily built registry of MEF-exported secondary anchors, kept sorted by anchor type.
	/// </summary>
	internal class SecondaryAnchorsManager
	{
		#region Singleton
		private static SecondaryAnchorsManager _instance;
		#endregion

		#region Fields

		private IList<SecondaryAnchor> _secondaryAnchors;

		#endregion

		#region Methods

		/// <summary>
		/// Looks for dimension with first minimum wire length than given
		/// </summary>
		/// <param name="anchorType">Anchor type to search</param>
		/// <param name="wireLength">Wire length to compare against</param>
		/// <returns>The most appropriate dimension</returns>
		public WireAttachmentDimensions GetAllowedDimension(WireSecondaryAnchorTypes anchorType, double wireLength, double[] connectionSizes)
		{
			// An anchor type with no registered export gives null instead of an exception.
			SecondaryAnchor anchor = GetAnchorByAnchorType(anchorType);
			if (anchor == null)
			{
				return null;
			}

			// Dimensions without a connection size are dropped, so ConnectionSize.Value below
			// cannot fail.
			IEnumerable<WireAttachmentDimensions> dims = (anchor.Dimensions.Where(a => a.ConnectionSize != null));

			// Get first all dimensions that contains drop length property and order them
			if (dims.All(d => d.DropLength != null))
			{
				dims = dims.OrderBy(d => d.DropLength);
			}

			// Return first element (if doesn't exist returns null, we expect the customer will change the setting to a valid combination)
			return dims.FirstOrDefault(a => (a.DropLength == null || a.DropLength.Value > wireLength) && connectionSizes.Contains(a.ConnectionSize.Value));
		}


		/// <summary>
		/// Get all allowed anchors for given rod abbreviation
		/// </summary>
		/// <param name="rodAbbreviation">Rod's abbreviation</param>
		/// <returns>Enumerable</returns>
		public IEnumerable<SecondaryAnchor> GetAllowed(string rodAbbreviation)
		{
			return _secondaryAnchors.Where(a => a.IsAnchorAllowed(rodAbbreviation));
		}

		/// <summary>
		/// Get anchor by it's SKU
		/// </summary>
		/// <param name="sku">SKU value</param>
		/// <returns>Secondary anchor</returns>
		public SecondaryAnchor GetBySku(string sku)
		{
			// Scans every anchor's catalog dimensions on each call; the first anchor that lists
			// the name wins.
			return _secondaryAnchors.FirstOrDefault(a => a.Dimensions.Any(d => d.Name == sku));
		}

		/// <summary>
		/// Get an anchor type by it's SKU
		/// </summary>
		/// <param name="sku">SKU</param>
		/// <returns>Wire secondary anchor type</returns>
		public WireSecondaryAnchorTypes GetAnchorTypeBySku(string sku)
		{
			// An unknown or empty SKU falls back to LOOP_END instead of failing.
			SecondaryAnchor anchor = GetBySku(sku);
			if (anchor == null)
			{
				return WireSecondaryAnchorTypes.LOOP_END;
			}
			return anchor.WireAttachmentType;
		}

		public SecondaryAnchor GetAnchorByAnchorType(WireSecondaryAnchorTypes anchorType)
		{
			return _secondaryAnchors.FirstOrDefault(a => a.WireAttachmentType == anchorType);
		}

		#endregion

		#region Methods

		public static SecondaryAnchorsManager GetInstance()
		{
			if (_instance == null)
			{
				// Sorted by anchor type once here, so every first-match lookup prefers the lowest
				// enum value.
				_instance = new SecondaryAnchorsManager(Composition.CompositionContainer.GetExportedValues<SecondaryAnchor>().OrderBy(ab => ab.WireAttachmentType).ToList());
			}
			return _instance;
		}

		#endregion

		#region Constructors

		private SecondaryAnchorsManager(IList<SecondaryAnchor> secondaryAnchors)
		{
			_secondaryAnchors = secondaryAnchors;
		}
		#endregion
	}
}
