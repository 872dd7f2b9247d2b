/*
 * Exposes one hanger placement rule condition as bindable properties and keeps its dependent
 * choices consistent with each other. A change of WireRod re-picks the hanger type. A change of
 * HangerType then revalidates, in turn, rod size, channel size, washer style, primary anchors,
 * beam clamps and pipe clamp type, always writing the corrected values back to the wrapped
 * condition. The offered hanger types come from three tables keyed by rule assignment or duct
 * shape and are then filtered by the condition's size. Several getters write to the condition or
 * set Has… flags, so reading them has side effects. The constructor requires the parent's parent
 * to be a HangerPlacementRules_ViewModel.
 */
using DirectShapeControl.Model.Anchors.Management;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.UI.ViewModel.SelectLists;
using DirectShapeControl.UI.ViewModel.Utils;
using DirectShapeModel;
using DirectShapeModel.Enums;
using DirectShapeModel.Enums.CableHangers;
using DirectShapeModel.Hangers.Dimensions.Channels;
using DirectShapeModel.Hangers.Settings;
using DirectShapeModel.PrimaryAnchors;
using DirectShapeUI.ViewModel.Utils;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using Rules;
using Rules.Enums;
using Rules.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.UI.ViewModel.Rules
{
    /// <summary>
    /// Condition view model whose rule data is a dictionary from HangerRuleAssignment to lists of
    /// hanger placement conditions; V is the owning conditions container type required by the base
    /// class.
    /// </summary>
    public class HangerPlacementRulesCondition_ViewModel<V> :
        RulesCondition_ViewModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>, V>
        where V : IRulesConditions<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>>
    {
        /// <summary>
        /// Cast with as: yields null when the base RulesCondition is another type, and most members
        /// below dereference it without a null check.
        /// </summary>
        public HangerPlacementRulesCondition HangerPlacementRulesCondition => RulesCondition as HangerPlacementRulesCondition;
        public string RodAbbreviation => HangerPlacementRulesCondition?.RodAbbreviation;
        public SpacingAndOffsets_ViewModel SpacingAndOffsets
        {
            get
            {
                // Each read builds a new wrapper around the stored object, so bindings never see
                // the same instance twice.
                var viewModel = new SpacingAndOffsets_ViewModel(HangerPlacementRulesCondition.SpacingAndOffsets);
                // Forwards custom option changes to the parent collection, so views bound at the
                // parent level refresh when a spacing option changes.
                viewModel.CustomOptionChanged += (obj, propertyName) => { Parent.NotifyPropertyChanged(propertyName); };
                return viewModel;
            }
            set
            {
                // Copies the wrapped model back rather than keeping the wrapper, which the getter
                // would discard anyway.
                HangerPlacementRulesCondition.SpacingAndOffsets = value.SpacingAndOffsets;
                NotifyPropertyChanged();
            }
        }
        public DirectHangerPlacementRule_ViewModel MultiHangersRules
        {
            // Like SpacingAndOffsets, a fresh wrapper is made on every read.
            get => new DirectHangerPlacementRule_ViewModel(HangerPlacementRulesCondition.MultiHangersRules);
            set
            {
                HangerPlacementRulesCondition.MultiHangersRules = value.MultiHangersRules;
                NotifyPropertyChanged();
            }
        }
        public Length RodOffset
        {
            get => HangerPlacementRulesCondition.RodOffset;
            set
            {
                HangerPlacementRulesCondition.RodOffset = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// Secondary anchors depend on the chosen primary anchor description and the rod
        /// abbreviation, so both PrimaryAnchor and RodSize changes re-notify this list.
        /// </summary>
        public IEnumerable<DefaultItem> PossibleSecondaryAnchors => HangerViewModelUtils.GetPossibleSecondaryAnchors(HangerPlacementRulesCondition.TopHardwareDescription, HangerPlacementRulesCondition.RodAbbreviation);

        public IEnumerable<DefaultItem> PossibleSideBeamClamp =>
            GetPossibleClamps(DirectShapeConstants.BeamClampConstants.SideBeamClamps);
        /// <summary>
        /// STRAP returns no center clamps here, and GetPossibleClamps returns none for anything but
        /// WIRE or STRAP, so only WIRE can offer center clamps.
        /// </summary>
        public IEnumerable<DefaultItem> PossibleCenterBeamClamp =>
            (WireRod != WireRodTypes.STRAP) ? GetPossibleClamps(DirectShapeConstants.BeamClampConstants.CenterBeamClamps) : Enumerable.Empty<DefaultItem>();
        public WireSecondaryAnchorTypes SecondaryAnchor
        {
            get
            {
                // A stored LOOP_END is swapped for the first offered secondary anchor whenever any
                // are offered; the write happens silently inside the getter, without a change
                // notification.
                if (HangerPlacementRulesCondition?.SecondaryAnchorType == WireSecondaryAnchorTypes.LOOP_END && !PossibleSecondaryAnchors.IsNullOrEmpty())
                {
                    // Assumes the first item's Value holds a WireSecondaryAnchorTypes value, since
                    // it is cast straight to that enum.
                    HangerPlacementRulesCondition.SecondaryAnchorType = (WireSecondaryAnchorTypes)PossibleSecondaryAnchors.FirstOrDefault().Value;
                }
                return HangerPlacementRulesCondition.SecondaryAnchorType;
            }
            set
            {
                HangerPlacementRulesCondition.SecondaryAnchorType = value;
                NotifyPropertyChanged();
            }
        }
        public RodTopHardware SideBeamClamp
        {
            get => HangerPlacementRulesCondition.SideBeamClamp;
            set
            {
                HangerPlacementRulesCondition.SideBeamClamp = value;
                NotifyPropertyChanged();
            }
        }
        public RodTopHardware CenterBeamClamp
        {
            get => HangerPlacementRulesCondition.CenterBeamClamp;
            set
            {
                HangerPlacementRulesCondition.CenterBeamClamp = value;
                NotifyPropertyChanged();
            }
        }
        public string HangerType
        {
            get => HangerPlacementRulesCondition.HangerType;
            set
            {
                HangerPlacementRulesCondition.HangerType = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(PossibleRodSizes));
                SetFirstRodSizeIfNull();
                NotifyPropertyChanged(nameof(RodSize));
                NotifyPropertyChanged(nameof(PossibleWasherStyles));
                NotifyPropertyChanged(nameof(PossibleChannelSizes));
                TryUpdateChannelSize();
                SetFirstWasherStyleIfNull();
                NotifyPropertyChanged(nameof(WasherStyle));
                NotifyPropertyChanged(nameof(HasRodOffset));
                NotifyPropertyChanged(nameof(PossibleInsulationInserts));
                // Rebuilding primary anchors may also replace the selected anchor through
                // ProcessPrimaryAnchors.
                UpdataePossiblePrimaryAnchors();
                NotifyPropertyChanged(nameof(HasPossiblePrimaryAnchors));
                NotifyPropertyChanged(nameof(PrimaryAnchor));

                NotifyBeamClamps();
                // Runs last so the pipe clamp list and IsClampable reflect the new hanger type.
                UpdateClampType();
            }
        }
        public WireRodTypes WireRod
        {
            get => HangerPlacementRulesCondition.WireRod;
            set
            {
                HangerPlacementRulesCondition.WireRod = value;
                NotifyPropertyChanged();
                // The offered hanger types come from a different table per wire or rod choice, so
                // the list must refresh first.
                NotifyPropertyChanged(nameof(PossibleType));
                NotifyPropertyChanged(nameof(HasWireRodSelected));
                NotifyBeamClamps();
                // May assign HangerType, which runs the whole HangerType cascade; with no offered
                // type it sets HangerType to null.
                SetDefaultHangerType();
            }
        }
        /// <summary>
        /// Clamp selection needs both the parent rule allowing clamps and the trapeze view being
        /// active.
        /// </summary>
        public bool IsClampable => placementRules.IsClampable && IsTrapezeViewSelected;
        public DefaultItem RodSize
        {
            get
            {
                // Fills an empty abbreviation from the rod size display value before the item is
                // built, so the item never carries a null name.
                TrySetDefaultRodSizeValue();
                return new DefaultItem(HangerPlacementRulesCondition.RodAbbreviation, HangerPlacementRulesCondition.RodSize);
            }
            set
            {
                // A null selection is ignored, so when SetFirstRodSizeIfNull passes the first item
                // of an empty list the stored size stays unchanged.
                if (value == null)
                    return;
                HangerPlacementRulesCondition.RodAbbreviation = value.Name?.ToString();
                // Cast with as: a Value that is not a Length stores a null rod size.
                HangerPlacementRulesCondition.RodSize = value.Value as Length;
                // A new rod size only picks an anchor pair when no primary anchor is stored yet;
                // an existing anchor is kept and revalidated by UpdataePossiblePrimaryAnchors.
                if (string.IsNullOrEmpty(HangerPlacementRulesCondition?.TopHardwareDescription))
                {
                    AssignFirstValidPairOfAnchors();
                }
                NotifyPropertyChanged();
                UpdataePossiblePrimaryAnchors();
                NotifyPropertyChanged(nameof(PossibleSecondaryAnchors));
                NotifyPropertyChanged(nameof(HasPossibleSecondaryAnchor));
                NotifyPropertyChanged(nameof(HasPossiblePrimaryAnchors));
            }
        }
        public List<DefaultItem> PossibleRodSizes
        {
            get
            {
                // With no hanger type an empty list is returned and HasPossibleRodSizes keeps its
                // previous value.
                if (string.IsNullOrEmpty(HangerType))
                {
                    return new List<DefaultItem>();
                }

                List<DefaultItem> possibleSizes = HangerViewModelUtils.GetDiameterDefaultItemsByHangerType(HangerType);
                // Reading this list updates HasPossibleRodSizes and may replace the stored rod
                // size.
                HasPossibleRodSizes = possibleSizes.Any();

                SetFirstRodSizeIfNull(possibleSizes);

                return possibleSizes;
            }
        }
        public string PrimaryAnchor
        {
            // Reading can itself assign a primary anchor when none is stored; see
            // GetPrimaryAnchor.
            get => GetPrimaryAnchor();
            set
            {
                // Null selections, such as those a list control sends when its items are replaced,
                // are ignored.
                if (value != null)
                {
                    SetPrimaryAnchor(value);
                }
            }
        }
        public List<string> PossiblePrimaryAnchors
        {
            get => Get<List<string>>();
            // Besides this list, the setter also raises PrimaryAnchor so the selection is re-read
            // against the new list.
            set => SetNotify(value, nameof(PrimaryAnchor), nameof(PossiblePrimaryAnchors));
        }

        /// <summary>
        /// Null and empty lists both count as having no anchors.
        /// </summary>
        public bool HasPossiblePrimaryAnchors => PossiblePrimaryAnchors?.Any() ?? false;

        public bool HasPossibleRodSizes
        {
            get => Get<bool>();
            set => SetNotify(value);
        }
        public WasherTypes WasherStyle
        {
            get => HangerPlacementRulesCondition.WasherStyle;
            set
            {
                HangerPlacementRulesCondition.WasherStyle = value;
                NotifyPropertyChanged();
            }
        }
        public List<WasherTypes> PossibleWasherStyles
        {
            get
            {
                var possibleStyles = HangerSettings.GetPossibleWasherStyles(HangerType).ToList();
                // Like the rod size list, reading this updates its Has… flag as a side effect.
                HasPossibleWasherStyles = possibleStyles.Any();
                return possibleStyles;
            }
        }
        public bool HasPossibleWasherStyles
        {
            get => Get<bool>();
            set => SetNotify(value);
        }
        public ChannelSize ChannelSize
        {
            get => HangerPlacementRulesCondition.TierSize;
            set
            {
                HangerPlacementRulesCondition.TierSize = value;
                NotifyPropertyChanged();
            }
        }
        public List<DefaultItem> PossibleChannelSizes
        {
            get
            {
                var possibleSizes = HangerSettings.GetPossibleChannelSizes(HangerType);
                // HasPossibleChannelSizes is only refreshed when this list is read.
                HasPossibleChannelSizes = possibleSizes.Count > 0;
                return possibleSizes;
            }
        }
        public bool HasPossibleChannelSizes
        {
            get => Get<bool>();
            set => SetNotify(value);
        }
        public bool HasWireRodSelected => WireRod != WireRodTypes.None;
        /// <summary>
        /// Updated only when PossibleType is read, so it is stale until that getter runs.
        /// </summary>
        public bool HasAnyPossibleType { get; private set; } = false;
        public bool IsHangerTypeSelectionAvailable => HasWireRodSelected && HasAnyPossibleType;
        public bool IsPossibleTypeAvailable => HasWireRodSelected && !HasAnyPossibleType;
        public InsulationInsertsTypes InsulationInsert
        {
            get => HangerPlacementRulesCondition.InsulationInsert;
            set
            {
                HangerPlacementRulesCondition.InsulationInsert = value;
                NotifyPropertyChanged();
            }
        }
        public List<InsulationInsertsTypes> PossibleInsulationInserts
        {
            get
            {
                var possibleInserts = HangerSettings.GetPossibleInsulationInserts(HangerType);
                // A choice is offered only when more than one insert exists; a single option is
                // applied without being offered.
                HasPossibleInsulationInserts = possibleInserts?.Count > 1;

                // The getter resets an insert that the current hanger type does not allow; with an
                // empty list FirstOrDefault gives the enum's default value.
                if (!possibleInserts.Contains(InsulationInsert))
                {
                    InsulationInsert = possibleInserts.FirstOrDefault();
                }
                return possibleInserts;
            }
        }
        public bool HasPossibleInsulationInserts
        {
            get => Get<bool>();
            // AreInsulationInsertsAvailable depends on this flag, so it is notified with it.
            set => SetNotify(value, new List<string> { nameof(AreInsulationInsertsAvailable) });
        }
        public bool AreInsulationInsertsAvailable => HasPossibleInsulationInserts && IncludeInsulation;
        public bool IncludeInsulation
        {
            get => HangerPlacementRulesCondition.IncludeInsulation;
            set
            {
                HangerPlacementRulesCondition.IncludeInsulation = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(AreInsulationInsertsAvailable));
                // Also tells the parent collection and clears the insert when inserts are no
                // longer available.
                UpdateGlobalIncludeInsulation();
            }
        }
        public bool HasRodOffset => HangerSettings.HasRodOffset(HangerType);
        /// <summary>
        /// Requires both that the hanger type takes a wire attachment and that at least one
        /// secondary anchor exists.
        /// </summary>
        public bool HasPossibleSecondaryAnchor => CableHangerSettings.HasWireAttachment(HangerType) ? PossibleSecondaryAnchors?.Any() ?? false : false;
        public bool HasSideBeamClamp => PossibleSideBeamClamp?.Any() ?? false;
        public bool HasCenterBeamClamp => PossibleCenterBeamClamp?.Any() ?? false;
        public bool IsTrapezeViewSelected { get; }
        public bool IsFlexDuct { get; }

        public List<string> PossibleType
        {
            get
            {
                // Types are filtered by the condition's size, so a size too large for every type
                // yields an empty list.
                List<string> possibleTypes = FilterBySelectedSize(GetPosibleTypes());
                // Reading the list refreshes HasAnyPossibleType and the two availability flags
                // that depend on it.
                HasAnyPossibleType = possibleTypes?.Count > 0;
                NotifyPropertyChanged(nameof(IsHangerTypeSelectionAvailable));
                NotifyPropertyChanged(nameof(IsPossibleTypeAvailable));
                return possibleTypes;
            }
        }
        /// <summary>
        /// A changed size range changes which types fit their maximum size, so the offered types
        /// are re-read; the stored HangerType is not re-picked here.
        /// </summary>
        public override void UpdateUsedSizesRanges(Length fromOldValue, Length fromNewValue, Length toOldValue)
        {
            base.UpdateUsedSizesRanges(fromOldValue, fromNewValue, toOldValue);
            NotifyPropertyChanged(nameof(PossibleType));
        }


        /// <summary>
        /// Key into the type tables: a duct rule uses its duct shape, any other rule its current
        /// hanger assignment. Every value this can take must be a key of all three tables or the
        /// lookup in GetPosibleTypes throws KeyNotFoundException.
        /// </summary>
        private System.Enum CurrentType => placementRules.IsDuctRule ? placementRules.DuctShapeType : (System.Enum)placementRules.CurrentHangerType;
        

        /// <summary>
        /// Wire hanger types per key; each value is the string list GetDescriptionsList produces
        /// from the listed enum types, and these strings become the HangerType values.
        /// </summary>
        private readonly Dictionary<Enum, List<string>> possibleWiredTypes = new Dictionary<Enum, List<string>>
        {
            { HangerRuleAssignment.SINGLE, new List<System.Type>()
            {
                typeof(CableStrapHangerTypes),
                typeof(CableClevisHangerTypes)
            }.GetDescriptionsList()},
            { HangerRuleAssignment.MUlTIPLE, new List<System.Type>()
            {
                typeof(CableMultiTierHangerTypes)
            }.GetDescriptionsList()},
            { DuctShapeType.SQUARE, new List<System.Type>()
            {
                typeof(CableMultiTierHangerTypes),
                typeof(CableSquareLockHangerTypes)
            }.GetDescriptionsList()},
            { DuctShapeType.ROUND, new List<System.Type>()
            {
                typeof(CableStrapHangerTypes),
                typeof(CableMultiTierHangerTypes)
            }.GetDescriptionsList()},
            { DuctShapeType.OVAL,  new List<System.Type>()
            {
                typeof(CableMultiTierHangerTypes)
            }.GetDescriptionsList()},
            { DuctShapeType.FLEX,  new List<System.Type>()
            {
                typeof(CableStrapHangerTypes)
            }.GetDescriptionsList()}
        };

        /// <summary>
        /// Rod hanger types per key. FLEX has an empty list, so a rodded flex duct offers no types;
        /// PossibleWireRods does not offer ROD for flex ducts.
        /// </summary>
        private readonly Dictionary<Enum, List<string>> possibleRoddedTypes = new Dictionary<Enum, List<string>>
        {
            { HangerRuleAssignment.SINGLE, new List<System.Type>()
            {
                typeof(AdjustableSwivelRingHangerTypes),
                typeof(PipeConduitClampHangerTypes),
                typeof(BandHangerTypes),
                typeof(ClevisHangerTypes),
                typeof(JHangerTypes),
                typeof(PipeRollerHangerTypes),
                typeof(SplitRingHangerTypes)
            }.GetDescriptionsList()},
            { HangerRuleAssignment.MUlTIPLE, new List<System.Type>()
            {
                typeof(TrapezeHangerTierTypes)
            }.GetDescriptionsList()},
            { DuctShapeType.SQUARE, new List<System.Type>()
            {
                typeof(TrapezeHangerTierTypes),
                typeof(FullStrapHangerTypes),
                typeof(HalfStrapHangerTypes)
            }.GetDescriptionsList()},
            { DuctShapeType.ROUND, new List<System.Type>()
            {
                typeof(TrapezeHangerTierTypes),
                typeof(TearDropHangerTypes),
                typeof(SplitRingStrapHangerTypes)
            }.GetDescriptionsList()},
            { DuctShapeType.OVAL,  new List<System.Type>()
            {
                typeof(TrapezeHangerTierTypes),
            }.GetDescriptionsList()},
            { DuctShapeType.FLEX,  new List<System.Type>()
            {
            }.GetDescriptionsList()}
        };

        /// <summary>
        /// Strap hanger types per key. MUlTIPLE and OVAL are empty; PossibleWireRods does not offer
        /// STRAP for non-duct MUlTIPLE rules.
        /// </summary>
        private readonly Dictionary<Enum, List<string>> possibleStrapHangerTypes = new Dictionary<Enum, List<string>>
        {
            { HangerRuleAssignment.SINGLE, new List<System.Type>()
            {
                typeof(FullStrapHangerTypes),
                typeof(HalfStrapHangerTypes),
                typeof(RoundStrapHangerTypes)
            }.GetDescriptionsList()},
            { HangerRuleAssignment.MUlTIPLE, new List<System.Type>()
            {
            }.GetDescriptionsList()},
            { DuctShapeType.SQUARE, new List<System.Type>()
            {
                typeof(FullStrapHangerTypes),
                typeof(HalfStrapHangerTypes)
            }.GetDescriptionsList()},
            { DuctShapeType.ROUND, new List<System.Type>()
            {
                typeof(RoundStrapHangerTypes)
            }.GetDescriptionsList()},
            { DuctShapeType.OVAL,   new List<System.Type>()
            {
            }.GetDescriptionsList()},
            { DuctShapeType.FLEX,  new List<System.Type>()
            {
                typeof(RoundStrapHangerTypes)
            }.GetDescriptionsList()}
        };




        /// <summary>
        /// placementRules must be set first because IsTrapezeViewSelected, IsFlexDuct and
        /// CurrentType read it. SetDefaultHangerType runs last and may assign HangerType, which
        /// runs the full dependent cascade on the initialised state.
        /// </summary>
        public HangerPlacementRulesCondition_ViewModel(
            RulesCondition rulesCondition,
            RulesConditions_ViewModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>, V> parent)
            :
            base(rulesCondition, parent)
        {
            // The grandparent must be a HangerPlacementRules_ViewModel; otherwise placementRules
            // is null and the next line throws a NullReferenceException.
            placementRules = Parent.Parent as HangerPlacementRules_ViewModel;
            IsTrapezeViewSelected = placementRules.IsTrapezeViewSelected;
            IsFlexDuct = HangerViewModelUtils.GetsIsFlexDuctFlag(placementRules.IsDuctRule, placementRules.DuctShapeType);
            UpdataePossiblePrimaryAnchors();
            UpdateClampType();
            UpdatInsulationInserts();
            SetDefaultHangerType();
        }

        private void UpdataePossiblePrimaryAnchors()
        {
            // The list depends on wire or rod choice, rod size and abbreviation; after it is
            // stored, ProcessPrimaryAnchors moves the selection onto it.
            PossiblePrimaryAnchors = HangerViewModelUtils.GetPossiblePrimaryAnchors(WireRod, HangerPlacementRulesCondition.RodSize, RodAbbreviation).ToList();
            ProcessPrimaryAnchors();
        }

        private void SetFirstRodSizeIfNull()
        {
            SetFirstRodSizeIfNull(HangerViewModelUtils.GetDiameterDefaultItemsByHangerType(HangerType));
        }

        /// <summary>
        /// Replaces the stored rod size with the first possible one, which can be null, when it is
        /// null or not among the possible sizes.
        /// </summary>
        private void SetFirstRodSizeIfNull(List<DefaultItem> possibleRootSizes)
        {
            Length currentRodSize = HangerPlacementRulesCondition.RodSize;
            // Sizes are compared in decimal feet with a 0.001 tolerance. For example, a stored
            // 0.0420 ft against an offered 0.041667 ft differs by about 0.00033 and is kept.
            if (currentRodSize == null ||
                !possibleRootSizes.Select(item => item.Value as Length).Any(x => ScalarMath.IsAlmostEqualTo(x[LengthUnits.DecimalFeet], currentRodSize[LengthUnits.DecimalFeet], 0.001)))
            {
                // Goes through the RodSize setter so abbreviation, anchors and notifications
                // follow; a null first item leaves the stored size in place.
                RodSize = possibleRootSizes.FirstOrDefault();
            }
        }
        private void SetFirstWasherStyleIfNull()
        {
            var possibleTypes = HangerSettings.GetPossibleWasherStyles(HangerType).ToList();
            var currentStyle = HangerPlacementRulesCondition.WasherStyle;
            // Assigned through the setter so the view is notified; an empty list yields the enum's
            // default value.
            if (!possibleTypes.Contains(currentStyle))
            {
                WasherStyle = possibleTypes.FirstOrDefault();
            }
        }
        private void ProcessPrimaryAnchors()
        {
            // Reading PrimaryAnchor may already assign the first valid anchor pair when none is
            // stored.
            var currentPrimaryAnchor = PrimaryAnchor;
            var possiblePrimaryAnchors = PossiblePrimaryAnchors;
            // Nothing to reconcile when no anchors are offered or none is selected.
            if (possiblePrimaryAnchors.Count == 0 || string.IsNullOrEmpty(currentPrimaryAnchor))
            {
                return;
            }

            if (!possiblePrimaryAnchors.Contains(currentPrimaryAnchor))
            {
                // A stored value may be an anchor key rather than a description, so it is resolved
                // to the anchor's Description before being compared again.
                var anchorDirectShape = AnchorManager.GetInstance().GetAnchor(currentPrimaryAnchor);
                if (anchorDirectShape != null)
                {
                    currentPrimaryAnchor = anchorDirectShape.Description;
                }
                if(!possiblePrimaryAnchors.Contains(currentPrimaryAnchor))
                {
                    // Falls back to the first offered anchor; the list is known to be non-empty
                    // here.
                    currentPrimaryAnchor = possiblePrimaryAnchors.First();
                }
                // Goes through the setter, which stores the hardware type and raises the anchor
                // notifications.
                PrimaryAnchor = currentPrimaryAnchor;
            }
        }

        private void UpdateClampType()
        {
            AvailableClampTypes = HangerSettings.GetPossibleClampTypes(HangerType);
            // A clamp type the new hanger type does not allow is replaced by the first allowed
            // one.
            if (!AvailableClampTypes.Contains(PipeClampType))
            {
                PipeClampType = AvailableClampTypes.FirstOrDefault();
            }
            // Raised even when nothing changed, since the clamp list itself was replaced.
            NotifyPropertyChanged(nameof(PipeClampType));
            NotifyPropertyChanged(nameof(IsClampable));
        }

        private void UpdateGlobalIncludeInsulation()
        {
            Parent.NotifyPropertyChanged(nameof(IncludeInsulation));
            Parent.NotifyPropertyChanged(nameof(AreInsulationInsertsAvailable));
            UpdatInsulationInserts();
        }

        private void UpdatInsulationInserts()
        {
            // Clears the insert when inserts exist but are not offered, for example when
            // IncludeInsulation is false or only one insert exists. Reading
            // PossibleInsulationInserts here may already have reset the insert to a valid one.
            if (PossibleInsulationInserts.Count > 0 && !AreInsulationInsertsAvailable)
            {
                InsulationInsert = InsulationInsertsTypes.None;
            }
        }

        private string GetPrimaryAnchor()
        {
            var primaryAnchor = HangerPlacementRulesCondition?.TopHardwareDescription;
            if (string.IsNullOrEmpty(HangerPlacementRulesCondition?.TopHardwareDescription))
            {
                AssignFirstValidPairOfAnchors();
                // When no valid pair was found, the first offered anchor is returned for display
                // without being stored.
                primaryAnchor = HangerPlacementRulesCondition?.TopHardwareDescription ?? PossiblePrimaryAnchors?.FirstOrDefault();
            }
            return primaryAnchor;
        }

        private void AssignFirstValidPairOfAnchors()
        {
            var possiblesAnchors = PossiblePrimaryAnchors.ToList();
            if (possiblesAnchors.IsNullOrEmpty())
            {
                return;
            }

            // With WIRE any anchor qualifies; otherwise an anchor is chosen only if it has at
            // least one secondary anchor for the current rod abbreviation.
            var primaryAnchor = possiblesAnchors.FirstOrDefault(anchor =>
                HangerPlacementRulesCondition.WireRod == WireRodTypes.WIRE ||
                HangerViewModelUtils.GetPossibleSecondaryAnchors(anchor, HangerPlacementRulesCondition?.RodAbbreviation).Any());
            if (primaryAnchor != null)
            {
                SetPrimaryAnchor(primaryAnchor);
            }
        }

        private void SetPrimaryAnchor(string anchor)
        {
            // Hardware type and description are stored together, so the condition never holds a
            // description whose hardware type was not derived from it.
            HangerPlacementRulesCondition.RodTopHardware = PrimaryAnchorManager.GetHardwareType(anchor);
            HangerPlacementRulesCondition.TopHardwareDescription = anchor;
            NotifyPrimaryAnchorChange();
        }

        /// <summary>
        /// Secondary anchor lists, flags and selection all depend on the primary anchor, so they
        /// are re-read together.
        /// </summary>
        private void NotifyPrimaryAnchorChange()
        {
            NotifyPropertyChanged(nameof(PrimaryAnchor));
            NotifyPropertyChanged(nameof(PossibleSecondaryAnchors));
            NotifyPropertyChanged(nameof(HasPossibleSecondaryAnchor));
            NotifyPropertyChanged(nameof(SecondaryAnchor));
        }
        private void NotifyBeamClamps()
        {
            NotifyPropertyChanged(nameof(PossibleSideBeamClamp));
            NotifyPropertyChanged(nameof(PossibleCenterBeamClamp));
            NotifyPropertyChanged(nameof(SideBeamClamp));
            NotifyPropertyChanged(nameof(CenterBeamClamp));
            NotifyPropertyChanged(nameof(HasSideBeamClamp));
            NotifyPropertyChanged(nameof(HasCenterBeamClamp));
        }

        private IEnumerable<DefaultItem> GetPossibleClamps(IEnumerable<DirectShapeModel.Enums.RodTopHardware> hardwares)
        {
            // ROD and None get no beam clamps.
            if (WireRod != WireRodTypes.WIRE && WireRod != WireRodTypes.STRAP)
            {
                return Enumerable.Empty<DefaultItem>();
            }

            return DirectShapeUI.ViewModel.Utils.EnumUtilities.ToDefaultItems<DirectShapeModel.Enums.RodTopHardware>(hardwares);
        }

        private void TrySetDefaultRodSizeValue()
        {
            if (string.IsNullOrEmpty(HangerPlacementRulesCondition.RodAbbreviation))
            {
                // Without a rod size the abbreviation becomes empty, so this fallback is tried
                // again on every read.
                HangerPlacementRulesCondition.RodAbbreviation = HangerPlacementRulesCondition.RodSize?.DisplayValue ?? string.Empty;
            }
        }

        private void SetDefaultHangerType()
        {
            // Each PossibleType read recomputes and filters the list and raises availability
            // notifications.
            if (PossibleType != null && PossibleType.Any())
            {
                if (string.IsNullOrEmpty(HangerType) || !PossibleType.Contains(HangerType))
                {
                    // Keeps a valid existing type; otherwise the first offered one is taken, and
                    // assigning it triggers the HangerType cascade.
                    HangerType = PossibleType[0];
                }
            }
            else
            {
                // With no offered type the hanger type is cleared, which also runs the HangerType
                // cascade with a null type.
                HangerType = null;
            }
        }

        /// <summary>
        /// Keeps only the types whose maximum size can take the size of this condition. A
        /// TO condition is measured by its end Size (Condition.Size), and any other by the model Size.
        /// </summary>
        private List<string> FilterBySelectedSize(List<string> possibleTypes)
        {
            List<string> filteredTypes = new List<string>();
            Length rodSize = Model.Condition.Operator == ConditionOperators.TO ? Model.Condition.Size : Model.Size;
            if (rodSize == null)
            {
                // No size means no type can be checked, so nothing is offered and
                // SetDefaultHangerType clears the hanger type.
                return filteredTypes;
            }

            foreach (string possibleType in possibleTypes)
            {
                Length maxSize = HangerSettings.GetMaxSize(possibleType);
                // The comparison is inclusive: a size equal to a type's maximum keeps that type.
                if (rodSize.IsLessThanEqualTo(maxSize))
                {
                    filteredTypes.Add(possibleType);
                }
            }

            return filteredTypes;
        }

        private void TryUpdateChannelSize()
        {
            ChannelSize currentChannelSizes = HangerPlacementRulesCondition.TierSize;
            // A channel size missing from the new hanger type's options is replaced.
            if (currentChannelSizes == null ||
                !PossibleChannelSizes.Any(pd => (pd.Value as ChannelSize).Equals(currentChannelSizes)))
            {
                // Preference order: the channel dimensions' default depth for the hanger type,
                // then the first offered size, then null.
                var channelDimension = ChannelManager.GetInstance().GetChannelDimensionsByTypeString(HangerType);
                ChannelSize = channelDimension != null ? channelDimension.DefaultChannelDepth :
                    (PossibleChannelSizes.IsNullOrEmpty() ? null : PossibleChannelSizes.FirstOrDefault().Value as ChannelSize);
            }
        }

        private List<string> GetPosibleTypes()
        {
            // The wire or rod choice selects the table and CurrentType the entry; None offers no
            // types.
            switch (WireRod)
            {
                case WireRodTypes.WIRE:
                    return possibleWiredTypes[CurrentType];
                case WireRodTypes.ROD:
                    return possibleRoddedTypes[CurrentType];
                case WireRodTypes.STRAP:
                    return possibleStrapHangerTypes[CurrentType];
                default:
                    return new List<string>();
            }
        }

        public IEnumerable<WireRodTypes> PossibleWireRods => GetPossibleWireRods();
        private IEnumerable<WireRodTypes> GetPossibleWireRods()
        {
            IEnumerable<WireRodTypes> possibleRods;
            // Flex ducts allow only strap or wire.
            if (placementRules.IsDuctRule && placementRules.DuctShapeType == DuctShapeType.FLEX)
            {
                possibleRods = new[] { WireRodTypes.STRAP, WireRodTypes.WIRE };
            }
            else if (!placementRules.IsDuctRule && String.Equals(CurrentType.ToString(), "MUlTIPLE"))
            {
                // The string comparison matches the HangerRuleAssignment.MUlTIPLE name as spelled,
                // so non-duct multiple assignments exclude STRAP, whose table entry is empty.
                possibleRods = Enum.GetValues(typeof(WireRodTypes))
                     .Cast<WireRodTypes>()
                     .Where(x => x != WireRodTypes.None && x != WireRodTypes.STRAP);
            }
            else
            {
                // Every other case offers all wire or rod values except None.
                possibleRods = Enum.GetValues(typeof(WireRodTypes))
                    .Cast<WireRodTypes>()
                    .Where(x => x != WireRodTypes.None);
            }
            return possibleRods;
        }

        public IEnumerable<string> AvailableClampTypes
        {
            // Loaded lazily on first read; UpdateClampType replaces it whenever the hanger type
            // changes.
            get => availableClampTypes == null
                ? availableClampTypes = HangerSettings.GetPossibleClampTypes(HangerType)
                : availableClampTypes;
            set
            {
                availableClampTypes = value;
                NotifyPropertyChanged();
            }
        }

        public string PipeClampType
        {
            // Stored as an enum but exposed as its description string, matching the strings in
            // AvailableClampTypes.
            get => HangerPlacementRulesCondition.PipeClampType.GetDescription();
            set
            {
                // A description that matches no PipeClampTypes value stores the enum's default
                // value.
                HangerPlacementRulesCondition.PipeClampType = value.GetByDescription<PipeClampTypes>().GetValueOrDefault();
                NotifyPropertyChanged();
            }
        }

        private IEnumerable<string> availableClampTypes;


        /// <summary>
        /// Set once in the constructor; supplies the duct shape, rule assignment, trapeze view and
        /// clamp settings.
        /// </summary>
        private readonly HangerPlacementRules_ViewModel placementRules;
    }
}
