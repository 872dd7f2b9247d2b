/*
 * Holds one point load, made of an above flag, a load value and an offset, all set only by the
 * constructor, plus a readable text form.
 */
namespace MelleVik.MepSystems
{
    public class PointLoad
    {
        public bool IsAbove { get; private set; }

        public double Load { get; private set; }

        public double Offset { get; private set; }

        public PointLoad(bool isAbove, double load, double offset)
        {
            this.IsAbove = isAbove;
            this.Load = load;
            this.Offset = offset;
        }

        public override string ToString()
        {
            // Load and Offset are formatted with the current culture, since double.ToString() is
            // called without a format provider.
            string returnString = "name: " + this.GetType().FullName + "; " +
                "bool IsAbove = " + this.IsAbove.ToString() + "; " +
                "double Load = " + this.Load.ToString() + "; " +
                "double Offset = " + this.Offset.ToString();

            return returnString;
        }
    }
}
