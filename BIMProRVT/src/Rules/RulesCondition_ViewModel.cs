/*
 * Edits one size condition inside a conditions group. A condition covers a size range that starts
 * at RulesCondition.Size and ends at RulesCondition.Condition.Size, and when either is null it
 * uses the other. The condition registers that range in the parent's shared UsedSizeRanges.
 * PossibleSizes offers only the fabrication sizes not covered by another condition's range, so
 * changing one size updates the shared ranges and then has every neighbor recompute its sizes.
 * Neighbors must be assigned before any size is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using EvteRex.Commands;
using BradeLia.Maths.Units;
using BradeLia.ViewModels;
using Rules.Model;

namespace Rules
{
    public class RulesCondition_ViewModel<T, V> : IViewModel, ViewModel<RulesCondition> where V : IRulesConditions<T>
    {
        #region Commands
        public ICommand RemoveConditionCommand { get; }
        #endregion

        #region Properties
        public RulesCondition Model => RulesCondition;
        public RulesCondition RulesCondition { get; }
        public List<RulesCondition_ViewModel<T, V>> Neighbors { get; set; }
        public RulesConditions_ViewModel<T, V> Parent { get; }
        /// <summary>
        /// True for width and diameter, false for the other size types.
        /// </summary>
        public bool IsWidthSizeType => Parent.SizeType == SizeType.WIDTH || Parent.SizeType == SizeType.DIAMETER;
        public List<Length> PossibleSizes { get => Get<List<Length>>(); private set => SetNotify(value); }
        public Length Size
        {
            // Returns a copy, so editing the returned object does not alter the model, and a zero
            // length when no size is set.
            get => RulesCondition.Size?.Clone() ?? new Length(0, LengthUnits.DecimalInches);
            set
            {
                var oldValue = RulesCondition.Size;
                RulesCondition.Size = value;
                // Passes the old start, the new start and the current end so the old tuple can be
                // found and replaced in the parent list.
                UpdateUsedSizesRanges(oldValue, value, RulesCondition.Condition.Size);
                NotifyPropertyChanged(nameof(Size));
                NotifyPropertyChanged(nameof(Condition));
            }
        }
        public Condition_ViewModel<T, V> Condition
        {
            // Each read builds a new Condition_ViewModel, so raising Condition is enough to
            // refresh the end-size editor.
            get => new Condition_ViewModel<T, V>(RulesCondition.Condition, this);
            set
            {
                RulesCondition.Condition = value.Condition;
                NotifyPropertyChanged(nameof(Condition));
            }
        }
        #endregion

        #region Constructors
        public RulesCondition_ViewModel(RulesCondition rulesCondition, RulesConditions_ViewModel<T, V> parent)
        {
            RulesCondition = rulesCondition;
            Parent = parent;

            // Size
            var fromSize = RulesCondition.Size ?? RulesCondition.Condition.Size;
            var toSize = RulesCondition.Condition.Size ?? RulesCondition.Size;
            if (fromSize != null)
            {
                // The old and new ranges are the same tuple, so any equal entry already listed is
                // removed and this one is added, leaving a single entry when the condition is
                // built again.
                Parent.UpdateUsedSizeRanges(new Tuple<Length, Length>(fromSize, toSize), new Tuple<Length, Length>(fromSize, toSize));
            }
            UpdatePossibleSizes(false);

            RemoveConditionCommand = new Command(RemoveCondition);
        }
        #endregion

        #region Methods
        public virtual void UpdateUsedSizesRanges(Length fromOldValue, Length fromNewValue, Length toOldValue)
        {
            if (fromNewValue == null) fromNewValue = RulesCondition.Condition.Size;
            // With the ONLY operator the range shrinks to the start size alone; otherwise it ends
            // at the condition's size, or at the start when that is null.
            var toValue = RulesCondition.Condition.Operator == ConditionOperators.ONLY ? fromNewValue : RulesCondition.Condition.Size ?? fromNewValue;
            // The old range is rebuilt the way it was registered: for example, an old start of 6
            // and an end of 10 without ONLY gives (6, 10), and setting the start to 8 replaces it
            // with (8, 10), or with (8, 8) under ONLY.
            Parent.UpdateUsedSizeRanges(new Tuple<Length, Length>(fromOldValue ?? toValue, toOldValue ?? fromOldValue ?? toValue), new Tuple<Length, Length>(fromNewValue, toValue));
            // Every neighbor recomputes its sizes, and each neighbor other than this condition
            // also re-raises Condition.
            Neighbors.ForEach(n => n.UpdatePossibleSizes(!n.Equals(this)));
        }
        private void UpdatePossibleSizes(bool updateEnd)
        {
            var possibleSizes = Parent.Parent.FabSettings.PossibleMepSizes.ToList();
            // Duct rules offer only sizes at least as large as the settings' minimal duct size.
            if (Parent.Parent.IsDuctRule) possibleSizes = Parent.Parent.FabSettings.PossibleMepSizes.Where(s => Parent.Parent.FabSettings.MinimalDuctSize <= s).ToList();

            foreach (var usedSizeRange in Parent.UsedSizeRanges)
            {
                // Ranges that start at this condition's own start or end are skipped, so its
                // current sizes stay selectable.
                if (!usedSizeRange.Item1.Equals(RulesCondition.Size) && !usedSizeRange.Item1.Equals(RulesCondition.Condition.Size))
                { // we remove all sizes contained by ranges in Parent.UsedSizeRanges
                    var indexMin = possibleSizes.IndexOf(usedSizeRange.Item1);
                    var indexMax = possibleSizes.IndexOf(usedSizeRange.Item2);
                    // For example, with sizes [4, 6, 8, 10, 12] and a range (6, 10), indices 1 and
                    // 3 give a span of 3, leaving [4, 12]; a range whose end is no longer in the
                    // list, for instance because an earlier range removed it, removes nothing.
                    if (indexMin != -1 && indexMax != -1)
                    {
                        var fromIndex = Math.Min(indexMin, indexMax);
                        var rangeSize = Math.Max(indexMin, indexMax) - fromIndex + 1;
                        possibleSizes.RemoveRange(fromIndex, rangeSize);
                    }
                }
            }
            // Assigns only when the contents differ, which avoids a needless change notification;
            // a null PossibleSizes always counts as different.
            if (possibleSizes.Count != PossibleSizes?.Count || PossibleSizes.Any(ps => !possibleSizes.Contains(ps))) PossibleSizes = possibleSizes;
            if (updateEnd) NotifyPropertyChanged(nameof(Condition));
        }
        #endregion

        #region Initialization
        private void RemoveCondition(object sender)
        {
            // Uses the same start and end fallback as the constructor, so the tuple matches the
            // one registered there.
            var fromSize = RulesCondition.Size ?? RulesCondition.Condition.Size;
            var toSize = RulesCondition.Condition.Size ?? RulesCondition.Size;
            if (fromSize != null) Parent.DeleteFromUsedSizeRanges(new Tuple<Length, Length>(fromSize, toSize));
            Parent.RemoveCondition(this);
        }
        #endregion
    }
}
