/*
 * Object kinds. None is explicitly zero, so a default value selects it, and the other members
 * count up from one in the order listed, for example Anvilets is 1.
 */
namespace PriraFen.Controllers_CAD
{
    public enum FabProObjectE
    {
        None = 0,
        Anvilets,
        Cap,
        Elbow,
        FieldWeld,
        Pipe,
        Saddle,
        ShopWeld,
        SlipOnFlange,
        Solder,
        Brazed,
        Olet,
        Lateral,
        Press,
        PVCGlue,
        Threaded,
        Grooved,
        GroovedSte,
        NoHub
    }
}
