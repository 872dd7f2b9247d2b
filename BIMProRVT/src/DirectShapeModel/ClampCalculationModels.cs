namespace DirectShapeModel
{
    using DirectShapeModel.Enums;

    using Autodesk.Revit.DB;

    using DirectShapeControl.Geometry.Utils;

    using BradeLia.Maths;

    /// <summary>
    /// This model is the return type of the method <see cref="SecondContact.CalculateClampAngle"/>.<br/>
    /// The calculations are in the method UpdateAdditionalStrutBaseOnInputParameters.
    /// Contains the necessary information for the calculation of the strut's length.<br/>
    /// 1) IsValid is used to check whether the return value after the method calculation is/returns a null value.<br/>
    /// 2) IsClose is set to value = TRUE when the selected attachment is FRONT or BACK(so 'close') or it is set to value = FALSE when the selected attachment is RIGHT or LEFT.<br/>
    /// 3) IsAlongMove is set to value = TRUE when the selected attachment is FRONT or RIGHT is set to value = FALSE when the selected attachment is BACK or LEFT
    /// </summary>
    public class ClampCalculationResult
    {
        /// <summary>
        /// Angle of the hanger
        /// </summary>
        public double ClampAngle { get; set; }
        /// <summary>
        /// Strut length that is added to the standard length to compensate.
        /// </summary>
        public double AdditionalStrut { get; set; }
        /// <summary>
        /// Adjusted distance
        /// </summary>
        public double AdjustedDistance { get; set; }
        /// <summary>
        /// Serves to sort out cases in which another variable than obvious is involved e.g insulated pipe 'Inset' setting
        /// </summary>
        public bool IsSelectionMismatch { get; set; }

        /// <summary>
        /// Serves as a inserter for the clampattachmentpoint.
        /// </summary>
        public XYZ ClampAttachmentPoint { get; set; } = XYZ.Zero;

        /// <summary>
        /// serve to check either the calculatedresult is success or fail.
        /// </summary>
        public bool IsValid;
        /// <summary>
        /// If it is close, it will set to true
        /// </summary>
        public bool IsClose;
        /// <summary>
        /// if it is true means it will go in forward/backword direaction else it will be in right /left direaction.
        /// </summary>
        public bool IsAlongMove;
       
        /// <summary>
        /// Depend on which clamp attachment front(0)
        /// </summary>
        public SideTopClampAttachment CloseClampAttachment { get; set; }
        /// <summary>
        /// I-type beam, L-type beam, T-type beam
        /// </summary>
        public BeamTypes BeamType { get; set; }
        /// <summary>
        /// Carried through from the constructor; no calculation here reads it.
        /// </summary>
        public bool TopOfBeam { get; set; }
        public double BeamProfileLength { get; set; }

        /// <summary>
        /// Cunstructor where all the parameters are assigned.
        /// </summary>
        /// <param name="clampAttachmentPoint">Serves as a inserter for the clampattachmentpoint in clamp calculation result  .</param>
        /// <param name="additionalStrut">Strut length that is added to the standard length to compensate.</param>
        /// <param name="beamWidth">Depth of the channel</param>
        /// <param name="clampAngle">Angle of the hanger</param>
        /// <param name="isSelectionMismatch">mismatch in the selection</param>
        /// <param name="closeClampAttachment">selcting the close clamp </param>
        /// <param name="beamType">type of beam neglect also</param>
        /// <param name="topOfBeam">settings on top of the beam otherwise no</param>
        /// <param name="beamProfileLength">Length of the beam profile</param>
        /// <param name="isClose">if it is close,it will set to true as members already declared.</param>
        /// <param name="isAlongMove">if it is true means it will go in forward/backword direaction else it will be in right /left direaction.</param>
        public ClampCalculationResult(XYZ clampAttachmentPoint, double additionalStrut, double beamWidth, double clampAngle, bool isSelectionMismatch, SideTopClampAttachment closeClampAttachment, BeamTypes beamType, bool topOfBeam, double beamProfileLength, bool isClose = true, bool isAlongMove = true)
        {
            ClampAttachmentPoint = clampAttachmentPoint;
            AdditionalStrut = additionalStrut;
            // The beamWidth argument is stored as AdjustedDistance.
            AdjustedDistance = beamWidth;
            ClampAngle = clampAngle;
            IsSelectionMismatch = isSelectionMismatch;
            CloseClampAttachment = closeClampAttachment;
            IsClose = isClose;
            IsAlongMove = isAlongMove;
            BeamType = beamType;
            TopOfBeam = topOfBeam;
            BeamProfileLength = beamProfileLength;
            // The parameterless constructor never sets this, so only results built with this
            // constructor count as valid.
            IsValid = true;
        }

        public ClampCalculationResult() { }

        /// <summary>
        /// Updating based on arguments in the class and method
        /// </summary>
        /// <param name="isSameDirection">if yes is it true</param>
        public void UpdateAdditionalStrutBaseOnDirectionFlag(bool isSameDirection)
        {
            // Flips the sign for the opposite direction. This is not idempotent: two calls with
            // false restore the original value.
            AdditionalStrut = isSameDirection ? AdditionalStrut : -AdditionalStrut;
        }

        /// <summary>
        /// This function checks whether function belong to channel i-type,t-themes,kser type and setting checking and providing their functionalty accordingly.help to work accordingly
        /// </summary>
        /// <param name="changesByDockablePanel">Indicates if the changes are triggered by Dockable Panel</param>
        /// <param name="isSameDirection"> this parameter is used to check collectivitely in the class function whether it is true ot not,further based on this the domestain will demonstarte IsAlongMove member and further condtions</param>
        /// <param name="rod">hanger rod</param>
        /// <param name="maxTolerance">Tolerance group</param>
        /// <param name="minTolreance">Offset Group</param>
        public void UpdateAdditionalStrutBaseOnInputParameters(bool changesByDockablePanel, bool isSameDirection, XYZ rod, double maxTolerance, double minTolreance)
        {
            if (BeamType == BeamTypes.IType || BeamType == BeamTypes.TType || BeamType == BeamTypes.KSeriesType)
            {
                // Example: strut 0.5, min 0.1. With the panel off and the same direction, the
                // result is 0.4; in the opposite direction it is -0.4.
                GetAdditionalStrutIBeamType(changesByDockablePanel, isSameDirection, rod, maxTolerance, minTolreance);
            }
            else if (BeamType == BeamTypes.LType || BeamType == BeamTypes.CType)
            {
                GetAdditionalStrutLBeamType(changesByDockablePanel, isSameDirection, rod, maxTolerance, minTolreance);
            }
        }

        /// <summary>
        /// Getting parameter for IBeamtype
        /// </summary>
        /// <param name="changesByDockablePanel"> this parameter is used to check collectivitely in the class function whether it is true ot not,further based on this the domestain will demonstarte IsAlongMove member and further condtions</param>
        /// <param name="isSameDirection">this parameter is used to check collectivitely in the class function whether it is true ot not,further based on this the domestain will demonstarte IsAlongMove member and further condtions</param>
        /// <param name="rod">hanger rod</param>
        /// <param name="maxTolerance">Tolerance group</param>
        /// <param name="minTolreance">Offset Group</param>
        private void GetAdditionalStrutIBeamType(bool changesByDockablePanel, bool isSameDirection, XYZ rod, double maxTolerance, double minTolreance)
        {
            if (changesByDockablePanel)
            {
                // Distance is measured in plan only, so a difference in elevation between the
                // attachment point and the rod is ignored. Closer than maxTolerance zeroes the
                // strut.
                if (GeometryUtils.ProjectOntoXYPlane(ClampAttachmentPoint).DistanceTo(GeometryUtils.ProjectOntoXYPlane(rod)) < maxTolerance)
                {
                    AdditionalStrut = 0;
                }
                else
                {
                    // Here the offset is added, where the branch without the panel subtracts it.
                    // Example: 0.5 and 0.1 give 0.6, or -0.6 in the opposite direction.
                    AdditionalStrut = isSameDirection ? AdditionalStrut + minTolreance : -AdditionalStrut - minTolreance;
                }
            }
            else
            {
                AdditionalStrut = isSameDirection ? AdditionalStrut - minTolreance : -AdditionalStrut + minTolreance;
            }
        }

        /// <summary>
        /// Getting parameter for LBeamtype
        /// </summary>
        /// <param name="changesByDockablePanel">this parameter is used to check collectivitely in the class function whether it is true ot not,further based on this the domestain will demonstarte IsAlongMove member and further condtions</param>
        /// <param name="isSameDirection">this parameter is used to check collectivitely in the class function whether it is true ot not,further based on this the domestain will demonstarte IsAlongMove member and further condtions</param>
        /// <param name="rod">hanger rod</param>
        /// <param name="maxTolerance">Tolerance group</param>
        /// <param name="minTolreance">Offset Group</param>
        private void GetAdditionalStrutLBeamType(bool changesByDockablePanel, bool isSameDirection, XYZ rod, double maxTolerance, double minTolreance)
        {
            if (changesByDockablePanel)
            {
                // Here the strut is zeroed when the plan distance equals minTolreance within 0.01,
                // not when it falls under maxTolerance. maxTolerance is unused on this path.
                if (ScalarMath
                        .IsAlmostEqualTo(
                            GeometryUtils
                                .ProjectOntoXYPlane(ClampAttachmentPoint)
                                .DistanceTo(
                                    GeometryUtils
                                        .ProjectOntoXYPlane(rod)),
                        minTolreance,
                        0.01))
                {
                    AdditionalStrut = 0;
                }
                else
                {
                    AdditionalStrut = isSameDirection ? AdditionalStrut + minTolreance : -AdditionalStrut - minTolreance;
                }
            }
            else
            {
                // For L and C beams, the side flag IsClose picks whether the offset is subtracted
                // or added. Example: strut 0.5, min 0.1, same direction: close gives 0.4, far
                // gives 0.6.
                if (isSameDirection)
                {
                    AdditionalStrut = IsClose ? AdditionalStrut - minTolreance : AdditionalStrut + minTolreance;
                }
                else
                {
                    AdditionalStrut = IsClose ? -AdditionalStrut + minTolreance : -AdditionalStrut - minTolreance;
                }
            }
        }
    }

    /// <summary>
    /// This model is created in project to contain all the necessary data for the required calculations, so one object instance can be used as an input for the method 'CalculateClampAngle'.<br/>
    /// The class can be good use for easier structural changes e.g addition of new input data. Or changes will need to be made only inside of the 'CalculateClampAngle' method.<br/>
    /// </summary>
    public class ClampCalculationInputData
    {
        public Document HostDoc { get; set; }
        public XYZ Position { get; set; }
        public Element BeamElement { get; set; }
        public bool TopOfBeam { get; set; }
        public Transform Transform { get; set; }
        public bool IgnoreSouthEastDirection { get; set; }
        public Line PipeLine { get; set; }
        public XYZ SelectionPoint { get; set; }
        public bool DockablePanelFlag { get; set; }
        public SideTopClampAttachment SideTopClampAttachment { get; set; }

        /// <summary>
        /// The ctor of the class <see cref="ClampCalculationInputData"/>.
        /// Where host dock, the document, position, is in <see cref="XYZ"/>, beam element, to set if the beam element comes from the top or not, transform, ignore cse selection,
        /// pipe line, <see cref="XYZ"/>, the point where it is selected etc.
        /// Sets the variables in their respective place in the class.
        /// </summary>
        public ClampCalculationInputData(Document hostDoc, XYZ position, Element beamElement, bool topOfBeam, Transform transform, bool ignoreSouthEastDirection, Line pipeLine, XYZ selectionPoint = null, bool dockablePanelFlag = false, SideTopClampAttachment sideTopClampAttachment = SideTopClampAttachment.None)
        {
            HostDoc = hostDoc;
            Position = position;
            BeamElement = beamElement;
            TopOfBeam = topOfBeam;
            Transform = transform;
            IgnoreSouthEastDirection = ignoreSouthEastDirection;
            PipeLine = pipeLine;
            SelectionPoint = selectionPoint;
            DockablePanelFlag = dockablePanelFlag;
            SideTopClampAttachment = sideTopClampAttachment;
        }
    }
}
