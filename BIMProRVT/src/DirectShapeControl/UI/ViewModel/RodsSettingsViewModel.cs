/*
 * Keeps the ordered rod view models of a trapeze hanger together with one distance view model per
 * adjacent pair, and rebuilds both when the rods change. Diameter, strut and distance events share
 * one path: the last rod may be moved, interior rod shifts are clamped against their neighbours,
 * every distance is refreshed and DistanceChanged is forwarded. Toggling HasCenterRod inserts or
 * removes the rod at index 1 and rebuilds everything through processRods and RefreshDistances.
 * Stars and DistancesStars are comma-separated index strings regenerated from the column and
 * distance counts.
 */
using System;
using System.Collections.Generic;
using DirectShapeControl.Static;
using System.Linq;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Anchors;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.UI.ViewModel.SelectLists;
using DirectShapeControl.UI.ViewModel.Utils;
using BradeLia.Net.Extensions.Primitives;

namespace DirectShapeControl.UI.ViewModel
{
    public class RodsSettingsViewModel : ViewModelBase
    {
        /// <summary>
        /// Raised after HasCenterRod changes, with the previous value.
        /// </summary>
        public EventHandler<bool> CenterRodChanged;
        /// <summary>
        /// Forwarded from distance edits with the old distance, or with VARIES_VALUE when a
        /// diameter or strut change moved rods.
        /// </summary>
        public EventHandler<double> DistanceChanged;
        public EventHandler DiameterChanged;
        private bool hasCenterRod;
        private List<RodViewModel> rods;
        private List<DistanceBetweenRodsViewModel> distances;
        private int colCount;
        private string stars;
        private string distancesStars;
        private IEnumerable<TrapezeHangerTierTypes> tierTypes;

        public List<RodViewModel> Rods
        {
            get => rods;
            private set
            {
                rods = value;
                // ColCount is one more than the rod count.
                ColCount = rods.Count + 1;
                OnPropertyChanged(nameof(Rods));
            }
        }
        public bool HasCenterRod
        {
            get => hasCenterRod;
            set
            {
                // An unchanged value returns early so the rods are not rebuilt.
                if (hasCenterRod == value)
                {
                    return;
                }
                var oldValue = hasCenterRod;
                hasCenterRod = value;
                // The field is set before processCenterRod runs, because that method reads it to
                // decide whether to add or remove the center rod.
                processCenterRod();
                OnPropertyChanged(nameof(HasCenterRod));
                CenterRodChanged.Invoke(this, oldValue);
            }
        }
        public int ColCount
        {
            get => colCount;
            private set
            {
                colCount = value;
                // Lists the numbers 1 to colCount - 2; for three rods colCount is 4 and the string
                // is "1,2".
                Stars = Enumerable.Repeat(1, colCount - 2).Select((number, index) => (number * (index + 1)).ToString())
                                  .Aggregate((a, b) => $"{a},{b}");
                OnPropertyChanged(nameof(ColCount));
            }
        }
        public string Stars
        {
            get => stars;
            private set
            {
                stars = value;
                OnPropertyChanged(nameof(Stars));
            }
        }
        public List<DistanceBetweenRodsViewModel> Distances
        {
            get => distances;
            private set
            {
                distances = value.ToList();
                // Lists 0 to Count - 1; two distances give "0,1".
                DistancesStars = Enumerable.Repeat(0, distances.Count).Select((number, index) => (number + index).ToString())
                                           .Aggregate((a, b) => $"{a},{b}");
                OnPropertyChanged(nameof(Distances));
            }
        }
        public string DistancesStars
        {
            get => distancesStars;
            private set
            {
                distancesStars = value;
                OnPropertyChanged(nameof(DistancesStars));
            }
        }
        public IEnumerable<TrapezeHangerTierTypes> TierTypes
        {
            get => tierTypes;
            set
            {
                tierTypes = value;
                // Each rod rebuilds its diameter choices from the new tier types and keeps its
                // diameter only if it is still offered.
                Rods.ForEach(r => r.UpdateRodDiameters(HangerViewModelUtils.GetDiametersList(tierTypes)));
            }
        }

        /// <summary>
        /// Sum of the first and last rod diameters, each counting 0 when there are no rods.
        /// </summary>
        public double EdgesDiametersSum =>
            (Rods.FirstOrDefault()?.Diameter ?? 0) + (Rods.LastOrDefault()?.Diameter ?? 0);
        
        public RodsSettingsViewModel(List<TrapezeRodModel> rods, bool isAutoFloorModeOff, IEnumerable<TrapezeHangerTierTypes> tierTypes)
        {
            // Materialised before processRods, because every new RodViewModel reads this field.
            this.tierTypes = tierTypes.ToList();
            processRods(rods, isAutoFloorModeOff);
            // Set on the field, not the property, so construction neither rebuilds rods nor raises
            // CenterRodChanged; more than two rods means a center rod exists.
            hasCenterRod = Rods.Count > 2;
            RefreshDistances();
        }

        /// <summary>
        /// Creates one distance per adjacent pair, numbered from 0, with flags for the first and
        /// last pair, and subscribes to each so edits reach OnDistanceChanged. Example: three rods
        /// give two distances, the first flagged first and the second flagged last.
        /// </summary>
        public void RefreshDistances()
        {
            var distances = new List<DistanceBetweenRodsViewModel>();
            for (var i = 1; i < Rods.Count; i++)
            {
                var distance = new DistanceBetweenRodsViewModel(rods[i - 1], rods[i], i - 1, i == 1, i == Rods.Count - 1);
                distances.Add(distance);
                distance.DistanceChanged += OnDistanceChanged;
            }

            Distances = distances;
        }

        public void UpdateAttachmentOffset(IEnumerable<TierViewModel> tiers)
        {
            var tiersList = tiers.ToList();
            Rods.ForEach(r => r.UpdateAttachmentOffset(tiersList));
            // Every rod ends with the largest offset any rod computed; offsets 5.5 and 6 leave
            // both at 6.
            double attachmentOffset = Rods.Select(r => r.AttachmentOffset).Max();
            Rods.ForEach(r => r.AttachmentOffset = attachmentOffset);
        }
        
        private void OnDistanceChanged(object sender, double oldDistance)
        {
            if(!(sender is DistanceBetweenRodsViewModel dis))
            {
                return;
            }
            // Shifts are clamped before the distances refresh, so the distances reflect the
            // corrected positions.
            RefreshRodShifts();
            distances.ForEach(d => d.RefreshDistance());
            DistanceChanged?.Invoke(sender, oldDistance);
        }

        /// <summary>
        /// Only interior rods move, so with two rods nothing happens. A rod past the next rod's
        /// shift minus its own diameter is pulled back to that limit; otherwise a rod closer than
        /// the previous rod's shift plus that rod's diameter is pushed out to it. Example: shifts
        /// 0, 5 and 4 with a middle diameter of 0.5 put the middle rod at 3.5.
        /// </summary>
        private void RefreshRodShifts()
        {
            for (var i = 1; i < Rods.Count - 1; i++)
            {
                var rightRod = Rods[i - 1];
                var rod = Rods[i];
                var leftRod = Rods[i + 1];
                if(rod.Shift > leftRod.Shift - rod.Diameter)
                {
                    rod.Shift = leftRod.Shift - rod.Diameter;
                }
                else if (rightRod.Shift > rod.Shift - rightRod.Diameter)
                {
                    rod.Shift = rightRod.Shift + rightRod.Diameter;
                }
            }
        }

        private void OnStrutChanged(object sender, double oldStrut)
        {
            // A change from VARIES_VALUE is ignored, since no difference can be taken from the
            // sentinel. Otherwise the rod flagged last moves by the strut difference; a strut
            // going from 2 to 2.5 moves it by 0.5.
            if (!(sender is RodViewModel rod) || (oldStrut == Static.Constants.VARIES_VALUE))
            {
                return;
            }
            Rods.FirstOrDefault(d => d.IsLast).Shift += rod.Strut - oldStrut;
            RefreshRodShifts();
            distances.ForEach(d => d.RefreshDistance());
            DistanceChanged?.Invoke(sender, Static.Constants.VARIES_VALUE);
        }

        private void OnDiameterChanged(object sender, double oldDiameter)
        {
            // A change from VARIES_VALUE is ignored. Only a change of the first rod's diameter
            // moves the last rod, by the diameter difference: 0.5 to 0.75 adds 0.25 to its shift.
            if (sender is RodViewModel rod && !(oldDiameter == Static.Constants.VARIES_VALUE))
            {
                if (rod.IsFirst)
                {
                    Rods.FirstOrDefault(d => d.IsLast).Shift += rod.Diameter - oldDiameter;
                }
                RefreshRodShifts();
                distances.ForEach(d => d.RefreshDistance());
                DistanceChanged?.Invoke(sender, Static.Constants.VARIES_VALUE);
                DiameterChanged?.Invoke(sender, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Each rod except the last gets its list position as its column, and the last gets one
        /// more, so three rods land in columns 0, 1 and 3. Only index 0 is first and only the last
        /// rod is last. Each new rod is wired to the diameter and strut handlers.
        /// </summary>
        private void processRods(List<TrapezeRodModel> rods, bool isAutoFloorModeOff)
        {
            var tempRods = new List<RodViewModel>();
            for (var i = 0; i < rods.Count; i++)
            {
                var index = i == rods.Count - 1 ? i + 1 : i;
                tempRods.Add(new RodViewModel(index, index == 0, index == rods.Count, isAutoFloorModeOff, rods[i], tierTypes));
                tempRods.Last().DiameterChanged += OnDiameterChanged;
                tempRods.Last().StrutChanged += OnStrutChanged;
            }

            Rods = tempRods;
        }

        private void processCenterRod()
        {
            // Starts from the current rods, held as base models.
            var tempRods = new List<TrapezeRodModel>();
            tempRods.AddRange(Rods);
            RodViewModel rod1 = Rods.First(),
                rod2 = Rods.Last();
            if (hasCenterRod)
            {
                // The end rod with the larger TierCover is the template for the new center rod; on
                // a tie the first rod is used.
                int maxTierCover = Math.Max(rod1.TierCover, rod2.TierCover);
                RodViewModel biggerRod = Rods.First(r => r.TierCover == maxTierCover);
                double shift = Static.Constants.VARIES_VALUE;
                if (rod2.Shift != Static.Constants.VARIES_VALUE
                    && rod1.Shift != Static.Constants.VARIES_VALUE
                    && rod2.Diameter != Static.Constants.VARIES_VALUE
                    && rod1.Diameter != Static.Constants.VARIES_VALUE)
                {
                    // Example: last rod shift 20 and diameter 0.5, with first and template
                    // diameters 0.5, give 20.5 / 2 + 0 - 0.25 = 10. Any VARIES_VALUE input leaves
                    // the shift as VARIES_VALUE.
                    shift = (rod2.Shift + rod2.Diameter) / 2 + rod1.Diameter - rod2.Diameter - biggerRod.Diameter / 2;
                }

                var newRod1 = new TrapezeRodModel(string.Format(Static.Constants.Rods.NAME_PATTERN, 2), false,
                                                  biggerRod.Length, biggerRod.IsDiameterOverridden,
                                                  biggerRod.Diameter, biggerRod.Anchor, biggerRod.OffsetBot, shift,
                                                  biggerRod.Strut, biggerRod.TierStart, biggerRod.TierCover, true,
                                                  biggerRod.WeldedBeamAttachment,
                                                  biggerRod.CouplingRodToRodAttachment, biggerRod.ClampZOffset,
                                                  biggerRod.ClampTopOfBeam, biggerRod.CloseClampAttachment,
                                                  biggerRod.BeamType, biggerRod.BeamProfileLength, biggerRod.UpperAttachmentWidth);
                // The new rod takes name number 2 and the last rod is renamed to 3; the new rod
                // goes in at index 1, between the ends.
                rod2.Name = string.Format(Static.Constants.Rods.NAME_PATTERN, 3);
                tempRods.Insert(1, newRod1);
            }
            else
            {
                // Removing the center rod marks both end rods attached, renames the last rod to
                // number 2 and drops the rod at index 1.
                rod1.IsAttached = true;
                rod2.IsAttached = true;
                rod2.Name = string.Format(Static.Constants.Rods.NAME_PATTERN, 2);
                tempRods.RemoveAt(1);
            }

            // Rebuilding replaces every RodViewModel and every distance, and carries over the
            // auto-floor setting from the first rod.
            processRods(tempRods, rod1.IsAutoFloorModeOff);
            RefreshDistances();
        }
    }
}
