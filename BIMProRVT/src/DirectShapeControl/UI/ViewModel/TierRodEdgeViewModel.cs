/*
 * Links one tier (a row) with one rod (a column) and holds the checked state of their crossing.
 * Row and Col are copied from the pair when the object is built. Setting IsTierRodCrossChecked
 * raises FlagChanged and then PropertyChanged. SetFlag changes the state and notifies bindings
 * without raising FlagChanged.
 */
using DirectShapeModel.PrimaryAnchors;
using BradeLia.Maths.Units;
using System;

namespace DirectShapeControl.UI.ViewModel
{
    public class TierRodEdgeViewModel : DirectShapeControl.UI.ViewModelBase
    {
        private bool _isTierRodCrossChecked;
        private int _col;
        private int _row;
        private TierViewModel _tierViewModel;
        private RodViewModel _rodViewModel;

        public TierViewModel TierViewModel
        {
            get => _tierViewModel;
            private set
            {
                _tierViewModel = value;
                OnPropertyChanged(nameof(TierViewModel));
            }
        }
        public RodViewModel RodViewModel
        {
            get => _rodViewModel;
            private set
            {
                _rodViewModel = value;
                OnPropertyChanged(nameof(RodViewModel));
            }
        }

        public int Col
        {
            get => _col;
            private set
            {
                _col = value;
                OnPropertyChanged(nameof(Col));
            }
        }

        public int Row
        {
            get => _row;
            private set
            {
                _row = value;
                OnPropertyChanged(nameof(Row));
            }
        }

        public bool IsTierRodCrossChecked
        {
            get => _isTierRodCrossChecked;
            set
            {
                _isTierRodCrossChecked = value;
                FlagChanged?.Invoke(this, _isTierRodCrossChecked);
                OnPropertyChanged(nameof(IsTierRodCrossChecked));
            }
        }
        /// <summary>
        /// Row and Col are read once here and do not follow later changes to the tier or rod. The
        /// flag assignment invokes FlagChanged, but no handler can be attached before the
        /// constructor returns.
        /// </summary>
        public TierRodEdgeViewModel(TierViewModel tierViewModel, RodViewModel rodViewModel, bool isTierRodCrossChecked)
        {
            TierViewModel = tierViewModel;
            RodViewModel = rodViewModel;
            Row = tierViewModel.Row;
            Col = rodViewModel.Column;
            IsTierRodCrossChecked = isTierRodCrossChecked;
        }

        /// <summary>
        /// A public delegate field rather than an event; handlers receive the sender and the new
        /// flag value.
        /// </summary>
        public EventHandler<bool> FlagChanged;

        /// <summary>
        /// Updates the flag and the binding without invoking FlagChanged, so existing handlers are
        /// not triggered.
        /// </summary>
        public void SetFlag(bool on)
        {
            _isTierRodCrossChecked = on;
            OnPropertyChanged(nameof(IsTierRodCrossChecked));
        }
    }
}
