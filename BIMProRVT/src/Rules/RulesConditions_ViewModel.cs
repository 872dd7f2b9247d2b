/*
 * Base for a group of size conditions within one rule. It picks the size type from the parent
 * rule's duct shape and limits which size types are offered. It also keeps UsedSizeRanges, the
 * (start, end) size pairs that its child conditions register, replace and delete so that each
 * child can hide the sizes the others use. Subclasses supply the conditions list and how
 * conditions are added and removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using EvteRex.Commands;
using BradeLia.Maths.Units;
using BradeLia.ViewModels;
using Rules.Model;

namespace Rules
{
    public abstract class RulesConditions_ViewModel<T, V> : IViewModel, ViewModel<V> where V : IRulesConditions<T>
    {
        #region Commands
        public ICommand AddConditionCommand { get; }
        #endregion

        #region Properties
        public Rules_ViewModel<T> Parent { get; }
        public V Model => Rules;
        public V Rules { get; }
        public SizeType SizeType
        {
            get => Model.SizeType;
            // Also raises Conditions, since each condition reads this value through its parent.
            set
            {
                Model.SizeType = value;
                NotifyPropertyChanged(nameof(SizeType));
                NotifyPropertyChanged(nameof(Conditions));
            }
        }
        public IEnumerable<SizeType> FilteredSizeTypes
        {
            get => Get<IEnumerable<SizeType>>();
            set => SetNotify(value);
        }
        /// <summary>
        /// Only non-flex duct rules may switch size type; every other rule stays on width.
        /// </summary>
        public bool IsSizeTypeChangeable => (Parent.IsDuctRule && Parent.DuctShapeType != DuctShapeType.FLEX);

        /// <summary>
        /// Ranges are matched by equality of both ends, not by reference.
        /// </summary>
        public List<Tuple<Length, Length>> UsedSizeRanges { get; } = new List<Tuple<Length, Length>>();
        public bool IsClampable => Parent.IsClampable;
        #endregion

        #region Constructors
        public RulesConditions_ViewModel(V rules, Rules_ViewModel<T> parent)
        {
            Rules = rules;
            Parent = parent;
            UpdateFilteredSizeTypes();
            UpdateSizeType();

            AddConditionCommand = new Command(addCondition);
        }
        #endregion

        #region Abstract Methods and Properties
        public abstract List<RulesCondition_ViewModel<T, V>> Conditions { get; }
        public abstract void RemoveCondition(RulesCondition_ViewModel<T, V> condition);
        protected abstract void addCondition(object sender);
        #endregion

        #region Methods
        public void UpdateUsedSizeRanges(Tuple<Length, Length> oldRange, Tuple<Length, Length> newRange)
        {
            // Perimeter sizing tracks no ranges, so the list is emptied and the new range is not
            // stored.
            if (SizeType == SizeType.PERIMETER)
            {
                UsedSizeRanges.Clear();
                return;
            }
            // Only the first matching range is removed, and a new range with a null start is not
            // stored.
            var existingOldRange = UsedSizeRanges.FirstOrDefault(r => r.Item1.Equals(oldRange.Item1) && r.Item2.Equals(oldRange.Item2));
            if (existingOldRange != null) UsedSizeRanges.Remove(existingOldRange);
            if (newRange.Item1 != null) UsedSizeRanges.Add(newRange);
        }

        public void DeleteFromUsedSizeRanges(Tuple<Length, Length> oldRange)
        {
            var existingOldRange = UsedSizeRanges.FirstOrDefault(r => r.Item1.Equals(oldRange.Item1) && r.Item2.Equals(oldRange.Item2));
            if (existingOldRange != null) UsedSizeRanges.Remove(existingOldRange);
        }
        #endregion

        #region Initialization
        private void UpdateSizeType()
        {
            // Overwrites any stored size type, perimeter included: round ducts get diameter,
            // everything else gets width.
            if (!IsSizeTypeChangeable) SizeType = SizeType.WIDTH;
            else SizeType = Parent.DuctShapeType == DuctShapeType.ROUND ? SizeType.DIAMETER : SizeType.WIDTH;
        }
        private void UpdateFilteredSizeTypes()
        {
            // Round ducts offer only diameter; other shapes offer every size type except diameter.
            FilteredSizeTypes = Parent.DuctShapeType != DuctShapeType.ROUND ? Enum.GetValues(typeof(SizeType)).Cast<SizeType>().Where(x => x != SizeType.DIAMETER)
                : new SizeType[] { SizeType.DIAMETER };
        }
        #endregion
    }
}
