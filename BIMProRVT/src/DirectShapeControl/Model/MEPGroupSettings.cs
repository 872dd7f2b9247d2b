
/*
 * Holds one spacing value, DistanceBetweenGalrinix, and an assembly-internal Clone that builds a
 * new instance carrying the same number.
 */
namespace DirectShapeControl.Model
{
    public class MepGroupSettings 
    {
        public double DistanceBetweenGalrinix { get; set; }

        public MepGroupSettings() { }

        public MepGroupSettings( double distanceBetweenGalrinix )
        {
            DistanceBetweenGalrinix = distanceBetweenGalrinix;
        }

        internal MepGroupSettings Clone()
        {
            return new MepGroupSettings(DistanceBetweenGalrinix);
        }
    }
}
