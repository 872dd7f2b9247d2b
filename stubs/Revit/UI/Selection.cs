// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }

    public enum ObjectType
    {
        Nothing,
        Element,
        PointOnElement,
        LinkedElement
    }

    public enum PickBoxStyle
    {
        Enclosing
    }

    public class PickedBox
    {
        public XYZ Min { get; set; }

        public XYZ Max { get; set; }
    }

    /// <summary>
    /// Keeps the selected element ids. No user picks here: every Pick... call ends as a pick the
    /// user cancelled (Autodesk.Revit.Exceptions.OperationCanceledException).
    /// </summary>
    public class Selection
    {
        /// <summary>
        /// In Revit the ids held by Selection follow what is highlighted in the user interface, but
        /// in this stub the list only keeps what SetElementIds or SetReferences last stored, and it
        /// starts empty.
        /// </summary>
        private List<ElementId> _elementIds = new List<ElementId>();

        public ICollection<ElementId> GetElementIds() => new List<ElementId>(_elementIds);

        public void SetElementIds(ICollection<ElementId> elementIds) => _elementIds = new List<ElementId>(elementIds);

        public void SetReferences(IList<Reference> references) => _elementIds = references.Select(reference => reference.ElementId).ToList();

        public Reference PickObject(ObjectType objectType) => throw cancelled();

        public Reference PickObject(ObjectType objectType, string statusPrompt) => throw cancelled();

        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter) => throw cancelled();

        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt) => throw cancelled();

        public IList<Reference> PickObjects(ObjectType objectType) => throw cancelled();

        public IList<Reference> PickObjects(ObjectType objectType, string statusPrompt) => throw cancelled();

        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter) => throw cancelled();

        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt) => throw cancelled();

        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt, IList<Reference> pPreSelected) => throw cancelled();

        public XYZ PickPoint() => throw cancelled();

        public XYZ PickPoint(string statusPrompt) => throw cancelled();

        public PickedBox PickBox(PickBoxStyle style, string statusPrompt) => throw cancelled();

        private static Autodesk.Revit.Exceptions.OperationCanceledException cancelled()
        {
            return new Autodesk.Revit.Exceptions.OperationCanceledException("No user is here to pick.");
        }
    }
}
