/*
 * Base for strut nuts, carrying only a name, a description and a color code. Their setters are
 * private, so only this class assigns them, from the constructor.
 */
namespace DirectShapeControl.Model.Hardware.StrutNuts
{
	public abstract class StrutNut
    {
        public string Name { get; private set; }

        public string Description { get; private set; }

        public string ColorCode { get; private set; }

        protected StrutNut(string name, string description, string colorCode)
        {
            Name = name;
            Description = description;
            ColorCode = colorCode;
        }
    }
}
