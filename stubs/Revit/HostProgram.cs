// Stand-in for the CAD host's API (not the host itself): what the host program reads back of an add-in's start-up.
using System.Collections.Generic;
using System.Reflection;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// What the host knows of the updaters registered on it. UpdaterRegistry keeps them in a list of its own,
    /// which it does not show, so it is read from there.
    /// </summary>
    public static class HostProgram
    {
        private static readonly FieldInfo registeredUpdaters = typeof(UpdaterRegistry).GetField("_updaters", BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>Every updater registered so far.</summary>
        public static IReadOnlyCollection<IUpdater> RegisteredUpdaters => ((Dictionary<UpdaterId, IUpdater>)registeredUpdaters.GetValue(null)).Values;
    }
}
