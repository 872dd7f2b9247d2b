/*
 * Shows the attach-to-structure check box for one rod column and wraps a RodViewModel. Checking or
 * unchecking it lengthens or shortens the rod by its attachment offset, stores the new state on
 * the rod, and raises FlagChanged.
 */
using System;

namespace DirectShapeControl.UI.ViewModel
{
    public class AttachStructureViewModel : ViewModelBase
    {
        public EventHandler<bool> FlagChanged;
        private RodViewModel _rodViewModel;
        /// <summary>
        /// This is copied once from the rod's Column in the constructor and is not updated
        /// afterwards.
        /// </summary>
        private int _col;

        public RodViewModel RodViewModel
        {
            get => _rodViewModel;
            private set
            {
                _rodViewModel = value;
                OnPropertyChanged("RodViewModel");
            }
        }

        public int Col
        {
            get => _col;
            private set
            {
                _col = value;
                OnPropertyChanged("Col");
            }
        }

        public bool IsChecked
        {
            get
            {
                // When the rod's attachment state is null, the box shows as unchecked.
                if (!_rodViewModel.IsAttached.HasValue)
                {
                    return false;
                }

                return _rodViewModel.IsAttached.Value;
            }
            set
            {
                // The length changes only on a real transition, and it must be done before
                // IsAttached is assigned, because IsChecked reads the old state. For example, a
                // length of 10 with an offset of 2 becomes 12 when checked and goes back to 10
                // when unchecked, while setting the same state again leaves it alone.
                if (!IsChecked && value)
                {
                    _rodViewModel.Length += _rodViewModel.AttachmentOffset;
                }
                else if (IsChecked && !value)
                {
                    _rodViewModel.Length -= _rodViewModel.AttachmentOffset;
                }

                _rodViewModel.IsAttached = value;
                // IsChecked is read after the assignment, so listeners receive the new state.
                FlagChanged?.Invoke(this, IsChecked);
                OnPropertyChanged("IsChecked");
            }
        }

        public AttachStructureViewModel(RodViewModel rodViewModel)
        {
            RodViewModel = rodViewModel;
            Col = rodViewModel.Column;
        }
    }
}
