/*
 * Picks out elements flagged as joints for the Joint content type; no joint-specific fields are
 * copied.
 */
using Autodesk.Revit.DB;
using ContentManager.Settings;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData;
using PriraFen.Controllers_2_5;

namespace ContentManager_Revit.BradeLiaFab.BIMItemBuilders
{
    internal class JointItemBuilder : BIMItemBuilder<IJoint>
    {
        #region Construction

        public JointItemBuilder(ContentManagerSettings contentManagerSettings) : base(contentManagerSettings) { }

        #endregion

        #region Methods

        internal override bool UseBuilder(Element element)
        {
            // True only for an int value of 1 on m_joint. It is false when the property is
            // missing, is 0, or holds a value of another type.
            return (PropDefs.BIMPro.m_joint.GetProperty(element)?.Value as int?) == 1;
        }

        #endregion

        #region Properties

        public override ContentType ContentType => ContentType.Joint;

        #endregion

        #region IColumnPropertiesSettable<IJoint>

        internal override void SetCustomProperties(IJoint jointItem, Element element)
        {
            // Joint items receive no custom properties here, so the item passed in is left
            // unchanged.
            return;
        }

        #endregion
    }
}
