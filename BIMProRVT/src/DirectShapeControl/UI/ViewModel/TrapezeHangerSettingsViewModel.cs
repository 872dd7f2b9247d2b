/*
 * Coordinates a trapeze hanger settings editor: UpdateData builds a rods view model and a tiers
 * view model, subscribes to their events, then calls ProcessEdges to rebuild the grid of tier-rod
 * edge cells and per-rod attachment cells. UpdateData must run before anything else, because every
 * handler and derived property reads RodsViewModel and TiersViewModel. Split and combine handlers
 * insert or remove tiers, shift elevations and offsets of neighbouring tiers, recount split groups
 * and recompute covering, then rebuild the grid. Checkbox changes in the grid go to OnFlagChanged,
 * which rejects invalid states with a message box and otherwise recomputes which tiers a rod
 * covers and which rods a tier covers. Derived width and "varies" flags are re-announced through
 * property change notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Static;
using DirectShapeControl.Model;
using Constants = DirectShapeControl.Static.Constants;
using BradeLia.Maths;
using DirectShapeControl.Model.Utils;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.System_Classes;

namespace DirectShapeControl.UI.ViewModel
{
    public class TrapezeHangerSettingsViewModel : ViewModelBase
    {
        private bool isEnabled;
        private List<TierRodEdgeViewModel> tierRodEdgeViewModels;
        private List<AttachStructureViewModel> attachStructureViewModels;
        private RodsSettingsViewModel rodsViewModel;
        private TiersSettingsViewModel tiersViewModel;
        /// <summary>
        /// Backing field for MaxVerticalOffset; OnTierSplit also reads it, in decimal feet, as the
        /// lowest offset a newly split tier may take.
        /// </summary>
        private Length verticalOffset;

        private bool isDialog = false;
        public bool IsDialog
        {
            get => isDialog;
            set
            {
                isDialog = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The three commands have public setters and are assigned from outside; nothing in this
        /// class sets or executes them.
        /// </summary>
        public ICommand SaveCommand { get; set; }

        public ICommand ApplyCommand { get; set; }

        public ICommand CloseCommand { get; set; }

        public bool IsEnabled
        {
            get => isEnabled;
            set { isEnabled = value; OnPropertyChanged(); }
        }

        public List<TierRodEdgeViewModel> TierRodEdgeViewModels
        {
            get => tierRodEdgeViewModels;
            private set { tierRodEdgeViewModels = value; OnPropertyChanged(); }
        }

        public List<AttachStructureViewModel> AttachStructureViewModels
        {
            get => attachStructureViewModels;
            private set { attachStructureViewModels = value; OnPropertyChanged(); }
        }

        public RodsSettingsViewModel RodsViewModel
        {
            get => rodsViewModel;
            private set { rodsViewModel = value; OnPropertyChanged(); }
        }

        public TiersSettingsViewModel TiersViewModel
        {
            get => tiersViewModel;
            private set { tiersViewModel = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Measures from the first rod's shift to the last rod's far edge, adds the largest left
        /// offset among tiers starting at rod 0 and the largest right offset among tiers ending at
        /// the last rod, then removes half of each end rod's diameter. Example: shifts 0 and 2,
        /// diameters 0.05, offsets 0.25 each: 2.05 + 0.5 - 0.025 - 0.025 = 2.5. With no rods the
        /// rod terms are 0; with no tiers the offsets are 0.
        /// </summary>
        public Length HangerWidthLength
        {
            get
            {
                RodViewModel firstRod = RodsViewModel.Rods.FirstOrDefault();
                RodViewModel lastRod = RodsViewModel.Rods.LastOrDefault();
                double firstRodShift = firstRod?.Shift ?? 0;
                double lastRodShift = lastRod?.Shift ?? 0;
                double firstRodDiameter = firstRod?.Diameter ?? 0;
                double lastRodDiameter = lastRod?.Diameter ?? 0;
                double hangerWidth = (lastRodShift + lastRodDiameter - firstRodShift);

                double leftTierOffset = TiersViewModel.Tiers.Any()
                    ? TiersViewModel.Tiers.Where(t => t.RodStart == 0)
                        .Select(t => t.LeftOffset).Max()
                    : 0;

                double rightTierOffset = TiersViewModel.Tiers.Any()
                    ? TiersViewModel.Tiers.Where(t => t.RodStart + t.RodCover == RodsViewModel.Rods.Count)
                        .Select(t => t.RightOffset).Max()
                    : 0;

                return new Length(hangerWidth + leftTierOffset + rightTierOffset - firstRodDiameter / 2 -
                                  lastRodDiameter / 2, LengthUnits.FractionalFootInches);
            }
        }

        /// <summary>
        /// True when any tier's width, left offset or right offset equals the
        /// Constants.VARIES_VALUE sentinel.
        /// </summary>
        public bool IsHangerWidthVaries =>
            TiersViewModel.Tiers.Select(t => t.TrapezeWidth).Contains(Constants.VARIES_VALUE) ||
            TiersViewModel.Tiers.Select(t => t.LeftOffset).Contains(Constants.VARIES_VALUE) ||
            TiersViewModel.Tiers.Select(t => t.RightOffset).Contains(Constants.VARIES_VALUE);

        public Length MaxVerticalOffset
        {
            get => verticalOffset;
            // IsMaxVerticalOffsetVaries is derived from this field, so it is announced here as
            // well.
            set { verticalOffset = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsMaxVerticalOffsetVaries)); }
        }

        /// <summary>
        /// Compares the decimal-feet reading of the stored length against the sentinel.
        /// </summary>
        public bool IsMaxVerticalOffsetVaries =>
            verticalOffset[LengthUnits.DecimalFeet] == Constants.VARIES_VALUE;

        /// <summary>
        /// Replaces both child view models, so it must run before any handler. Tiers are built
        /// before UpdateAttachmentOffset is called with them, and CenterRodChanged is hooked before
        /// the first ProcessEdges so the grid can be rebuilt later on that event.
        /// </summary>
        public void UpdateData(List<TrapezeRodModel> rods, List<TrapezeModel> tiers, bool isAutoFloorModeOff, double verticalOffset)
        {
            MaxVerticalOffset = new Length(verticalOffset, LengthUnits.FractionalFootInches);
            RodsViewModel = new RodsSettingsViewModel(rods, isAutoFloorModeOff, tiers.Select(t => t.Type));
            TiersViewModel = new TiersSettingsViewModel(tiers);
            RodsViewModel.UpdateAttachmentOffset(TiersViewModel.Tiers);
            RodsViewModel.CenterRodChanged += OnCenterRodChanged;

            ProcessEdges();
            RodsViewModel.DistanceChanged += OnDistanceBetweenRodsChanged;
            RodsViewModel.DiameterChanged += OnDiameterChanged;
            // Called directly with RodsViewModel as sender so the type check passes and each tier
            // receives the initial EdgesDiametersSum.
            OnDiameterChanged(RodsViewModel, EventArgs.Empty);
            foreach (TierViewModel tier in TiersViewModel.Tiers)
            {
                SetupTierEvents(tier);
                tier.SetupDefaultCombineInfo();
                tier.SetupDefaultSplitInfo();
            }

            OnPropertyChanged();
        }

        /// <summary>
        /// Rebuilds the whole type list from the tiers instead of patching the changed entry, so
        /// order matches TiersViewModel.Tiers.
        /// </summary>
        private void OnTierTypeChanged(object sender, TrapezeHangerTierTypes e)
        {
            RodsViewModel.TierTypes = TiersViewModel.Tiers.Select(t => t.Type).ToList();
        }

        /// <summary>
        /// Used for the initial tiers and for each tier created by a split; a combine keeps an
        /// existing tier, so it adds no subscription.
        /// </summary>
        private void SetupTierEvents(TierViewModel tier)
        {
            tier.OffsetChanged += OnOffsetChanged;
            tier.HangerWidthChanged += OnHangerWidthChanged;
            tier.ChannelDepthChanged += OnChannelDepthChanged;
            tier.Combined += OnTiersCombined;
            tier.Split += OnTierSplit;

            tier.TierTypeChanged += OnTierTypeChanged;
        }

        /// <summary>
        /// Either undoes one level of a combine, restoring both tiers from CombineHistory, or makes
        /// a fresh split by cloning the tier. In both cases the new tier is inserted through
        /// AddTier at the current index, hooked up, and covering and edges are recomputed.
        /// </summary>
        private void OnTierSplit(object sender, EventArgs e)
        {
            if (!(sender is TierViewModel currentTier))
                return;

            if (!currentTier.CanBeSplit)
                return;

            int currTierIndex = TiersViewModel.Tiers.IndexOf(currentTier);
            currentTier.SelectedType = TrapezeHangerTierTypes.Strut;

            // A combined tier is not marked as split here; only a plain tier becomes split on its
            // first split.
            if (!currentTier.IsSplit && !currentTier.IsCombined)
                currentTier.IsSplit = true;

            TierViewModel newTier = new TierViewModel(currentTier.Row, currentTier.IsFirst, false, currentTier.Clone());

            TiersViewModel.AddTier(newTier, currTierIndex);

            if (currentTier.IsCombined)
            {
                newTier.SelectedType = currentTier.CombineHistory.UpperTierType;
                newTier.TierCombineInfo.CombinedTiers = currentTier.CombineHistory.UpperTierCombinedTiers;
                newTier.IsCombined = newTier.TierCombineInfo.CombinedTiers.Count > 1;

                currentTier.SelectedType = currentTier.CombineHistory.LowerTierType;
                currentTier.TierCombineInfo.CombinedTiers = currentTier.CombineHistory.LowerTierCombinedTiers;
                currentTier.IsCombined = currentTier.TierCombineInfo.CombinedTiers.Count > 1;

                // The top elevation before any shift, used later to adjust the tier at the
                // preceding index.
                double currentOffset = currentTier.TopElevation;
                // Restores the lower tier's saved offset and moves both elevations by the same
                // amount. Example: saved 0.5, current 0.3 gives 0.2, so the offset becomes 0.5 and
                // top and bottom rise by 0.2.
                double offsetDifference = currentTier.CombineHistory.LowerTierOffset - currentTier.Offset;
                currentTier.Offset += offsetDifference;
                currentTier.TopElevation += offsetDifference;
                currentTier.BotElevation += offsetDifference;

                newTier.Offset = currentTier.CombineHistory.UpperTierOffset;
                // The restored upper tier sits above the lower tier by its saved UpperTierOffset.
                newTier.TopElevation = currentTier.TopElevation + newTier.Offset;
                newTier.BotElevation = currentTier.BotElevation + newTier.Offset;

                // Histories are nested, so each split of a combined tier pops one level and
                // repeated combines are undone in reverse order.
                newTier.CombineHistory = currentTier.CombineHistory.UpperTierHistory;
                currentTier.CombineHistory = currentTier.CombineHistory.LowerTierHistory;

                // The tier at the preceding index loses offset equal to how far the new tier's top
                // rose above the old top elevation.
                if (currTierIndex - 1 >= 0)
                    TiersViewModel.Tiers[currTierIndex - 1].Offset -= newTier.TopElevation - currentOffset;
            }
            else
            {
                // A new tier whose offset is below the max vertical offset, within a 1e-06
                // tolerance, is lifted to 1/384 decimal feet above it.
                double floor = verticalOffset[LengthUnits.DecimalFeet];
                if (ScalarMath.IsLessThan(newTier.Offset, floor, 1e-06))
                    newTier.Offset = floor + 1.0 / 384;

                // The loop is inclusive of currTierIndex, so every tier up to the insertion point
                // rises by the new tier's offset.
                for (int i = 0; i <= currTierIndex; i++)
                {
                    TiersViewModel.Tiers[i].TopElevation += newTier.Offset;
                    TiersViewModel.Tiers[i].BotElevation += newTier.Offset;
                }
            }

            UpdateSplitTiersCount();

            SetupTierEvents(newTier);

            // Called with 1 after a split and with -1 after a combine, following the change in
            // tier count.
            TrapezeHangerModelUtils.UpdateCovering(RodsViewModel.Rods, TiersViewModel.Tiers, 1);
            RodsViewModel.UpdateAttachmentOffset(TiersViewModel.Tiers);
            ProcessEdges();
        }

        /// <summary>
        /// Merges a tier with the one at the preceding index, which is removed; the first tier has
        /// no predecessor and is ignored. The state of both tiers is saved in a nested
        /// CombineHistory so OnTierSplit can restore them.
        /// </summary>
        private void OnTiersCombined(object sender, TierCombineType tierCombineType)
        {
            if (!(sender is TierViewModel currentTier))
                return;

            if (currentTier.IsFirst)
                return;

            int topTierIndex = TiersViewModel.Tiers.IndexOf(currentTier);
            TierViewModel prevTier = TiersViewModel.Tiers[topTierIndex - 1];

            // The ToList calls copy the combined-tier lists, so the later AddRange on the current
            // tier's list does not change the saved snapshot.
            currentTier.CombineHistory = new CombineHistory
            {
                LowerTierOffset = currentTier.Offset,
                UpperTierOffset = prevTier.Offset,
                LowerTierType = currentTier.SelectedType,
                UpperTierType = prevTier.SelectedType,
                UpperTierCombinedTiers = prevTier.TierCombineInfo.CombinedTiers.ToList(),
                LowerTierCombinedTiers = currentTier.TierCombineInfo.CombinedTiers.ToList(),

                UpperTierHistory = prevTier.CombineHistory,
                LowerTierHistory = currentTier.CombineHistory
            };

            TiersViewModel.RemoveTierAt(topTierIndex - 1);
            TrapezeHangerModelUtils.UpdateCovering(RodsViewModel.Rods, TiersViewModel.Tiers, -1);

            // Not marked combined when both tiers are halves of the same split tier; then the
            // combine just rejoins that split.
            currentTier.IsCombined = (!prevTier.IsSplit || !currentTier.TierSplitInfo.SplitTier.Equals(prevTier.TierSplitInfo.SplitTier));
            currentTier.SelectedType = TrapezeHangerTierTypes.DoubleStrut;

            Length offsetDifference;
            // BOTTOM keeps the current top and measures the gap to the removed tier's top; TOP
            // moves the current top to the removed tier's top with no difference; otherwise the
            // top moves to the midpoint. Example: tops 10 and 8 give 9, a difference of 1.
            switch (tierCombineType)
            {
                case TierCombineType.BOTTOM:
                    offsetDifference = prevTier.TopElevationLength - currentTier.TopElevationLength;
                    break;
                case TierCombineType.TOP:
                    offsetDifference = new Length(0, LengthUnits.FractionalFootInches);
                    currentTier.TopElevationLength = prevTier.TopElevationLength;
                    break;
                default:
                    offsetDifference = (prevTier.TopElevationLength + currentTier.TopElevationLength) / 2 - currentTier.TopElevationLength;
                    currentTier.TopElevationLength += offsetDifference;
                    break;
            }

            // After the removal, the tier at topTierIndex - 2 sits directly before the current
            // tier, and its offset takes the difference in decimal feet.
            if (topTierIndex - 2 >= 0)
                TiersViewModel.Tiers[topTierIndex - 2].Offset += offsetDifference[LengthUnits.DecimalFeet];

            // A tier split from a different split tier than the removed one takes over the removed
            // tier's split, combine and history state; otherwise a combined tier gathers the
            // removed tier's combined list.
            if (currentTier.IsSplit && !prevTier.TierSplitInfo.SplitTier.Equals(currentTier.TierSplitInfo.SplitTier))
            {
                currentTier.TierCombineInfo = prevTier.TierCombineInfo.Clone();
                currentTier.TierSplitInfo = prevTier.TierSplitInfo.Clone();
                currentTier.CombineHistory = prevTier.CombineHistory;
            }
            else if (currentTier.IsCombined)
                currentTier.TierCombineInfo.CombinedTiers.AddRange(prevTier.TierCombineInfo.CombinedTiers);

            UpdateSplitTiersCount();
            RodsViewModel.UpdateAttachmentOffset(TiersViewModel.Tiers);
            ProcessEdges();
        }

        /// <summary>
        /// Groups split tiers by their SplitTier key, using its Equals and hash, and gives each
        /// tier its group size. Tiers that are not split keep their old count.
        /// </summary>
        private void UpdateSplitTiersCount()
        {
            foreach (List<TierViewModel> tierGroup in tiersViewModel.Tiers
                .Where(tier => tier.IsSplit)
                .GroupBy(tier => tier.TierSplitInfo.SplitTier, (tiers) => tiers, (_, tiers) => tiers.ToList()))
            {
                tierGroup.ForEach(tier => tier.SplitTierCount = tierGroup.Count());
            }
        }

        /// <summary>
        /// Only changes raised by the rod settings are passed on to the tiers.
        /// </summary>
        private void OnDiameterChanged(object sender, EventArgs args)
        {
            if (sender is RodsSettingsViewModel)
                TiersViewModel.Tiers
                    .ForEach(tier =>
                    {
                        tier.EdgesDiametersSum = RodsViewModel.EdgesDiametersSum;
                    });
        }

        /// <summary>
        /// Every rod whose last covered tier, at index TierStart + TierCover - 1, is this tier
        /// grows by the change in total channel height. Example: oldValue 0.1 and a new total of
        /// 0.15 lengthen each such rod by 0.05.
        /// </summary>
        private void OnChannelDepthChanged(object sender, double oldValue)
        {
            if (!(sender is TierViewModel currentTier))
                return;

            foreach (RodViewModel rod in RodsViewModel.Rods
                .Where(rod => currentTier == TiersViewModel.Tiers[rod.TierStart + rod.TierCover - 1]))
            {
                rod.Length += currentTier.GetTotalChannelHeight() - oldValue;
            }
        }

        private void OnHangerWidthChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(HangerWidthLength));
            OnPropertyChanged(nameof(IsHangerWidthVaries));
        }

        /// <summary>
        /// Rebuilds all edge and attachment cells from scratch. Edges are added tier by tier and,
        /// within a tier, rod by rod, an order OnFlagChanged relies on when it filters them.
        /// </summary>
        private void ProcessEdges()
        {
            List<TierRodEdgeViewModel> rodEdges = new List<TierRodEdgeViewModel>();
            List<AttachStructureViewModel> attachments = new List<AttachStructureViewModel>();

            // Kept as a double so the TierPart and SkipTierPart divisions are not integer
            // divisions.
            double lastIndex = RodsViewModel.Rods.Count - 1;
            foreach (RodViewModel rod in RodsViewModel.Rods)
            {
                attachments.Add(new AttachStructureViewModel(rod));
                attachments.Last().FlagChanged += OnFlagChanged;
            }
            foreach (TierViewModel tier in TiersViewModel.Tiers)
            {
                int tierIndex = TiersViewModel.Tiers.IndexOf(tier) + 1;
                foreach (RodViewModel rod in RodsViewModel.Rods)
                {
                    int rodIndex = RodsViewModel.Rods.IndexOf(rod) + 1;
                    // Holds 0 for an attached rod and 1 otherwise; the value shortens RodPart and
                    // lengthens SkipRodPart by one tier's share.
                    int isAttached = rod.IsAttached.Value ? 0 : 1;

                    // 1-based indices: a cell is enabled when the tier lies in the rod's range
                    // (TierStart, TierStart + TierCover] and the rod lies in the tier's range.
                    // Example: TierStart 1 and TierCover 2 enable tiers 2 and 3.
                    bool isEnabled = tierIndex > rod.TierStart &&
                                     tierIndex <= rod.TierCover + rod.TierStart &&
                                     rodIndex <= tier.RodCover + tier.RodStart &&
                                     rodIndex > tier.RodStart;
                    rodEdges.Add(new TierRodEdgeViewModel(tier, rod, isEnabled));
                    rodEdges.Last().FlagChanged += OnFlagChanged;

                    // Fractions of the tier count. Example: 4 tiers, TierStart 0, TierCover 4,
                    // unattached: RodPart 3/4, SkipRodPart 1/4.
                    rod.RodPart = (double)(rod.TierCover - isAttached) / TiersViewModel.Tiers.Count;
                    rod.SkipRodPart = (double)(rod.TierStart + isAttached) / TiersViewModel.Tiers.Count;
                }
                // Fractions of the rod span. Example: 3 rods, RodStart 1, RodCover 2: TierPart
                // 0.5, SkipTierPart 0.5.
                tier.TierPart = (tier.RodCover - 1) / lastIndex;
                tier.SkipTierPart = (tier.RodStart) / lastIndex;
            }
            TierRodEdgeViewModels = rodEdges;
            AttachStructureViewModels = attachments;

            OnHangerWidthChanged(this, null);
        }

        /// <summary>
        /// Tier elevations feed the attachment offsets, and each rod then recomputes covering with
        /// its existing start and count.
        /// </summary>
        private void OnOffsetChanged(object sender, double oldOffset)
        {
            if (!(sender is TierViewModel))
                return;

            RodsViewModel.UpdateAttachmentOffset(TiersViewModel.Tiers);
            foreach (RodViewModel rod in RodsViewModel.Rods)
                rod.UpdateRodCovering(rod.TierStart, rod.TierCover, TiersViewModel.Tiers);
        }

        /// <summary>
        /// Recomputes each tier's width from its first and last covered rod, skipping tiers where
        /// any input is the sentinel. A width within tolerance of the last rod's diameter, meaning
        /// equal end shifts, becomes 0. Example: shifts 0 and 2 with diameter 0.05 give 2.05.
        /// </summary>
        private void OnDistanceBetweenRodsChanged(object sender, double oldDistance)
        {
            foreach (TierViewModel tier in TiersViewModel.Tiers)
            {
                RodViewModel firstRod = RodsViewModel.Rods[tier.RodStart];
                RodViewModel lastRod = RodsViewModel.Rods[tier.RodStart + tier.RodCover - 1];
                if (lastRod.Shift != Constants.VARIES_VALUE && lastRod.Diameter != Constants.VARIES_VALUE && firstRod.Shift != Constants.VARIES_VALUE)
                {
                    double width = lastRod.Shift + lastRod.Diameter - firstRod.Shift;
                    tier.TrapezeWidth = Math.Abs(width - lastRod.Diameter) <= Constants.Geometry.E ? 0 : width;
                }
            }
            OnHangerWidthChanged(this, null);
        }

        /// <summary>
        /// Acts only when HasCenterRod actually changed. Adding a center rod widens each tier by
        /// one rod; removing it resets each tier to cover all rods. Widths are then recomputed
        /// without the zero tolerance.
        /// </summary>
        private void OnCenterRodChanged(object rodsSettingsViewModel, bool oldHasCenterRod)
        {
            if (!(rodsSettingsViewModel is RodsSettingsViewModel settings))
                return;

            foreach (TierViewModel tier in TiersViewModel.Tiers)
            {
                if (settings.HasCenterRod != oldHasCenterRod)
                {
                    if (settings.HasCenterRod)
                    {
                        tier.RodCover += 1;
                    }
                    else if (!settings.HasCenterRod)
                    {
                        tier.RodStart = 0;
                        tier.RodCover = RodsViewModel.Rods.Count;
                    }

                    RodViewModel firstRod = RodsViewModel.Rods[tier.RodStart];
                    RodViewModel lastRod = RodsViewModel.Rods[tier.RodStart + tier.RodCover - 1];
                    if (lastRod.Shift != Constants.VARIES_VALUE && lastRod.Diameter != Constants.VARIES_VALUE && firstRod.Shift != Constants.VARIES_VALUE)
                    {
                        double width = lastRod.Shift + lastRod.Diameter - firstRod.Shift;
                        tier.TrapezeWidth = width;
                    }
                }
            }

            // After a removal, each rod is reset to cover all tiers before the grid is rebuilt.
            foreach (RodViewModel rod in RodsViewModel.Rods)
                if (!settings.HasCenterRod & oldHasCenterRod)
                    rod.UpdateRodCovering(0, TiersViewModel.Tiers.Count, TiersViewModel.Tiers);

            ProcessEdges();


        }

        /// <summary>
        /// Handles a toggle from either kind of cell. Checks, in order: some tier keeps at least
        /// two checked edges, at most one attachment is unchecked, the rod's column keeps a check,
        /// and for edges the tier's row keeps a check. A failed check reverts the flag and returns.
        /// </summary>
        private void OnFlagChanged(object edge, bool on)
        {
            AttachStructureViewModel attachStructure = edge as AttachStructureViewModel;
            TierRodEdgeViewModel crossEdge = edge as TierRodEdgeViewModel;
            if (crossEdge == null && attachStructure == null)
                return;

            if (!TierRodEdgeViewModels
                    .GroupBy(tr => tr.TierViewModel)
                    .Any(group => group.Count(tr => tr.IsTierRodCrossChecked) >= 2))
            {
                MessageBox.Show($"At least one row should have a strut.");
                crossEdge.IsTierRodCrossChecked = true;
                return;
            }
            var rodViewModel = attachStructure?.RodViewModel ?? crossEdge?.RodViewModel;
            // Edges were added tier by tier, so this list is in tier order.
            var edgesOfRod = TierRodEdgeViewModels.Where(tr => tr.RodViewModel.Equals(rodViewModel)).ToList();

            if (attachStructure == null)
                attachStructure = AttachStructureViewModels.FirstOrDefault(asvm => asvm.RodViewModel.Equals(rodViewModel));
            else if (AttachStructureViewModels.Count(ats => !ats.IsChecked) > 1)
            {
                MessageBox.Show($"Only one attachment can be unchecked");
                attachStructure.IsChecked = true;
                return;
            }

            int index = 0;
            int controlRoot = 0;
            int controlRod = 0;
            bool found = false;

            // Walks the rod's edges: controlRod counts unchecked cells before the first check, and
            // index spans from the first to the last check, gaps included. Example: off, on, off,
            // on, off gives start 1, count 3.
            for (int i = 0; i < edgesOfRod.Count; i++)
            {
                if (edgesOfRod[i].IsTierRodCrossChecked)
                {
                    index++;
                    index = found ? index + controlRoot : index;
                    controlRoot = 0;
                    found = true;
                }
                else
                {
                    controlRod = found ? controlRod : controlRod + 1;
                    controlRoot++;
                }
            }
            if (index == 0)
            {
                MessageBox.Show(
                        $"Last checkbox in the column can not be unchecked");
                crossEdge.IsTierRodCrossChecked = true;
                return;
            }

            // A checked attachment extends the span down to tier 0. In the example above that
            // gives start 0, count 4.
            if (attachStructure.IsChecked)
            {
                index += controlRod;
                controlRod = 0;
            }

            // Plays the same role as isAttached in ProcessEdges.
            int quantity = attachStructure.IsChecked ? 0 : 1;

            rodViewModel.UpdateRodCovering(controlRod, index, TiersViewModel.Tiers);
            rodViewModel.RodPart = (double)(rodViewModel.TierCover - quantity) /
                                   TiersViewModel.Tiers.Count;
            rodViewModel.SkipRodPart = (double)(rodViewModel.TierStart + quantity) /
                                       TiersViewModel.Tiers.Count;

            // Attachment toggles stop here; edge toggles also update the tier's row.
            if (crossEdge == null)
                return;

            TierViewModel tierViewModel = crossEdge.TierViewModel;
            var edgesOfTier = TierRodEdgeViewModels.Where(tr => tr.TierViewModel.Equals(tierViewModel))
                .ToList();

            // The same scan over the tier's edges, which are in rod order, gives the tier's first
            // rod and rod count.
            int index2 = 0;
            int controlRoot2 = 0;
            int controlRod2 = 0;
            bool found2 = false;

            for (int i = 0; i < edgesOfTier.Count; i++)
            {
                if (edgesOfTier[i].IsTierRodCrossChecked)
                {
                    index2++;
                    index2 = found2 ? index2 + controlRoot2 : index2;
                    controlRoot2 = 0;
                    found2 = true;
                }
                else
                {
                    controlRod2 = found2 ? controlRod2 : controlRod2 + 1;
                    controlRoot2++;
                }
            }
            if (index2 == 0)
            {
                MessageBox.Show(
                    $"Last checkbox in the row can not be unchecked");
                crossEdge.IsTierRodCrossChecked = true;
                return;
            }

            double lastIndex = RodsViewModel.Rods.Count - 1;
            tierViewModel.UpdateTierCovering(controlRod2, index2, RodsViewModel.Rods);
            tierViewModel.TierPart = (tierViewModel.RodCover - 1) / lastIndex;
            tierViewModel.SkipTierPart = (tierViewModel.RodStart) / lastIndex;
        }
    }
}
