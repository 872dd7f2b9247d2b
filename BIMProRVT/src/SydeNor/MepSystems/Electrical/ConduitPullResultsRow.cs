using SydeNor.MepSystems.Geometry;
using SydeNor.MepSystems.Model;
using System;
using System.ComponentModel;

namespace SydeNor.MepSystems.Electrical
{
	/// <summary>
	/// summary text of ConduitPullResultsRow
	/// </summary>
    public class ConduitPullResultsRow: INotifyPropertyChanged
    {
        /// <summary>
        /// Method ConduitPullResultsRow description
        /// </summary>
        /// <param name="connectable">IConnectable</param>
        public ConduitPullResultsRow(IConnectable connectable)
        {
            // With a null connectable the UniqueId stays null.
            if (connectable != null)
            {
                UniqueId = connectable.UniqueId;
            }
        }

        /// <summary>
        /// Property UniqueId
        /// </summary>
        public string UniqueId
        {
            get;
            set;
        }
        /// <summary>
        /// Property Index
        /// </summary>
        public int Index
        {
            get;
            set;
        }

        /// <summary>
        /// Property Type
        /// </summary>
        public string Type
        {
            get;
            set;
        }

        /// <summary>
        /// Property Length
        /// </summary>
        public double Length
        {
            get;
            set;
        }

        /// <summary>
        /// Property BendAngle
        /// </summary>
        public double BendAngle
        {
            get;
            set;
        }

        /// <summary>
        /// Property BendAngleResult
        /// </summary>
        public string BendAngleResult
        {
            get;
            set;
        }

        /// <summary>
        /// Property TensionStart
        /// </summary>
        public double TensionStart
        {
            get;
            set;
        }

        /// <summary>
        /// Property TensionStartResult
        /// </summary>
        public string TensionStartResult
        {
            get;
            set;
        }

        /// <summary>
        /// Property TensionEnd
        /// </summary>
        public double TensionEnd
        {
            get;
            set;
        }

        /// <summary>
        /// Property TensionEndResult
        /// </summary>
        public string TensionEndResult
        {
            get;
            set;
        }

        /// <summary>
        /// Property SidewallPressure
        /// </summary>
        public double SidewallPressure
        {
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
        /// The notifier is private and the auto-properties never call it, so this event is never
        /// raised as the code stands.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
