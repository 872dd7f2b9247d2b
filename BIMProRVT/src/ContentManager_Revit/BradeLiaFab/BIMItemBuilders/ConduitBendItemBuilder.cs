/*
 * Recognises conduit bends among Revit elements and fills the bend fields of an IConduitBend item
 * from them. UseBuilder decides whether the builder applies, using a feature lock and the
 * element's form type. SetCustomProperties copies each bend value from a BIMPro property
 * definition and leaves a field null when the element lacks that property.
 */
using Autodesk.Revit.DB;
using ContentManager.Settings;
using Elements;
using BradeLia.Common.Enumerations;
using BradeLia.Fab.Authentication;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.PropertyData;
using PriraFen.Controllers_2_5;

namespace ContentManager_Revit.BradeLiaFab.BIMItemBuilders
{
    internal class ConduitBendItemBuilder : BIMItemBuilder<IConduitBend>
    {
        #region Construction

        public ConduitBendItemBuilder(ContentManagerSettings contentManagerSettings) : base(contentManagerSettings) { }

        #endregion

        #region Methods

        /// <summary>
        /// The feature lock is checked first, so when SendConduitBendsWithRevitItems is off, every
        /// element gets false, null included. The null check comes before GetFormType, so that call
        /// never sees a null element.
        /// </summary>
        internal override bool UseBuilder(Element element)
        {
            if (BradeLiaFabRestClient.Instance.IsFeatureEnabled(FeatureLocks.SendConduitBendsWithRevitItems) == false)
                return false;

            if (element is null)
                return false;

            FormType formType = element.GetFormType();
            return formType.IsBend();

        }

        #endregion

        #region Properties

        public override ContentType ContentType => ContentType.ConduitBend;

        #endregion

        #region IColumnPropertiesSettable<IConduitBend>

        internal override void SetCustomProperties(IConduitBend conduitBendItem, Element element)
        {
            // Each value goes through ?. and an as cast, so a missing property gives null. A value
            // stored as another type does too: a type id held as a double rather than an int
            // leaves TypeId null instead of throwing.
            conduitBendItem.TypeId = PropDefs.BIMPro.m_bend_type_id.GetProperty(element)?.Value as int?;
            conduitBendItem.BendAngle1 = PropDefs.BIMPro.m_bend_angle_1.GetProperty(element)?.Value as double?;
            conduitBendItem.BendDeduct = PropDefs.BIMPro.m_bend_deduct.GetProperty(element)?.Value as double?;
            conduitBendItem.BendDimA = PropDefs.BIMPro.m_bend_dim_a.GetProperty(element)?.Value as double?;
            conduitBendItem.BendDimB = PropDefs.BIMPro.m_bend_dim_b.GetProperty(element)?.Value as double?;
            conduitBendItem.BendDimC = PropDefs.BIMPro.m_bend_dim_c.GetProperty(element)?.Value as double?;
            conduitBendItem.BendDimD = PropDefs.BIMPro.m_bend_dim_d.GetProperty(element)?.Value as double?;
            conduitBendItem.BendDimE = PropDefs.BIMPro.m_bend_dim_e.GetProperty(element)?.Value as double?;
            conduitBendItem.BendMark1 = PropDefs.BIMPro.m_bend_mark_1.GetProperty(element)?.Value as double?;
            conduitBendItem.BendMark2 = PropDefs.BIMPro.m_bend_mark_2.GetProperty(element)?.Value as double?;
            conduitBendItem.BendMark3 = PropDefs.BIMPro.m_bend_mark_3.GetProperty(element)?.Value as double?;
            conduitBendItem.BendMark4 = PropDefs.BIMPro.m_bend_mark_4.GetProperty(element)?.Value as double?;
            // The bender type takes the property's display text, not its raw value.
            conduitBendItem.BendBenderType = PropDefs.BIMPro.m_bend_bender_type.GetProperty(element)?.DisplayValue;
        }

        #endregion
    }
}
