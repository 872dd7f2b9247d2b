/*
 * Holds the summary of a conduit pull check, seeded from a SystemGraph. It records run endpoints,
 * wire data, fill and jam figures, totals, allowable limits and per-check result strings, along
 * with ConduitPullResultsRow entries in Rows. The constructor copies From, To and the connectable
 * ids from the graph only when the graph's root anchor is an IConduit; every other value is a
 * public settable property. OverallResult is derived from three result strings rather than stored,
 * and is left out of JSON output. INotifyPropertyChanged is implemented, but notifications go out
 * only when NotifyPropertyChanged is called explicitly.
 */
using SydeNor.MepSystems.Geometry;
using SydeNor.MepSystems.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SydeNor.MepSystems.Electrical
{
	/// <summary>
	/// summary text of ConduitPullResults
	/// </summary>
    public class ConduitPullResults : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as an empty collection, so Rows is non-null unless a caller assigns null through
        /// the setter.
        /// </summary>
        private ObservableCollection<ConduitPullResultsRow> _Rows = new ObservableCollection<ConduitPullResultsRow>();

        /// <summary>
        /// Method ConduitPullResults description
        /// </summary>
        /// <param name="systemGraph">SystemGraph</param>
        public ConduitPullResults(SystemGraph systemGraph)
        {
            // Defaults are set first, so an object built from a null or non-conduit graph still
            // has an empty id list, empty wire strings and zero totals. Other strings stay null
            // and unset numbers stay 0.
            UniqueIds = new List<string>();
            WireDatabase = "";
            WireID = "";
            NumWires = 0;
            TotalLength = 0;
            TotalBendAngle = 0;
            MaxTension = 0;
            MaxSidewallPressure = 0;

            // Any null along systemGraph, SystemNode and AnchorConnectable, or an anchor that is
            // not an IConduit, leaves From, To and UniqueIds at their defaults.
            if (systemGraph != null &&
                systemGraph.SystemNode != null &&
                systemGraph.SystemNode.AnchorConnectable != null &&
                systemGraph.SystemNode.AnchorConnectable is IConduit)
            {
                From = (systemGraph.SystemNode.AnchorConnectable as IConduit).From;
                To = (systemGraph.SystemNode.AnchorConnectable as IConduit).To;
                // The order of these ids follows the SortedSet comparison in
                // GetAllConnectableUniqueIds, not the order along the run. The root anchor's id
                // appears only if that connectable also occurs in a connection or as a child
                // anchor.
                UniqueIds = systemGraph.GetAllConnectableUniqueIds();
            }
        }

        /// <summary>
        /// Property Settings
        /// </summary>
        public string Settings
        {
            get;
            set;
        }

        /// <summary>
        /// Property UniqueIds
        /// </summary>
        public List<string> UniqueIds
        {
            get;
            // Only the constructor assigns this list, though callers can still add or remove
            // entries.
            private set;
        }

        /// <summary>
        /// Property PullSettings
        /// </summary>
        public string PullSettings
        {
            get;
            set;
        }

        /// <summary>
        /// Property SystemDescription
        /// </summary>
        public string SystemDescription
        {
            get;
            set;
        }

        /// <summary>
        /// Property RunID
        /// </summary>
        public string RunID
        {
            get;
            set;
        }

        /// <summary>
        /// Property From
        /// </summary>
        public string From
        {
            get;
            set;
        }

        /// <summary>
        /// Property To
        /// </summary>
        public string To
        {
            get;
            set;
        }

        /// <summary>
        /// Property WireData
        /// </summary>
        public string WireData
        {
            get;
            set;
        }

        /// <summary>
        /// Property NumWires
        /// </summary>
        public int NumWires
        {
            get;
            set;
        }

        /// <summary>
        /// Property WireConfiguration
        /// </summary>
        public WireConfigurationType WireConfiguration
        {
            // Not set by the constructor, so it starts at the enum's default value until a caller
            // assigns it.
            get;
            set;
        }

        /// <summary>
        /// Property WireID
        /// </summary>
        public string WireID
        {
            get;
            set;
        }

        /// <summary>
        /// Property WireDatabase
        /// </summary>
        public string WireDatabase
        {
            get;
            set;
        }

        /// <summary>
        /// Property AllowableFillPercent
        /// </summary>
        public double AllowableFillPercent
        {
            // Like the other allowable limits and computed figures, this starts at 0 until a
            // caller sets it.
            get;
            set;
        }

        /// <summary>
        /// Property ActualFillPercent
        /// </summary>
        public double ActualFillPercent
        {
            get;
            set;
        }

        /// <summary>
        /// Property JamRatio
        /// </summary>
        public double JamRatio
        {
            get;
            set;
        }

        /// <summary>
        /// Property PartCount
        /// </summary>
        public int PartCount
        {
            get;
            set;
        }

        /// <summary>
        /// Property TotalLength
        /// </summary>
        public double TotalLength
        {
            get;
            set;
        }

        /// <summary>
        /// Property TotalBendAngle
        /// </summary>
        public double TotalBendAngle
        {
            get;
            set;
        }

        /// <summary>
        /// Property TotalReelResistance
        /// </summary>
        public double TotalReelResistance
        {
            get;
            set;
        }

        /// <summary>
        /// Property AllowableTotalTension
        /// </summary>
        public double AllowableTotalTension
        {
            get;
            set;
        }

        /// <summary>
        /// Property AllowableSidewallPressure
        /// </summary>
        public double AllowableSidewallPressure
        {
            get;
            set;
        }

        /// <summary>
        /// Property AllowableTotalBendAngle
        /// </summary>
        public double AllowableTotalBendAngle
        {
            get;
            set;
        }

        /// <summary>
        /// Property MaxTension
        /// </summary>
        public double MaxTension
        {
            get;
            set;
        }

        /// <summary>
        /// Property MaxSidewallPressure
        /// </summary>
        public double MaxSidewallPressure
        {
            get;
            set;
        }

        /// <summary>
        /// Property TotalBendAngleResult
        /// </summary>
        public string TotalBendAngleResult
        {
            // OverallResult compares this against the exact, case-sensitive literals "Failure" and
            // "Invalid".
            get;
            set;
        }

        /// <summary>
        /// Property TensionResult
        /// </summary>
        public string TensionResult
        {
            // Besides "Failure" and "Invalid", this is the only result string OverallResult checks
            // for "Exceeds Fill" and "Jam Possible".
            get;
            set;
        }

        /// <summary>
        /// Property SidewallPressureResult
        /// </summary>
        public string SidewallPressureResult
        {
            get;
            set;
        }

        /// <summary>
        /// Property OverallResult
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public string OverallResult
        {
            // Order of precedence: any "Failure" wins, then a TensionResult of "Exceeds Fill",
            // then "Jam Possible", then any "Invalid". Otherwise the result is "Acceptable", which
            // includes the case where all three strings are null. Example: TensionResult "Jam
            // Possible" with SidewallPressureResult "Invalid" gives "Jam Possible".
            get
            {
                if (TotalBendAngleResult == "Failure" || TensionResult == "Failure" || SidewallPressureResult == "Failure")
                {
                    return "Failure";
                }
                else if (TensionResult == "Exceeds Fill")
                {
                    return "Exceeds Fill";
                }
                else if (TensionResult == "Jam Possible")
                {
                    return "Jam Possible";
                }
                else if (TotalBendAngleResult == "Invalid" || TensionResult == "Invalid" || SidewallPressureResult == "Invalid")
                {
                    return "Invalid";
                }
                return "Acceptable";
            }
        }

        /// <summary>
        /// Property Rows
        /// </summary>
        public ObservableCollection<ConduitPullResultsRow> Rows
        {
            get { return _Rows; }
            // Replacing the collection raises no PropertyChanged, so anything bound to the old
            // instance keeps showing it unless NotifyPropertyChanged("Rows") is called.
            set { _Rows = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public so outside code can raise change notifications. None of the property setters in
        /// this class call it.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
	}
}
