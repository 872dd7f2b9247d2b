/*
 * Turns a cap family instance into a single dimension reference at its last sorted connector. The
 * constructor keeps the caller's reference point dictionary and casts the wrapped element to a
 * FamilyInstance. GetDimensionReferences then asks GetReferencePoint for a reference point at that
 * connector's coordinate and copies shape and size from the connector onto the reference.
 */
using Autodesk.Revit.DB;
using Dimensions.Common.Constants;
using Dimensions.Engine.DimensionableBIMProElements;
using ObroLix.HELPERS;
using BradeLia.Common.Interfaces;
using BradeLia.Geometry;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using System.Collections.Generic;
using System.Linq;

namespace Dimensions_Revit.Engine.DimensionableBIMProElements
{
     class DimensionableBPE_Cap_Family_Revit: IDimensionableBIMProElement_Cap, IDimensionableBIMProElement_Revit
    {
        #region Constructors

        /// <summary>
        /// The dictionary is stored by reference rather than copied, so GetDimensionReferences
        /// hands on the caller's own instance.
        /// </summary>
        internal DimensionableBPE_Cap_Family_Revit(BIMProElement_Revit bimProElement, Dictionary<string, FamilyInstance> existingReferencePoints, bool addReferencePointsIfNeeded) : base(bimProElement)
        {
            ExistingReferencePoints = existingReferencePoints;
            AddReferencePointsIfNeeded = addReferencePointsIfNeeded;
            // Cast with as, so Cap is null rather than an exception when the wrapped element is
            // not a FamilyInstance.
            Cap = BIMProElement.Element as FamilyInstance;
        }

        #endregion

        #region Properties        

        public FamilyInstance Cap { get; set; }

        /// <summary>
        /// Hides the base property to expose the Revit-specific type. The getter yields null if the
        /// base holds some other element type, and the setter writes straight through to the base.
        /// </summary>
        internal new BIMProElement_Revit BIMProElement
        {
            get => base.BIMProElement as BIMProElement_Revit;
            set => base.BIMProElement = value;
        }

        public bool AddReferencePointsIfNeeded { get; }

        public Dictionary<string, FamilyInstance> ExistingReferencePoints { get; } = new Dictionary<string, FamilyInstance>();

        #endregion

        #region IDimensionableReference

        public override  List<IDimensionableReference> GetDimensionReferences()
        {
            var dimRefs = new List<IDimensionableReference>();
            // Only the last connector in sorted order is used; with connectors A then B, the
            // reference is placed at B.
            var endPnt = SortedConnectors.LastOrDefault();
            FamilyInstance ends_reference_point = this.GetReferencePoint(ExistingReferencePoints, BIMProElement, endPnt.Id, endPnt.VectorCoordinate.AsXYZ());
            DimensionableReference_Revit revitPointRef = new DimensionableReference_Revit(BIMProElement)
            {
                DimensionableBPE_Builder = nameof(DimensionableBPE_Cap_Family_Revit)
            };

            revitPointRef.ReferencePoint = ends_reference_point;
            revitPointRef.Coord = endPnt.VectorCoordinate.AsXYZ(); 

            // Shape is set from the connector first, and the next call then sets the size fields
            // from the same connector.
            IDimensionableBIMProElement.parseShapeFromConnectorShape(revitPointRef, endPnt);
            SetReferenceWidthHeightOrDiameterByShape(revitPointRef, endPnt);

            if (revitPointRef != null){
                dimRefs.Add(revitPointRef);
            }

            return dimRefs;
        }

        #endregion
    }

}
