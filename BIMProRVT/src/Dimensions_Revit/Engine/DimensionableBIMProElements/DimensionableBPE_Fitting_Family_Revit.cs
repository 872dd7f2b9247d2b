/*
 * Builds the single dimension reference for a family-instance fitting: a point at the fitting's
 * computed center. The constructor keeps the caller's reference-point dictionary and flag.
 * GetDimensionReferences passes that dictionary, the element and the center to GetReferencePoint
 * to get the reference-point instance behind the reference. Shape and size are then taken from the
 * first sorted connector, and the returned list holds that one reference.
 */
using Autodesk.Revit.DB;
using Dimensions.Common.Constants;
using Dimensions.Engine.DimensionableBIMProElements;
using ObroLix.HELPERS;
using BradeLia.Common.Interfaces;
using BradeLia.Geometry;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using System.Collections.Generic;
using System.Linq;

namespace Dimensions_Revit.Engine.DimensionableBIMProElements
{
    /// <summary>
    /// Builds a single point reference at a fitting family's computed center, backed by a
    /// reference-point family instance.
    /// </summary>
    class DimensionableBPE_Fitting_Family_Revit: IDimensionableBIMProElement_Fitting, IDimensionableBIMProElement_Revit
    {
        #region Constructors

        internal DimensionableBPE_Fitting_Family_Revit(BIMProElement_Revit bimProElement, Dictionary<string, FamilyInstance> existingReferencePoints, bool addReferencePointsIfNeeded) : base(bimProElement) 
        {
            // The caller's dictionary is kept by reference, not copied, so this builder and the
            // caller see the same entries.
            ExistingReferencePoints = existingReferencePoints;
            AddReferencePointsIfNeeded = addReferencePointsIfNeeded;
            // The as cast gives null instead of throwing when the element is not a FamilyInstance.
            Fitting = BIMProElement.Element as FamilyInstance;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Hides the base property with a typed view; the getter returns null if the stored element
        /// is not a BIMProElement_Revit.
        /// </summary>
        internal new BIMProElement_Revit BIMProElement
        {
            get => base.BIMProElement as BIMProElement_Revit;
            set => base.BIMProElement = value;
        }

        public bool AddReferencePointsIfNeeded { get; }

        public FamilyInstance Fitting { get; set; }

        /// <summary>
        /// The constructor replaces this initial empty dictionary, so the property holds whatever
        /// the caller passed, including null.
        /// </summary>
        public Dictionary<string, FamilyInstance> ExistingReferencePoints { get; } = new Dictionary<string, FamilyInstance>();

        #endregion

        #region IDimensionableReference

        public override List<IDimensionableReference> GetDimensionReferences()
        {
            var dimensionableReferences = new List<IDimensionableReference>();
            var coord = GeometryUtils_4_4_2_2.CalculateFittingCenterCoordinate(Fitting);
            // Id 0 is used because the center is not tied to any one connector.
            FamilyInstance reference_point = this.GetReferencePoint(ExistingReferencePoints, BIMProElement, 0, coord);
            DimensionableReference_Revit revitPointRef = new DimensionableReference_Revit(BIMProElement)
            {
                DimensionableBPE_Builder = nameof(DimensionableBPE_Fitting_Family_Revit)
            };

            revitPointRef.ReferencePoint = reference_point;
            revitPointRef.Coord = coord;

            // The shape and size are taken from the first connector, which is null when the
            // fitting has none.
            var ends_connector = SortedConnectors?.FirstOrDefault();
            
            IDimensionableBIMProElement.parseShapeFromConnectorShape(revitPointRef, ends_connector);
            SetReferenceWidthHeightOrDiameterByShape(revitPointRef, ends_connector);
                        
            if (revitPointRef != null){
                dimensionableReferences.Add(revitPointRef);
            }

            return dimensionableReferences;
        }

        #endregion
    }

}
