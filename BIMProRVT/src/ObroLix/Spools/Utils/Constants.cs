using System;

namespace ObroLix.Spools.Utils
{
    /// <summary>
    /// Static class to hold globals.
    /// </summary>
    static internal class Constants
    {
        /// <summary>
        /// SpoolManager dockable pane id.
        /// </summary>
        internal const String SPOOL_MANAGER_DOCKABLE_PANE_ID = "CA726A52-CFAA-4466-AB3E-0E67C67898DD";

        /// <summary>
        /// SpoolManager custom pane title.
        /// </summary>
        internal const String SPOOL_MANAGER_TITLE = "Spool Manager";

    }
}
