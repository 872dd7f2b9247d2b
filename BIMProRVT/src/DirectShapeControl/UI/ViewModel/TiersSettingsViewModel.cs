/*
 * Holds the tier view models of a trapeze hanger in display order and keeps their numbering
 * consistent when tiers are added or removed. Each tier gets a one-based Row, and IsFirst is kept
 * on index 0. RowCount is the tier count plus 2, and setting it rebuilds Stars, a comma-separated
 * list of the numbers 1 to n for n tiers.
 */
using DirectShapeControl.Model;
using DirectShapeControl.Static;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using System.Linq;

namespace DirectShapeControl.UI.ViewModel
{
    public class TiersSettingsViewModel : ViewModelBase
    {
        private ObservableCollection<TierViewModel> tiers;
        private int rowCount;
        private string stars;

        public ObservableCollection<TierViewModel> Tiers
        {
            get => tiers;
            private set
            {
                tiers = value;
                RowCount = tiers.Count + 2;
                OnPropertyChanged(nameof(Tiers));
            }
        }

        public int RowCount
        {
            get => rowCount;
            private set
            {
                rowCount = value;
                // Requires rowCount of at least 2. With 3 tiers rowCount is 5 and Stars becomes
                // "1,2,3"; with none, DefaultIfEmpty yields an empty string, which keeps Aggregate
                // from throwing on an empty sequence.
                Stars = Enumerable.Repeat(1, rowCount - 2)
                                  .Select((number, index) => (number * (index + 1)).ToString())
                                  .DefaultIfEmpty(string.Empty)
                                  .Aggregate((a, b) => $"{a},{b}");

                OnPropertyChanged(nameof(RowCount));
            }
        }

        public string Stars
        {
            get => stars;
            private set
            {
                stars = value;
                OnPropertyChanged(nameof(Stars));
            }
        }

        /// <summary>
        /// An empty list yields no tiers, RowCount 2 and an empty Stars.
        /// </summary>
        public TiersSettingsViewModel(List<TrapezeModel> tiers)
        {
            var tierViewModels = new List<TierViewModel>();

            for (int i = 0; i < tiers.Count; i++)
            {
                tierViewModels.Add(
                    new TierViewModel(i + 1, i == 0, i == tiers.Count - 1, tiers[i])
                );
            }

            Tiers = new ObservableCollection<TierViewModel>(tierViewModels);
        }

        /// <summary>
        /// Out-of-range indexes are ignored. Tiers above the removed one take the name of the tier
        /// after them, so the names stay in order: with names A, B, C at indexes 0 to 2, removing
        /// index 1 leaves B, C. Rows from the index onward drop by one before the removal.
        /// </summary>
        public void RemoveTierAt(int index)
        {
            if (index >= 0 && index < Tiers.Count)
            {
                for (int i = 0; i < index; i++)
                {
                    Tiers[i].TierName = Tiers[i + 1].TierName;
                }

                for (int i = index; i < Tiers.Count; i++)
                {
                    Tiers[i].Row -= 1;
                }

                Tiers.RemoveAt(index);

                if (Tiers.Count > 0)
                {
                    Tiers[0].IsFirst = true;
                }

                RowCount -= 1;
            }
        }

        internal void AddTier(TierViewModel newTier, int index)
        {
            if (index >= 0 && index <= Tiers.Count)
            {
                Tiers.Insert(index, newTier);

                // Renumbers from the top down to the tier just after the inserted one, counting
                // down from Tiers.Count. Index + 1 can equal Count when appending, so the loop
                // also stops at Count.
                for (int i = 0; i <= index + 1 && i < Tiers.Count; i++)
                {
                    Tiers[i].TierName = string.Format(Constants.UI.Properties.TIER_NUMBER, Tiers.Count - i);
                    Tiers[i].IsFirst = i == 0;
                }

                // The inserted tier's Row is left as given; only the tiers after it get their Row
                // raised by one.
                for (int i = index + 1; i < Tiers.Count; i++)
                {
                    Tiers[i].Row += 1;
                }

                RowCount += 1;
            }
        }
    }
}
