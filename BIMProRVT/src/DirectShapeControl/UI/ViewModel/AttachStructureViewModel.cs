/*
 * Wraps one RodViewModel as a checkbox row that attaches the rod to structure or detaches it.
 * Toggling the check lengthens or shortens the rod by its attachment offset, writes the flag to
 * the rod, and then raises FlagChanged and a property change. The column is copied from the rod at
 * construction and is not refreshed afterwards.
 */
using BradeLia.Maths.Units;
using System;
using BradeLia.ViewModels;

namespace DirectShapeControl.UI.ViewModel
{
    public class AttachStructureViewModel : ViewModelBase
    {
        /// <summary>
        /// A public delegate field rather than an event, so any holder can replace the handler as
        /// well as add to it.
        /// </summary>
        public EventHandler<bool> FlagChanged;

        private RodViewModel _rodViewModel;
        private int _col;
        public RodViewModel RodViewModel
        {
            get
            {
                return _rodViewModel;
            }
            private set
            {
                _rodViewModel = value;
                OnPropertyChanged("RodViewModel");
            }
        }

        public int Col
        {
            get
            {
                return _col;
            }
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
                // A null IsAttached on the rod reads as unchecked.
                if (!_rodViewModel.IsAttached.HasValue) return false;
                return _rodViewModel.IsAttached.Value;
            }
            set
            {
                // Length changes only when the state really flips, so setting the same value again
                // leaves it alone. For example, a length of 10 with an offset of 2 becomes 12 on
                // checking and returns to 10 on unchecking.
                if (!IsChecked && value)
                {
                    _rodViewModel.Length += _rodViewModel.AttachmentOffset;
                }
                else if (IsChecked && !value)
                {
                    _rodViewModel.Length -= _rodViewModel.AttachmentOffset;
                }
                // Written after the length change because IsChecked is read back from the rod, and
                // the checks above need the old state.
                _rodViewModel.IsAttached = value;
                // IsChecked is read again here, so handlers receive the new state.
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
