/*
 * Holds the job's metadata values in plain fields and raises PropertyChanged with the property's
 * name on every assignment, so a subscriber can persist each change as it happens. Reading a
 * property never raises anything; only setters go through Set.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Brimeto.FieldLink.Data.Interface;

namespace Brimeto.FieldLink.DataRepository
{
    /// <summary>
    /// The job's Metadata rows as one object. Each set raises PropertyChanged, through which
    /// MetadataRepository writes the value back to its row.
    /// </summary>
    public class JobMetadata : IMetadata, INotifyPropertyChanged
    {
        private int arcsCount;
        private string createdBy;
        private DateTime createdDate;
        private int linesCount;
        private string modifiedBy;
        /// <summary>
        /// Nullable, unlike CreatedDate, so this value can be absent.
        /// </summary>
        private DateTime? modifiedDate;
        private int pointsCount;
        private int stakedPointsCount;
        private string supportIndex;
        private string version;

        /// <summary>
        /// Null until something subscribes; Set checks for that before invoking.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public int ArcsCount { get => arcsCount; set => Set(ref arcsCount, value); }

        public string CreatedBy { get => createdBy; set => Set(ref createdBy, value); }

        public DateTime CreatedDate { get => createdDate; set => Set(ref createdDate, value); }

        public int LinesCount { get => linesCount; set => Set(ref linesCount, value); }

        public string ModifiedBy { get => modifiedBy; set => Set(ref modifiedBy, value); }

        public DateTime? ModifiedDate { get => modifiedDate; set => Set(ref modifiedDate, value); }

        public int PointsCount { get => pointsCount; set => Set(ref pointsCount, value); }

        public int StakedPointsCount { get => stakedPointsCount; set => Set(ref stakedPointsCount, value); }

        public string SupportIndex { get => supportIndex; set => Set(ref supportIndex, value); }

        public string Version { get => version; set => Set(ref version, value); }

        /// <summary>
        /// There is no equality check, so assigning the value a property already holds still raises
        /// PropertyChanged. The field is written before the event, so handlers read the new value.
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            // CallerMemberName fills propertyName with the calling property; setting PointsCount,
            // for example, raises the event with "PointsCount".
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
