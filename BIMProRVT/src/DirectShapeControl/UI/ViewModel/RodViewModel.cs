/*
 * Wraps one trapeze rod model as a bindable rod for the settings UI. Each value is stored through
 * the base model, and a change notification is raised for it and for the properties derived from
 * it. Length, bottom offset and strut are shown again as fractional feet-inches Length objects and
 * diameter as decimal feet; NaN input becomes 0, and the VARIES_VALUE sentinel is reported through
 * the Is…Varies flags. Setting the diameter rebuilds the anchor and hanger-to-hanger lists, which
 * can in turn replace the anchor and top hardware. DiameterChanged and StrutChanged hand the old
 * value to the owner, and the Update methods recompute length and attachment offset from the tier
 * list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Anchors;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Static;
using DirectShapeControl.UI.ViewModel.SelectLists;
using DirectShapeControl.UI.ViewModel.Utils;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;

namespace DirectShapeControl.UI.ViewModel
{
    public class RodViewModel : TrapezeRodModel
    {
        /// <summary>
        /// Raised after Diameter is stored and carries the previous diameter; handlers attached
        /// after construction do not see the constructor's own diameter assignment.
        /// </summary>
        public EventHandler<double> DiameterChanged;
        /// <summary>
        /// Raised after Strut is stored and carries the previous strut value.
        /// </summary>
        public EventHandler<double> StrutChanged;
        private double attachmentOffset;
        private double skipRodPart, rodPart;
        private int col;
        private bool isFirst;
        private bool isLast;
        private List<string> anchorsList;
        private List<string> hangerToHangerAttachmentList;
        private ObservableCollection<DefaultItem> rodDiameters;
        public ObservableCollection<DefaultItem> RodDiameters => rodDiameters;
        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public int Column
        {
            get => col;
            private set
            {
                col = value;
                OnPropertyChanged(nameof(Column));
            }
        }
        /// <summary>
        /// IsFirst and IsLast also notify IsOutside, which is derived from both, so bindings to it
        /// refresh when either end flag changes.
        /// </summary>
        public bool IsFirst
        {
            get => isFirst;
            private set
            {
                isFirst = value;
                OnPropertyChanged(nameof(IsFirst));
                OnPropertyChanged(nameof(IsOutside));
            }
        }
        public bool IsLast
        {
            get => isLast;
            private set
            {
                isLast = value;
                OnPropertyChanged(nameof(IsLast));
                OnPropertyChanged(nameof(IsOutside));
            }
        }
        public bool IsOutside => IsFirst || IsLast;

        #region Rod

        /// <summary>
        /// The overrides in this region store through the base model and then raise a notification
        /// so bindings read the new value.
        /// </summary>
        public override string Name
        {
            get => base.Name;
            set
            {
                base.Name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public override string Anchor
        {
            get => base.Anchor;
            set
            {
                base.Anchor = value;
                // When IsDifferentValuesAnchor reports true for the current top hardware and the
                // new anchor, the hardware is re-derived from the new anchor through
                // PrimaryAnchorManager.
                if (HangerViewModelUtils.IsDifferentValuesAnchor(RodTopHardware, Anchor))
                {
                    RodTopHardware = PrimaryAnchorManager.GetHardwareType(value);
                }
                OnPropertyChanged(nameof(Anchor));
            }
        }
        
        public override double Diameter
        {
            get => base.Diameter;
            set
            {
                // The old value is captured before storing so DiameterChanged can report it; the
                // notification comes before the event, so listeners already read the new Diameter.
                var oldDiameter = base.Diameter;
                base.Diameter = value;
                OnPropertyChanged(nameof(Diameter));
                DiameterChanged?.Invoke(this, oldDiameter);
            }
        }

        public override double Strut
        {
            get => base.Strut;
            set
            {
                var oldStrut = base.Strut;
                base.Strut = value;
                OnPropertyChanged(nameof(Strut));
                StrutChanged?.Invoke(this, oldStrut);
            }
        }

        public List<string> AnchorsList
        {
            // Returns a new list on each read, so callers cannot change the stored list through
            // it.
            get => anchorsList?.ToList();
            set
            {
                anchorsList = value;
                OnPropertyChanged(nameof(AnchorsList));
                // A new list resets the anchor to its first entry when the current anchor is not
                // offered or is the DIFFERENT_VALUES marker; an empty list leaves Anchor null.
                if (!anchorsList.Contains(Anchor) || Anchor == Static.Constants.DIFFERENT_VALUES)
                {
                    Anchor = anchorsList.FirstOrDefault();
                }
            }
        }

        public Length OffsetBotLength
        {
            get => new Length(OffsetBot, LengthUnits.FractionalFootInches);
            set
            {
                var oldOffsetBot = OffsetBot;
                OffsetBot = double.IsNaN(value.Value) ? 0 : value.Value;
                OnPropertyChanged(nameof(OffsetBotLength));
                OnPropertyChanged(nameof(IsOffsetBotVaries));
                // Moving the bottom offset changes the length by the same amount, which keeps the
                // top of the rod fixed. This is skipped when the length or the old offset is
                // "varies", because a sentinel must not be altered or used in arithmetic.
                if (!IsLengthVaries && oldOffsetBot != Static.Constants.VARIES_VALUE)
                {
                    // Example: old offset 1, new offset 1.5 and length 8 give a length of 8.5.
                    Length = Length + (OffsetBot - oldOffsetBot);
                    OnPropertyChanged(nameof(LengthLength));
                }
            }
        }

        public bool IsOffsetBotVaries => OffsetBot == Static.Constants.VARIES_VALUE;

        public override bool? IsLengthOverridden
        {
            get => base.IsLengthOverridden;
            set
            {
                base.IsLengthOverridden = value;
                OnPropertyChanged(nameof(IsLengthOverridden));
            }
        }

        public override bool? IsDiameterOverridden
        {
            get => base.IsDiameterOverridden;
            set
            {
                base.IsDiameterOverridden = value;
                OnPropertyChanged(nameof(IsDiameterOverridden));
            }
        }

        public override bool? IsAnchorOverridden
        {
            get => base.IsAnchorOverridden;
            set
            {
                base.IsAnchorOverridden = value;
                OnPropertyChanged(nameof(IsAnchorOverridden));
            }
        }

        /// <summary>
        /// Also notifies LengthLength and IsLengthVaries, because both are computed from Length.
        /// </summary>
        public override double Length
        {
            get => base.Length;
            set
            {
                base.Length = value;
                OnPropertyChanged(nameof(Length));
                OnPropertyChanged(nameof(LengthLength));
                OnPropertyChanged(nameof(IsLengthVaries));
            }
        }

        /// <summary>
        /// Length as a fractional feet-inches value for editing; NaN input stores 0.
        /// </summary>
        public Length LengthLength
        {
            get => new Length(Length, LengthUnits.FractionalFootInches);
            set
            {
                Length = double.IsNaN(value.Value) ? 0 : value.Value;
                OnPropertyChanged(nameof(LengthLength));
                OnPropertyChanged(nameof(IsLengthVaries));
            }
        }

        public bool IsLengthVaries => Length == Static.Constants.VARIES_VALUE;

        /// <summary>
        /// Reads the diameter, which is stored in decimal feet, in fractional inches and wraps it
        /// again as a FractionalInches Length for display.
        /// </summary>
        public Length DiameterInchLength =>
            new Length(new Length(Diameter, LengthUnits.DecimalFeet)[LengthUnits.FractionalInches], LengthUnits.FractionalInches);

        public Length DiameterLength
        {
            get => new Length(Diameter, LengthUnits.DecimalFeet);
            set
            {
                // A null value is ignored. Storing the diameter raises DiameterChanged first. The
                // anchor list for the new diameter is then rebuilt, which may replace Anchor, and
                // the hanger-to-hanger list is refreshed, which notifies HangerToHangerAttachment.
                if (value == null) return;
                Diameter = double.IsNaN(value.Value) ? 0 : value.Value;
                AnchorsList = HangerViewModelUtils.GetAnchorsList(value);
                HangerToHangerAttachmentList = HangerViewModelUtils.GetHangerToHangerAttachments();
                OnPropertyChanged(nameof(DiameterLength));
                OnPropertyChanged(nameof(DiameterInchLength));
            }
        }

        public Length StrutLength
        {
            get => new Length(Strut, LengthUnits.FractionalFootInches);
            set
            {
                // Storing through Strut raises StrutChanged with the old strut; NaN input stores
                // 0.
                Strut = double.IsNaN(value.Value) ? 0 : value.Value;
                OnPropertyChanged(nameof(StrutLength));
                OnPropertyChanged(nameof(IsStrutVaries));
            }
        }

        public bool IsStrutVaries => Strut == Static.Constants.VARIES_VALUE;

        public override double Shift
        {
            get => base.Shift;
            set
            {
                base.Shift = value;
                OnPropertyChanged(nameof(Shift));
            }
        }
        

        /// <summary>
        /// Set once in the constructor; the owner reads it back when it rebuilds its rods.
        /// </summary>
        public bool IsAutoFloorModeOff { get; private set; }

        public override int TierStart
        {
            get => base.TierStart;
            set
            {
                base.TierStart = value;
                OnPropertyChanged(nameof(TierStart));
            }
        }

        public override int TierCover
        {
            get => base.TierCover;
            set
            {
                base.TierCover = value;
                OnPropertyChanged(nameof(TierCover));
            }
        }

        public double SkipRodPart
        {
            get => skipRodPart;
            set
            {
                skipRodPart = value;
                OnPropertyChanged(nameof(SkipRodPart));
            }
        }

        public double RodPart
        {
            get => rodPart;
            set
            {
                rodPart = value;
                OnPropertyChanged(nameof(RodPart));
            }
        }

        public double AttachmentOffset
        {
            get => attachmentOffset;
            set
            {
                attachmentOffset = value;
                OnPropertyChanged(nameof(AttachmentOffset));
            }
        }

        /// <summary>
        /// Whether HangerViewModelUtils treats this rod as hanger-to-hanger, which decides whether
        /// HangerToHangerAttachment shows anything.
        /// </summary>
        public bool IsHangerToHangerAttachment => HangerViewModelUtils.IsHangerToHangerMode(this);
        public List<string> HangerToHangerAttachmentList
        {
            get => hangerToHangerAttachmentList;
            set
            {
                hangerToHangerAttachmentList = value;
                // Only HangerToHangerAttachment is notified, so its binding re-reads against the
                // new list.
                OnPropertyChanged(nameof(HangerToHangerAttachment));
            }
        }

        public string HangerToHangerAttachment
        {
            // Empty when not in hanger-to-hanger mode; otherwise the description of the current
            // top hardware.
            get => !IsHangerToHangerAttachment ? string.Empty : RodTopHardware.GetDescription();
            set
            {
                var rtp = HangerViewModelUtils.GetHangerToHangerAttachment(value);
                // A text that maps to RodTopHardware.None leaves the hardware unchanged, but the
                // notification still fires so the display re-reads the stored value.
                if (rtp != RodTopHardware.None)
                {
                    RodTopHardware = rtp;
                }
                OnPropertyChanged(nameof(HangerToHangerAttachment));
            }
        }
        #endregion

        public RodViewModel(int column, bool isFirst, bool isLast, bool isAutoFloorModeOff,
                            TrapezeRodModel trapezeRodModel, IEnumerable<TrapezeHangerTierTypes> tierTypes) :
            base(trapezeRodModel)
        {
            // A rod cannot be both ends; the check runs before any state is set.
            if (isFirst & isLast)
            {
                throw new ArgumentException("Rod can not be first and last at the same time.");
            }
            IsAutoFloorModeOff = isAutoFloorModeOff;
            Column = column;
            IsLast = isLast;
            IsFirst = isFirst;
            rodDiameters = new ObservableCollection<DefaultItem>(HangerViewModelUtils.GetDiametersList(tierTypes));
            // The stored diameter is matched against the Diameters of the anchor that
            // HangerViewModelUtils resolves for the current anchor and diameter; with no anchor or
            // no match, the raw value is used.
            var rawDiameter = new Length(Diameter, LengthUnits.DecimalFeet);
            var anchor = HangerViewModelUtils.GetNewAnchor(Anchor, rawDiameter);
            Length diameter = anchor?.Diameters.FirstOrDefault(d => d == rawDiameter);
            if (diameter is null)
            {
                diameter = rawDiameter;
            }
            // Assigning through DiameterLength rather than the field also builds the anchor and
            // hanger-to-hanger lists.
            DiameterLength = diameter;
        }

        /// <summary>
        /// Refills the existing collection so bindings to RodDiameters keep the same instance. If
        /// the current diameter is not among the new values, the first one is selected, which runs
        /// the full DiameterLength setter; otherwise only a refresh is raised.
        /// </summary>
        public void UpdateRodDiameters(List<DefaultItem> rodDiametersList)
        {
            rodDiameters.Clear();
            rodDiametersList.ForEach(rd => rodDiameters.Add(rd));
            if (!rodDiameters.Select(rd => rd.Value).Contains(DiameterLength))
            {
                DiameterLength = rodDiameters.First().Value as Length;
            }
            else
            {
                OnPropertyChanged(nameof(DiameterLength));
            }
        }

        /// <summary>
        /// The attachment offset is what remains of the rod length after subtracting the offsets of
        /// the tiers ForCovered passes to the callback, the channel height of the tier at index
        /// TierCover + TierStart - 1, and the bottom offset. Example: length 10, covered offsets 3,
        /// channel height 0.5 and bottom offset 1 give 5.5.
        /// </summary>
        public void UpdateAttachmentOffset(List<TierViewModel> tiers)
        {
            double coveredOffset = 0;
            var tierHeight = tiers[TierCover + TierStart - 1].GetTotalChannelHeight();
            ForCovered(tiers.Cast<TrapezeModel>().ToList(), tier => { coveredOffset += tier.Offset; });
            AttachmentOffset = Length - coveredOffset - tierHeight - OffsetBot;
        }

        public void UpdateRodCovering(int tierStart, int tierCover, IEnumerable<TierViewModel> tiers)
        {
            // When the rod length or any tier offset is VARIES_VALUE, the length is set to
            // VARIES_VALUE and only the covering is updated.
            var tiersVaries = tiers.Any(tier => tier.IsOffsetVaries);
            if (IsLengthVaries || tiersVaries)
            {
                Length = Static.Constants.VARIES_VALUE;
                TierCover = tierCover;
                TierStart = tierStart;
                return;
            }

            // The offsets of the tiers ForUncovered passes to the callback are summed before and
            // after TierCover and TierStart are assigned, and the length changes by the
            // difference. Example: 4 before and 2 after make the rod 2 longer.
            double prevOffset = 0, newOffset = 0;
            ForUncovered(tiers.Cast<TrapezeModel>().ToList(), tier => { prevOffset += tier.Offset; });
            TierCover = tierCover;
            TierStart = tierStart;
            ForUncovered(tiers.Cast<TrapezeModel>().ToList(), tier => { newOffset += tier.Offset; });
            Length = Length + prevOffset - newOffset;
            OnPropertyChanged(nameof(LengthLength));
        }
    }
}
