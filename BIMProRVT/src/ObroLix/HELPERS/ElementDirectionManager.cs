namespace ObroLix.HELPERS
{
    using Autodesk.Revit.DB;
    using System.Collections.Generic;
    using ViewFrames;
    /// <summary>
    /// Builds a unit direction from the Center position to every other annotation position, to be
    /// used when shifting annotations on a view frame.
    /// </summary>
    internal class ElementDirectionManager
    {
        // Dictionary that stored the element direction for each position type relative to the center.
        private Dictionary<AnnotationPositionType, XYZ> _positionTypeDirections;

        #region Public Fields
        public Dictionary<AnnotationPositionType, XYZ> PositionTypeDirections => _positionTypeDirections;
        #endregion

        #region Constructors
        public ElementDirectionManager(ElementPositionManager elementPositionManager)
        {
            _positionTypeDirections = new Dictionary<AnnotationPositionType, XYZ>();

            // This constructs all the possible direction vectors based on the computed positions of the elements in
            // view frame coordinates. All direction vectors are normalized for ease of use later when shifting elements.
            var centerXYZ = elementPositionManager.PlacementTypePositions[AnnotationPositionType.Center];
            foreach (var positon in elementPositionManager.PlacementTypePositions)
            {
                if (positon.Key != AnnotationPositionType.Center)
                {
                    Line directionLine = null;
                    var distance = centerXYZ.DistanceTo(positon.Value);
                    // A position that coincides with the center gets XYZ.Zero, meaning it is not
                    // shifted, because a bound line cannot be made between two points that are the
                    // same.
                    if (distance <= 0 + 1E-9)
                    {
                        _positionTypeDirections.Add(positon.Key, XYZ.Zero);
                        continue;
                    }
                    else if (distance > 0 + 1E-9 && distance <= 0.0625 / 12 / 2)
                    {
                        // If the distance between the two points is small, then treat the points
                        // as if they are not very far away. This will prevent the direction from being flipped.
                        var centerNorm = centerXYZ.Add(positon.Value).Normalize();
                        // An unbound line's Direction is the normalized vector passed in, so the
                        // result here is the normalized sum of the two points and not the
                        // difference between them.
                        directionLine = Line.CreateUnbound(centerXYZ, centerNorm);
                    }
                    else
                    {
                        // For a bound line, Direction is the unit vector pointing from the center
                        // toward the position.
                        directionLine = Line.CreateBound(centerXYZ, positon.Value);
                    }

                    // Add throws if a key is repeated, but keys taken from a dictionary are
                    // already unique.
                    _positionTypeDirections.Add(positon.Key, directionLine.Direction);
                }
            }
        }
        #endregion
    }
}
