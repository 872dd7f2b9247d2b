/*
 * Selects elements whose m_bom flag is set for the Material content type and copies four end-prep
 * values onto the IMaterial item.
 */
using Autodesk.Revit.DB;
using ContentManager.Settings;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData;
using PriraFen.Controllers_2_5;

namespace ContentManager_Revit.BradeLiaFab.BIMItemBuilders
{
    internal class MaterialItemBuilder : BIMItemBuilder<IMaterial>
    {
        #region Construction

        public MaterialItemBuilder(ContentManagerSettings contentManagerSettings) : base(contentManagerSettings) { }

        #endregion

        #region Methods

        internal override bool UseBuilder(Element element)
        {
            // Only an int 1 on m_bom passes. An absent property, 0, or a non-int value returns
            // false, so an element counts here only when the flag is explicitly 1.
            return (PropDefs.BIMPro.m_bom.GetProperty(element)?.Value as int?) == 1;
        }

        #endregion

        #region Properties

        public override ContentType ContentType => ContentType.Material;

        #endregion

        #region IColumnPropertiesSettable<IMaterial>

        internal override void SetCustomProperties(IMaterial materialItem, Element element)
        {
            // Four end preps are read, against two in the cut builder; each is display text, or
            // null when the element lacks that property.
            materialItem.EndPrep1 = PropDefs.BIMPro.m_end_prep_1.GetProperty(element)?.DisplayValue;
            materialItem.EndPrep2 = PropDefs.BIMPro.m_end_prep_2.GetProperty(element)?.DisplayValue;
            materialItem.EndPrep3 = PropDefs.BIMPro.m_end_prep_3.GetProperty(element)?.DisplayValue;
            materialItem.EndPrep4 = PropDefs.BIMPro.m_end_prep_4.GetProperty(element)?.DisplayValue;
        }

        #endregion
    }
}
