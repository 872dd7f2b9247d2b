/*
 * Builds the dimension reference for a fabrication fitting, placed at the fitting's calculated
 * center. The fitting's center point is used when its coordinate matches the calculated one.
 * Otherwise the reference is taken from whichever end of the first connector line meets that
 * center. Shape and size always come from the first sorted connector.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace Dimensions_Revit.Engine.DimensionableBIMProElements
{
    internal class DimensionableBPE_FabPart_Fitting_4_4_2_2 : IDimensionableBIMProElement_4_4_2_2
    {
        public FabricationPart Fitting { get; set; }

        internal DimensionableBPE_FabPart_Fitting_4_4_2_2(BIMProElement_Revit bpElement) : base(bpElement)
        {
            this.Fitting = this.BIMProElement.Element as FabricationPart;
        }

        public override List<DimensionableReference_4_4_2_2> GetDimensionReferences()
        {
            var returnList = new List<DimensionableReference_4_4_2_2>();
            DimensionableReference_4_4_2_2 longReference = null;

            // There are two centers: a center point object that may be null, and a computed
            // coordinate. The point object is used only when they agree.
            var _fittingCenter = GeometryUtils_4_4_2_2.GetFittingCenter(this.Fitting);
            var _fittingCenterCoord = GeometryUtils_4_4_2_2.CalculateFittingCenterCoordinate(this.Fitting);

            longReference = new DimensionableReference_4_4_2_2
            {
                DimensionableBPE_Builder = nameof(DimensionableBPE_FabPart_Fitting_4_4_2_2)
            };

            if (_fittingCenter != null && _fittingCenter.Coord.IsAlmostEqualTo(_fittingCenterCoord))
            {
                longReference.Reference = _fittingCenter.Reference.ConvertToLongReference(this.Fitting);
                longReference.Coord = _fittingCenter.Coord;
                longReference.GeometryObject = _fittingCenter;
            }
            else
            {
                Line _referenceLine;

                // One line is built per connector, running from that connector's origin, and every
                // line is kept in ReferenceLines.
                foreach (var connector in this.SortedConnectors)
                {
                    var _line = GeometryUtils_4_4_2_2.GetLineByEndCoord(this.Fitting, connector.Origin, false);
                    longReference.ReferenceLines.Add(_line);
                }

                // Only the first line is checked. If neither of its ends matches the center
                // coordinate, Reference stays unset.
                _referenceLine = longReference.ReferenceLines.First();

                if (_referenceLine.GetEndPoint(0).IsAlmostEqualTo(_fittingCenterCoord))
                {
                    longReference.Reference = _referenceLine.GetEndPointReference(0).ConvertToLongReference(this.Fitting);
                }
                else if (_referenceLine.GetEndPoint(1).IsAlmostEqualTo(_fittingCenterCoord))
                {
                    longReference.Reference = _referenceLine.GetEndPointReference(1).ConvertToLongReference(this.Fitting);
                }

                // Coord is still the calculated center, and GeometryObject is null, because the
                // reference came from a line end and not from a point object.
                longReference.Coord = _fittingCenterCoord;
                longReference.GeometryObject = null;
            }

            // Shape and size come from the first sorted connector, whichever branch produced the
            // reference.
            longReference.Shape = this.SortedConnectors.FirstOrDefault().Shape;

            SetReferenceWidthHeightOrDiameterByShape(longReference, this.SortedConnectors.FirstOrDefault());

            if (longReference != null)
            {
                returnList.Add(longReference);
            }

            return returnList;
        }
    }
}
