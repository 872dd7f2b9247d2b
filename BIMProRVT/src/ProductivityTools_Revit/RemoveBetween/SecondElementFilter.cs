/*
 * Accepts a second pick only when it is not a joint, flange or zero-connector type and has at
 * least one connector that matches a connector of the first element. A match needs the same
 * domain, the same shape and equal values for all three sizes from GetConnectorSizes. References
 * are always refused.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using Elements;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Maths.Units;
using BradeLia.Revit;


namespace ProductivityTools_Revit.RemoveBetween
{
    internal class SecondElementFilter : ISelectionFilter
    {
        /// <summary>
        /// Read once in the constructor, so each filter instance serves a single first element.
        /// </summary>
        private List<Connector> baseConnectors;
        public SecondElementFilter(Element element)
        {
            baseConnectors = element.GetConnectorsSortedById(true);
        }
        public bool AllowElement(Element elem)
        {
            if ((FormTypes.IsJoint(FormTypeCache.GetFormType(elem)))
                || (FormTypes.IsFlange(FormTypeCache.GetFormType(elem)))
                || (FormTypes.IsZeroConnectorDefinitions(FormTypeCache.GetFormType(elem))))
            {
                return false;
            }
            List<Connector> connectors = elem.GetConnectorsSortedById(true);

            // An element with no connectors cannot match, so it is refused before the comparison
            // loops.
            if (connectors is null || connectors.Count == 0) { return false; }

            foreach (Connector baseConnector in baseConnectors)
            {
                (Length secondD, Length secondD2, Length secondOffset) = baseConnector.GetConnectorSizes();
                foreach (Connector connector in connectors)
                {
                    if (baseConnector.Domain == connector.Domain && baseConnector.Shape == connector.Shape)
                    {
                        (Length firstD, Length firstD2, Length firstOffset) = connector.GetConnectorSizes();

                        // Sizes must be exactly equal. Two connectors with the same domain and
                        // shape that differ in any one of the three values do not match, and the
                        // search goes on to the next pair.
                        if (secondD == firstD && secondD2 == firstD2 && secondOffset == firstOffset)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }



        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
