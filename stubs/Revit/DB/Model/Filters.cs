// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>The elements of a document (or of a given set of ids) that pass every filter applied to it.</summary>
    public class FilteredElementCollector : IEnumerable<Element>
    {
        private readonly Document _document;
        private readonly ICollection<ElementId> _elementIds;
        private readonly List<Func<Element, bool>> _filters = new List<Func<Element, bool>>();

        public FilteredElementCollector(Document document)
        {
            _document = document;
        }

        /// <summary>The elements (not element types) seen in the view: those owned by no view or by this one.</summary>
        public FilteredElementCollector(Document document, ElementId viewId) : this(document)
        {
            // Only ownership is checked, so an element hidden or cropped out of the view still
            // passes; Revit's view collector keeps just the elements visible in that view.
            _filters.Add(e => !(e is ElementType) && (e.OwnerViewId == ElementId.InvalidElementId || e.OwnerViewId == viewId));
        }

        /// <summary>The elements (not element types) of a link that a view of the host shows: those owned by no view.</summary>
        public FilteredElementCollector(Document hostDocument, ElementId viewId, ElementId linkId) : this((hostDocument.GetElement(linkId) as RevitLinkInstance)?.GetLinkDocument())
        {
            _filters.Add(e => !(e is ElementType) && e.OwnerViewId == ElementId.InvalidElementId);
        }

        /// <summary>
        /// An empty id collection simply yields nothing here, and ids with no element are dropped
        /// at enumeration; Revit throws for an empty collection.
        /// </summary>
        public FilteredElementCollector(Document document, ICollection<ElementId> elementIds) : this(document)
        {
            _elementIds = elementIds;
        }

        public FilteredElementCollector OfClass(Type type) => Where(type.IsInstanceOfType);

        public FilteredElementCollector OfCategory(BuiltInCategory category) => Where(e => e.Category?.BuiltInCategory == category);

        public FilteredElementCollector WhereElementIsElementType() => Where(e => e is ElementType);

        public FilteredElementCollector WhereElementIsNotElementType() => Where(e => !(e is ElementType));

        public FilteredElementCollector WhereElementIsViewIndependent() => Where(e => e.OwnerViewId == ElementId.InvalidElementId);

        public FilteredElementCollector WherePasses(ElementFilter filter) => Where(filter.PassesFilter);

        public FilteredElementCollector Excluding(ICollection<ElementId> elementIds) => Where(e => !elementIds.Contains(e.Id));

        public IList<Element> ToElements() => this.ToList();

        public ICollection<ElementId> ToElementIds() => this.Select(e => e.Id).ToList();

        public Element FirstElement() => this.FirstOrDefault();

        public int GetElementCount() => this.Count();

        public IEnumerator<Element> GetEnumerator()
        {
            var elements = _elementIds == null
                ? _document.Elements.ToList()
                : _elementIds.Select(_document.GetElement).Where(e => e != null).ToList();
            return elements.Where(e => _filters.All(f => f(e))).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private FilteredElementCollector Where(Func<Element, bool> filter)
        {
            _filters.Add(filter);
            return this;
        }
    }

    public abstract class ElementFilter
    {
        private protected ElementFilter(bool inverted)
        {
            Inverted = inverted;
        }

        internal bool Inverted { get; }

        public bool PassesFilter(Element element) => Matches(element) != Inverted;

        private protected abstract bool Matches(Element element);
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly ElementId _categoryId;

        public ElementCategoryFilter(BuiltInCategory category) : this(new ElementId(category), false) { }

        public ElementCategoryFilter(ElementId categoryId, bool inverted) : base(inverted)
        {
            _categoryId = categoryId;
        }

        private protected override bool Matches(Element element) => element.Category?.Id == _categoryId;
    }

    public class ElementMulticategoryFilter : ElementFilter
    {
        private readonly HashSet<ElementId> _categoryIds;

        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories) : this(categories, false) { }

        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories, bool inverted)
            : this(categories.Select(c => new ElementId(c)).ToList(), inverted) { }

        public ElementMulticategoryFilter(ICollection<ElementId> categoryIds, bool inverted) : base(inverted)
        {
            _categoryIds = new HashSet<ElementId>(categoryIds);
        }

        private protected override bool Matches(Element element) => element.Category != null && _categoryIds.Contains(element.Category.Id);
    }

    public class ElementClassFilter : ElementFilter
    {
        private readonly Type _type;

        public ElementClassFilter(Type type) : this(type, false) { }

        public ElementClassFilter(Type type, bool inverted) : base(inverted)
        {
            _type = type;
        }

        private protected override bool Matches(Element element) => _type.IsInstanceOfType(element);
    }

    public class ElementIsElementTypeFilter : ElementFilter
    {
        public ElementIsElementTypeFilter(bool inverted) : base(inverted) { }

        private protected override bool Matches(Element element) => element is ElementType;
    }

    public class ElementIdSetFilter : ElementFilter
    {
        private readonly HashSet<ElementId> _elementIds;

        public ElementIdSetFilter(ICollection<ElementId> elementIds) : base(false)
        {
            _elementIds = new HashSet<ElementId>(elementIds);
        }

        private protected override bool Matches(Element element) => _elementIds.Contains(element.Id);
    }

    public class ExclusionFilter : ElementFilter
    {
        private readonly HashSet<ElementId> _elementIds;

        public ExclusionFilter(ICollection<ElementId> elementIds) : base(false)
        {
            _elementIds = new HashSet<ElementId>(elementIds);
        }

        private protected override bool Matches(Element element) => !_elementIds.Contains(element.Id);
    }

    public class FamilyInstanceFilter : ElementFilter
    {
        private readonly ElementId _familySymbolId;

        /// <summary>
        /// The document is ignored, so any id is accepted and matches nothing if it names no family
        /// symbol; Revit checks the id against that document.
        /// </summary>
        public FamilyInstanceFilter(Document document, ElementId familySymbolId) : base(false)
        {
            _familySymbolId = familySymbolId;
        }

        private protected override bool Matches(Element element) => element is FamilyInstance && element.GetTypeId() == _familySymbolId;
    }

    /// <summary>Passes the elements whose parameters pass every rule.</summary>
    public class ElementParameterFilter : ElementFilter
    {
        private readonly List<FilterRule> _rules;

        public ElementParameterFilter(IList<FilterRule> rules) : this(rules, false) { }

        public ElementParameterFilter(IList<FilterRule> rules, bool inverted) : base(inverted)
        {
            _rules = rules.ToList();
        }

        private protected override bool Matches(Element element) => _rules.All(r => r.Passes(element));
    }

    /// <summary>The stand-in holds no solids of elements to intersect: no element passes.</summary>
    public class ElementIntersectsSolidFilter : ElementFilter
    {
        public ElementIntersectsSolidFilter(Solid solid) : this(solid, false) { }

        public ElementIntersectsSolidFilter(Solid solid, bool inverted) : base(inverted) { }

        /// <summary>
        /// Because Matches is always false, the inverted filter passes every element; Revit's
        /// inverted filter passes only those not intersecting the solid.
        /// </summary>
        private protected override bool Matches(Element element) => false;
    }

    /// <summary>Passes the elements whose bounding box intersects the outline.</summary>
    public class BoundingBoxIntersectsFilter : ElementFilter
    {
        private readonly Outline _outline;

        public BoundingBoxIntersectsFilter(Outline outline) : this(outline, false) { }

        public BoundingBoxIntersectsFilter(Outline outline, bool inverted) : base(inverted)
        {
            _outline = outline;
        }

        private protected override bool Matches(Element element) =>
            element.get_BoundingBox(null) is BoundingBoxXYZ box && _outline.Intersects(new Outline(box.Min, box.Max), 0.0);
    }

    public class LogicalAndFilter : ElementFilter
    {
        private readonly List<ElementFilter> _filters;

        public LogicalAndFilter(ElementFilter filter1, ElementFilter filter2) : this(new List<ElementFilter> { filter1, filter2 }) { }

        public LogicalAndFilter(IList<ElementFilter> filters) : base(false)
        {
            _filters = filters.ToList();
        }

        private protected override bool Matches(Element element) => _filters.All(f => f.PassesFilter(element));
    }

    public class LogicalOrFilter : ElementFilter
    {
        private readonly List<ElementFilter> _filters;

        public LogicalOrFilter(ElementFilter filter1, ElementFilter filter2) : this(new List<ElementFilter> { filter1, filter2 }) { }

        public LogicalOrFilter(IList<ElementFilter> filters) : base(false)
        {
            _filters = filters.ToList();
        }

        private protected override bool Matches(Element element) => _filters.Any(f => f.PassesFilter(element));
    }

    public abstract class FilterRule
    {
        internal abstract bool Passes(Element element);
    }

    public static class ParameterFilterRuleFactory
    {
        /// <summary>Passes the elements that have the parameter with a text other than the value.</summary>
        public static FilterRule CreateNotEqualsRule(ElementId parameterId, string value, bool caseSensitive) =>
            new StringNotEqualsRule(parameterId, value, caseSensitive);

        private class StringNotEqualsRule : FilterRule
        {
            private readonly BuiltInParameter _parameter;
            private readonly string _value;
            private readonly StringComparison _comparison;

            internal StringNotEqualsRule(ElementId parameterId, string value, bool caseSensitive)
            {
                // The id is cast to BuiltInParameter, so a shared or project parameter finds
                // nothing and no element passes; Revit's rules accept any parameter id.
                _parameter = (BuiltInParameter)parameterId.IntegerValue;
                _value = value;
                _comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            }

            internal override bool Passes(Element element) =>
                element.get_Parameter(_parameter) is Parameter p && !string.Equals(p.AsString(), _value, _comparison);
        }
    }

    public class ParameterFilterElement : Element
    {
        internal ElementFilter ElementFilter { get; set; }

        public bool SetElementFilter(ElementFilter elementFilter)
        {
            ElementFilter = elementFilter;
            return true;
        }

        public void ClearRules() => ElementFilter = null;

        public static ParameterFilterElement Create(Document document, string name, ICollection<ElementId> categories) =>
            Create(document, name, categories, null);

        /// <summary>
        /// The categories are dropped and the name goes unchecked; Revit stores the categories and
        /// rejects a name another filter already uses.
        /// </summary>
        public static ParameterFilterElement Create(Document document, string name, ICollection<ElementId> categories, ElementFilter elementFilter) =>
            document.AddElement(new ParameterFilterElement { Name = name, ElementFilter = elementFilter });
    }
}
