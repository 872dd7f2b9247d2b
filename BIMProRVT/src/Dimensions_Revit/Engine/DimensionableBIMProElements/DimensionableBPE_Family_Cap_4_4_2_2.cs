/*
 * Gives a pipe cap one dimensionable reference placed at its last sorted connector. Instead of a
 * geometry reference, it carries a reference point from GetReferencePoint, which receives the
 * existing reference points, the element, the connector Id and its origin. Shape and size come
 * from the same connector.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Extensions;
using System.Collections.Generic;
using System.Linq;


namespace Dimensions_Revit.Engine.DimensionableBIMProElements
{
    internal class DimensionableBPE_Family_Cap_4_4_2_2 : IDimensionableBIMProElement_4_4_2_2
    {

        #region Public Methods

        public override List<DimensionableReference_4_4_2_2> GetDimensionReferences()
        {
            var dimensionableReferences = new List<DimensionableReference_4_4_2_2>();
            // No connectors, or a null list, yields an empty list rather than an exception.
            if (SortedConnectors == null || SortedConnectors.Count == 0)
                return dimensionableReferences;
            // The last connector in sorted order is the one measured to.
            var _conn = SortedConnectors.Last();
            var _refPoint = GetReferencePoint(ExistingReferencePoints, BIMProElement, _conn.Id, _conn.Origin);
            var dimensionableReference = new DimensionableReference_4_4_2_2
            {
                DimensionableBPE_Builder = nameof(DimensionableBPE_Family_Cap_4_4_2_2)
            };
            dimensionableReference.ReferencePoint = _refPoint;
            dimensionableReference.Coord = _conn.Origin;
            dimensionableReference.Shape = _conn.Shape;
            SetReferenceWidthHeightOrDiameterByShape(dimensionableReference, _conn);
            if (dimensionableReference != null)
                dimensionableReferences.Add(dimensionableReference);
            return dimensionableReferences;

        }

        #endregion

        #region Public Properties

        //Revit Family Instances
        public FamilyInstance Cap { get; set;}

        #endregion

        #region Constructors
        /// <summary>
        /// The existing reference points and the add-if-needed flag go to the base constructor; Cap
        /// is null when the element is not a FamilyInstance.
        /// </summary>
        internal DimensionableBPE_Family_Cap_4_4_2_2(BIMProElement_Revit bimProElement, 
            Dictionary<string, FamilyInstance> existingReferencePoints,
            bool addReferencePointsIfNeeded) : base(bimProElement, existingReferencePoints,addReferencePointsIfNeeded)
        {
            Cap = bimProElement.Element as FamilyInstance;
        }

        #endregion



    }//End Class DimensionableBPE_Family_Cap_4_4_2_2


}
