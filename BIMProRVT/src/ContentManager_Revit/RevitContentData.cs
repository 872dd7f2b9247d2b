using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ContentManager;
using ContentManager.Settings;
using ContentManager.UI.ViewModels;
using ContentManager_Revit.BradeLiaFab;
using BradeLia.Common.Enumerations;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyKeyInterpreter;

namespace ContentManager_Revit
{
    /// <summary>
    /// The content of the open model: one item per family of its placed elements, the default
    /// overrides (each BradeLiaFab property written to its parameter, as the default maps do),
    /// and the BradeLiaFab properties that overrides can be built from.
    /// </summary>
    internal class RevitContentData : IModelContentData
    {
        private const string PropertySource = "BradeLia Fab";

        internal UIDocument UIDocument { get; }

        public List<IContentItem> ContentData { get; }

        public List<ConstructedProperty> DefaultPropertyOverrides { get; }

        public List<Property_VM> AvailableProperties { get; }

        internal RevitContentData(UIDocument uiDoc)
        {
            UIDocument = uiDoc;
            Document doc = uiDoc.Document;

            // Elements are grouped by their type's family name, the name the content is matched
            // by; one element of each type is kept.
            ContentData = new FilteredElementCollector(doc).WhereElementIsNotElementType()
                .Select(x => (element: x, type: doc.GetElement(x.GetTypeId()) as ElementType))
                .Where(x => !string.IsNullOrEmpty(x.type?.FamilyName))
                .GroupBy(x => x.type.FamilyName)
                .Select(family => (IContentItem)new RevitContentItem(family.Key,
                    family.GroupBy(x => x.type.Id.ToString()).Select(x => x.First().element).ToList()))
                .ToList();

            DefaultPropertyOverrides = BradeLiaFabPropertyMaps.DefaultMaps
                .Where(x => x.Parameter != null)
                .Select(x => new ConstructedProperty
                {
                    PropertyToOverride = x.Parameter.PropertyKey,
                    Operator = Operator.None,
                    PropertyItems = new List<PropertyItem> { new PropertyItem { Property = new Property { PropertyKey = x.DefaultProperty.PropertyKey, Source = PropertySource } } }
                })
                .ToList();

            AvailableProperties = PropDefs.Groupings.BradeLiaFab_PropDefintions
                .Select(x => new Property_VM(new Property { PropertyKey = x.PropertyKey, Source = PropertySource }, true))
                .ToList();
        }

        /// <summary>
        /// A property applies to a content when an element of it has the property the override
        /// writes to.
        /// </summary>
        public bool IsValidForContent(ConstructedProperty property, IContentItem contentItem)
        {
            var target = property?.PropertyToOverride.GetElementPropertyDefinition();
            return target != null
                && contentItem is RevitContentItem revitContent
                && revitContent.TypeElements.Any(x => target.RetrieveProperty(x) != null);
        }
    }
}
