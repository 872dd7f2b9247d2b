namespace ObroLix.Spools
{
    /// <summary>
    /// Marks, in a BIMPro element's Managers, that the element takes its spool from an assembly;
    /// a spool that is reloaded drops these marks from its elements.
    /// </summary>
    internal class AssemblyProvider
    {
    }
}
