/*
 * Base for a coupler part. Number, description and diameter are fixed by the constructor, and each
 * subclass family supplies the ProductName shared by all its sizes.
 */
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Couplers
{
    public abstract class Coupler
    {
        public abstract string ProductName { get; }

        public string Number { get; private set; }
        public string Description { get; private set; }
        public Length Diameter { get; private set; }

        protected Coupler(string number, string description, Length diameter)
        {
            Number = number;
            Description = description;
            Diameter = diameter;
        }
    }
}
