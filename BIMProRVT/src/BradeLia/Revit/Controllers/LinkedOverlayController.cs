/*
 * Builds DirectShape copies of linked-model elements' geometry inside the host document, so a view
 * can show them with graphic overrides. One dictionary maps each (link instance id, linked element
 * id) pair to the id of the shape made for it. CreateOrUpdateOverlay either reuses that shape or
 * makes a new one, then applies the overrides. RemoveOverlay and ClearAllOverlays delete the
 * shapes and drop their entries. Every method that creates, reshapes or deletes elements needs an
 * open transaction on the host document.
 */
using Autodesk.Revit.DB;
using BradeLia.Logging;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Revit.Controllers
{
    internal class LinkedOverlayController
    {
        private const string NAME_PATTERN = "BradeLia_LinkedOverlay_{0}_{1}";
        private const BuiltInCategory OVERLAY_CATEGORY = BuiltInCategory.OST_GenericModel;

        /// <summary>
        /// Keyed by link instance id plus linked element id, so the same element seen through two
        /// link instances gets two separate shapes; the map lives only in memory.
        /// </summary>
        private readonly Dictionary<System.Tuple<ElementId, ElementId>, ElementId> _overlays;
        private Document _hostDocument;

        public LinkedOverlayController(Document hostDocument)
        {
            _overlays = new Dictionary<Tuple<ElementId, ElementId>, ElementId>();
            _hostDocument = hostDocument;
        }

        public ElementId CreateOrUpdateOverlay(View view, RevitLinkInstance linkedInstance, Element linkedElement, OverrideGraphicSettings overrideGraphicSettings)
        {
            var key = Tuple.Create(linkedInstance.Id, linkedElement.Id);
            var transform = linkedInstance.GetTotalTransform();
            // The link instance's total transform is passed along with the element; an empty
            // result returns InvalidElementId and logs a warning, with no shape created or
            // changed.
            var geometries = linkedElement.GetLinkedGeometryObjects<GeometryObject>(transform, 1.001);

            if (geometries.Count == 0)
            {
                Log.Instance.Warn("Linked Overlay Controller: No usable geometry found on the linked element.");
                return ElementId.InvalidElementId;
            }

            // Retrieve or create DirectShape
            ElementId overlayId;
            DirectShape directShape = null;

            // A recorded shape may have been deleted or undone in Revit since it was stored; such
            // stale entries are dropped and a fresh shape is made below.
            if (_overlays.TryGetValue(key, out overlayId))
            {
                // Check if it still exists
                directShape = _hostDocument.GetElement(overlayId) as DirectShape;
                if (directShape == null || !directShape.IsValidObject)
                {
                    _overlays.Remove(key);
                    overlayId = ElementId.InvalidElementId;
                }
            }

            // Reached with an invalid id both when no entry existed (TryGetValue leaves the id
            // null) and when a stale entry was just removed.
            if (overlayId == ElementId.InvalidElementId || overlayId == null)
            {
                // Create a new DirectShape
                var categoryId = new ElementId(OVERLAY_CATEGORY);
                directShape = DirectShape.CreateElement(_hostDocument, categoryId);
                // Name embeds link instance id and element id, e.g.
                // "BradeLia_LinkedOverlay_12_345".
                directShape.Name = string.Format(NAME_PATTERN, linkedInstance.Id.GetValue_Integer(), linkedElement.Id.GetValue_Integer());
                directShape.SetShape(geometries);
                overlayId = directShape.Id;
                // Recording the id here is what lets later calls for the same pair reshape this
                // shape instead of adding duplicates.
                _overlays[key] = overlayId;
            }
            else
            {
                // Update the geometry
                directShape.SetShape(geometries);
            }

            // Apply view overrides
            if (view != null && overlayId.IsValid())
            {
                // Overrides are applied on both the create and update paths, and skipped when no
                // view is given.
                view.SetElementOverrides(overlayId, overrideGraphicSettings);
            }

            return overlayId;
        }

        public void RemoveOverlay(RevitLinkInstance linkedInstance, ElementId linkedElementId)
        {
            var key = Tuple.Create(linkedInstance.Id, linkedElementId);
            ElementId overlayId;

            if (_overlays.TryGetValue(key, out overlayId))
            {
                // The existence check stops Delete from being called on a shape already gone; the
                // entry is removed either way.
                if (overlayId != ElementId.InvalidElementId && _hostDocument.GetElement(overlayId) != null)
                {
                    // Delete runs only if the shape still exists in the host document.
                    _hostDocument.Delete(overlayId);
                }
                _overlays.Remove(key);
            }
        }

        public void ClearAllOverlays()
        {
            // ToList takes a snapshot because removing entries while enumerating the dictionary
            // itself would throw.
            foreach (var kvp in _overlays.ToList())
            {
                var overlayId = kvp.Value;
                if (overlayId != ElementId.InvalidElementId && _hostDocument.GetElement(overlayId) != null)
                {
                    _hostDocument.Delete(overlayId);
                }
                _overlays.Remove(kvp.Key);
            }
        }
    }
}
