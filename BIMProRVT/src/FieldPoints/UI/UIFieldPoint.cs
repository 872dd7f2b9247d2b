/*
 * Field point for UI use, built from raw coordinates and point attributes. X, Y and Z are wrapped
 * in Length values. The display overrides show the name unchanged and the point type through
 * ToString.
 */
using BradeLia.Maths.Units;
namespace FieldPoints.UI
{
    public class UIFieldPoint : IFieldPoint
	{
        public UIFieldPoint(double x, double y, double z, int id, string description, string name, FieldPointType pointType, string ownerId, FieldPointStatus status, bool nested, string host)
        {
            X = new Length(x, false);
            Y = new Length(y, false);
            Z = new Length(z, false);

            ID = id;
            Description = description;
            Name = name;
            PointType = pointType;
            OwnerId = ownerId;
            Status = status;
            Nested = nested;
            Host = host;
        }

        public override string NameDisplay
        {
            get
            {
                return Name;
            }
        }

        public override string PointTypeDisplay
        {
            get
            {
                return _type.ToString();
            }
        }
    }
}
