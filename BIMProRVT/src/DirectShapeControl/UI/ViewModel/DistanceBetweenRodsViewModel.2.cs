/*
 * Represents the gap between two neighbouring rods in one column. The gap is computed from each
 * rod's shift and diameter. Editing it through DistanceLength moves one rod by the change, and
 * DistanceChanged is raised with the previous distance so listeners can work out the change.
 */
using DirectShapeControl.Static;
using BradeLia.Maths.Units;
using System;
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace DirectShapeControl.UI.ViewModel
{
    public class DistanceBetweenRodsViewModel : ViewModelBase
    {
        public EventHandler<double> DistanceChanged;
        private int col;
        private double distance;
        private RodViewModel _rod1;
        private RodViewModel _rod2;

        public bool IsFirst { get; private set; }

        public bool IsLast { get; private set; }

        public int Column
        {
            get => col;
            private set
            {
                col = value;
                OnPropertyChanged("Column");
            }
        }
        public RodViewModel Rod1
        {
            get => _rod1;
            private set
            {
                _rod1 = value;
                OnPropertyChanged("Rod1");
            }
        }
        public RodViewModel Rod2
        {
            get => _rod2;
            private set
            {
                _rod2 = value;
                OnPropertyChanged("Rod2");
            }
        }
        public double Distance
        {
            get => distance;
            set
            {
                // Stores the value only and never moves a rod, which is what RefreshDistance
                // relies on.
                distance = value;
                OnPropertyChanged("IsDistanceVaries");
                OnPropertyChanged("DistanceLength");
                OnPropertyChanged("Distance");
            }
        }

        public Length DistanceLength
        {
            get => new Length(distance, LengthUnits.FractionalFootInches);
            set
            {
                double previousDistance = distance;
                // NaN input is treated as zero.
                distance = double.IsNaN(value.Value) ? 0.0 : value.Value;
                // Rods move only when neither the old gap nor the new gap is the varies marker.
                // For the last gap of a row with several gaps, Rod1 moves back, and otherwise Rod2
                // moves forward. For example, going from 6 to 8 shifts Rod2 by +2, or shifts Rod1
                // by −2 in the last gap, and either way the gap widens by 2.
                if (!IsDistanceVaries && previousDistance != Constants.VARIES_VALUE)
                {
                    if (IsLast && !IsFirst)
                    {
                        Rod1.Shift -= distance - previousDistance;
                    }
                    else
                    {
                        Rod2.Shift += distance - previousDistance;
                    }
                }
                OnPropertyChanged("IsDistanceVaries");
                OnPropertyChanged("Distance");
                OnPropertyChanged("DistanceLength");
                DistanceChanged?.Invoke(this, previousDistance);
            }
        }

        public bool IsDistanceVaries => Distance == Constants.VARIES_VALUE;

        public DistanceBetweenRodsViewModel(RodViewModel rod1, RodViewModel rod2, int col, bool isFirst, bool isLast)
        {
            Rod1 = rod1;
            Rod2 = rod2;
            Column = col;
            // RefreshDistance does not read IsFirst or IsLast, so it can run before they are
            // assigned.
            RefreshDistance();
            IsFirst = isFirst;
            IsLast = isLast;
        }

        public void RefreshDistance()
        {
            // The gap equals (shift2 − shift1) + (diameter2 − diameter1)/2. For example, shifts of
            // 0 and 1 with diameters of 0.5 each give 1.25 − 0.25 = 1.0. If any input is the
            // varies marker, the result is the varies marker.
            double r1Start = Rod1.Shift + Rod1.Diameter / 2;
            double r2Start = Rod2.Shift + Rod2.Diameter / 2;
            Distance = Rod1.Shift != Constants.VARIES_VALUE && Rod2.Shift != Constants.VARIES_VALUE
                && Rod1.Diameter != Constants.VARIES_VALUE && Rod2.Diameter != Constants.VARIES_VALUE
                ? r2Start - r1Start
                : Constants.VARIES_VALUE;
        }
    }
}
