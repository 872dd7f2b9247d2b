// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Autodesk.Revit.DB
{
    /// <summary>One object a built-in category and document (see Document.GetCategory).</summary>
    public class Category : APIObject
    {
        private readonly Document _document;
        private readonly Dictionary<GraphicsStyleType, GraphicsStyle> _graphicsStyles = new Dictionary<GraphicsStyleType, GraphicsStyle>();
        private readonly Dictionary<GraphicsStyleType, int> _lineWeights = new Dictionary<GraphicsStyleType, int>();

        internal Category(Document document, ElementId id, string name)
        {
            _document = document;
            Id = id;
            Name = name;
        }

        public ElementId Id { get; }

        public Color LineColor { get; set; }

        public void SetLineWeight(int lineWeight, GraphicsStyleType graphicsStyleType) => _lineWeights[graphicsStyleType] = lineWeight;

        /// <summary>The category's graphics style of the kind, one a kind, kept in the document.</summary>
        public GraphicsStyle GetGraphicsStyle(GraphicsStyleType graphicsStyleType)
        {
            if (!_graphicsStyles.TryGetValue(graphicsStyleType, out var style))
                _graphicsStyles[graphicsStyleType] = style = _document.AddElement(new GraphicsStyle { Name = Name });
            return style;
        }

        public string Name { get; internal set; }

        /// <summary>
        /// A plain cast of the id number, so a subcategory made by NewSubcategory gives whatever
        /// its new id casts to in this stub, whereas the host gives INVALID for a category that is
        /// not built in.
        /// </summary>
        public BuiltInCategory BuiltInCategory => (BuiltInCategory)Id.IntegerValue;

        public CategoryType CategoryType { get; internal set; } = CategoryType.Model;

        public Material Material { get; set; }

        /// <summary>
        /// Starts empty in this stub and fills only through NewSubcategory, whereas the host lists
        /// the subcategories a category already has in its document.
        /// </summary>
        public CategoryNameMap SubCategories { get; } = new CategoryNameMap(Enumerable.Empty<Category>());

        public static Category GetCategory(Document document, BuiltInCategory categoryId) => document.GetCategory(new ElementId(categoryId));
    }

    public class GraphicsStyle : Element
    {
    }

    public class CategorySet : APIObject, IEnumerable<Category>
    {
        private readonly List<Category> _categories = new List<Category>();

        public bool Insert(Category category)
        {
            if (category == null || Contains(category))
                return false;
            _categories.Add(category);
            return true;
        }

        public bool Contains(Category category) => _categories.Any(c => c.Id == category?.Id);

        public void Clear() => _categories.Clear();

        public IEnumerator<Category> GetEnumerator() => _categories.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Categories by name.</summary>
    public class CategoryNameMap : APIObject, IEnumerable<Category>
    {
        private readonly List<Category> _categories;

        internal CategoryNameMap(IEnumerable<Category> categories)
        {
            _categories = categories.ToList();
        }

        [IndexerName("Category")]
        public Category this[string name] => get_Item(name);

        [IndexerName("Category")]
        public Category this[BuiltInCategory category] => get_Item(category);

        public Category get_Item(string name) => _categories.FirstOrDefault(c => c.Name == name);

        public Category get_Item(BuiltInCategory category) => _categories.FirstOrDefault(c => c.BuiltInCategory == category);

        public bool Contains(string name) => get_Item(name) != null;

        internal void Add(Category category) => _categories.Add(category);

        public CategoryNameMapIterator ForwardIterator() => new CategoryNameMapIterator(_categories);

        public IEnumerator<Category> GetEnumerator() => _categories.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>All the categories of a document.</summary>
    public class Categories : CategoryNameMap
    {
        private readonly Document _document;

        internal Categories(Document document, IEnumerable<Category> categories) : base(categories)
        {
            _document = document;
        }

        /// <summary>Adds a subcategory of the given name to the parent, under a new id of the document.</summary>
        public Category NewSubcategory(Category parentCategory, string name)
        {
            // Makes the subcategory without checking whether the parent already has one of that
            // name, a case the host rejects by throwing.
            var subcategory = new Category(_document, _document.NewId(), name);
            parentCategory.SubCategories.Add(subcategory);
            return subcategory;
        }
    }

    public class CategoryNameMapIterator : APIObject
    {
        private readonly List<Category> _categories;
        private int _index = -1;

        internal CategoryNameMapIterator(List<Category> categories)
        {
            _categories = categories;
        }

        public object Current => _categories[_index];

        public bool MoveNext() => ++_index < _categories.Count;
    }

    /// <summary>The settings of a document.</summary>
    public class Settings : APIObject
    {
        private readonly Document _document;

        internal Settings(Document document)
        {
            _document = document;
        }

        /// <summary>A category for every built-in category.</summary>
        public Categories Categories => new Categories(_document, Enum.GetValues(typeof(BuiltInCategory)).Cast<BuiltInCategory>()
            .Where(c => c != BuiltInCategory.INVALID).Select(c => _document.GetCategory(new ElementId(c))));
    }
}
