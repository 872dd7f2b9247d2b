namespace SydeNor.MepSystems.Geometry
{
    /// <summary>
    /// A two-point representation of an area/volume, containing minimum and maximum points
    /// </summary>
    public class Extents
    {
        public Point Minimum { get; set; }
        public Point Maximum { get; set; }

        /// <summary>
        /// Both corners start null until assigned.
        /// </summary>
        public Extents()
        {
            this.Minimum = null;
            this.Maximum = null;
        }
    }
}
