using CydeVio.TrackChanges;

namespace ContentManager.UI.ViewModels
{
    /// <summary>
    /// Holds the tracked table shown before a sync, along with the direction and the user's
    /// decision.
    /// </summary>
    public class SyncDialog_VM : BradeLia.ViewModels.IViewModel
    {
        /// <summary>
        /// The name of the column that indicates what the tracked status of a row is 
        /// </summary>
        internal static string TrackedStatusColumn { get; } = "_Hide_TrackedStatus";

        public TrackedTable TrackedTable { get => Get<TrackedTable>(); set => SetNotify(value); }
        public bool PushData { get => Get<bool>(); set => SetNotify(value); }
        public bool ChangesAccepted { get; set; }

        public SyncDialog_VM(TrackedTable trackedTable, bool pushData)
        {
            TrackedTable = trackedTable;
            PushData = pushData;
        }
    }
}
