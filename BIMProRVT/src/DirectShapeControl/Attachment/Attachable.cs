/*
 * Resolves a rod attachment strategy by its kind. Every exported Attachable implementation is
 * collected once from the composition container, and GetAttach returns the first one whose
 * AttachmentType matches. Before returning it, GetAttach sets its target, unless the strategy is
 * auto-only. Callers then ask the returned object for an attach position near a point. The same
 * instances are handed out on each call, so AttachTo set for one caller is seen by later callers
 * of that type.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Attachment
{
    public abstract class Attachable : IAttachable
    {
        /// <summary>
        /// Filled once in the static constructor. ToList fixes the set, so every lookup reuses
        /// these objects rather than asking the container again.
        /// </summary>
        private static readonly IEnumerable<Attachable> _attaches;

        static Attachable()
        {
            _attaches = Model.Composition.Composition.CompositionContainer
                 .GetExportedValues<Attachable>().ToList();
        }

        public virtual string AttachTo { get; set; }

        public Attachable(string attachTo)
        {
            // Auto-only subtypes skip this assignment because their AttachTo setter throws. The
            // virtual IsAutoModeOnly already resolves to the override during construction.
            if (!IsAutoModeOnly)
            {
                AttachTo = attachTo;
            }
        }

        public abstract RodAttachment AttachmentType { get; }
        public abstract (XYZ Position, Element Element) GetAttachPosition(XYZ location, Document document, List<ElementId> excludedElements = null);

        public static IAttachable GetAttach(RodAttachment type, string attachTo)
        {
            // A kind with no exported implementation fails here with ArgumentException.
            var attach = _attaches.FirstOrDefault(a => a.AttachmentType == type) ?? throw new ArgumentException("Attachment type is not implemented");
            if (!attach.IsAutoModeOnly)
            {
                attach.AttachTo = attachTo;
            }
            return attach;
        }

        public static bool IsAutomatic(RodAttachment type, string uniqueId)
        {
            // Example: LEVEL_ABOVE with INVALID_GUID means search for the nearest level, so it
            // counts as automatic. LEVEL_ABOVE with a real id does not count as automatic.
            return type == RodAttachment.NEAREST_STRUCTURE || (type == RodAttachment.LEVEL_ABOVE && uniqueId.Equals(Static.Constants.INVALID_GUID));
        }

        protected virtual bool IsAutoModeOnly => false;
    }
}
