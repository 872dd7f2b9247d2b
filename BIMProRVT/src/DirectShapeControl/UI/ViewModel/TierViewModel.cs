/*
 * Presents one tier of a trapeze hanger for editing, wrapping a TrapezeModel and exposing its
 * lengths as Length values in fractional feet and inches. Top elevation, bottom elevation and
 * offset move together: changing one through its Length property or UpdateOffset shifts the others
 * by the same delta, unless any of them holds VARIES_VALUE. Changes to type, channel size, offset
 * and widths are reported through handler fields that carry the previous value, so an owner can
 * adjust neighbouring tiers; two commands raise Combined and Split. The raw double overrides only
 * notify, so internal updates do not re-trigger the shifting logic.
 */
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Static;
using DirectShapeControl.UI.ViewModel.SelectLists;
using DirectShapeControl.UI.ViewModel.Utils;
using DirectShapeModel;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using EvteRex.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace DirectShapeControl.UI.ViewModel
{
    public class TierViewModel : TrapezeModel
    {
        /// <summary>
        /// Handlers are invoked after the change and receive the old value: TierTypeChanged gets
        /// the previous type and OffsetChanged the previous offset. ChannelDepthChanged gets the
        /// previous ChannelDepth from the TierSize setter, but the previous total channel height
        /// from UpdateChannelDepth and UpdateType.
        /// </summary>
        public EventHandler<TrapezeHangerTierTypes> TierTypeChanged;
        public EventHandler<double> OffsetChanged;
        public EventHandler HangerWidthChanged;
        public EventHandler<double> ChannelDepthChanged;
        public EventHandler<TierCombineType> Combined;
        public EventHandler Split;

        private double skipTierPart;
        private double tierPart;
        private int row;
        private bool isFirst;
        private bool isLast;
        private double edgesDiametersSum;
        /// <summary>
        /// Starts at 1, so a double-sided tier needs at least two MEP ids before CanBeSplit allows
        /// a split.
        /// </summary>
        private int splitTierCount = 1;

        public ICommand CombineCommand { get; private set; }
        public ICommand SplitCommand { get; private set; }
        public CombineHistory CombineHistory { get; set; } = new CombineHistory();
        /// <summary>
        /// Width changes also refresh the derived total width and its varies flag.
        /// </summary>
        public override double TrapezeWidth
        {
            get => base.TrapezeWidth;
            set
            {
                base.TrapezeWidth = value;
                OnPropertyChanged(nameof(TrapezeWidthLength));
                OnPropertyChanged(nameof(IsTrapezeWidthVaries));
            }
        }

        public override string TierName
        {
            get => base.TierName;
            set
            {
                base.TierName = value;
                OnPropertyChanged(nameof(TierName));
            }
        }

        /// <summary>
        /// Stored in TierCombineInfo; changing it refreshes CanBeSplit, which depends on it.
        /// </summary>
        public bool IsCombined
        {
            get => TierCombineInfo.IsCombined;
            set
            {
                TierCombineInfo.IsCombined = value;
                OnPropertyChanged(nameof(CanBeSplit));
            }
        }

        public bool IsSplit
        {
            get => TierSplitInfo.IsSplit;
            set
            {
                TierSplitInfo.IsSplit = value;
                OnPropertyChanged(nameof(CanBeSplit));
            }
        }

        public int SplitTierCount
        {
            get => splitTierCount;
            set
            {
                splitTierCount = value;
                OnPropertyChanged(nameof(CanBeSplit));
            }
        }

        /// <summary>
        /// True for a combined tier, or for a double-sided one whose MEP id list is null or longer
        /// than SplitTierCount. For example, with SplitTierCount 1, three ids allow a split and one
        /// id does not.
        /// </summary>
        public bool CanBeSplit => IsCombined || (IsDoubleSided && (MepIds == null || MepIds.Count() > SplitTierCount));

        public List<DefaultItem> AvailableChannelSizes { get; set; }

        #region HangerVCSpecific

        public override bool? IsInverted
        {
            get => base.IsInverted;
            set
            {
                base.IsInverted = value;
                OnPropertyChanged(nameof(IsInverted));
            }
        }

        public int Row
        {
            get => row;
            set
            {
                row = value;
                OnPropertyChanged(nameof(Row));
            }
        }

        public bool IsFirst
        {
            get => isFirst;
            set
            {
                isFirst = value;
                OnPropertyChanged(nameof(IsFirst));
            }
        }

        public bool IsLast
        {
            get => isLast;
            private set
            {
                isLast = value;
                OnPropertyChanged(nameof(IsLast));
            }
        }

        /// <summary>
        /// A NaN input is stored as 0. When the old top, the current bottom and the offset are all
        /// real values, bottom and offset move by the same delta: top 10 to 12 moves bottom 8 to 10
        /// and offset 5 to 7. The raw double properties are used so no Length setter or
        /// OffsetChanged handler runs again.
        /// </summary>
        public Length TopElevationLength
        {
            get => new Length(TopElevation, LengthUnits.FractionalFootInches);
            set
            {
                var prevTopElevation = TopElevation;
                TopElevation = double.IsNaN(value.Value) ? 0 : value.Value;

                if (prevTopElevation != Constants.VARIES_VALUE && !IsBotElevationVaries && !IsOffsetVaries)
                {
                    BotElevation = BotElevation + (TopElevation - prevTopElevation);
                    Offset = Offset + (TopElevation - prevTopElevation);
                }

                OnPropertyChanged(nameof(TopElevationLength));
                OnPropertyChanged(nameof(IsTopElevationVaries));
                OnPropertyChanged(nameof(AreElevationsEnabled));
            }
        }

        /// <summary>
        /// Assigning the raw value only notifies the Length view; it does not shift the bottom
        /// elevation or offset.
        /// </summary>
        public override double TopElevation
        {
            get => base.TopElevation;
            set
            {
                base.TopElevation = value;
                OnPropertyChanged(nameof(TopElevationLength));
            }
        }

        public bool IsTopElevationVaries => TopElevation == Constants.VARIES_VALUE;

        /// <summary>
        /// The last tier's elevations cannot be edited, nor can one that holds VARIES_VALUE.
        /// </summary>
        public bool IsTopElevationEnabled => !IsTopElevationVaries && !IsLast;

        /// <summary>
        /// Mirrors TopElevationLength: a real change of the bottom carries top and offset along by
        /// the same delta.
        /// </summary>
        public Length BotElevationLength
        {
            get => new Length(BotElevation, LengthUnits.FractionalFootInches);
            set
            {
                var prevBotElevation = BotElevation;
                BotElevation = double.IsNaN(value.Value) ? 0 : value.Value;

                if (prevBotElevation != Constants.VARIES_VALUE && !IsTopElevationVaries && !IsOffsetVaries)
                {
                    TopElevation = TopElevation + (BotElevation - prevBotElevation);
                    Offset = Offset + (BotElevation - prevBotElevation);
                }

                OnPropertyChanged(nameof(BotElevationLength));
                OnPropertyChanged(nameof(IsBotElevationVaries));
                OnPropertyChanged(nameof(AreElevationsEnabled));
            }
        }

        public override double BotElevation
        {
            get => base.BotElevation;
            set
            {
                base.BotElevation = value;
                OnPropertyChanged(nameof(BotElevationLength));
            }
        }

        public bool IsBotElevationVaries => BotElevation == Constants.VARIES_VALUE;

        public bool IsBotElevationEnabled => !IsBotElevationVaries && !IsLast;

        /// <summary>
        /// Goes through UpdateOffset so the elevations follow, then reports the previous offset to
        /// OffsetChanged; NaN counts as 0.
        /// </summary>
        public Length OffsetLength
        {
            get => new Length(Offset, LengthUnits.FractionalFootInches);
            set
            {
                var prevOffset = Offset;
                UpdateOffset(double.IsNaN(value.Value) ? 0 : value.Value);
                OffsetChanged?.Invoke(this, prevOffset);
            }
        }

        public override double Offset
        {
            get => base.Offset;
            set
            {
                base.Offset = value;
                OnPropertyChanged(nameof(OffsetLength));
            }
        }

        public bool IsOffsetVaries => Offset == Constants.VARIES_VALUE;

        public bool IsOffsetEnabled => !IsOffsetVaries && !IsLast;

        /// <summary>
        /// One switch for all three elevation inputs, false as soon as any of them varies or the
        /// tier is last.
        /// </summary>
        public bool AreElevationsEnabled => IsOffsetEnabled && IsTopElevationEnabled && IsBotElevationEnabled;

        /// <summary>
        /// NaN becomes 0; the total width is refreshed and HangerWidthChanged fires with null
        /// arguments.
        /// </summary>
        public Length LeftOffsetLength
        {
            get => new Length(LeftOffset, LengthUnits.FractionalFootInches);
            set
            {
                LeftOffset = double.IsNaN(value.Value) ? 0 : value.Value;
                OnPropertyChanged(nameof(LeftOffsetLength));
                OnPropertyChanged(nameof(IsLeftOffsetVaries));
                OnPropertyChanged(nameof(TrapezeWidthLength));
                HangerWidthChanged?.Invoke(this, null);
            }
        }

        public bool IsLeftOffsetVaries => LeftOffset == Constants.VARIES_VALUE;

        public Length RightOffsetLength
        {
            get => new Length(RightOffset, LengthUnits.FractionalFootInches);
            set
            {
                RightOffset = double.IsNaN(value.Value) ? 0 : value.Value;
                OnPropertyChanged(nameof(RightOffsetLength));
                OnPropertyChanged(nameof(IsRightOffsetVaries));
                OnPropertyChanged(nameof(TrapezeWidthLength));
                HangerWidthChanged?.Invoke(this, null);
            }
        }

        public bool IsRightOffsetVaries => RightOffset == Constants.VARIES_VALUE;

        /// <summary>
        /// Side offsets plus the width between rods, less half of EdgesDiametersSum. Left 0.5,
        /// width 2, right 0.5 and an edge sum of 0.2 give 2.9.
        /// </summary>
        public Length TrapezeWidthLength => new Length(LeftOffset + TrapezeWidth + RightOffset - (EdgesDiametersSum / 2), LengthUnits.FractionalFootInches);

        /// <summary>
        /// True when any of the three summed parts holds VARIES_VALUE.
        /// </summary>
        public bool IsTrapezeWidthVaries => TrapezeWidth == Constants.VARIES_VALUE || IsLeftOffsetVaries || IsRightOffsetVaries;

        /// <summary>
        /// A plain set only notifies; changing the type through SelectedType runs UpdateType, which
        /// also adjusts elevation and the available sizes.
        /// </summary>
        public override TrapezeHangerTierTypes Type
        {
            get => base.Type;
            set
            {
                base.Type = value;
                OnPropertyChanged(nameof(SelectedType));
                OnPropertyChanged(nameof(IsInvertible));
                OnPropertyChanged(nameof(CanBeSplit));
            }
        }

        public TrapezeHangerTierTypes SelectedType
        {
            get => Type;
            set
            {
                UpdateType(value);
                OnPropertyChanged(nameof(SelectedType));
            }
        }

        public string SelectedTypeDescription => SelectedType.GetDescription();

        /// <summary>
        /// Reports the previous ChannelDepth after storing the new size; unlike ChannelSizeDisplay,
        /// it does not move the bottom elevation.
        /// </summary>
        public override ChannelSize TierSize
        {
            get => base.TierSize;
            set
            {
                var prevChannelDepth = base.TierSize;
                base.TierSize = value;

                OnPropertyChanged(nameof(TierSize));
                ChannelDepthChanged?.Invoke(this, prevChannelDepth.ChannelDepth);
            }
        }

        /// <summary>
        /// Setting from the view goes through UpdateChannelDepth so the bottom elevation absorbs
        /// the height change.
        /// </summary>
        public ChannelSize ChannelSizeDisplay
        {
            get => TierSize;
            set => UpdateChannelDepth(value);
        }

        public override int RodCover
        {
            get => base.RodCover;
            set
            {
                base.RodCover = value;
                OnPropertyChanged(nameof(RodCover));
            }
        }

        public override int RodStart
        {
            get => base.RodStart;
            set
            {
                base.RodStart = value;
                OnPropertyChanged(nameof(RodStart));
            }
        }

        public double SkipTierPart
        {
            get => skipTierPart;
            set
            {
                skipTierPart = value;
                OnPropertyChanged(nameof(SkipTierPart));
            }
        }

        public double TierPart
        {
            get => tierPart;
            set
            {
                tierPart = value;
                OnPropertyChanged(nameof(TierPart));
            }
        }

        /// <summary>
        /// Only TrapezeWidthLength reads it here, so that is the notification raised.
        /// </summary>
        public double EdgesDiametersSum
        {
            get => edgesDiametersSum;
            set
            {
                edgesDiametersSum = value;
                OnPropertyChanged(nameof(TrapezeWidthLength));
            }
        }

        #endregion

        /// <summary>
        /// Available sizes come from the wrapped model's type. CombineCommand casts its parameter
        /// to TierCombineType and is disabled on the first tier; SplitCommand is enabled only while
        /// CanBeSplit holds and ignores its parameter.
        /// </summary>
        public TierViewModel(int row, bool isFirst, bool isLast, TrapezeModel trapezeModel) : base(trapezeModel)
        {
            Row = row;
            IsFirst = isFirst;
            IsLast = isLast;
            AvailableChannelSizes = HangerViewModelUtils.GetAvailableChannelDepthsList(trapezeModel.Type);

            CombineCommand = new Command(
                combineType => Combined?.Invoke(this, (TierCombineType)combineType),
                _ => !IsFirst
                );

            SplitCommand = new Command(
                combineType => Split?.Invoke(this, EventArgs.Empty),
                _ => CanBeSplit
                );
        }

        /// <summary>
        /// Needs RodCover of at least 1 and RodStart + RodCover within rods, or the list indexer
        /// throws. The width runs from the first covered rod's shift to the far edge of the last
        /// one: rods at shifts 0 and 2 with diameter 0.1 give 2.1. If the width equals the last
        /// rod's diameter within E, as with a single covered rod, it is set to 0.
        /// </summary>
        public void UpdateTierCovering(int rodStart, int rodCover, List<RodViewModel> rods)
        {
            RodStart = rodStart;
            RodCover = rodCover;

            var shift = rods[RodStart].Shift;
            var rodWidth = rods[RodStart + RodCover - 1].Shift + rods[RodStart + RodCover - 1].Diameter - shift;
            TrapezeWidth = Math.Abs(rodWidth - rods[RodStart + RodCover - 1].Diameter) <= Constants.Geometry.E ? 0 : rodWidth;
        }

        /// <summary>
        /// Moves top and bottom elevation by the offset delta unless the old offset or either
        /// elevation holds VARIES_VALUE; for example, offset 3 to 4 lifts both by 1. Unlike
        /// OffsetLength, it raises no OffsetChanged.
        /// </summary>
        public void UpdateOffset(double newOffset)
        {
            var prevOffset = Offset;
            Offset = newOffset;

            if (prevOffset != Constants.VARIES_VALUE && !IsBotElevationVaries && !IsTopElevationVaries)
            {
                TopElevation = TopElevation + (Offset - prevOffset);
                BotElevation = BotElevation + (Offset - prevOffset);
            }

            OnPropertyChanged(nameof(UpdateOffset));
            OnPropertyChanged(nameof(IsOffsetVaries));
            OnPropertyChanged(nameof(AreElevationsEnabled));
        }

        /// <summary>
        /// The total channel height is read before and after the size change. A taller stack lowers
        /// the bottom elevation by the difference (0.5 to 0.6 moves bottom 8 to 7.9), while the top
        /// elevation is untouched. The handler receives the previous total height, even when that
        /// was VARIES_VALUE.
        /// </summary>
        public void UpdateChannelDepth(ChannelSize newTierSize)
        {
            var prevTotalChannelsHeight = GetTotalChannelHeight();
            // The base setter is used so the depth event is raised only once, further down.
            base.TierSize = newTierSize;
            OnPropertyChanged(nameof(TierSize));

            if (prevTotalChannelsHeight != Constants.VARIES_VALUE && !IsBotElevationVaries)
            {
                var currentTotalChannelHeight = GetTotalChannelHeight();
                BotElevation = BotElevation + (prevTotalChannelsHeight - currentTotalChannelHeight);
            }

            OnPropertyChanged(nameof(UpdateChannelDepth));
            OnPropertyChanged(nameof(IsOffsetVaries));
            OnPropertyChanged(nameof(AreElevationsEnabled));
            ChannelDepthChanged?.Invoke(this, prevTotalChannelsHeight);
        }

        /// <summary>
        /// Inversion is cleared and the old height captured before the type changes, so the bottom
        /// elevation shift mirrors UpdateChannelDepth.
        /// </summary>
        public void UpdateType(TrapezeHangerTierTypes newTierType)
        {
            IsInverted = false;
            var oldTierType = Type;
            var prevTotalChannelsHeight = GetTotalChannelHeight();
            base.Type = newTierType;

            if (prevTotalChannelsHeight != Constants.VARIES_VALUE && !IsBotElevationVaries)
            {
                var currentTotalChannelHeight = GetTotalChannelHeight();
                BotElevation = BotElevation + (prevTotalChannelsHeight - currentTotalChannelHeight);
            }

            // Listeners get the height change of the type here; a size change below raises its own.
            ChannelDepthChanged?.Invoke(this, prevTotalChannelsHeight);
            // Captured before the list is replaced. The previous size is kept if the new type
            // still offers an equal one; otherwise the first offered size is used. Assigning
            // ChannelSizeDisplay runs UpdateChannelDepth, which may shift the bottom again and
            // raises its own ChannelDepthChanged.
            var prevChannelDepth = ChannelSizeDisplay;
            AvailableChannelSizes = HangerViewModelUtils.GetAvailableChannelDepthsList(newTierType);
            OnPropertyChanged(nameof(AvailableChannelSizes));

            ChannelSizeDisplay = AvailableChannelSizes.Any(defItem => prevChannelDepth.Equals(defItem.Value as ChannelSize))
                                ? prevChannelDepth : AvailableChannelSizes.FirstOrDefault().Value as ChannelSize;

            OnPropertyChanged(nameof(UpdateType));
            OnPropertyChanged(nameof(ChannelSizeDisplay));
            OnPropertyChanged(nameof(IsInvertible));
            OnPropertyChanged(nameof(AreElevationsEnabled));
            OnPropertyChanged(nameof(CanBeSplit));

            // Raised last, once size, elevation and notifications reflect the new type.
            TierTypeChanged?.Invoke(this, oldTierType);
        }
    }
}
