/*
 * Wraps a single rule condition for binding, exposing its size and operator and the sizes it may
 * choose from. Size changes are reported back to the parent rule, and for width-type parents the
 * choice of sizes is cut so it starts at the parent's size.
 */
using BradeLia.Maths.Units;
using BradeLia.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rules
{
    public class Condition_ViewModel<T, V> : IViewModel, ViewModel<Model.Condition> 
        where V : Model.IRulesConditions<T>
    {
        public Model.Condition Model => Condition;
        public Model.Condition Condition { get; }
        public RulesCondition_ViewModel<T, V> Parent { get; }

        public Length Size
        {
            // Returns a clone, so edits to the returned length don't change the stored size; when
            // no size is set, it returns zero decimal inches.
            get => Condition.Size?.Clone() ?? new Length(0, LengthUnits.DecimalInches);
            set
            {
                var oldValue = Condition.Size;
                Condition.Size = value;
                NotifyPropertyChanged(nameof(Size));
                // The previous size is passed along so the parent can recompute its used size
                // ranges from both the old and the new value.
                Parent.UpdateUsedSizesRanges(Parent.Size, Parent.Size, oldValue);
            }
        }

        public ConditionOperators Operator
        {
            get => Condition.Operator;
            set
            {
                Condition.Operator = value;
                NotifyPropertyChanged(nameof(Operator));
                if (value == ConditionOperators.ONLY)
                {
                    // Clearing goes through the Size setter, so the parent's size ranges are also
                    // updated.
                    Size = null;
                }
            }
        }

        public List<Length> PossibleSizes { get; }

        public Condition_ViewModel(Model.Condition condition, RulesCondition_ViewModel<T, V> parent)
        {
            Condition = condition;
            Parent = parent;

            var sizes = parent.PossibleSizes.ToList();
            // Example: for possible sizes [1, 2, 3, 4] with a parent size of 3, IndexOf gives 2
            // and RemoveRange(0, 2) leaves [3, 4]. If the parent size is not in the list, every
            // size is kept.
            if (parent.IsWidthSizeType)
            {
                // Can't exceed the size of the parent, remove as options rule having ils exceed in size.
                var lastValidIndex = sizes.IndexOf(Parent.Size);
                if (lastValidIndex >= 0)
                    sizes.RemoveRange(0, lastValidIndex);
            }
            PossibleSizes = sizes;
            // Fixing stray sizes for TransitionRules.
            if (parent.IsWidthSizeType && Condition.Size != null && !PossibleSizes.Contains(Condition.Size))
            {
                this.Size = null;
            }
        }
    }
}
