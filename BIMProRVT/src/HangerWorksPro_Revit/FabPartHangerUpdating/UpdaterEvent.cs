/*
 * Update event kinds as powers of two, so Added|Deleted gives 5.
 */
namespace HangerWorksPro_Revit.FabPartHangerUpdating
{
    internal enum UpdaterEvent
    {
        None = 0,
        Added = 1,
        Modified = 2,
        Deleted = 4
    }
}
