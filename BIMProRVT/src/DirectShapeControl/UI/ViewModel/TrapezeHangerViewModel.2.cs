/*
 * Binds the trapeze hanger editor to one TrapezeHangerSettings model, with up to three rods (left,
 * an optional center, and right), each shown through value, override and varies properties. Every
 * setter writes into the model and raises notifications for itself and for values derived from it,
 * such as the anchor list, which depends on rod diameter. UpdateBySettings merges a
 * multi-selection into this one model, rebuilds the tiers and rods, and then calls
 * RefreshRodsSettings, which reloads attachment lists, coupler products, anchor lists and clamp
 * choices rod by rod. The advanced trapeze dialog goes through a shared controller that receives
 * the current rods and tiers, and a save callback writes the edited ones back.
 */
using DirectShapeControl.Model;
using DirectShapeControl.Model.Couplers;
using DirectShapeControl.Model.Couplers.Management;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Static;
using DirectShapeControl.UI.ViewModel.Dialogs;
using DirectShapeControl.UI.ViewModel.SelectLists;
using DirectShapeControl.UI.ViewModel.Utils;
using DirectShapeModel.Enums;
using BradeLia.Logging;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.ViewModels;
using EvteRex.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using static DirectShapeControl.Static.Constants;
using static DirectShapeModel.Static.DirectShapeConstants.BeamClampConstants;

namespace DirectShapeControl.UI.ViewModel
{
    /// <summary>
    /// Exported through MEF under the hanger view model contract, so it can be found together with
    /// the other hanger view models; ViewModelType tells this one apart as the trapeze.
    /// </summary>
    [Export(typeof(IHangerViewModel))]
    public class TrapezeHangerViewModel : IViewModel, ViewModel<TrapezeHangerSettings>, IHangerViewModel
    {
        /// <summary>
        /// Raised only from the advanced dialog's save callback, after the rods, tiers, derived
        /// lists and vertical offset have been updated.
        /// </summary>
        public EventHandler OnTrapezeSettingSave;

        /// <summary>
        /// Reloaded from the coupler manager on every RefreshRodsSettings call and filtered by each
        /// rod's diameter in the three coupler list getters.
        /// </summary>
        private List<CouplerProduct> couplerProducts;

        private List<string> hangerToHangerAttachmentList;

        /// <summary>
        /// Backing lists for each rod's anchor choices. They are replaced whenever that rod's
        /// diameter is set or the rods are refreshed, and the public getters return copies.
        /// </summary>
        private List<string> anchorsLeftList;
        private List<string> anchorsRightList;
        private List<string> anchorsCenterList;

        /// <summary>
        /// Tiers is rebuilt after a multi-selection update and after an advanced dialog save.
        /// rodDiameters is built from the tier types, in the constructor and in UpdateBySettings.
        /// </summary>
        private List<DefaultItem> tiers;
        private List<DefaultItem> rodDiameters;

        /// <summary>
        /// Read by the can-execute check of OpenTrapezeSettingsCommand, so at most one advanced
        /// dialog can be started at a time.
        /// </summary>
        private bool isAdvancedSettingsWindowOpened;

        public TrapezeHangerSettings Model { get; }
        public ICommand OpenAttachmentCommand { get; private set; }
        public ICommand OpenTrapezeSettingsCommand { get; private set; }

        public HangerTypes ViewModelType => HangerTypes.TRAPEZE;

        /// <summary>
        /// Fixed values that mark this view model as neither a mono rod nor a duct strap hanger.
        /// </summary>
        public bool IsMonoRodType => false;

        public bool IsDuctStrapType => false;

        public HangerSettings AllProperties => Model.Clone();

        public bool IsAdvancedSettingsWindowOpened
        {
            get => isAdvancedSettingsWindowOpened;
            set
            {
                isAdvancedSettingsWindowOpened = value;
                NotifyPropertyChanged(nameof(IsAdvancedSettingsWindowOpened));
            }
        }

        public List<string> AnchorsLeftList
        {
            // ToList makes a new list on every read, so a caller cannot change the backing list.
            // Before the first assignment the getter returns null.
            get => anchorsLeftList?.ToList();
            set
            {
                anchorsLeftList = value;
                NotifyPropertyChanged(nameof(AnchorsLeftList));
                // Whenever the new list lacks the current anchor, or the anchor is the
                // different-values marker, the first entry is picked. An empty list gives null
                // here.
                if (!anchorsLeftList.Contains(AnchorLeft) || AnchorLeft == DIFFERENT_VALUES)
                {
                    AnchorLeft = anchorsLeftList.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Uses the same rule as the left list: the current right anchor is kept only when the new
        /// list still offers it and it is not the different-values marker.
        /// </summary>
        public List<string> AnchorsRightList
        {
            get => anchorsRightList?.ToList();
            set
            {
                anchorsRightList = value;
                NotifyPropertyChanged(nameof(AnchorsRightList));
                if (!anchorsRightList.Contains(AnchorRight) || AnchorRight == DIFFERENT_VALUES)
                {
                    AnchorRight = anchorsRightList.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// The center list follows the same rule. Its setter runs only when the center rod's
        /// diameter is set or the center rod is refreshed.
        /// </summary>
        public List<string> AnchorsCenterList
        {
            get => anchorsCenterList?.ToList();
            set
            {
                anchorsCenterList = value;
                NotifyPropertyChanged(nameof(AnchorsCenterList));
                if (!anchorsCenterList.Contains(AnchorCenter) || AnchorCenter == DIFFERENT_VALUES)
                {
                    AnchorCenter = anchorsCenterList.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Rod names come from the shared pattern plus a position number, and the left rod is
        /// always number 1.
        /// </summary>
        public string LeftRodName => string.Format(Rods.NAME_PATTERN, 1);

        /// <summary>
        /// Rods are numbered left to right, so the right rod takes number 3 when a center rod sits
        /// between.
        /// </summary>
        public string RightRodName => HasCenterRod ? string.Format(Rods.NAME_PATTERN, 3) : string.Format(Rods.NAME_PATTERN, 2);

        /// <summary>
        /// The center rod takes number 2, and RightRodName moves to 3 whenever a center rod is
        /// present.
        /// </summary>
        public string CenterRodName => string.Format(Rods.NAME_PATTERN, 2);

        /// <summary>
        /// Set only here in the class, from the constructor and from UpdateBySettings, both times
        /// from the current tier types. Its setter makes each rod's diameter agree with the new
        /// list.
        /// </summary>
        public List<DefaultItem> RodDiameters
        {
            get => rodDiameters;
            private set
            {
                rodDiameters = value;
                NotifyPropertyChanged(nameof(RodDiameters));

                // Each rod keeps its diameter if it is still offered; otherwise it falls back to
                // the first item. The setter then rebuilds that rod's anchor list. An empty list
                // makes FirstOrDefault return null and throw on .Value.
                if (!rodDiameters.Select(rd => rd.Value).Contains(RodLeftDiameter))
                {
                    // Assigning through the property rather than the model also rebuilds the left
                    // anchor list and refreshes the hanger-to-hanger flag.
                    RodLeftDiameter = rodDiameters.FirstOrDefault().Value as Length;
                }
                else
                {
                    // When the diameter is kept, the binding is still refreshed so it matches
                    // against the new list of items.
                    NotifyPropertyChanged(nameof(RodLeftDiameter));
                }

                if (!rodDiameters.Select(rd => rd.Value).Contains(RodRightDiameter))
                {
                    RodRightDiameter = rodDiameters.FirstOrDefault().Value as Length;
                }
                else
                {
                    NotifyPropertyChanged(nameof(RodRightDiameter));
                }

                // The center rod is reset only when it exists; otherwise just a change
                // notification is raised.
                if (HasCenterRod && !rodDiameters.Select(rd => rd.Value).Contains(RodCenterDiameter))
                {
                    RodCenterDiameter = rodDiameters.FirstOrDefault().Value as Length;
                }
                else
                {
                    NotifyPropertyChanged(nameof(RodCenterDiameter));
                }
            }
        }

        public Length RodLeftDiameter
        {
            // A missing rod reads as zero diameter, so bindings never see null.
            get => new Length(Model.LeftRod?.Diameter ?? 0, LengthUnits.FractionalFootInches);
            set
            {
                // A null value is ignored completely: no model change, no anchor list rebuild and
                // no notification.
                if (value != null)
                {
                    // Without a left rod the diameter is not stored, but the anchor list is still
                    // rebuilt from the requested value.
                    if (Model.LeftRod != null)
                    {
                        Model.LeftRod.Diameter = value.Value;
                    }

                    // Anchor choices depend on diameter, so the list is rebuilt here. Its setter
                    // may then move AnchorLeft to the first entry, which can in turn change the
                    // rod's top hardware.
                    AnchorsLeftList = HangerViewModelUtils.GetAnchorsList(value);
                    // Raised after the diameter and anchor changes so the hanger-to-hanger
                    // controls read the rod's updated state.
                    NotifyPropertyChanged(nameof(IsLeftHangerToHangerAttachment));

                    NotifyPropertyChanged(nameof(RodLeftDiameter));
                }
            }
        }

        public Length RodRightDiameter
        {
            get => new Length(Model.RightRod?.Diameter ?? 0, LengthUnits.FractionalFootInches);
            set
            {
                if (value != null)
                {
                    if (Model.RightRod != null)
                    {
                        // The right rod's shift moves against the change in diameter. For example,
                        // a diameter going from 0.03 to 0.04 lowers Shift by 0.01. This must run
                        // before the new diameter is stored, because it reads the old value.
                        Model.RightRod.Shift -= value.Value - Model.RightRod.Diameter;
                        Model.RightRod.Diameter = value.Value;
                    }

                    // The right anchor list is rebuilt after the shift and diameter have been
                    // stored, so an anchor reset that follows sees the new diameter.
                    AnchorsRightList = HangerViewModelUtils.GetAnchorsList(value);
                    NotifyPropertyChanged(nameof(IsRightHangerToHangerAttachment));

                    NotifyPropertyChanged(nameof(RodRightDiameter));
                }
            }
        }

        public Length RodCenterDiameter
        {
            get => new Length(Model.CenterRod?.Diameter ?? 0, LengthUnits.FractionalFootInches);
            set
            {
                // Same flow as the left rod, with no shift adjustment, because only the right
                // rod's setter changes Shift.
                if (value != null)
                {
                    if (Model.CenterRod != null)
                    {
                        Model.CenterRod.Diameter = value.Value;
                    }

                    AnchorsCenterList = HangerViewModelUtils.GetAnchorsList(value);
                    NotifyPropertyChanged(nameof(IsCenterHangerToHangerAttachment));

                    NotifyPropertyChanged(nameof(RodCenterDiameter));
                }

            }
        }

        public string Level
        {
            get => Model.Level;
            set
            {
                // Level is stored as given, with no check against the available levels.
                Model.Level = value;
                NotifyPropertyChanged(nameof(Level));
            }
        }

        /// <summary>
        /// Null when there is no left rod. The setter ignores writes in that case and otherwise
        /// stores the nullable value as it is, null included.
        /// </summary>
        public bool? IsLeftAnchorOverridden
        {
            get => Model.LeftRod?.IsAnchorOverridden;
            set
            {
                if (Model.LeftRod != null)
                {
                    Model.LeftRod.IsAnchorOverridden = value;
                    NotifyPropertyChanged(nameof(IsLeftAnchorOverridden));
                }
            }
        }

        public string AnchorLeft
        {
            get => Model.LeftRod?.Anchor;
            set
            {
                if (Model.LeftRod != null)
                {
                    // When the rod diameter itself is the "varies" marker across the selection,
                    // the anchor cannot be a single value, so it is forced to the different-values
                    // marker. The diameter is rounded first so that float noise cannot miss the
                    // marker.
                    Model.LeftRod.Anchor = Math.Round(Model.LeftRod.Diameter, Geometry.E_DIGIT) == VARIES_VALUE ? DIFFERENT_VALUES : value;
                    // Top hardware is re-derived from the anchor only when the anchor check in the
                    // helper passes; otherwise the existing hardware is kept.
                    if (HangerViewModelUtils.IsDifferentValuesAnchor(Model.LeftRod))
                    {
                        // The hardware type is looked up from the anchor that was actually stored,
                        // which may be the different-values marker rather than the requested
                        // value.
                        Model.LeftRod.RodTopHardware = DirectShapeModel.PrimaryAnchors.PrimaryAnchorManager.GetHardwareType(Model.LeftRod.Anchor);
                    }
                }

                // Raised even when there is no left rod, so the binding falls back to the getter's
                // null.
                NotifyPropertyChanged(nameof(AnchorLeft));
            }
        }

        public bool? IsRightAnchorOverridden
        {
            get => Model.RightRod?.IsAnchorOverridden;
            set
            {
                if (Model.RightRod != null)
                {
                    Model.RightRod.IsAnchorOverridden = value;
                    NotifyPropertyChanged(nameof(IsRightAnchorOverridden));
                }
            }
        }

        /// <summary>
        /// Mirrors AnchorLeft for the right rod: the varies diameter forces the marker, and top
        /// hardware is re-derived only when the helper's check passes.
        /// </summary>
        public string AnchorRight
        {
            get => Model.RightRod?.Anchor;
            set
            {
                if (Model.RightRod != null)
                {
                    Model.RightRod.Anchor = Math.Round(Model.RightRod.Diameter, Geometry.E_DIGIT) == VARIES_VALUE ? DIFFERENT_VALUES : value;
                    if (HangerViewModelUtils.IsDifferentValuesAnchor(Model.RightRod))
                    {
                        Model.RightRod.RodTopHardware = DirectShapeModel.PrimaryAnchors.PrimaryAnchorManager.GetHardwareType(Model.RightRod.Anchor);
                    }
                }

                NotifyPropertyChanged(nameof(AnchorRight));
            }
        }

        public bool? IsCenterAnchorOverridden
        {
            get => Model.CenterRod?.IsAnchorOverridden;
            set
            {
                if (Model.CenterRod != null)
                {
                    Model.CenterRod.IsAnchorOverridden = value;
                    NotifyPropertyChanged(nameof(IsCenterAnchorOverridden));
                }
            }
        }

        /// <summary>
        /// Mirrors AnchorLeft for the center rod. Without a center rod, writes are dropped and only
        /// the notification is raised.
        /// </summary>
        public string AnchorCenter
        {
            get => Model.CenterRod?.Anchor;
            set
            {
                if (Model.CenterRod != null)
                {
                    Model.CenterRod.Anchor = Math.Round(Model.CenterRod.Diameter, Geometry.E_DIGIT) == VARIES_VALUE ? DIFFERENT_VALUES : value;
                    if (HangerViewModelUtils.IsDifferentValuesAnchor(Model.CenterRod))
                    {
                        Model.CenterRod.RodTopHardware = DirectShapeModel.PrimaryAnchors.PrimaryAnchorManager.GetHardwareType(Model.CenterRod.Anchor);
                    }
                }

                NotifyPropertyChanged(nameof(AnchorCenter));
            }
        }

        /// <summary>
        /// Overall width is the widest left offset plus the hanger width plus the widest right
        /// offset, minus half of each outer rod's diameter. For example, 0.5 + 3 + 0.5 - 0.025 -
        /// 0.025 gives 3.95. With no tiers, the offsets count as 0.
        /// </summary>
        public Length HangerWidthLength => new Length(
            (Model.Trapezes.Any() ? Model.Trapezes.Max(t => t.LeftOffset) : 0) +
            Model.Width +
            (Model.Trapezes.Any() ? Model.Trapezes.Max(t => t.RightOffset) : 0) -
            ((Model.LeftRod?.Diameter ?? 0) / 2) - ((Model.RightRod?.Diameter ?? 0) / 2),
            LengthUnits.FractionalFootInches);

        /// <summary>
        /// True as soon as any one tier holds the varies marker in its width or either offset.
        /// </summary>
        public bool IsHangerWidthVaries => IsTrapezeWidthVaries || IsTrapezedLeftOffsetVaries || IsTrapezedRightOffsetVaries;

        /// <summary>
        /// FirstOrDefault with a predicate followed by a null check acts as Any, and tier values
        /// are compared to the marker by exact equality.
        /// </summary>
        public bool IsTrapezeWidthVaries => Model.Trapezes.FirstOrDefault(t => t.TrapezeWidth == VARIES_VALUE) != null;

        public bool IsTrapezedLeftOffsetVaries => Model.Trapezes.FirstOrDefault(t => t.LeftOffset == VARIES_VALUE) != null;

        public bool IsTrapezedRightOffsetVaries => Model.Trapezes.FirstOrDefault(t => t.RightOffset == VARIES_VALUE) != null;

        public bool? IsTrapezedRodLeftLengthOverridden
        {
            get => Model.LeftRod?.IsLengthOverridden;
            set
            {
                if (Model.LeftRod != null)
                {
                    Model.LeftRod.IsLengthOverridden = value;
                    NotifyPropertyChanged(nameof(IsTrapezedRodLeftLengthOverridden));
                }
            }
        }

        public Length TrapezedRodLeftLength
        {
            // A missing left rod reads as a zero length.
            get => new Length(Model.LeftRod?.Length ?? 0, LengthUnits.FractionalFootInches);
            set
            {
                if (Model.LeftRod != null)
                {
                    // NaN from an empty or unparsable input is stored as 0, never as NaN.
                    Model.LeftRod.Length = double.IsNaN(value.Value) ? 0 : value.Value;
                }

                // Both the value and its varies flag are raised, because the stored length may now
                // equal the marker or no longer equal it.
                NotifyPropertyChanged(nameof(TrapezedRodLeftLength));
                NotifyPropertyChanged(nameof(IsTrapezedRodLeftLengthVaries));
            }
        }

        /// <summary>
        /// Null-safe: without a left rod the lifted comparison gives false.
        /// </summary>
        public bool IsTrapezedRodLeftLengthVaries => Model.LeftRod?.Length == VARIES_VALUE;

        public bool? IsTrapezedRodRightLengthOverridden
        {
            get => Model.RightRod?.IsLengthOverridden;
            set
            {
                if (Model.RightRod != null)
                {
                    Model.RightRod.IsLengthOverridden = value;
                    NotifyPropertyChanged(nameof(IsTrapezedRodRightLengthOverridden));
                }
            }
        }

        public Length TrapezedRodRightLength
        {
            // Same zero fallback and NaN rule as the left rod length.
            get => new Length(Model.RightRod?.Length ?? 0, LengthUnits.FractionalFootInches);
            set
            {
                if (Model.RightRod != null)
                {
                    Model.RightRod.Length = double.IsNaN(value.Value) ? 0 : value.Value;
                }

                NotifyPropertyChanged(nameof(TrapezedRodRightLength));
                NotifyPropertyChanged(nameof(IsTrapezedRodRightLengthVaries));
            }
        }

        public bool IsTrapezedRodRightLengthVaries => Model.RightRod?.Length == VARIES_VALUE;

        public bool? IsTrapezedRodCenterLengthOverridden
        {
            get => Model.CenterRod?.IsLengthOverridden;
            set
            {
                if (Model.CenterRod != null)
                {
                    Model.CenterRod.IsLengthOverridden = value;
                    NotifyPropertyChanged(nameof(IsTrapezedRodCenterLengthOverridden));
                }
            }
        }

        public Length TrapezedRodCenterLength
        {
            // Same as the other rod lengths. Without a center rod, writes are dropped but both
            // bindings are still raised.
            get => new Length(Model.CenterRod?.Length ?? 0, LengthUnits.FractionalFootInches);
            set
            {
                if (Model.CenterRod != null)
                {
                    Model.CenterRod.Length = double.IsNaN(value.Value) ? 0 : value.Value;
                }

                NotifyPropertyChanged(nameof(TrapezedRodCenterLength));
                NotifyPropertyChanged(nameof(IsTrapezedRodCenterLengthVaries));
            }
        }

        public bool IsTrapezedRodCenterLengthVaries => Model.CenterRod?.Length == VARIES_VALUE;

        public Length TrapezedRodLeftOffsetBotLength
        {
            // The bottom offset uses the same zero fallback for a missing rod and the same NaN
            // rule on writes as the rod lengths.
            get => new Length(Model.LeftRod?.OffsetBot ?? 0, LengthUnits.FractionalFootInches);
            set
            {
                if (Model.LeftRod != null)
                {
                    Model.LeftRod.OffsetBot = double.IsNaN(value.Value) ? 0 : value.Value;
                }

                NotifyPropertyChanged(nameof(TrapezedRodLeftOffsetBotLength));
                NotifyPropertyChanged(nameof(IsTrapezedRodLeftOffsetBotVaries));
            }
        }

        public bool IsTrapezedRodLeftOffsetBotVaries => Model.LeftRod?.OffsetBot == VARIES_VALUE;

        public Length TrapezedRodRightOffsetBotLength
        {
            get => new Length(Model.RightRod?.OffsetBot ?? 0, LengthUnits.FractionalFootInches);
            set
            {
                if (Model.RightRod != null)
                {
                    // Same NaN-to-zero rule as the left bottom offset.
                    Model.RightRod.OffsetBot = double.IsNaN(value.Value) ? 0 : value.Value;
                }

                NotifyPropertyChanged(nameof(TrapezedRodRightOffsetBotLength));
                NotifyPropertyChanged(nameof(IsTrapezedRodRightOffsetBotVaries));
            }
        }

        public bool IsTrapezedRodRightOffsetBotVaries => Model.RightRod?.OffsetBot == VARIES_VALUE;

        public Length TrapezedRodCenterOffsetBotLength
        {
            get => new Length(Model.CenterRod?.OffsetBot ?? 0, LengthUnits.FractionalFootInches);
            set
            {
                if (Model.CenterRod != null)
                {
                    // Same NaN-to-zero rule. The center rod is written only when it exists.
                    Model.CenterRod.OffsetBot = double.IsNaN(value.Value) ? 0 : value.Value;
                }

                NotifyPropertyChanged(nameof(TrapezedRodCenterOffsetBotLength));
                NotifyPropertyChanged(nameof(IsTrapezedRodCenterOffsetBotVaries));
            }
        }
        public bool IsTrapezedRodCenterOffsetBotVaries => Model.CenterRod?.OffsetBot == VARIES_VALUE;

        public HangerFittingRotation Rotation
        {
            get => Model.Rotation;
            set
            {
                Model.Rotation = value;

                // Both derived rotation flags are raised here because they are computed from
                // Rotation.
                NotifyPropertyChanged(nameof(Rotation));
                NotifyPropertyChanged(nameof(IsRotationInverted));
                NotifyPropertyChanged(nameof(IsRotationVisible));
            }
        }

        /// <summary>
        /// The toggle applies only to the two plain rotations; any other value, such as a mixed
        /// selection, hides it.
        /// </summary>
        public bool IsRotationVisible => Rotation == HangerFittingRotation.DEFAULT || Rotation == HangerFittingRotation.INVERTED;

        public bool IsRotationInverted
        {
            // Reads false for every rotation except INVERTED, including a mixed-selection value.
            get => Rotation == HangerFittingRotation.INVERTED;
            // Writing false always chooses DEFAULT, so turning the toggle off also settles an
            // unknown rotation on DEFAULT.
            set => Rotation = value ? HangerFittingRotation.INVERTED : HangerFittingRotation.DEFAULT;
        }

        /// <summary>
        /// Clamp settings are shown when at least one of the three rods attaches to a beam, as
        /// judged by the helper for each rod.
        /// </summary>
        public bool IsClampAttachmentSettings => IsLeftRodClamp || IsRightRodClamp || IsCenterRodClamp;

        public bool IsLeftRodClamp => HangerViewModelUtils.IsBeamAttachment(Model.LeftRod);

        public bool IsCenterRodClamp => HangerViewModelUtils.IsBeamAttachment(Model.CenterRod);

        public bool IsRightRodClamp => HangerViewModelUtils.IsBeamAttachment(Model.RightRod);

        /// <summary>
        /// The getter reads false when there is no left rod.
        /// </summary>
        public bool LeftClampTopOfBeam
        {
            get => Model.LeftRod?.ClampTopOfBeam ?? false;
            set
            {
                // This setter assumes the left rod exists; the getter tolerates null, but this
                // line does not.
                Model.LeftRod.ClampTopOfBeam = value;

                NotifyPropertyChanged(nameof(LeftClampTopOfBeam));
            }
        }

        public bool RightClampTopOfBeam
        {
            get => Model.RightRod?.ClampTopOfBeam ?? false;
            set
            {
                // Like the left setter, this writes straight to the right rod and expects it to
                // exist.
                Model.RightRod.ClampTopOfBeam = value;

                NotifyPropertyChanged(nameof(RightClampTopOfBeam));
            }
        }

        public bool CenterClampTopOfBeam
        {
            get => Model.CenterRod?.ClampTopOfBeam ?? false;
            set
            {
                Model.CenterRod.ClampTopOfBeam = value;

                NotifyPropertyChanged(nameof(CenterClampTopOfBeam));
            }
        }

        public SideTopClampAttachment LeftClampSide
        {
            get => Model.LeftRod?.CloseClampAttachment ?? SideTopClampAttachment.None;
            set
            {
                // The side choice also decides whether the top connection is enabled and which
                // beam attachment side mode applies, so those bindings are raised below.
                Model.LeftRod.CloseClampAttachment = value;

                // A center clamp attachment cannot connect at the top of the beam, so that option
                // is cleared and its binding refreshed.
                if (Model.LeftRod.CloseClampAttachment == SideTopClampAttachment.Center)
                {
                    Model.LeftRod.ClampTopOfBeam = false;
                    NotifyPropertyChanged(nameof(LeftClampTopOfBeam));
                }

                NotifyPropertyChanged(nameof(LeftClampSide));
                NotifyPropertyChanged(nameof(IsEnableLeftTopConnection));
                NotifyPropertyChanged(nameof(LeftRodBeamAttachmentSideMode));
            }
        }

        public SideTopClampAttachment RightClampSide
        {
            get => Model.RightRod?.CloseClampAttachment ?? SideTopClampAttachment.None;
            set
            {
                Model.RightRod.CloseClampAttachment = value;

                // Same rule as the left side: a Center attachment clears top-of-beam and refreshes
                // that binding.
                if (Model.RightRod.CloseClampAttachment == SideTopClampAttachment.Center)
                {
                    Model.RightRod.ClampTopOfBeam = false;
                    NotifyPropertyChanged(nameof(RightClampTopOfBeam));
                }

                NotifyPropertyChanged(nameof(RightClampSide));
                NotifyPropertyChanged(nameof(IsEnableRightTopConnection));
                NotifyPropertyChanged(nameof(RightRodBeamAttachmentSideMode));
            }
        }

        public SideTopClampAttachment CenterClampSide
        {
            get => Model.CenterRod?.CloseClampAttachment ?? SideTopClampAttachment.None;
            set
            {
                Model.CenterRod.CloseClampAttachment = value;

                // Same rule for the center rod, with the same refresh of its top-of-beam binding.
                if (Model.CenterRod.CloseClampAttachment == SideTopClampAttachment.Center)
                {
                    Model.CenterRod.ClampTopOfBeam = false;
                    NotifyPropertyChanged(nameof(CenterClampTopOfBeam));
                }

                NotifyPropertyChanged(nameof(CenterClampSide));
                NotifyPropertyChanged(nameof(IsEnableCenterTopConnection));
                NotifyPropertyChanged(nameof(CenterRodBeamAttachmentSideMode));
            }
        }

        /// <summary>
        /// Enabled only when the top connection is visible and the rod is not attached at the
        /// center. With no left rod the Center comparison is true, so visibility alone decides.
        /// </summary>
        public bool IsEnableLeftTopConnection => IsLeftTopConnectionVisible && Model.LeftRod?.CloseClampAttachment != SideTopClampAttachment.Center;

        public bool IsEnableCenterTopConnection => IsCenterTopConnectionVisible && Model.CenterRod?.CloseClampAttachment != SideTopClampAttachment.Center;

        public bool IsEnableRightTopConnection => IsRightTopConnectionVisible && Model.RightRod?.CloseClampAttachment != SideTopClampAttachment.Center;

        /// <summary>
        /// Side mode and top-connection visibility are worked out by the helper from the rod, which
        /// may be null for a missing rod.
        /// </summary>
        public BeamAttachmentSideModes LeftRodBeamAttachmentSideMode => HangerViewModelUtils.GetBeamAttachmentSideMode(Model.LeftRod);
        
        public BeamAttachmentSideModes CenterRodBeamAttachmentSideMode => HangerViewModelUtils.GetBeamAttachmentSideMode(Model.CenterRod);

        public BeamAttachmentSideModes RightRodBeamAttachmentSideMode => HangerViewModelUtils.GetBeamAttachmentSideMode(Model.RightRod);

        public bool IsLeftTopConnectionVisible => HangerViewModelUtils.IsTopConnectionVisible(Model.LeftRod);
        
        public bool IsCenterTopConnectionVisible => HangerViewModelUtils.IsTopConnectionVisible(Model.CenterRod);

        public bool IsRightTopConnectionVisible => HangerViewModelUtils.IsTopConnectionVisible(Model.RightRod);

        public List<string> HangerToHangerAttachmentList
        {
            get => hangerToHangerAttachmentList;
            set
            {
                // The three attachment strings are raised after the list so their bindings match
                // against the new entries.
                hangerToHangerAttachmentList = value;
                NotifyPropertyChanged(nameof(HangerToHangerAttachmentList));
                NotifyPropertyChanged(nameof(LeftHangerToHangerAttachment));
                NotifyPropertyChanged(nameof(CenterHangerToHangerAttachment));
                NotifyPropertyChanged(nameof(RightHangerToHangerAttachment));
            }
        }

        public bool IsLeftHangerToHangerAttachment => HangerViewModelUtils.IsHangerToHangerMode(Model.LeftRod);

        public bool IsCenterHangerToHangerAttachment => HangerViewModelUtils.IsHangerToHangerMode(Model.CenterRod);

        public bool IsRightHangerToHangerAttachment => HangerViewModelUtils.IsHangerToHangerMode(Model.RightRod);

        public string LeftHangerToHangerAttachment
        {
            // Empty unless the left rod is in hanger-to-hanger mode; otherwise this is the
            // description of its current top hardware.
            get => IsLeftHangerToHangerAttachment ? Model.LeftRod.RodTopHardware.GetDescription() : string.Empty;
            set
            {
                var newRodTopHardware = HangerViewModelUtils.GetHangerToHangerAttachment(value);

                // An unrecognised description maps to None and is ignored, so the current hardware
                // stays as it is.
                if (newRodTopHardware != RodTopHardware.None)
                {
                    // A recognised value replaces the rod's top hardware outright, which also
                    // changes whether the rod counts as anchor or coupling attached.
                    Model.LeftRod.RodTopHardware = newRodTopHardware;
                }

                NotifyPropertyChanged(nameof(LeftHangerToHangerAttachment));
            }
        }

        public string CenterHangerToHangerAttachment
        {
            get => IsCenterHangerToHangerAttachment ? Model.CenterRod.RodTopHardware.GetDescription() : string.Empty;
            set
            {
                var newRodTopHardware = HangerViewModelUtils.GetHangerToHangerAttachment(value);

                if (newRodTopHardware != RodTopHardware.None)
                {
                    // Same mapping as the left rod. An unrecognised description leaves the center
                    // hardware as it is.
                    Model.CenterRod.RodTopHardware = newRodTopHardware;
                }

                NotifyPropertyChanged(nameof(CenterHangerToHangerAttachment));
            }
        }

        public string RightHangerToHangerAttachment
        {
            get => IsRightHangerToHangerAttachment ? Model.RightRod.RodTopHardware.GetDescription() : string.Empty;
            set
            {
                var newRodTopHardware = HangerViewModelUtils.GetHangerToHangerAttachment(value);

                if (newRodTopHardware != RodTopHardware.None)
                {
                    Model.RightRod.RodTopHardware = newRodTopHardware;
                }

                NotifyPropertyChanged(nameof(RightHangerToHangerAttachment));
            }
        }

        public string LeftRodToRodCouplerName
        {
            // The coupler name is shown only while the rod's top hardware is a coupling.
            get => IsLeftRodToRodAttachment ? Model.LeftRod.CouplingRodToRodAttachment : string.Empty;
            set
            {
                // The setter stores the name whatever the top hardware is; only the getter hides
                // it when the rod is not coupling attached.
                Model.LeftRod.CouplingRodToRodAttachment = value;

                NotifyPropertyChanged(nameof(LeftRodToRodCouplerName));
            }
        }

        public string CenterRodToRodCouplerName
        {
            get => IsCenterRodToRodAttachment ? Model.CenterRod.CouplingRodToRodAttachment : string.Empty;
            set
            {
                Model.CenterRod.CouplingRodToRodAttachment = value;

                NotifyPropertyChanged(nameof(CenterRodToRodCouplerName));
            }
        }

        public string RightRodToRodCouplerName
        {
            get => IsRightRodToRodAttachment ? Model.RightRod.CouplingRodToRodAttachment : string.Empty;
            set
            {
                Model.RightRod.CouplingRodToRodAttachment = value;

                NotifyPropertyChanged(nameof(RightRodToRodCouplerName));
            }
        }

        /// <summary>
        /// Lists the coupler products that suit the left rod's diameter, taken from the products
        /// loaded in the last refresh. The list is empty without a left rod.
        /// </summary>
        public List<string> LeftRodToRodCouplersList
        {
            get
            {
                if (Model.LeftRod == null)
                {
                    return new List<string>();
                }

                return HangerViewModelUtils.GetCouplerProductsNames(couplerProducts, Model.LeftRod.Diameter);
            }
        }

        public List<string> CenterRodToRodCouplersList
        {
            get
            {
                // Guarded by HasCenterRod rather than a null check on the center rod, so it relies
                // on the model's flag agreeing with its rods.
                if (!HasCenterRod)
                {
                    return new List<string>();
                }

                return HangerViewModelUtils.GetCouplerProductsNames(couplerProducts, Model.CenterRod.Diameter);
            }
        }

        public List<string> RightRodToRodCouplersList
        {
            get
            {
                if (Model.RightRod == null)
                {
                    return new List<string>();
                }

                return HangerViewModelUtils.GetCouplerProductsNames(couplerProducts, Model.RightRod.Diameter);
            }
        }

        /// <summary>
        /// Anchor and coupling are the two top hardware values checked here. A missing rod gives
        /// false through the lifted comparison.
        /// </summary>
        public bool IsLeftAnchorAttachment => Model.LeftRod?.RodTopHardware == RodTopHardware.Anchor;

        public bool IsLeftRodToRodAttachment => Model.LeftRod?.RodTopHardware == RodTopHardware.Coupling;

        public bool IsCenterAnchorAttachment => Model.CenterRod?.RodTopHardware == RodTopHardware.Anchor;

        public bool IsCenterRodToRodAttachment => Model.CenterRod?.RodTopHardware == RodTopHardware.Coupling;

        public bool IsRightAnchorAttachment => Model.RightRod?.RodTopHardware == RodTopHardware.Anchor;

        public bool IsRightRodToRodAttachment => Model.RightRod?.RodTopHardware == RodTopHardware.Coupling;

        public RodAttachmentSettings RodAttachmentSettings
        {
            get => Model.RodAttachmentSettings;
            set
            {
                Model.RodAttachmentSettings = value;

                // Auto-floor mode and the attachment name are both derived from these settings, so
                // they are raised together with them.
                NotifyPropertyChanged(nameof(RodAttachmentSettings));
                NotifyPropertyChanged(nameof(IsAutoFloorModeOff));
                NotifyPropertyChanged(nameof(AttachmentName));
            }
        }

        /// <summary>
        /// When there are no settings, the name is looked up with INVALID_GUID instead.
        /// </summary>
        public string AttachmentName => RodAttachmentSettingsController.GetInstance().GetNameByAttachedTo(RodAttachmentSettings?.AttachedToUniqueId ?? INVALID_GUID);

        /// <summary>
        /// True only when settings exist and their type is NONE; null settings give false.
        /// </summary>
        public bool IsAutoFloorModeOff => RodAttachmentSettings?.Type == RodAttachment.NONE;

        public bool? IncludeInsulation
        {
            get => Model.IncludeInsulation;
            set
            {
                Model.IncludeInsulation = value;

                NotifyPropertyChanged(nameof(IncludeInsulation));
            }
        }

        public List<DefaultItem> Tiers
        {
            get => tiers;
            set
            {
                tiers = value;
                NotifyPropertyChanged(nameof(Tiers));
            }
        }

        public Length MaxVerticalOffset
        {
            // Without a rule, reads return a default Length and writes are dropped, but both
            // notifications still fire.
            get => Rule?.MaxVerticalOffset ?? new Length();
            set
            {
                if (Rule != null)
                {
                    Rule.MaxVerticalOffset = value;
                }

                NotifyPropertyChanged(nameof(MaxVerticalOffset));
                NotifyPropertyChanged(nameof(IsMaxVerticalOffsetVaries));
            }
        }

        /// <summary>
        /// False when there is no rule, because the lifted comparison with null fails.
        /// </summary>
        public bool IsMaxVerticalOffsetVaries => Rule?.MaxVerticalOffset.Value == VARIES_VALUE;

        public DirectHangerPlacementRuleModel Rule
        {
            get => Model.Rule;
            set
            {
                // Replacing the rule refreshes every binding read from it, including the vertical
                // offset and its varies flag.
                Model.Rule = value;
                NotifyPropertyChanged(nameof(Rule));
                NotifyPropertyChanged(nameof(HasRule));
                NotifyPropertyChanged(nameof(MaxVerticalOffset));
                NotifyPropertyChanged(nameof(IsMaxVerticalOffsetVaries));
            }
        }

        public bool HasRule => Model.Rule != null;

        /// <summary>
        /// Comes from the model rather than a local field, and RefreshRodsSettings raises it again
        /// after the rods change.
        /// </summary>
        public bool HasCenterRod => Model.HasCenterRod;

        public bool? IsLeftRodDiameterOverridden
        {
            get => Model.LeftRod?.IsDiameterOverridden;
            set
            {
                if (Model.LeftRod != null)
                {
                    Model.LeftRod.IsDiameterOverridden = value;
                    NotifyPropertyChanged(nameof(IsLeftRodDiameterOverridden));
                }
            }
        }

        /// <summary>
        /// Exact comparison with the marker, with no rounding, unlike the anchor setters; a missing
        /// rod gives false.
        /// </summary>
        public bool IsLeftRodDiameterVaries => Model.LeftRod?.Diameter == VARIES_VALUE;

        public bool? IsCenterRodDiameterOverridden
        {
            get => Model.CenterRod?.IsDiameterOverridden;
            set
            {
                if (Model.CenterRod != null)
                {
                    Model.CenterRod.IsDiameterOverridden = value;
                    NotifyPropertyChanged(nameof(IsCenterRodDiameterOverridden));
                }
            }
        }

        public bool IsCenterRodDiameterVaries => Model.CenterRod?.Diameter == VARIES_VALUE;

        public bool? IsRightRodDiameterOverridden
        {
            get => Model.RightRod?.IsDiameterOverridden;
            set
            {
                if (Model.RightRod != null)
                {
                    Model.RightRod.IsDiameterOverridden = value;
                    NotifyPropertyChanged(nameof(IsRightRodDiameterOverridden));
                }
            }
        }

        public bool IsRightRodDiameterVaries => Model.RightRod?.Diameter == VARIES_VALUE;

        public RodTopHardware LeftSideBeamClamp
        {
            // Without a left rod the side clamp reads as None, and writes are ignored with no
            // notification.
            get => Model.LeftRod?.SideBeamAttachment ?? RodTopHardware.None;
            set
            {
                if (Model.LeftRod != null)
                {
                    Model.LeftRod.SideBeamAttachment = value;

                    NotifyPropertyChanged(nameof(LeftSideBeamClamp));
                }
            }
        }

        public RodTopHardware LeftCenterBeamClamp
        {
            // The center beam clamp follows the same null rule as the side clamp.
            get => Model.LeftRod?.CenterBeamAttachment ?? RodTopHardware.None;
            set
            {
                if (Model.LeftRod != null)
                {
                    Model.LeftRod.CenterBeamAttachment = value;
                    NotifyPropertyChanged(nameof(LeftCenterBeamClamp));
                }
            }
        }

        public bool? IsLeftSideBeamClampOverriden
        {
            get => Model.LeftRod?.IsSideBeamClampOverriden;
            set
            {
                if (Model.LeftRod != null)
                {
                    Model.LeftRod.IsSideBeamClampOverriden = value;
                    NotifyPropertyChanged(nameof(IsLeftSideBeamClampOverriden));
                }
            }
        }

        public bool? IsLeftCenterBeamClampOverriden
        {
            get => Model.LeftRod?.IsCenterBeamClampOverriden;
            set
            {
                if (Model.LeftRod != null)
                {
                    Model.LeftRod.IsCenterBeamClampOverriden = value;
                    NotifyPropertyChanged(nameof(IsLeftCenterBeamClampOverriden));
                }
            }
        }

        /// <summary>
        /// A choice is offered only when there is more than one option. The lists always include
        /// VARIES, so a single real clamp still counts.
        /// </summary>
        public ObservableCollection<RodTopHardware> PossibleLeftSideBeamClamp { get => Get<ObservableCollection<RodTopHardware>>(); set => SetNotify(value, nameof(HasLeftSideBeamClamp), nameof(PossibleLeftSideBeamClamp)); }

        /// <summary>
        /// Same rule as the side list. Its SetNotify call names the matching Has flag alongside the
        /// list.
        /// </summary>
        public ObservableCollection<RodTopHardware> PossibleLeftCenterBeamClamp { get => Get<ObservableCollection<RodTopHardware>>(); set => SetNotify(value, nameof(HasLeftCenterBeamClamp), nameof(PossibleLeftCenterBeamClamp)); }

        /// <summary>
        /// An unset collection counts as zero, so the choice stays hidden until
        /// RefreshLeftRodSettings has filled it.
        /// </summary>
        public bool HasLeftSideBeamClamp => (PossibleLeftSideBeamClamp?.Count ?? 0) > 1;

        public bool HasLeftCenterBeamClamp => (PossibleLeftCenterBeamClamp?.Count ?? 0) > 1;

        public RodTopHardware CenterSideBeamClamp
        {
            // The center rod's clamp properties follow the left rod's: None when it is missing,
            // and writes ignored.
            get => Model.CenterRod?.SideBeamAttachment ?? RodTopHardware.None;
            set
            {
                if (Model.CenterRod != null)
                {
                    Model.CenterRod.SideBeamAttachment = value;

                    NotifyPropertyChanged(nameof(CenterSideBeamClamp));
                }
            }
        }

        public RodTopHardware CenterCenterBeamClamp
        {
            get => Model.CenterRod?.CenterBeamAttachment ?? RodTopHardware.None;
            set
            {
                if (Model.CenterRod != null)
                {
                    Model.CenterRod.CenterBeamAttachment = value;
                    NotifyPropertyChanged(nameof(CenterCenterBeamClamp));
                }
            }
        }

        public bool? IsCenterSideBeamClampOverriden
        {
            get => Model.CenterRod?.IsSideBeamClampOverriden;
            set
            {
                if (Model.CenterRod != null)
                {
                    Model.CenterRod.IsSideBeamClampOverriden = value;
                    NotifyPropertyChanged(nameof(IsCenterSideBeamClampOverriden));
                }
            }
        }

        public bool? IsCenterCenterBeamClampOverriden
        {
            get => Model.CenterRod?.IsCenterBeamClampOverriden;
            set
            {
                if (Model.CenterRod != null)
                {
                    Model.CenterRod.IsCenterBeamClampOverriden = value;
                    NotifyPropertyChanged(nameof(IsCenterCenterBeamClampOverriden));
                }
            }
        }

        public ObservableCollection<RodTopHardware> PossibleCenterSideBeamClamp { get => Get<ObservableCollection<RodTopHardware>>(); set => SetNotify(value, nameof(HasCenterSideBeamClamp), nameof(PossibleCenterSideBeamClamp)); }

        public ObservableCollection<RodTopHardware> PossibleCenterCenterBeamClamp { get => Get<ObservableCollection<RodTopHardware>>(); set => SetNotify(value, nameof(HasCenterCenterBeamClamp), nameof(PossibleCenterCenterBeamClamp)); }

        /// <summary>
        /// These stay false until a refresh with a center rod present has filled the center
        /// collections.
        /// </summary>
        public bool HasCenterSideBeamClamp => (PossibleCenterSideBeamClamp?.Count ?? 0) > 1;

        public bool HasCenterCenterBeamClamp => (PossibleCenterCenterBeamClamp?.Count ?? 0) > 1;

        public RodTopHardware RightSideBeamClamp
        {
            // The right rod's clamp properties follow the same null rules as the left rod's.
            get => Model.RightRod?.SideBeamAttachment ?? RodTopHardware.None;
            set
            {
                if (Model.RightRod != null)
                {
                    Model.RightRod.SideBeamAttachment = value;

                    NotifyPropertyChanged(nameof(RightSideBeamClamp));
                }
            }
        }

        public RodTopHardware RightCenterBeamClamp
        {
            get => Model.RightRod?.CenterBeamAttachment ?? RodTopHardware.None;
            set
            {
                if (Model.RightRod != null)
                {
                    Model.RightRod.CenterBeamAttachment = value;
                    NotifyPropertyChanged(nameof(RightCenterBeamClamp));
                }
            }
        }

        public bool? IsRightSideBeamClampOverriden
        {
            get => Model.RightRod?.IsSideBeamClampOverriden;
            set
            {
                if (Model.RightRod != null)
                {
                    Model.RightRod.IsSideBeamClampOverriden = value;
                    NotifyPropertyChanged(nameof(IsRightSideBeamClampOverriden));
                }
            }
        }

        public bool? IsRightCenterBeamClampOverriden
        {
            get => Model.RightRod?.IsCenterBeamClampOverriden;
            set
            {
                if (Model.RightRod != null)
                {
                    Model.RightRod.IsCenterBeamClampOverriden = value;
                    NotifyPropertyChanged(nameof(IsRightCenterBeamClampOverriden));
                }
            }
        }

        public ObservableCollection<RodTopHardware> PossibleRightSideBeamClamp { get => Get<ObservableCollection<RodTopHardware>>(); set => SetNotify(value, nameof(HasRightSideBeamClamp), nameof(PossibleRightSideBeamClamp)); }

        public ObservableCollection<RodTopHardware> PossibleRightCenterBeamClamp { get => Get<ObservableCollection<RodTopHardware>>(); set => SetNotify(value, nameof(HasRightCenterBeamClamp), nameof(PossibleRightCenterBeamClamp)); }

        /// <summary>
        /// Filled on every right rod refresh, whether or not the right rod exists.
        /// </summary>
        public bool HasRightSideBeamClamp => (PossibleRightSideBeamClamp?.Count ?? 0) > 1;

        public bool HasRightCenterBeamClamp => (PossibleRightCenterBeamClamp?.Count ?? 0) > 1;

        /// <summary>
        /// Starts from a new default model and then goes through the main constructor.
        /// </summary>
        public TrapezeHangerViewModel() : this(new TrapezeHangerSettings())
        {
        }

        public TrapezeHangerViewModel(TrapezeHangerSettings model)
        {
            Model = model;
            // The diameter list is set before the commands are created, and its setter makes each
            // rod's diameter agree with the list and rebuilds the anchor lists.
            RodDiameters = HangerViewModelUtils.GetDiametersList(Model.Trapezes.Select(t => t.Type));
            // The attachment dialog gets the current settings and a callback that writes the
            // chosen settings back through the property, so auto-floor mode and the attachment
            // name are refreshed.
            OpenAttachmentCommand = new Command(_ => RodAttachmentSettingsController.GetInstance().OpenAttachmentSettings(settings => RodAttachmentSettings = settings, RodAttachmentSettings));
            // The command is disabled while the advanced dialog is open.
            OpenTrapezeSettingsCommand = new Command(_ => OpenTrapezeSettings(), _ => !IsAdvancedSettingsWindowOpened);
        }

        /// <summary>
        /// Rods and tiers are assigned on the model directly, so no rod, tier or width
        /// notifications are raised here.
        /// </summary>
        public void SetToUknown()
        {
            // The model is cleared to an empty state. Setting the attachment and the rule through
            // their properties raises the dependent notifications.
            Model.Rods = new List<TrapezeRodModel>();
            RodAttachmentSettings = new RodAttachmentSettings(RodAttachment.NONE, INVALID_GUID);
            Model.Trapezes = new List<TrapezeModel>();
            // Going through Rule also raises HasRule and the vertical offset bindings.
            Rule = null;
        }

        public void UpdateBySettings(IEnumerable<HangerSettings> hangerSettings)
        {
            // Properties shared by all selected hangers keep their value; those that differ become
            // the varies marker.
            DirectShapeVariesParameterUtils.SetSimpleParametersToViewModel(hangerSettings, Model, typeof(TrapezeHangerSettings));

            // Cast fails when enumerated if any item is not trapeze settings, so callers must pass
            // trapeze hangers only.
            var trapezeHangerSettings = hangerSettings.Cast<TrapezeHangerSettings>();

            // Set through the properties so that the rotation flags, auto-floor mode and
            // attachment name are raised as well.
            Rotation = hangerSettings.Select(properties => properties.Rotation).GetVariesValue();

            RodAttachmentSettings = hangerSettings.Select(properties => properties.RodAttachmentSettings).GetVariesValue();

            // Tiers from every selected hanger are grouped by tier name, and each group is merged
            // into one tier model. Tiers present in only some hangers still produce a group.
            var trapezeGroupsByName = trapezeHangerSettings.SelectMany(settings => settings.Trapezes).GroupBy(tier => tier.TierName, tier => tier, (name, tiers) => tiers.ToList());
            // GroupBy keeps the order in which names first appear, so merged tiers follow that
            // order; sorting happens only when they are passed to the controller.
            Model.Trapezes = trapezeGroupsByName.Select(group => DirectShapeVariesParameterUtils.SetSimpleParametersToTrapezeModel(group)).ToList();

            // The available diameters depend on the merged tier types, so they are rebuilt after
            // the tiers.
            RodDiameters = HangerViewModelUtils.GetDiametersList(Model.Trapezes.Select(t => t.Type));
            // The tier list is built from the merged tiers, so names that appear in only some
            // hangers are listed too.
            Tiers = HangerViewModelUtils.GetTiersList(Model.Trapezes);

            var leftRodModels = trapezeHangerSettings.Select(properties => properties.LeftRod);
            // The selected left rods are merged into a new rod model, which then replaces the
            // model's left rod entry.
            var leftRodModel = new TrapezeRodModel();
            DirectShapeVariesParameterUtils.SetSimpleParametersToTrapezeRodModel(leftRodModels, leftRodModel);

            var rightRodModels = trapezeHangerSettings.Select(properties => properties.RightRod);
            var rightRodModel = new TrapezeRodModel();
            // The right rods are merged in the same way into their own new model.
            DirectShapeVariesParameterUtils.SetSimpleParametersToTrapezeRodModel(rightRodModels, rightRodModel);

            // Rod order is left, then center if present, then right. The center rod is inserted at
            // index 1 so that this order holds.
            Model.Rods = new List<TrapezeRodModel> { leftRodModel, rightRodModel };

            var centerRodModels = trapezeHangerSettings.Select(properties => properties.CenterRod);
            // A merged center rod is built only when every selected hanger has one. A mixed
            // selection shows no center rod.
            if (centerRodModels.All(cr => cr != null))
            {
                var centerRodModel = new TrapezeRodModel();
                DirectShapeVariesParameterUtils.SetSimpleParametersToTrapezeRodModel(centerRodModels, centerRodModel);

                Model.Rods.Insert(1, centerRodModel);
            }

            // Width depends on both the new tiers and the outer rods' diameters, so it is raised
            // only after both have been rebuilt.
            NotifyPropertyChanged(nameof(HangerWidthLength));
            NotifyPropertyChanged(nameof(IsHangerWidthVaries));

            // This must run after the rods are rebuilt, because it reads them to rebuild anchor
            // lists and clamp options.
            RefreshRodsSettings();

            NotifyPropertyChanged(nameof(Level));
            NotifyPropertyChanged(nameof(IncludeInsulation));

            NotifyPropertyChanged(nameof(Rotation));

            NotifyPropertyChanged(nameof(RodAttachmentSettings));

            // Hands the merged rods and tiers to the advanced settings controller so it reflects
            // the current selection; tiers are passed sorted by tier name in descending order, the
            // same order used when the dialog is opened.
            TrapezeSettingsController.GetInstance().UpdateData(Model.Rods, Model.Trapezes.OrderByDescending(t => t.TierName).ToList(), IsAutoFloorModeOff, MaxVerticalOffset[LengthUnits.DecimalFeet]);
        }

        public void RefreshRodsSettings()
        {
            // Both lists are reloaded before any rod is refreshed, so the coupler list getters
            // filter the latest products.
            HangerToHangerAttachmentList = HangerViewModelUtils.GetHangerToHangerAttachments();
            couplerProducts = CouplerManager.GetInstance().GetCouplerProducts();

            // Left, then right, then center. Each step rebuilds only that rod's anchor list and
            // clamp choices and raises its bindings.
            RefreshLeftRodSettings();
            RefreshRightRodSettings();
            RefreshCenterRodSettings();

            NotifyPropertyChanged(nameof(HasCenterRod));
            // The right rod's label depends on whether a center rod exists, since it is numbered 3
            // with a center rod and 2 without.
            NotifyPropertyChanged(nameof(RightRodName));

            NotifyPropertyChanged(nameof(IsClampAttachmentSettings));
        }

        private void RefreshLeftRodSettings()
        {
            // Without a left rod the anchor list keeps its earlier contents.
            if (Model.LeftRod != null)
            {
                // The current anchor is saved and then written back after the list setter runs.
                // The list setter may pick the first entry, so this keeps the model's anchor even
                // when the new list does not offer it.
                var anchorValue = AnchorLeft;
                AnchorsLeftList = HangerViewModelUtils.GetAnchorsList(Model.LeftRod.Diameter);
                // Written to the model directly, not through AnchorLeft, so the varies check and
                // the top hardware lookup are skipped.
                Model.LeftRod.Anchor = anchorValue;
            }

            // VARIES is added so that a multi-selection with mixed clamps has a value the list can
            // show.
            var sideClamps = SideBeamClamps.ToList();
            sideClamps.Add(RodTopHardware.VARIES);
            // A new collection each time, so its SetNotify call names the Has flag together with
            // the list.
            PossibleLeftSideBeamClamp = new ObservableCollection<RodTopHardware>(sideClamps);

            var centerClamps = CenterBeamClamps.ToList();
            centerClamps.Add(RodTopHardware.VARIES);
            PossibleLeftCenterBeamClamp = new ObservableCollection<RodTopHardware>(centerClamps);

            // Every left rod binding is raised, because any of them may differ once the rods have
            // been replaced.
            NotifyPropertyChanged(nameof(IsTrapezedRodLeftLengthOverridden));
            NotifyPropertyChanged(nameof(TrapezedRodLeftLength));
            NotifyPropertyChanged(nameof(IsTrapezedRodLeftLengthVaries));
            NotifyPropertyChanged(nameof(RodLeftDiameter));
            NotifyPropertyChanged(nameof(AnchorLeft));
            NotifyPropertyChanged(nameof(IsLeftAnchorOverridden));
            NotifyPropertyChanged(nameof(TrapezedRodLeftOffsetBotLength));
            NotifyPropertyChanged(nameof(IsTrapezedRodLeftOffsetBotVaries));

            NotifyPropertyChanged(nameof(IsLeftRodClamp));

            NotifyPropertyChanged(nameof(LeftClampTopOfBeam));
            NotifyPropertyChanged(nameof(LeftClampSide));
            NotifyPropertyChanged(nameof(IsEnableLeftTopConnection));
            NotifyPropertyChanged(nameof(LeftRodBeamAttachmentSideMode));

            NotifyPropertyChanged(nameof(IsLeftTopConnectionVisible));

            NotifyPropertyChanged(nameof(IsLeftRodToRodAttachment));
            NotifyPropertyChanged(nameof(IsLeftAnchorAttachment));

            NotifyPropertyChanged(nameof(IsLeftRodDiameterOverridden));
            NotifyPropertyChanged(nameof(IsLeftRodDiameterVaries));

            NotifyPropertyChanged(nameof(IsLeftSideBeamClampOverriden));
            NotifyPropertyChanged(nameof(IsLeftCenterBeamClampOverriden));
            NotifyPropertyChanged(nameof(LeftSideBeamClamp));
            NotifyPropertyChanged(nameof(LeftCenterBeamClamp));
            NotifyPropertyChanged(nameof(HasLeftSideBeamClamp));
            NotifyPropertyChanged(nameof(HasLeftCenterBeamClamp));
        }

        private void RefreshRightRodSettings()
        {

            if (Model.RightRod != null)
            {
                // Same save-and-restore of the anchor as the left rod, applied only when a right
                // rod exists.
                var anchorValue = AnchorRight;
                AnchorsRightList = HangerViewModelUtils.GetAnchorsList(Model.RightRod.Diameter);
                Model.RightRod.Anchor = anchorValue;
            }

            // The right clamp choices are rebuilt on every refresh, even without a right rod.
            var sideClamps = SideBeamClamps.ToList();
            sideClamps.Add(RodTopHardware.VARIES);
            PossibleRightSideBeamClamp = new ObservableCollection<RodTopHardware>(sideClamps);

            var centerClamps = CenterBeamClamps.ToList();
            centerClamps.Add(RodTopHardware.VARIES);
            PossibleRightCenterBeamClamp = new ObservableCollection<RodTopHardware>(centerClamps);

            // Every right rod binding is raised, for the same reason as on the left.
            NotifyPropertyChanged(nameof(IsTrapezedRodRightLengthOverridden));
            NotifyPropertyChanged(nameof(TrapezedRodRightLength));
            NotifyPropertyChanged(nameof(IsTrapezedRodRightLengthVaries));
            NotifyPropertyChanged(nameof(RodRightDiameter));
            NotifyPropertyChanged(nameof(AnchorRight));
            NotifyPropertyChanged(nameof(IsRightAnchorOverridden));
            NotifyPropertyChanged(nameof(TrapezedRodRightOffsetBotLength));
            NotifyPropertyChanged(nameof(IsTrapezedRodRightOffsetBotVaries));

            NotifyPropertyChanged(nameof(IsRightRodClamp));

            NotifyPropertyChanged(nameof(RightClampTopOfBeam));
            NotifyPropertyChanged(nameof(RightClampSide));
            NotifyPropertyChanged(nameof(IsEnableRightTopConnection));
            NotifyPropertyChanged(nameof(RightRodBeamAttachmentSideMode));

            NotifyPropertyChanged(nameof(IsRightTopConnectionVisible));

            NotifyPropertyChanged(nameof(IsRightRodToRodAttachment));
            NotifyPropertyChanged(nameof(IsRightAnchorAttachment));

            NotifyPropertyChanged(nameof(IsRightRodDiameterOverridden));
            NotifyPropertyChanged(nameof(IsRightRodDiameterVaries));

            NotifyPropertyChanged(nameof(IsRightSideBeamClampOverriden));
            NotifyPropertyChanged(nameof(IsRightCenterBeamClampOverriden));
            NotifyPropertyChanged(nameof(RightSideBeamClamp));
            NotifyPropertyChanged(nameof(RightCenterBeamClamp));
            NotifyPropertyChanged(nameof(HasRightSideBeamClamp));
            NotifyPropertyChanged(nameof(HasRightCenterBeamClamp));
        }

        private void RefreshCenterRodSettings()
        {
            if (Model.CenterRod != null)
            {
                // The center anchor is saved and restored in the same way, so the list setter
                // cannot move it to the first entry.
                var anchorValue = AnchorCenter;
                AnchorsCenterList = HangerViewModelUtils.GetAnchorsList(Model.CenterRod.Diameter);
                Model.CenterRod.Anchor = anchorValue;

                // Unlike the left and right rods, clamp options for the center rod are rebuilt
                // only when it exists, so earlier lists stay in place otherwise.
                var sideClamps = SideBeamClamps.ToList();
                sideClamps.Add(RodTopHardware.VARIES);
                PossibleCenterSideBeamClamp = new ObservableCollection<RodTopHardware>(sideClamps);

                var centerClamps = CenterBeamClamps.ToList();
                centerClamps.Add(RodTopHardware.VARIES);
                PossibleCenterCenterBeamClamp = new ObservableCollection<RodTopHardware>(centerClamps);
            }

            // These run even without a center rod, so its controls fall back to the getters'
            // values for a missing rod.
            NotifyPropertyChanged(nameof(IsTrapezedRodCenterLengthOverridden));
            NotifyPropertyChanged(nameof(TrapezedRodCenterLength));
            NotifyPropertyChanged(nameof(IsTrapezedRodCenterLengthVaries));
            NotifyPropertyChanged(nameof(RodCenterDiameter));
            NotifyPropertyChanged(nameof(AnchorCenter));
            NotifyPropertyChanged(nameof(IsCenterAnchorOverridden));
            NotifyPropertyChanged(nameof(TrapezedRodCenterOffsetBotLength));
            NotifyPropertyChanged(nameof(IsTrapezedRodCenterOffsetBotVaries));

            NotifyPropertyChanged(nameof(IsCenterRodClamp));

            NotifyPropertyChanged(nameof(CenterClampTopOfBeam));
            NotifyPropertyChanged(nameof(CenterClampSide));
            NotifyPropertyChanged(nameof(IsEnableCenterTopConnection));
            NotifyPropertyChanged(nameof(CenterRodBeamAttachmentSideMode));

            NotifyPropertyChanged(nameof(IsCenterTopConnectionVisible));

            NotifyPropertyChanged(nameof(IsCenterRodToRodAttachment));
            NotifyPropertyChanged(nameof(IsCenterAnchorAttachment));

            NotifyPropertyChanged(nameof(IsCenterRodDiameterOverridden));
            NotifyPropertyChanged(nameof(IsCenterRodDiameterVaries));

            NotifyPropertyChanged(nameof(IsCenterSideBeamClampOverriden));
            NotifyPropertyChanged(nameof(IsCenterCenterBeamClampOverriden));
            NotifyPropertyChanged(nameof(CenterSideBeamClamp));
            NotifyPropertyChanged(nameof(CenterCenterBeamClamp));
            NotifyPropertyChanged(nameof(HasCenterSideBeamClamp));
            NotifyPropertyChanged(nameof(HasCenterCenterBeamClamp));
        }

        private void OpenTrapezeSettings()
        {
            // The flag is set before anything else so the command disables itself and a second
            // click cannot open another dialog while this one is starting.
            IsAdvancedSettingsWindowOpened = true;
            try
            {
                // Shared controller instance, the same one UpdateBySettings feeds.
                var settingsController = TrapezeSettingsController.GetInstance();

                // The controller is refreshed just before opening so the dialog always starts from
                // the current model, not from data left by an earlier selection. Tiers are sorted
                // by name in descending order to match the order used after a multi-selection
                // update.
                settingsController.UpdateData(Model.Rods, Model.Trapezes.OrderByDescending(t => t.TierName).ToList(), IsAutoFloorModeOff, MaxVerticalOffset[LengthUnits.DecimalFeet]);
                // The save callback replaces the rods and tiers wholesale, so every rod-derived
                // list and flag is rebuilt afterwards. The close callback re-enables the command,
                // and the final argument is passed through to the controller unchanged.
                settingsController.OpenAdvancedSettings((rods, trapezes, newVerticalOffset) =>
                {
                    // The rod and tier lists from the dialog replace the model's lists outright.
                    Model.Rods = rods;
                    Model.Trapezes = trapezes;
                    RefreshRodsSettings();
                    // The tier list is rebuilt from the saved tiers so the tier choices match
                    // them.
                    Tiers = HangerViewModelUtils.GetTiersList(Model.Trapezes);
                    // Width reads the new tiers and outer rod diameters, so it is raised once both
                    // are in place.
                    NotifyPropertyChanged(nameof(HangerWidthLength));
                    // This runs after the rods are refreshed, and it goes through the property
                    // setter so that the "varies" flag is raised too. It is written into the
                    // current Rule only when a rule exists.
                    MaxVerticalOffset = newVerticalOffset;
                    // Subscribers are told only after the model and its dependent lists reflect
                    // the saved values.
                    OnTrapezeSettingSave?.Invoke(this, EventArgs.Empty);
                }, () =>
                {
                    // Apart from the catch block below, this close callback is the only place that
                    // clears the flag and re-enables the command.
                    IsAdvancedSettingsWindowOpened = false;
                }, false);
            }
            catch (Exception ex)
            {
                // On failure the controller's dialog is closed, the error is logged and the flag
                // is cleared, so the command can be used again.
                TrapezeSettingsController.GetInstance().CloseAdvancedSettings();
                Log.Instance.Error(ex);
                IsAdvancedSettingsWindowOpened = false;
            }
        }
    }
}
