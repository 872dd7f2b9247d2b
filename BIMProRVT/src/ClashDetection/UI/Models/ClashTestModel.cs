/*
 * Plain data classes that describe a clash test and its results. A ClashTestModel keeps a list of
 * ClashModel entries, each pairing two ClashElementModel records with level, location, distance,
 * severity, review flag and notes, and it carries a ClashToleranceDataModel with two Length
 * thresholds. ClashRulesDataModel adds selected category ids and a linked-model flag to those
 * thresholds, which is the shape the new-test form exports and imports.
 */
using BradeLia.Maths.Units;
using System;
using System.Collections.Generic;

namespace ClashDetection.UI.Models
{
    public class ClashModel
    {
        #region Properties

        public ClashElementModel ItemDetails { get; set; }
        public ClashElementModel ClashInformation { get; set; }
        public string Level { get; set; }
        public string Location { get; set; }
        public Length Distance { get; set; }
        public ClashDetection.UI.Utils.ClashSeverity Severity { get; set; }
        public bool Reviewed { get; set; }
        public string Notes { get; set; }

        #endregion
    }

    public abstract class ClashTestModel
    {
        #region Properties
        /// <summary>
        /// Each new instance gets a fresh random Guid unless a caller or deserializer overwrites
        /// it.
        /// </summary>
        public Guid Guid { get; set; } = Guid.NewGuid();
        public string IconSymbol { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public List<ClashModel> Clashes { get; set; } = new List<ClashModel>();
        public string DocumentName { get; set; } = string.Empty;
        public string ViewName { get; set; } = string.Empty;
        public ClashDetection.UI.Utils.ClashElementsSource ElementsSource { get; set; }
        public List<string> ModelUniqueIds { get; set; } = new List<string>();
        public ClashToleranceDataModel ClashRulesDataModel { get; set; } = new ClashToleranceDataModel();

        #endregion
    }

    public class ClashElementModel
    {
        #region Properties

        public string UniqueId { get; set; }
        public string LinkUniqueId { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public ClashDetection.UI.Utils.ClashElementStatus Status { get; set; }

        #endregion
    }

    public class ClashToleranceDataModel
    {
        #region Properties

        public Length CriticalSeverity { get; set; } = Length.Zero;
        /// <summary>
        /// The minor threshold defaults to one foot, given as a fractional feet-inches string,
        /// while the critical threshold defaults to zero.
        /// </summary>
        public Length MinorSeverity { get; set; } = new Length("1\' 0\"", LengthUnits.FractionalFootInches);

        #endregion
    }

    public class ClashRulesDataModel : ClashToleranceDataModel
    {
        #region Properties

        /// <summary>
        /// Categories are stored by Id, not name, so an imported rule matches categories by their
        /// Id values.
        /// </summary>
        public List<int> SelectedSourceCategoriesIds { get; set; } = new List<int>();

        public List<int> SelectedTargetCategoriesIds { get; set; } = new List<int>();

        public bool IncludeLinkedModels { get; set; }

        #endregion
    }
}
