using System.Numerics;
using BradeLia.Maths.Units;

namespace FieldPoints
{
    /// <summary>
    /// One field point of the point report, whether read from the model or from a grid row.
    /// Coordinates are lengths whose values are in decimal feet.
    /// </summary>
    public abstract class IFieldPoint
    {
        protected FieldPointType _type;

        public Length X { get; set; }
        public Length Y { get; set; }
        public Length Z { get; set; }

        /// <summary>
        /// The element id; points not yet in the model have negative ids.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// The value of the point's id parameter.
        /// </summary>
        public string IDParameter { get; set; }

        public string Description { get; set; }
        public string Name { get; set; }

        public FieldPointType PointType
        {
            get => _type;
            set => _type = value;
        }

        public string OwnerId { get; set; }
        public FieldPointStatus Status { get; set; }
        public bool Nested { get; set; }
        public string Host { get; set; }

        /// <summary>
        /// The coordinates in decimal feet.
        /// </summary>
        public Vector3 Location => new Vector3((float)X.ConvertTo(LengthUnits.DecimalFeet), (float)Y.ConvertTo(LengthUnits.DecimalFeet), (float)Z.ConvertTo(LengthUnits.DecimalFeet));

        /// <summary>
        /// The name shown in the report.
        /// </summary>
        public abstract string NameDisplay { get; }

        /// <summary>
        /// The type shown in the report.
        /// </summary>
        public abstract string PointTypeDisplay { get; }
    }
}
