using System;

namespace Brimeto.Library.DataService
{
    public static class Helper
    {
        /// <summary>
        /// The name of the user signed in to this machine, stamped on what a save writes.
        /// </summary>
        public static string LoggedInUser => Environment.UserName;
    }
}
