using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Common.Enumerations;
using HangerWorksPro.Settings;
using BradeLia.Maths.Units;
using BradeLia.ViewModels;

namespace HangerWorksPro.ViewModels
{
    /// <summary>
    /// Wraps RackHanger_Settings for the rack hanger settings view, under the names the view binds.
    /// </summary>
    public class RackHanger_ViewModel : IViewModel
    {
        internal RackHanger_Settings Settings { get; }

        public RackHanger_ViewModel(RackHanger_Settings settings)
        {
            Settings = settings ?? RackHanger_Settings.Default;
        }

        /// <summary>
        /// Whether the selected hanger can be stacked in tiers; set by the hanger view model.
        /// </summary>
        public bool CanSupportMultiTier
        {
            get => Settings.CanSupportMultiTier;
            set => NotifyPropertyChanged(() => Settings.CanSupportMultiTier = value);
        }

        public bool IsRackHanger { get => Settings.PlaceAcrossMultipleRuns; set => NotifyPropertyChanged(() => Settings.PlaceAcrossMultipleRuns = value); }
        public bool IsMultiTierStack { get => Settings.IsMultiTier; set => NotifyPropertyChanged(() => Settings.IsMultiTier = value); }
        public Length MaxHorizontalOffsetBetweenPipes { get => Settings.MaxHorizontalOffset; set => NotifyPropertyChanged(() => Settings.MaxHorizontalOffset = value); }
        public Length MaxVerticalOffsetBetweenPipes { get => Settings.MaxVerticalOffset; set => NotifyPropertyChanged(() => Settings.MaxVerticalOffset = value); }
        public Length MaxOverallWidth { get => Settings.MaxOverallWidth; set => NotifyPropertyChanged(() => Settings.MaxOverallWidth = value); }
        public Angle AllowableSlopDifference { get => Settings.SlopeTolerance; set => NotifyPropertyChanged(() => Settings.SlopeTolerance = value); }
        public int MinNumberOfRunsForRack { get => Settings.MinNumberOfRun; set => NotifyPropertyChanged(() => Settings.MinNumberOfRun = value); }

        /// <summary>
        /// The split types offered in the combo box; the selected index picks one of them.
        /// </summary>
        public List<ParallelRunGrouping_SplitType> ParallelRunsSplitType => Enum.GetValues(typeof(ParallelRunGrouping_SplitType)).Cast<ParallelRunGrouping_SplitType>().ToList();

        public int ParallelRunsSplitTypeSelectedIndex
        {
            get => ParallelRunsSplitType.IndexOf(Settings.ParallelRunsSplitType);
            set => NotifyPropertyChanged(() => Settings.ParallelRunsSplitType = ParallelRunsSplitType[value]);
        }
    }
}
