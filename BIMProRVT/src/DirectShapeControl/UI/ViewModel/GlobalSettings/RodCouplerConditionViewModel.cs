/*
 * Edits one rod coupler rule: a coupler name, a start size (Size) and a condition holding an
 * operator and an end size. Each rule registers its (start, end) pair in the parent's
 * UsedSizeRanges. PossibleSizes is the parent's rod sizes minus ranges held by other rules, and
 * ConditionPossibleSizes is that list from the start size onward. When a rule's sizes change, it
 * swaps its range in the parent and asks every neighbor (the sibling list set by the parent) to
 * recompute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DirectShapeControl.Model.Couplers.Management;
using BradeLia.Maths.Units;
using BradeLia.ViewModels;

namespace DirectShapeControl.UI.ViewModel.GlobalSettings
{
    public class RodCouplerConditionViewModel : IViewModel, ViewModel<Model.RodCouplerCondition>
    {
        /// <summary>
        /// Backing field for the end-size choices. UpdateConditionPossibleSizes writes it directly
        /// and raises the notice itself.
        /// </summary>
        private List<Length> conditionPossibleSizes;

        public Model.RodCouplerCondition Model => RodCouplerCondition;
        public Model.RodCouplerCondition RodCouplerCondition { get; }

        public Length MaxLength
        {
            get
            {
                return Model.MaxLength;
            }
            set
            {
                Model.MaxLength = value;
                NotifyPropertyChanged(nameof(MaxLength));
            }
        }

        public string Coupler
        {
            get
            {
                return Model.Coupler;
            }
            set
            {
                Model.Coupler = value;
                NotifyPropertyChanged(nameof(Coupler));
            }
        }

        /// <summary>
        /// Read from the coupler manager singleton on every get.
        /// </summary>
        public List<string> PossibleCouplers
        {
            get
            {
                return CouplerManager.GetInstance().GetCouplerProductsNames();
            }
        }

        public Length Size
        {
            get
            {
                // A missing size reads as a 0-inch length rather than null.
                return Model.Size?.Clone() ?? new Length(0, LengthUnits.DecimalInches);
            }
            set
            {
                Length oldValue = Model.Size;
                Model.Size = value;
                // Passes the old start and the current end, which identify the range registered
                // before the change, so the parent can remove it before adding the new one.
                UpdateUsedSizesRanges(oldValue, value, Model.Condition.Size);
                NotifyPropertyChanged(nameof(Size));

                // End choices begin at the start size, so they are rebuilt after every start
                // change; an end no longer offered is cleared there.
                UpdateConditionPossibleSizes();
            }
        }

        public Length ConditionSize
        {
            get
            {
                return Model.Condition.Size?.Clone() ?? new Length(0, LengthUnits.DecimalInches);
            }
            set
            {
                Length oldValue = Model.Condition.Size;
                Model.Condition.Size = value;
                NotifyPropertyChanged(nameof(ConditionSize));
                // The start is passed twice because only the end moved; the old end lets the
                // previous range be found and removed.
                UpdateUsedSizesRanges(Size, Size, oldValue);
            }
        }

        public global::Rules.ConditionOperators ConditionOperator
        {
            get
            {
                return Model.Condition.Operator;
            }
            set
            {
                Model.Condition.Operator = value;
                NotifyPropertyChanged(nameof(ConditionOperator));
                // With ONLY the end size is cleared, and through the ConditionSize setter the
                // registered range shrinks to (start, start).
                if (value == global::Rules.ConditionOperators.ONLY)
                {
                    ConditionSize = null;
                }
            }
        }

        public List<Length> PossibleSizes 
        { 
            get
            {
                return Get<List<Length>>(nameof(PossibleSizes), null, null);
            }
            private set
            {
               SetNotify(value);
            }
        }
        public List<Length> ConditionPossibleSizes
        {
            get
            {
                return conditionPossibleSizes;
            }
            private set
            {
                conditionPossibleSizes = value;
                NotifyPropertyChanged(nameof(ConditionPossibleSizes));
            }
        }

        /// <summary>
        /// The parent sets this to the whole list of sibling view models, this one included, so a
        /// change here refreshes all of them.
        /// </summary>
        public List<RodCouplerConditionViewModel> Neighbors { get; set; }
        public RodCouplerControlsViewModel Parent { get; }

        public RodCouplerConditionViewModel(Model.RodCouplerCondition rodCouplerCondition, RodCouplerControlsViewModel parent)
        {
            RodCouplerCondition = rodCouplerCondition;
            Parent = parent;
            // Each side of the range falls back to the other; for example, start 1/2" with no end
            // gives (1/2", 1/2"). Passing the same tuple as old and new lets the parent drop an
            // equal existing entry before adding it.
            Length defOrConSize = Model.Size ?? Model.Condition.Size;
            Length conOrDefSize = Model.Condition.Size ?? Model.Size;

            if (defOrConSize != null)
                Parent.UpdateUsedSizeRanges(new Tuple<Length, Length>(defOrConSize, conOrDefSize), new Tuple<Length, Length>(defOrConSize, conOrDefSize));

            UpdatePossibleSizes(true);
        }

        internal void UpdatePossibleSizes(bool updateEnd)
        {
            // Works on a copy so the parent's list is untouched. Each other rule's range is cut
            // out inclusively: for example, [3/8, 1/2, 5/8, 3/4] with a used range (1/2, 5/8)
            // leaves [3/8, 3/4].
            List<Length> possibleSizes =  Parent.PossibleRodSizes.ToList();
            foreach (Tuple<Length, Length> usedSizeRange in Parent.UsedSizeRanges)
            {
                // A range that starts at this rule's own start or end size is treated as this
                // rule's, and its sizes stay available.
                if (usedSizeRange.Item1.Equals(Model.Size) || usedSizeRange.Item1.Equals(Model.Condition.Size))
                {
                    continue;
                }
                int from = possibleSizes.IndexOf(usedSizeRange.Item1);
                int to = possibleSizes.IndexOf(usedSizeRange.Item2);
                // A range whose ends are not both still in the list, for example because an
                // overlapping range already removed them, removes nothing.
                if(from != -1 && to != -1)
                {
                    int indexFrom = Math.Min(from, to);
                    int indexTo = Math.Max(from, to);
                    int count = indexTo - indexFrom + 1;
                    possibleSizes.RemoveRange(indexFrom, count);
                }
            }
            // Reassigns only when the contents differ. On the first run a null PossibleSizes
            // compares unequal, so the list is always filled.
            if (possibleSizes.Count != PossibleSizes?.Count || PossibleSizes.Any(ps => !possibleSizes.Contains(ps)))
            {
                PossibleSizes = possibleSizes;
            }
            if (updateEnd)
            {
                UpdateConditionPossibleSizes();
            }
        }

        private void UpdateUsedSizesRanges(Length fromOldValue, Length fromNewValue, Length toOldValue)
        {
            // Without a new start, the end size stands in; with ONLY, the range ends where it
            // starts. The old range repeats the same fallbacks so it matches the tuple registered
            // earlier.
            fromNewValue = fromNewValue ?? Model.Condition.Size;
            Length toSize = Model.Condition.Operator != global::Rules.ConditionOperators.ONLY ?
                (Model.Condition.Size ?? fromNewValue) :
                fromNewValue;
            Parent.UpdateUsedSizeRanges(
                new Tuple<Length, Length>(fromOldValue ?? toSize, toOldValue ?? fromOldValue ?? toSize),
                new Tuple<Length, Length>(fromNewValue, toSize));
            // Every sibling recomputes its free sizes; the entry equal to this view model is asked
            // not to refresh its end list.
            Neighbors?.ForEach(n => n.UpdatePossibleSizes(!n.Equals(this)));
        }

        private void UpdateConditionPossibleSizes()
        {
            List<Length> tempPossibleSizes = PossibleSizes.ToList();
            // Drops every size before the start: [3/8, 1/2, 5/8] with start 1/2 gives [1/2, 5/8].
            // If the start is absent, the whole list is kept.
            int index = tempPossibleSizes.IndexOf(Size);
            if(index >= 0)
            {
                tempPossibleSizes.RemoveRange(0, index);
            }
            conditionPossibleSizes = tempPossibleSizes;
            // An end size no longer offered is cleared through the ConditionSize setter, which
            // also updates the registered range.
            if (Model.Condition.Size != null && !ConditionPossibleSizes.Contains(Model.Condition.Size))
                ConditionSize = null;
            NotifyPropertyChanged(nameof(ConditionSize));
            NotifyPropertyChanged(nameof(ConditionOperator));
            NotifyPropertyChanged(nameof(ConditionPossibleSizes));
        }
    }
}
