using System.Collections.Generic;
using System.Linq;
using DirectShapeControl.DirectShapeUtils;
using BradeLia.Net.Extensions.Primitives;
using DirectShapeModel.CableHangerSystems.WireAttachments.Dimensions.WireAttachment;
using DirectShapeModel.Enums;

namespace DirectShapeModel.CableHangerSystems.WireAttachments.SecondaryAnchors
{
	/// <summary>
	/// A secondary anchor kind; dimensions come from the catalog on each access, and wire
	/// compatibility from AllowedWires.
	/// </summary>
	public abstract class SecondaryAnchor
	{
		/// <summary>
		/// Wire attachment type
		/// </summary>
		public abstract WireSecondaryAnchorTypes WireAttachmentType { get; }

		/// <summary>
		/// Name in the catalog
		/// </summary>
		public virtual string NameCatalog => WireAttachmentType.GetDescription();

		/// <summary>
		/// Catalog dimensions
		/// </summary>
		public abstract IEnumerable<WireAttachmentDimensions> Dimensions { get; }

		/// <summary>
		/// Get allowed types element type
		/// </summary>
		protected abstract ICollection<string> AllowedWires { get; }

		/// <summary>
		/// Takes the connector type of the first catalog dimension, assuming all share one; null
		/// when the catalog has none.
		/// </summary>
		public string ConnectorDescription
		{
			get
			{
				WireAttachmentDimensions wayTorun = Dimensions.FirstOrDefault();
				if (wayTorun == null)
				{
					return null;
				}
				return wayTorun.ConnectorType.GetDescription();
			}
		}

		/// <summary>
		/// Distinct is applied to the formatted length strings, so sizes that format the same
		/// collapse into one entry.
		/// </summary>
		public IEnumerable<string> GetConnectionSizes()
		{
			return Dimensions.Where(dim => dim.ConnectionSize != null).Select(dim => dim.ConnectionSize.GetLength()).Distinct();
		}

		/// <summary>
		/// Check if anchor is allowed for given wire element type
		/// </summary>
		/// <param name="wireAbreviation">Wire's element type</param>
		/// <returns>True - allowed, false - not allowed</returns>
		public virtual bool IsAnchorAllowed(string wireAbreviation)
		{
			// Matching on the abbreviation is exact and case-sensitive.
			return AllowedWires.Contains(wireAbreviation);
		}
	}
}
