// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Points at an element (or a part of one). Its stable representation is a text that starts with the
    /// element's UniqueId; ParseFromStableRepresentation reads the element back from that first part.
    /// </summary>
    public class Reference
    {
        private readonly string _stableRepresentation;

        public Reference(Element element)
            : this(element.Id, element.UniqueId)
        {
        }

        private Reference(ElementId elementId, string stableRepresentation)
        {
            ElementId = elementId;
            _stableRepresentation = stableRepresentation;
        }

        public ElementId ElementId { get; }

        /// <summary>The element inside a linked model, or null when the reference is not through a link.</summary>
        public ElementId LinkedElementId { get; private set; }

        public XYZ GlobalPoint { get; internal set; }

        public ElementReferenceType ElementReferenceType { get; internal set; } = ElementReferenceType.REFERENCE_TYPE_NONE;

        /// <summary>This reference seen through a link instance: the link is the element, this element the linked one.</summary>
        public Reference CreateLinkReference(RevitLinkInstance linkInstance) =>
            new Reference(linkInstance.Id, $"{linkInstance.UniqueId}:0:RVTLINK:{_stableRepresentation}")
            {
                LinkedElementId = ElementId,
                GlobalPoint = GlobalPoint,
                ElementReferenceType = ElementReferenceType
            };

        public string ConvertToStableRepresentation(Document document) => _stableRepresentation;

        public static Reference ParseFromStableRepresentation(Document document, string representation)
        {
            string uniqueId = representation.Split(':')[0];
            Element element = document.GetElement(uniqueId);
            return new Reference(element?.Id ?? ElementId.InvalidElementId, representation);
        }
    }

    public class ReferenceArray : IEnumerable<Reference>
    {
        private readonly List<Reference> _items = new List<Reference>();

        public int Size => _items.Count;

        public Reference this[int index] => _items[index];

        public void Append(Reference reference) => _items.Add(reference);

        /// <summary>Walks the references from last to first.</summary>
        public IEnumerator ReverseIterator() => Enumerable.Reverse(_items).GetEnumerator();

        public IEnumerator<Reference> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ReferenceWithContext
    {
        private readonly Reference _reference;

        internal ReferenceWithContext(Reference reference, double proximity)
        {
            _reference = reference;
            Proximity = proximity;
        }

        /// <summary>The distance from the ray's origin to the hit.</summary>
        public double Proximity { get; }

        public Reference GetReference() => _reference;
    }

    /// <summary>Casts rays through a 3D view. The stand-in has no model geometry to hit: it finds nothing.</summary>
    public class ReferenceIntersector
    {
        public ReferenceIntersector(View3D view3d)
        {
        }

        public ReferenceIntersector(ElementFilter filter, FindReferenceTarget targetType, View3D view3d)
            : this(view3d)
        {
        }

        public ReferenceIntersector(ElementId targetElementId, FindReferenceTarget targetType, View3D view3d)
            : this(view3d)
        {
        }

        public bool FindReferencesInRevitLinks { get; set; }

        public void SetTargetElementIds(ICollection<ElementId> elementIds)
        {
        }

        public ReferenceWithContext FindNearest(XYZ origin, XYZ direction) => null;

        public IList<ReferenceWithContext> Find(XYZ origin, XYZ direction) => new List<ReferenceWithContext>();
    }

    [Flags]
    public enum FindReferenceTarget
    {
        Element = 1,
        Face = 2,
        Edge = 4,
        All = Element | Face | Edge
    }

    public enum ElementReferenceType
    {
        REFERENCE_TYPE_NONE,
        REFERENCE_TYPE_LINEAR,
        REFERENCE_TYPE_SURFACE
    }
}
