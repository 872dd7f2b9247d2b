using Autodesk.Revit.DB;


namespace Spooling_Revit
{
    /// <summary>
    /// A helper class to assist with Spools, where the methods aren't clear where 
    /// they ought to go... (e.g. UI? Revit domain? ).
    /// </summary>
    internal static class SpoolUtils
    {
        /// <summary>
        /// The break step reads this to learn which spool was created last; it stays invalid until
        /// one is set.
        /// </summary>
        internal static ElementId mostRecentlyCreatedSpool = ElementId.InvalidElementId; //this is used to send context to the SpoolBreaker.
    }
}
