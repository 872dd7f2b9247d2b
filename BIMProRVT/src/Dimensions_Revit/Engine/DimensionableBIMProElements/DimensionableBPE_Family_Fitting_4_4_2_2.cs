using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using System.Collections.Generic;
using System.Linq;
using ObroLix.HELPERS.Extensions;

namespace Dimensions_Revit.Engine.DimensionableBIMProElements
{
    /// <summary>
    /// ==================================================================================================
    /// There is one part of a Pipe Fitting that can be located and measured to. 
    /// The Pipe Fitting is the Dimensionable BIMProElement. This is the Revit element that is the Pipe Fitting.
    /// The Revit element is a Family Instance.  The reference of the entire pipe fitting is the 
    /// center coordinate of the fitting.
    /// ==================================================================================================
    /// </summary>
    internal class DimensionableBPE_Family_Fitting_4_4_2_2 : IDimensionableBIMProElement_4_4_2_2
    {
        #region Public Methods
        
        /// <summary>
        /// Returns one reference point at the computed center of the fitting.
        /// </summary>
        public override List<DimensionableReference_4_4_2_2> GetDimensionReferences()
        {
            var dimensionableReferences = new List<DimensionableReference_4_4_2_2>();

            var locationPoint = GeometryUtils_4_4_2_2.CalculateFittingCenterCoordinate(Fitting);
            // Index 0 is passed because the fitting has only one reference, at its center, rather
            // than one per connector.
            var _refPoint = GetReferencePoint(ExistingReferencePoints, BIMProElement, 0, locationPoint);

            var dimensionableReference = new DimensionableReference_4_4_2_2
            {
                DimensionableBPE_Builder = nameof(DimensionableBPE_Family_Fitting_4_4_2_2)
            };
            dimensionableReference.ReferencePoint = _refPoint;
            dimensionableReference.Coord = locationPoint;
            // Shape and size come from the first sorted connector. If there is none, they keep
            // their defaults, but the reference is still returned.
            var _conn = SortedConnectors?.FirstOrDefault();
            if (_conn != null)
            {
                dimensionableReference.Shape = _conn.Shape;
                SetReferenceWidthHeightOrDiameterByShape(dimensionableReference, _conn);
            }
            if (dimensionableReference != null)
                dimensionableReferences.Add(dimensionableReference);
            return dimensionableReferences;

        }
        #endregion

        #region Public Properties

        //Revit Elements
        public FamilyInstance Fitting { get;set;} 

        #endregion

        #region Constructors
        internal DimensionableBPE_Family_Fitting_4_4_2_2(BIMProElement_Revit bimProElement, 
            Dictionary<string, FamilyInstance> existingReferencePoints,
            bool addReferencePointsIfNeeded) : base(bimProElement, existingReferencePoints, addReferencePointsIfNeeded)
        {
            Fitting = bimProElement.Element as FamilyInstance;
        }

        #endregion
    }
}
