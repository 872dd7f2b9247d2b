/*
 * Represents the gap between two neighbouring rods in one column of the rod editor. The distance
 * is computed from the rods' shifts and diameters. Editing it through DistanceLength moves one of
 * the two rods by the change and raises DistanceChanged with the old distance. The plain Distance
 * setter only stores the value and notifies.
 */
using BradeLia.Maths.Units;
using BradeLia.ViewModels;
using System;
using DirectShapeControl.Static;

namespace DirectShapeControl.UI.ViewModel
{
    public class DistanceBetweenRodsViewModel : ViewModelBase
    {
        /// <summary>
        /// A public delegate field; its argument is the distance before the edit.
        /// </summary>
        public EventHandler<double> DistanceChanged;
        /// <summary>
        /// Chosen at construction. Together with IsLast, it decides which rod an edit moves.
        /// </summary>
        public bool IsFirst { get; private set; }
        public bool IsLast { get; private set; }
        int col;
        public int Column
        {
            get
            {
                return col;
            }
            private set
            {
                col = value;
                OnPropertyChanged("Column");
            }
        }
        double distance;
        private RodViewModel _rod1;
        private RodViewModel _rod2;

        public RodViewModel Rod1
        {
            get
            {
                return _rod1;
            }
            private set
            {
                _rod1 = value;
                OnPropertyChanged("Rod1");
            }
        }
        public RodViewModel Rod2
        {
            get
            {
                return _rod2;
            }
            private set
            {
                _rod2 = value;
                OnPropertyChanged("Rod2");
            }
        }
        public double Distance
        {
            get
            {
                return distance;
            }
            set
            {
                distance = value;
                OnPropertyChanged("IsDistanceVaries");
                OnPropertyChanged("DistanceLength");
                OnPropertyChanged("Distance");
            }
        }
        public Length DistanceLength
        {
            get
            {
                return new Length(distance, LengthUnits.FractionalFootInches);
            }
            set
            {
                var oldValue = distance;
                // A NaN input is stored as 0.
                distance = double.IsNaN(value.Value) ? 0 : value.Value;
                // When the new or the old distance is VARIES_VALUE, no rod is moved.
                if (!IsDistanceVaries && oldValue != Constants.VARIES_VALUE)
                {
                    // Only a gap that is last and not first moves its left rod; every other gap
                    // moves its right rod. For example, going from 4 to 6 adds 2 to Rod2.Shift,
                    // or, for the last gap, takes 2 from Rod1.Shift.
                    if (IsLast && !IsFirst)
                    {

                        Rod1.Shift -= (distance - oldValue);
                    }
                    else
                    {
                        Rod2.Shift += (distance - oldValue);
                    }
                }
                OnPropertyChanged("IsDistanceVaries");
                OnPropertyChanged("Distance");
                OnPropertyChanged("DistanceLength");
                // Raised even when no rod moved; the new distance is on the sender.
                DistanceChanged?.Invoke(this, oldValue);
            }
        }
        public bool IsDistanceVaries
        {
            get
            {
                return Distance == Constants.VARIES_VALUE;
            }
        }

        public DistanceBetweenRodsViewModel(RodViewModel rod1, RodViewModel rod2, int col, bool isFirst, bool isLast)
        {
            Rod1 = rod1;
            Rod2 = rod2;
            Column = col;
            // RefreshDistance reads only the rods, so it may run before IsFirst and IsLast are
            // set.
            RefreshDistance();
            IsFirst = isFirst;
            IsLast = isLast;
        }

        public void RefreshDistance()
        {
                // Distance is measured between rod centres, each found as shift plus half the
                // diameter. Rod1 with shift 0 and diameter 0.5 is centred at 0.25, and rod2 with
                // shift 2 and diameter 0.5 at 2.25, which gives 2.
                var rod1CenterOffset = Rod1.Shift + Rod1.Diameter / 2;
                var rod2CenterOffset = Rod2.Shift + Rod2.Diameter / 2;
                // If any shift or diameter is the varies marker, the distance becomes the marker
                // too. Assigning through Distance moves no rods.
                Distance = (Rod1.Shift != Constants.VARIES_VALUE && Rod2.Shift != Constants.VARIES_VALUE
                    && Rod1.Diameter != Constants.VARIES_VALUE && Rod2.Diameter != Constants.VARIES_VALUE) ? (rod2CenterOffset - rod1CenterOffset) : Constants.VARIES_VALUE;
        }
    }
}
