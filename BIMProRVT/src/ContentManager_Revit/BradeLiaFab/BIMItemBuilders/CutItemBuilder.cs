/*
 * Picks out elements flagged as cuts and copies their two end-prep values onto an ICut item.
 */
using Autodesk.Revit.DB;
using ContentManager.Settings;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData;
using PriraFen.Controllers_2_5;

namespace ContentManager_Revit.BradeLiaFab.BIMItemBuilders
{
    internal class CutItemBuilder : BIMItemBuilder<ICut>
    {
        #region Construction

        public CutItemBuilder(ContentManagerSettings contentManagerSettings) : base(contentManagerSettings) { }

        #endregion

        #region Methods

        internal override bool UseBuilder(Element element)
        {
            // True only when m_cut holds the int 1. A missing property, 0, or a 1 boxed as a long
            // all give false.
            return (PropDefs.BIMPro.m_cut.GetProperty(element)?.Value as int?) == 1;
        }

        #endregion

        #region Properties

        public override ContentType ContentType => ContentType.Cut;

        #endregion

        #region IColumnPropertiesSettable<ICut>

        internal override void SetCustomProperties(ICut cutItem, Element element)
        {
            // Each end prep is the property's display text, or null when the element lacks that
            // property.
            cutItem.EndPrep1 = PropDefs.BIMPro.m_end_prep_1.GetProperty(element)?.DisplayValue;
            cutItem.EndPrep2 = PropDefs.BIMPro.m_end_prep_2.GetProperty(element)?.DisplayValue;
        }

        #endregion
    }
}
