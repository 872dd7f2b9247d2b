/*
 * Carries the outcome of a clamp calculation and adjusts its AdditionalStrut value in place
 * afterwards. A result built with the parameterless constructor stays invalid, while the full
 * constructor marks it valid. UpdateAdditionalStrutBaseOnInputParameters picks an adjustment by
 * beam type: it adds or subtracts the minimum tolerance and flips the sign for the opposite
 * direction. Each call rewrites AdditionalStrut, so calling it twice compounds the change.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using DirectShapeModel.Enums;
using BradeLia.Maths;

namespace DirectShapeModel
{
    public class ClampCalculationResult
    {
        #region Private fields

        /// <summary>
        /// Tolerance for testing whether the XY distance from the attachment point to the rod
        /// equals the minimum tolerance.
        /// </summary>
        private const double projectedDistanceTolerance = 0.01;

        #endregion

        #region Public properties

        public XYZ ClampAttachmentPoint { get; set; } = XYZ.Zero;

        /// <summary>
        /// These three are public fields, not properties, and in a parameterless instance all of
        /// them stay false.
        /// </summary>
        public bool IsValid = false;

        public bool IsClose = false;

        public bool IsAlongMove = false;

        public double ClampAngle { get; set; }

        public double AdditionalStrut { get; set; }

        public double AdjustedDistance { get; set; }

        public bool IsSelectionMismatch { get; set; }

        public SideTopClampAttachment CloseClampAttachment { get; set; }

        public BeamTypes BeamType { get; set; }

        public bool TopOfBeam { get; set; }

        public double BeamProfileLength { get; set; }

        #endregion

        #region Constructors

        public ClampCalculationResult()
        {
        }

        public ClampCalculationResult(XYZ clampAttachmentPoint, double additionalStrut, double beamWidth, double clampAngle, bool isSelectionMismatch, SideTopClampAttachment closeClampAttachment, BeamTypes beamType, bool topOfBeam, double beamProfileLength, bool isClose = true, bool isAlongMove = true)
        {
            this.ClampAttachmentPoint = clampAttachmentPoint;
            AdditionalStrut = additionalStrut;
            // The beamWidth argument is stored as AdjustedDistance.
            AdjustedDistance = beamWidth;
            ClampAngle = clampAngle;
            this.IsSelectionMismatch = isSelectionMismatch;
            this.CloseClampAttachment = closeClampAttachment;
            this.IsClose = isClose;
            this.IsAlongMove = isAlongMove;
            this.BeamType = beamType;
            TopOfBeam = topOfBeam;
            BeamProfileLength = beamProfileLength;

            IsValid = true;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Negates AdditionalStrut when the directions differ and otherwise leaves it as it is.
        /// </summary>
        public void UpdateAdditionalStrutBaseOnDirectionFlag(bool isSameDirection)
        {
            AdditionalStrut = isSameDirection ? AdditionalStrut : -AdditionalStrut;
        }

        /// <summary>
        /// Beam types other than I, T, K-series, L and C leave AdditionalStrut unchanged.
        /// </summary>
        public void UpdateAdditionalStrutBaseOnInputParameters(bool changesByDockablePanel, bool isSameDirection, XYZ rod, double maxTolerance, double minTolreance)
        {
            if(BeamType == BeamTypes.IType || BeamType == BeamTypes.TType || BeamType == BeamTypes.KSeriesType)
            {
                GetAdditionalStrutIBeamType(changesByDockablePanel, isSameDirection, rod, maxTolerance, minTolreance);
            }
            else if(BeamType == BeamTypes.LType || BeamType == BeamTypes.CType)
            {
                GetAdditionalStrutLBeamType(changesByDockablePanel, isSameDirection, rod, maxTolerance, minTolreance);
            }
        }

        #endregion

        #region Private methods

        private void GetAdditionalStrutIBeamType(bool changesByDockablePanel, bool isSameDirection, XYZ rod, double maxTolerance, double minTolreance)
        {
            // In the dockable panel path, the strut is reset to 0 if the attachment point already
            // sits about minTolreance from the rod (within 0.01). Otherwise, with strut 0.5 and
            // tolerance 0.1, it becomes 0.6 in the same direction or -0.6 in the opposite one.
            if (changesByDockablePanel)
            {
                if (ScalarMath.IsAlmostEqualTo(GetProjectedDistanceToRod(rod), minTolreance, projectedDistanceTolerance))
                {
                    AdditionalStrut = 0;
                    return;
                }

                AdditionalStrut = isSameDirection
                    ? AdditionalStrut + minTolreance
                    : -AdditionalStrut - minTolreance;
                return;
            }

            // Outside the panel path the tolerance is taken off instead: a strut of 0.5 becomes
            // 0.4, or -0.4 for the opposite direction.
            AdditionalStrut = isSameDirection
                ? AdditionalStrut - minTolreance
                : -AdditionalStrut + minTolreance;
        }

        private void GetAdditionalStrutLBeamType(bool changesByDockablePanel, bool isSameDirection, XYZ rod, double maxTolerance, double minTolreance)
        {
            if (changesByDockablePanel)
            {
                if (ScalarMath.IsAlmostEqualTo(GetProjectedDistanceToRod(rod), minTolreance, projectedDistanceTolerance))
                {
                    AdditionalStrut = 0;
                    return;
                }

                AdditionalStrut = isSameDirection
                    ? AdditionalStrut + minTolreance
                    : -AdditionalStrut - minTolreance;
                return;
            }

            // Here IsClose decides the sign of the tolerance. With strut 0.5 and tolerance 0.1,
            // the same direction gives 0.4 when close and 0.6 when not, and the opposite direction
            // gives -0.4 and -0.6.
            if (isSameDirection)
            {
                AdditionalStrut = IsClose
                    ? AdditionalStrut - minTolreance
                    : AdditionalStrut + minTolreance;
                return;
            }
            AdditionalStrut = IsClose
                ? -AdditionalStrut + minTolreance
                : -AdditionalStrut - minTolreance;
        }

        /// <summary>
        /// Both points are projected onto the XY plane first, so only their planar separation is
        /// measured.
        /// </summary>
        private double GetProjectedDistanceToRod(XYZ rod) =>
            ClampAttachmentPoint.ProjectOntoXYPlane().DistanceTo(rod.ProjectOntoXYPlane());

        #endregion
    }
}
