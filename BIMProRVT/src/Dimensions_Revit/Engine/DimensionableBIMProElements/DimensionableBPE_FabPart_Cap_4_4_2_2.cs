/*
 * Builds the dimension reference for a fabrication cap. It is a single point reference at the
 * origin of the first sorted connector, sized from that connector's shape. The list it returns is
 * empty when the cap has no connector.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace Dimensions_Revit.Engine.DimensionableBIMProElements
{
    internal class DimensionableBPE_FabPart_Cap_4_4_2_2 : IDimensionableBIMProElement_4_4_2_2
    {
        public FabricationPart Cap { get; set; }

        internal DimensionableBPE_FabPart_Cap_4_4_2_2(BIMProElement_Revit bpElement) : base(bpElement)
        {
            this.Cap = this.BIMProElement.Element as FabricationPart;
        }

        public override List<DimensionableReference_4_4_2_2> GetDimensionReferences()
        {
            var returnList = new List<DimensionableReference_4_4_2_2>();
            DimensionableReference_4_4_2_2 longReference = null; 

            var _connector = SortedConnectors.FirstOrDefault();

            if (_connector != null)
            {
                // The point geometry at the connector origin supplies the Revit reference, which
                // is converted to a long reference for the cap.
                var _point = GeometryUtils_4_4_2_2.GetPointByCoord(this.Cap, _connector.Origin);

                longReference = new DimensionableReference_4_4_2_2
                {
                    DimensionableBPE_Builder = nameof(DimensionableBPE_FabPart_Cap_4_4_2_2),
                    Reference = _point.Reference.ConvertToLongReference(this.Cap),
                    GeometryObject = _point,
                    Coord = _connector.Origin,
                    Shape = _connector.Shape
                };

                // Width and height, or diameter, are filled from the connector according to its
                // profile shape.
                this.SetReferenceWidthHeightOrDiameterByShape(longReference, _connector);
            }

            // longReference is set only when a connector was found, so a cap with no connector
            // yields an empty list.
            if (longReference != null)
            {
                returnList.Add(longReference);
            }

            return returnList;
        }
    }
}
