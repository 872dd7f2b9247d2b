/*
 * Stores a line segment between two coordinates and keeps a unit direction vector that matches
 * them. Each setter of StartCoord or EndCoord recomputes the direction once both ends are set.
 */
using Elements;
using System;
using System.Numerics;

namespace BradeLia.Geometry
{
    public class LineModel
    {
        private CoordinateModel _endCoord;
        private CoordinateModel _startCoord;
        private Vector3 _direction;

        public CoordinateModel EndCoord { get => _endCoord; set { _endCoord = value; setDirection(); } }
        public CoordinateModel StartCoord { get => _startCoord; set { _startCoord = value; setDirection(); } }
        public Vector3 Direction { get { return _direction; } }

        /// <summary>
        /// The start is assigned before the end, so the first setter call skips the direction
        /// because the end is still null, and the second call computes it.
        /// </summary>
        public LineModel(CoordinateModel startCoord, CoordinateModel endCoord) : this()
        {
            this.StartCoord = startCoord;
            this.EndCoord = endCoord;
        }

        internal LineModel()
        {

        }

        private void setDirection()
        {
            // Until both ends exist, Direction keeps its previous value, which is the zero vector
            // on a new object. If the ends coincide, the difference is zero, and Vector3.Normalize
            // then yields NaN components.
            if (StartCoord is not null && EndCoord is not null)
                _direction = Vector3.Normalize(
                        new Vector3(
                            Convert.ToSingle(EndCoord.X - this.StartCoord.X),
                            Convert.ToSingle(EndCoord.Y - this.StartCoord.Y),
                            Convert.ToSingle(EndCoord.Z - this.StartCoord.Z))
                    );
        }
    }
}
