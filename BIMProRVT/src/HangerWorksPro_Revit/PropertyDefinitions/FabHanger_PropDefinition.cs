/*
 * Base for read-only fabrication hanger properties. The property object is the document's
 * FabricationConfiguration, each subclass supplies ReadPropertyValue, and both display and raw
 * reads go through it. It also caches a hanger set and a 3D hanger view that subclasses reuse
 * across calls.
 */
using Autodesk.Revit.DB;
using BradeLia.Revit.ElementSets;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.Utilities;

namespace HangerWorksPro_Revit.PropertyDefinitions
{
    public abstract class FabHanger_PropDefinition<TValue>
    : ElementFunction_PropDefiniton<FabricationConfiguration, TValue>,
        IFabHanger_PropDefinition<TValue>
    {
        public FabHanger_PropDefinition(PropertyKey key)
            : base(key)
        { }

        #region PropDefinition Overrides

        public override FabricationConfiguration RetrieveProperty(Element source)
        {
            // A null source gives null without touching a document.
            return source == null
                ? null
                : FabricationConfiguration.GetFabricationConfiguration(source?.Document);
        }

        public override string ReadDisplayValue(Element source, FabricationConfiguration prop)
        {
            var val = ReadPropertyValue(source, prop);
            // A null value shows as null, not as an empty string.
            return val == null ? null : val.ToString();
        }

        public override object ReadValue(Element source, FabricationConfiguration prop)
        {
            return ReadPropertyValue(source, prop);
        }

        public override void WriteValue(Element source, FabricationConfiguration prop, object value)
        {
            //Read Only
        }

        #endregion PropDefinition Overrides

        private HangerSet hangerSet { get; set; }

        /// <summary>
        /// Built from the first element passed and kept for this definition's lifetime; later calls
        /// return that same set whatever element they receive.
        /// </summary>
        internal HangerSet GetHangerSet(Element element)
        {
            if (hangerSet == null)
            {
                var intersectingElements = element.GetIntersectingElements();
                hangerSet = new HangerSet(element, intersectingElements);
            }
            return hangerSet;
        }

        private View3D view3D { get; set; }

        internal View3D GetHangerView(Element element)
        {
            // If element is null, the null-conditional chain leaves view3D null, so the next call
            // tries again.
            if (view3D == null)
                view3D = element?.Document.GetHangerView();
            return view3D;
        }
    }
}
