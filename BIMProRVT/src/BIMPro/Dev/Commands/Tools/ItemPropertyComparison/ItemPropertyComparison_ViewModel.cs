/*
 * Builds one comparison row for a single wrapped element. The constructor reads the default
 * definition's property from the element. The row then shows that property's display value next to
 * the value of the same-named property on the wrapper object, read by reflection. The element id
 * and fake-joint flag come straight from the wrapper.
 */
using BradeLia.Controllers;
using BradeLia.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.PropertyData;
using BradeLia.ViewModels;
using BradeLia.XMLSettings;
using ObroLix.HELPERS;
using ObroLix.ProjectManagement;
using Autodesk.Revit.DB;

namespace BIMPro.Dev.Commands.Tools.ItemPropertyComparison
{
    /// <summary>
    /// ItemPropertyComparison Information.
    /// </summary>
    public class ItemPropertyComparison_ViewModel
    {
        #region Properties
        private ElementProperty defaultProperty { get; }
        private FabProObject fabProObject { get;  }
        #endregion Properties


        #region Constructors
        internal ItemPropertyComparison_ViewModel(IElementPropertyDefinition defaultPropertyDefinition, FabProObject fpo, FabProObjectFactory fpo_Factory)
        {
            this.fabProObject = fpo;
            // The as-cast passes null to GetProperty when the wrapped item is not a Revit Element.
            this.defaultProperty = defaultPropertyDefinition.GetProperty(fpo.ElementData.Item as Element);
        }
        #endregion Constructors


        #region Methods
        // Static Properties.
        public int ElementId => (fabProObject.ElementData.Item as Element).Id.GetValue_Integer();

        public bool IsFakeJoint => fabProObject.IsFakeJoint;

        public string FabProObject => getFabProObjectValue();
        public string Default => defaultProperty?.DisplayValue;


        // Utility Methods.
        private string getFabProObjectValue()
        {
            // With no default property there is no name to look up, so both the Default and
            // FabProObject columns show null.
            if (defaultProperty == null) return null;
            // Looks for a public instance property on the wrapper type whose name matches the
            // element property's name; if none matches, propertyInfo is null and the method
            // returns null.
            System.Reflection.PropertyInfo propertyInfo = typeof(FabProObject).GetProperty(defaultProperty.PropertyName);
            object value = propertyInfo?.GetValue(fabProObject);

            return value?.ToString();
        }
        #endregion Methods

    }
}
