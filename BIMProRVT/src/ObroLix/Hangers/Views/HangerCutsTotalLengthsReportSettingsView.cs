using System;
using System.Collections.Generic;

namespace ObroLix.Hangers.Views
{
    /// <summary>
    /// Setting for whether to group Hanger Cut Length by Specifications.
    /// </summary>
    class HangerCutsTotalLengthsReportSettingsView
    {
        #region PROPERTIES

        /// <summary>
        /// Each flag reads and writes this settings object directly, so the changes show up in the
        /// object that GetSetting returns.
        /// </summary>
        private HangerCutsTotalLengthsReportSettings _setting;

        public bool TotalByMaterial
        {
            get { return _setting.TotalByMaterial; }
            set { _setting.TotalByMaterial = value; }
        }

        public bool TotalBySize
        {
            get { return _setting.TotalBySize; }
            set { _setting.TotalBySize = value; }
        }

        public bool TotalByDescription
        {
            get { return _setting.TotalByDescription; }
            set { _setting.TotalByDescription = value; }
        }

        #endregion

        #region CONSTRUCTOR

        public HangerCutsTotalLengthsReportSettingsView(HangerCutsTotalLengthsReportSettings setting)
        {
            _setting = setting;
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Returns the same instance that was passed in, with any changes the user made to the
        /// flags.
        /// </summary>
        public HangerCutsTotalLengthsReportSettings GetSetting()
        {
            return _setting;
        }

        #endregion

    }

    /// <summary>
    /// One row of the report: a hanger key and the summed length for that key.
    /// </summary>
    class HangerCutsTotalLengthsView
    {
        #region PROPERTIES

        private string _hangerSpecifications;
        private string _totalLength;

        /// <summary>
        /// String inclusive of description, size, material, or combination there of, to designate a unique type
        /// of hanger (yes hanger, not "hanger type") for report. 
        /// </summary>
        public string HangerSpecifications
        {
            get { return _hangerSpecifications; }
            set { _hangerSpecifications = value; }
        }

        /// <summary>
        /// Total length as sting to add to Datatable for CSV generation.
        /// </summary>
        public string TotalLength
        {
            get { return _totalLength; }
            set { _totalLength = value; }
        }

        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// The length is turned into text with the current culture, so 12.5 may be written as
        /// "12,5" in the CSV.
        /// </summary>
        public HangerCutsTotalLengthsView(KeyValuePair<string, double> pairValue)
        {
            _hangerSpecifications = pairValue.Key;
            _totalLength = pairValue.Value.ToString();
        }

        #endregion
    }
}
