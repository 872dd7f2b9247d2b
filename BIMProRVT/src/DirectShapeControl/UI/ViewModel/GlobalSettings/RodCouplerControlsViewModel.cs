/*
 * Manages the list of rod coupler rules and the shared bookkeeping that keeps their size ranges
 * apart. UsedSizeRanges holds a (start, end) pair per rule, which the rule view models add and
 * swap through UpdateUsedSizeRanges. Each rule removes the other rules' ranges from
 * PossibleRodSizes to get its own choices. Adding or removing a rule changes the model list and
 * raises a notice, so the bound list is rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DirectShapeControl.Model;
using BradeLia.Maths.Units;
using BradeLia.ViewModels;
using EvteRex.Commands;

namespace DirectShapeControl.UI.ViewModel.GlobalSettings
{
    public class RodCouplerControlsViewModel : IViewModel, ViewModel<RodCouplerSettings>
    {
        public ICommand AddConditionCommand { get; private set; }
        public ICommand RemoveConditionCommand { get; private set; }

        public Model.RodCouplerSettings Model => Settings;
        public Model.RodCouplerSettings Settings { get; }

        public bool UsingCouplerJamNut
        {
            get
            {
                return Settings.UsingCouplerJamNut;
            }
            set
            {
                Settings.UsingCouplerJamNut = value;
            }
        }

        /// <summary>
        /// Returns all the rod coupler conditions as view models.
        /// </summary>
        public List<RodCouplerConditionViewModel> RodCouplerConditions
        {
            get
            {
                // Each read builds fresh view models, whose constructors register their ranges.
                // Neighbors are linked and sizes recomputed only after all exist, because a rule
                // built early cannot see later ones' ranges. Rebuilding does not duplicate equal
                // pairs, since each constructor removes an equal pair before adding its own.
                List<RodCouplerConditionViewModel> allRCC = Model.RodCouplerConditions.Select(rcc => new RodCouplerConditionViewModel(rcc, this)).ToList();
                allRCC.ForEach(rcc => rcc.Neighbors = allRCC);
                allRCC.ForEach(n => n.UpdatePossibleSizes(true));
                return allRCC;
            }
        }
        /// <summary>
        /// Tuple with the used rod size from, to.
        /// </summary>
        public List<Tuple<Length, Length>> UsedSizeRanges { get; }

        /// <summary>
        /// Sizes that will be avaliable for the sizes limitations.
        /// </summary>
        public List<Length> PossibleRodSizes { get; }

        public RodCouplerControlsViewModel(RodCouplerSettings settings, List<Length> possibleRodSizes)
        {
            this.Settings = settings;
            UsedSizeRanges = new List<Tuple<Length, Length>>();
            PossibleRodSizes = possibleRodSizes;
            AddConditionCommand = new Command(_ => { AddCondition(); });
            RemoveConditionCommand = new Command(RemoveCondition);
        }

        public void UpdateUsedSizeRanges(Tuple<Length, Length> oldRange, Tuple<Length, Length> newRange)
        {
            // Removes at most one pair that is equal on both ends, so identical ranges from two
            // rules stay as separate entries.
            Tuple<Length, Length> oldRangeToRemove = UsedSizeRanges.FirstOrDefault(r => r.Item1.Equals(oldRange.Item1) && r.Item2.Equals(oldRange.Item2));
            if (oldRangeToRemove != null)
            {
                UsedSizeRanges.Remove(oldRangeToRemove);
            }
            // A null start means both start and end are unset, so the call only removes.
            if (newRange.Item1 != null)
            {
                UsedSizeRanges.Add(newRange);
            }
        }

        private void AddCondition()
        {
            // The notice makes the view reread RodCouplerConditions, which rebuilds every rule
            // view model, including one for the new rule.
            Model.RodCouplerConditions.Add(new Model.RodCouplerCondition());
            NotifyPropertyChanged(nameof(RodCouplerConditions));
        }

        private void RemoveCondition(object sender)
        {
            // The command parameter must be a rule view model; anything else is ignored.
            if (sender is RodCouplerConditionViewModel rccVM)
            {
                Model.RodCouplerCondition rcc = rccVM.Model;
                // The range is rebuilt with the same fallbacks the rule's constructor used, so it
                // matches the registered pair and frees those sizes for the remaining rules.
                Length defOrConSize = rcc.Size ?? rcc.Condition.Size;
                Length conOrDefSize = rcc.Condition.Size ?? rcc.Size;

                if (defOrConSize != null)
                {
                    DeleteFromUsedSizeRanges(new Tuple<Length, Length>(defOrConSize, conOrDefSize));
                }
                Model.RodCouplerConditions.Remove(rcc);
                NotifyPropertyChanged(nameof(RodCouplerConditions));
            }
        }

        private void DeleteFromUsedSizeRanges(Tuple<Length, Length> oldRange)
        {
            Tuple<Length, Length> oldRangeToRemove = UsedSizeRanges.FirstOrDefault(r => r.Item1.Equals(oldRange.Item1) && r.Item2.Equals(oldRange.Item2));
            if (oldRangeToRemove != null)
            {
                UsedSizeRanges.Remove(oldRangeToRemove);
            }
        }
    }
}
