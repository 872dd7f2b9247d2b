/*
 * Builds one shared registry of the MEF-exported anchors, keyed by rod-top hardware, on the first
 * GetInstance call. It resolves anchors by catalog number, display text, or hardware plus
 * diameter. Catalog and description lookups also scan the anchor manager's anchors after the
 * registered ones. Each lookup returns the shared instance itself after changing its selected row
 * or wire length, so callers see state left by earlier lookups.
 */
using DirectShapeModel.Catalogs;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeModel.PrimaryAnchors
{
	public class PrimaryAnchorManager : IModelManager
	{
		private static PrimaryAnchorManager _instance;

		public IEnumerable<RodTopHardware> RodTopHardwares => PrimaryAnchors.Keys;

		public Dictionary<RodTopHardware, PrimaryAnchor> PrimaryAnchors { get; } = new Dictionary<RodTopHardware, PrimaryAnchor>();

		/// <summary>
		/// Two exports with the same hardware value make Dictionary.Add throw ArgumentException.
		/// </summary>
		protected PrimaryAnchorManager(IList<PrimaryAnchor> primaryAnchors)
		{
			foreach (PrimaryAnchor primaryAnchor in primaryAnchors)
				PrimaryAnchors.Add(primaryAnchor.RodTopHardware, primaryAnchor);
		}

		public static PrimaryAnchorManager GetInstance()
		{
			var anchor = _instance;
			if (anchor == null)
				_instance = new PrimaryAnchorManager(DirectShapeControl.Model.Composition.Composition.CompositionContainer.GetExportedValues<PrimaryAnchor>().ToList());

			return _instance;
		}

		public static RodTopHardware GetHardwareType(string description)
		{
			return GetInstance().GetRodTopHardware(description);
		}

		public PrimaryAnchor GetAnchorByCatalogNumber(string catalogNumber)
		{
			var existingFabAnchors = DirectShapeControl.Model.Anchors.Management.AnchorManager.GetInstance().Anchors;
			// The first anchor whose catalog holds the number wins, and that anchor's row
			// selection changes as a side effect.
			foreach (var anchor in PrimaryAnchors.Select(a => a.Value).Concat(existingFabAnchors))
			{
				if (anchor.HasNumberCatalog(catalogNumber))
					return anchor;
			}

			return null;
		}

		/// <summary>
		/// Only the matched anchor gets WireLength, defaulting to 1, which the pin clips use to
		/// pick a drop length. Its description selection is also changed by the match.
		/// </summary>
		public PrimaryAnchor GetAnchorByDescription(string description, double wireLength = 1)
		{
			var existingFabAnchors = DirectShapeControl.Model.Anchors.Management.AnchorManager.GetInstance().Anchors;
			foreach (var anchor in PrimaryAnchors.Select(a => a.Value).Concat(existingFabAnchors))
			{
				if (anchor.TryGetRodTopHardware(description, out var rodTopHardware))
				{
					if (rodTopHardware == null)
						throw new InvalidOperationException("Rod top hardware can not be null.");

					anchor.WireLength = wireLength;
					return anchor;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns null for unregistered hardware. Otherwise it selects the row for the diameter,
		/// keeping the old row when none lists it.
		/// </summary>
		public PrimaryAnchor GetAnchor(RodTopHardware rodTopHardware, double diameter)
		{
			if (!PrimaryAnchors.TryGetValue(rodTopHardware, out var anchor))
				return null;

			anchor.SetCorrectDimension(diameter);
			return anchor;
		}

		/// <summary>
		/// The indexer throws KeyNotFoundException for unregistered hardware, unlike GetAnchor.
		/// </summary>
		public string GetFullDescription(RodTopHardware rodTopHardware, double diameter)
		{
			return PrimaryAnchors[rodTopHardware].GetFullDescription(diameter);
		}

		public string GetFullName(RodTopHardware rodTopHardware)
		{
			return PrimaryAnchors[rodTopHardware].GetFullName();
		}

		public bool IsPrimaryAnchor(RodTopHardware rodTopHardware)
		{
			return RodTopHardwares.Contains(rodTopHardware);
		}

		/// <summary>
		/// Searches only the registered anchors. Text that matches none yields
		/// RodTopHardware.Anchor rather than an error.
		/// </summary>
		private RodTopHardware GetRodTopHardware(string description)
		{
			foreach (var anchor in PrimaryAnchors)
			{
				if (anchor.Value.TryGetRodTopHardware(description, out var rodTopHardware))
				{
					if (rodTopHardware == null)
						throw new InvalidOperationException("Rod top hardware can not be null.");

					return rodTopHardware.Value;
				}
			}

			return RodTopHardware.Anchor;
		}
	}
}
