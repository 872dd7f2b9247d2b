/*
 * Exposes one trapeze hanger's settings, or several merged into one, to a bound view. Each
 * property reads and writes the left, right or optional center rod under Model, then raises change
 * notifications for the values derived from it. UpdateBySettings merges the given hangers into
 * Model: tiers with the same name are grouped, and fresh rod models are built so that differing
 * values show as varies. It then rebuilds the diameter and tier lists, runs RefreshRodsSettings
 * and hands rods and tiers to the TrapezeSettingsController. Setting a rod diameter rebuilds that
 * rod's anchors list, which can in turn reset the selected anchor. The advanced trapeze window
 * writes its result back into Model on save, and IsAdvancedSettingsWindowOpened gates the command
 * that opens it.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Couplers;
using DirectShapeControl.Model.Couplers.Management;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Static;
using Constants = DirectShapeControl.Static.Constants;
using DirectShapeControl.UI.ViewModel.Dialogs;
using DirectShapeControl.UI.ViewModel.SelectLists;
using DirectShapeControl.UI.ViewModel.Utils;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.ViewModels;
using EvteRex.Commands;

#endregion

namespace DirectShapeControl.UI.ViewModel
{
    #region

    using Model.Hangers.Settings;

    #endregion

    /// <summary>
    /// Exported through MEF under the IHangerViewModel contract, so composition can supply this
    /// class wherever that contract is imported; the parameterless constructor below gives it an
    /// empty TrapezeHangerSettings.
    /// </summary>
    [Export(typeof(IHangerViewModel))]
    public class TrapezeHangerViewModel : IViewModel, ViewModel<TrapezeHangerSettings>, IHangerViewModel
    {
        /// <summary>
        /// Every property below reads and writes this settings object. It is assigned only in the
        /// constructor, but its Rods, Trapezes and Rule are replaced by SetToUknown,
        /// UpdateBySettings and the advanced-settings save callback.
        /// </summary>
        public TrapezeHangerSettings Model { get; }

        /// <summary>
        /// Assigned once in the constructor; it opens the rod attachment settings and writes the
        /// chosen settings back through RodAttachmentSettings, so its dependent notifications fire.
        /// </summary>
        public ICommand OpenAttachmentCommand { get; private set; }

        /// <summary>
        /// Assigned once in the constructor; its can-execute check returns false while
        /// IsAdvancedSettingsWindowOpened is true.
        /// </summary>
        public ICommand OpenTrapezeSettingsCommand { get; private set; }

        /// <summary>
        /// Raised last in the advanced-settings save callback, after Model's rods, tiers and
        /// vertical offset have been replaced and the rod properties refreshed, so handlers see the
        /// saved state.
        /// </summary>
        public EventHandler OnTrapezeSettingSave;

        /// <summary>
        /// Coupler catalogue loaded in RefreshRodsSettings and passed unchanged to
        /// GetCouplerProductsNames by the three coupler-list properties; it stays null from
        /// construction until the first refresh.
        /// </summary>
        private List<CouplerProduct> couplerProducts;

        /// <summary>
        /// Filled by RefreshRodsSettings from HangerViewModelUtils and exposed through
        /// HangerToHangerAttachmentList.
        /// </summary>
        private List<string> hangerToHangerAttachmentList;

        /// <summary>
        /// Backing list of anchor names valid for the left rod's current diameter; it is replaced
        /// whenever that diameter changes or the left rod is refreshed.
        /// </summary>
        private List<string> anchorsLeftList;

        /// <summary>
        /// Anchor names valid for the right rod's current diameter, rebuilt by RodRightDiameter and
        /// RefreshRightRodSettings.
        /// </summary>
        private List<string> anchorsRightList;

        /// <summary>
        /// Anchor names valid for the center rod's current diameter, rebuilt by RodCenterDiameter
        /// and RefreshCenterRodSettings.
        /// </summary>
        private List<string> anchorsCenterList;

        /// <summary>
        /// Tier items built by GetTiersList from Model.Trapezes after a merge or an
        /// advanced-settings save.
        /// </summary>
        private List<DefaultItem> tiers;

        /// <summary>
        /// Diameter choices derived from the types of the current tiers; assigning it through
        /// RodDiameters also re-checks every rod's diameter.
        /// </summary>
        private List<DefaultItem> rodDiameters;

        /// <summary>
        /// True from the start of OpenTrapezeSettings until the window's close callback or the
        /// error path resets it.
        /// </summary>
        private bool isAdvancedSettingsWindowOpened;

        public HangerTypes ViewModelType => HangerTypes.TRAPEZE;

        public bool IsMonoRodType => false;

        public bool IsDuctStrapType => false;

        /// <summary>
        /// Returns Model.Clone() rather than Model itself, so callers receive a separate instance
        /// from the one these properties edit.
        /// </summary>
        public HangerSettings AllProperties => Model.Clone();

        /// <summary>
        /// The setter notifies on every assignment, including one that does not change the value.
        /// </summary>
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
            // ToList hands out a copy, so a caller that edits the returned list does not change
            // the stored one; a null backing list reads as null.
            get => anchorsLeftList?.ToList();
            set
            {
                anchorsLeftList = value;
                NotifyPropertyChanged(nameof(AnchorsLeftList));

                // The selection is reset when the current anchor is missing from the new list or
                // holds the DIFFERENT_VALUES marker. For example, if the new list is [A, B] and
                // AnchorLeft was C, AnchorLeft becomes A; for an empty list FirstOrDefault gives
                // null. The reset goes through the AnchorLeft setter, so the rod's top hardware
                // can be recomputed too.
                if (!anchorsLeftList.Contains(AnchorLeft) || AnchorLeft == Constants.DIFFERENT_VALUES)
                {
                    AnchorLeft = anchorsLeftList.FirstOrDefault();
                }
            }
        }

        public List<string> AnchorsRightList
        {
            get => anchorsRightList?.ToList();
            set
            {
                anchorsRightList = value;
                NotifyPropertyChanged(nameof(AnchorsRightList));

                // Same rule as the left list. The reset runs through AnchorRight, so the right
                // rod's stored anchor changes, not just the displayed value.
                if (!anchorsRightList.Contains(AnchorRight) || AnchorRight == Constants.DIFFERENT_VALUES)
                {
                    AnchorRight = anchorsRightList.FirstOrDefault();
                }
            }
        }

        public List<string> AnchorsCenterList
        {
            get => anchorsCenterList?.ToList();
            set
            {
                anchorsCenterList = value;
                NotifyPropertyChanged(nameof(AnchorsCenterList));

                // Same rule as the left list, applied through AnchorCenter; when the model has no
                // center rod that setter only raises a notification.
                if (!anchorsCenterList.Contains(AnchorCenter) || AnchorCenter == Constants.DIFFERENT_VALUES)
                {
                    AnchorCenter = anchorsCenterList.FirstOrDefault();
                }
            }
        }

        /// <summary>
        ///     Left rod name. E.g: "Rod 1".
        /// </summary>
        public string LeftRodName => string.Format(Constants.Rods.NAME_PATTERN, 1);

        /// <summary>
        ///     Right rod name. E.g: "Rod 2".
        /// </summary>
        public string RightRodName => HasCenterRod ? string.Format(Constants.Rods.NAME_PATTERN, 3) : string.Format(Constants.Rods.NAME_PATTERN, 2);

        /// <summary>
        ///     Center rod name. E.g: "Rod 2".
        /// </summary>
        public string CenterRodName => string.Format(Constants.Rods.NAME_PATTERN, 2);

        /// <summary>
        /// Assigning a new list re-validates each rod's diameter against the new items' values. A
        /// diameter that is missing is replaced by the first item's value through the rod's
        /// diameter setter, which also rebuilds that rod's anchors list. A diameter that is present
        /// is only re-announced.
        /// </summary>
        public List<DefaultItem> RodDiameters
        {
            get => rodDiameters;
            private set
            {
                rodDiameters = value;
                NotifyPropertyChanged(nameof(RodDiameters));

                if (!rodDiameters.Select(rd => rd.Value).Contains(RodLeftDiameter))
                {
                    // The "as Length" cast gives null when the first item's value is not a Length,
                    // and the diameter setters ignore null, so in that case the left rod keeps its
                    // old diameter.
                    RodLeftDiameter = rodDiameters.FirstOrDefault().Value as Length;
                }
                else
                {
                    NotifyPropertyChanged(nameof(RodLeftDiameter));
                }

                if (!rodDiameters.Select(rd => rd.Value).Contains(RodRightDiameter))
                {
                    // Routed through RodRightDiameter, so a replaced right diameter also moves the
                    // right rod's Shift by the size change.
                    RodRightDiameter = rodDiameters.FirstOrDefault().Value as Length;
                }
                else
                {
                    NotifyPropertyChanged(nameof(RodRightDiameter));
                }

                // Without a center rod the condition is false, so the else branch only raises a
                // notification and no center diameter is forced.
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
            // A missing left rod reads as a zero Length in fractional foot-inches rather than
            // null, so bindings always receive a value.
            get => new Length(Model.LeftRod?.Diameter ?? 0, LengthUnits.FractionalFootInches);
            set
            {
                // A null Length is ignored entirely, with no model change and no notification.
                if (value != null)
                {
                    if (Model.LeftRod != null) Model.LeftRod.Diameter = value.Value;
                    // The anchors list is rebuilt from the new diameter even when the left rod is
                    // missing, and that assignment may reset AnchorLeft to the list's first entry.
                    AnchorsLeftList = HangerViewModelUtils.GetAnchorsList(value);
                    // These two properties are re-announced because both are computed from the
                    // left rod and the coupler list is filtered by diameter.
                    NotifyPropertyChanged(nameof(IsLeftHangerToHangerAttachment));
                    NotifyPropertyChanged(nameof(LeftRodToRodCouplersList));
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
                        // Shift is moved by the opposite of the diameter change before the new
                        // diameter is stored, because the difference needs the old Diameter. For
                        // example, with Diameter 0.05 becoming 0.07 and Shift 1.00, Shift becomes
                        // 0.98. Swapping these two lines would always subtract zero.
                        Model.RightRod.Shift -= value.Value - Model.RightRod.Diameter;
                        Model.RightRod.Diameter = value.Value;
                    }

                    AnchorsRightList = HangerViewModelUtils.GetAnchorsList(value);
                    NotifyPropertyChanged(nameof(IsRightHangerToHangerAttachment));
                    NotifyPropertyChanged(nameof(RightRodToRodCouplersList));
                    NotifyPropertyChanged(nameof(RodRightDiameter));
                }
            }
        }

        public Length RodCenterDiameter
        {
            get => new Length(Model.CenterRod?.Diameter ?? 0, LengthUnits.FractionalFootInches);
            set
            {
                if (value != null)
                {
                    // Unlike the right rod, the center rod's Shift is not adjusted when its
                    // diameter changes.
                    if (Model.CenterRod != null) Model.CenterRod.Diameter = value.Value;
                    AnchorsCenterList = HangerViewModelUtils.GetAnchorsList(value);
                    NotifyPropertyChanged(nameof(IsCenterHangerToHangerAttachment));
                    NotifyPropertyChanged(nameof(CenterRodToRodCouplersList));
                    NotifyPropertyChanged(nameof(RodCenterDiameter));
                }
            }
        }

        public string Level
        {
            get => Model.Level;
            set
            {
                Model.Level = value;
                NotifyPropertyChanged(nameof(Level));
            }
        }

        public double ElbowEvaluation
        {
            get => Model.ElbowEvaluation;
            set
            {
                // A value outside the range 0 to 1, compared with a 1e-06 tolerance, is dropped:
                // the model keeps its old value and no notification is raised.
                if (ScalarMath.IsLessThan(value, 0, 1e-06) || ScalarMath.IsGreaterThan(value, 1, 1e-06))
                    return;

                Model.ElbowEvaluation = value;
                NotifyPropertyChanged(nameof(ElbowEvaluation));
            }
        }

        public bool? IsRadius => Model.IsRadius;

        /// <summary>
        /// Disabled when merged hangers disagree, which leaves ElbowEvaluation holding the
        /// VARIES_VALUE marker.
        /// </summary>
        public bool IsElbowEvaluationEnabled => Model.ElbowEvaluation != Constants.VARIES_VALUE;

        /// <summary>
        /// The nullable bool lets the view show a third, indeterminate state.
        /// </summary>
        public bool? IsPositionEvaluated
        {
            get => Model.IsPositionEvaluated;
            set
            {
                Model.IsPositionEvaluated = value;
                NotifyPropertyChanged(nameof(IsPositionEvaluated));
            }
        }

        /// <summary>
        /// With no left rod the getter yields null, and the setter neither stores the value nor
        /// notifies.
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
                    // The diameter is rounded to E_DIGIT places before it is compared with the
                    // VARIES_VALUE marker. If it matches, DIFFERENT_VALUES is stored whatever
                    // anchor was passed, so a merged rod with mixed diameters cannot take one
                    // concrete anchor.
                    Model.LeftRod.Anchor = Math.Round(Model.LeftRod.Diameter, Constants.Geometry.E_DIGIT) == Constants.VARIES_VALUE ? Constants.DIFFERENT_VALUES : value;
                    // When IsDifferentValuesAnchor reports this rod, RodTopHardware is re-derived
                    // from the stored anchor through PrimaryAnchorManager.
                    if (HangerViewModelUtils.IsDifferentValuesAnchor(Model.LeftRod))
                        Model.LeftRod.RodTopHardware = PrimaryAnchorManager.GetHardwareType(Model.LeftRod.Anchor);
                }

                // The notification is raised even when there is no left rod, so the view re-reads
                // the null anchor.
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

        public string AnchorRight
        {
            get => Model.RightRod?.Anchor;
            set
            {
                if (Model.RightRod != null)
                {
                    // Same DIFFERENT_VALUES rule as AnchorLeft, applied to the right rod's rounded
                    // diameter.
                    Model.RightRod.Anchor = Math.Round(Model.RightRod.Diameter, Constants.Geometry.E_DIGIT) == Constants.VARIES_VALUE ? Constants.DIFFERENT_VALUES : value;
                    if (HangerViewModelUtils.IsDifferentValuesAnchor(Model.RightRod))
                        Model.RightRod.RodTopHardware = PrimaryAnchorManager.GetHardwareType(Model.RightRod.Anchor);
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

        public string AnchorCenter
        {
            get => Model.CenterRod?.Anchor;
            set
            {
                if (Model.CenterRod != null)
                {
                    // Same DIFFERENT_VALUES rule as AnchorLeft, applied to the center rod.
                    Model.CenterRod.Anchor = Math.Round(Model.CenterRod.Diameter, Constants.Geometry.E_DIGIT) == Constants.VARIES_VALUE ? Constants.DIFFERENT_VALUES : value;
                    if (HangerViewModelUtils.IsDifferentValuesAnchor(Model.CenterRod))
                        Model.CenterRod.RodTopHardware = PrimaryAnchorManager.GetHardwareType(Model.CenterRod.Anchor);
                }

                NotifyPropertyChanged(nameof(AnchorCenter));
            }
        }

        public Length HangerWidthLength
        {
            get
            {
                // Each offset is the largest over all tiers, taken separately, so the left and
                // right maxima may come from different tiers; with no tiers both offsets count as
                // zero.
                var leftTrapezeOffset = Model.Trapezes.Any() ? Model.Trapezes.Select(t => t.LeftOffset).Max() : 0;
                var rightTrapezeOffset = Model.Trapezes.Any() ? Model.Trapezes.Select(t => t.RightOffset).Max() : 0;
                var leftRadius = (Model.LeftRod?.Diameter ?? 0) / 2;
                var rightRadius = (Model.RightRod?.Diameter ?? 0) / 2;
                // The result is the widest left offset, plus Width, plus the widest right offset,
                // minus half of each outer rod's diameter. For example, offsets 0.1 and 0.2 with
                // Width 2.0 and both diameters 0.05 give 0.1 + 2.0 + 0.2 − 0.025 − 0.025 = 2.25. A
                // missing rod subtracts nothing.
                return new Length(leftTrapezeOffset + Model.Width + rightTrapezeOffset - leftRadius - rightRadius, LengthUnits.FractionalFootInches);
            }
        }

        /// <summary>
        /// True when any tier's width, left offset or right offset holds the VARIES_VALUE marker.
        /// </summary>
        public bool IsHangerWidthVaries => IsTrapezeWidthVaries || IsTrapezedLeftOffsetVaries || IsTrapezedRightOffsetVaries;

        /// <summary>
        /// A FirstOrDefault result that is not null means at least one tier carries the marker, the
        /// same as Any; an empty tier list gives false.
        /// </summary>
        public bool IsTrapezeWidthVaries => Model.Trapezes.FirstOrDefault(t => t.TrapezeWidth == Constants.VARIES_VALUE) != null;

        public bool IsTrapezedLeftOffsetVaries => Model.Trapezes.FirstOrDefault(t => t.LeftOffset == Constants.VARIES_VALUE) != null;

        public bool IsTrapezedRightOffsetVaries => Model.Trapezes.FirstOrDefault(t => t.RightOffset == Constants.VARIES_VALUE) != null;

        /// <summary>
        /// A missing left rod yields null, and the setter then does nothing.
        /// </summary>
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
            get => new Length(Model.LeftRod?.Length ?? 0, LengthUnits.FractionalFootInches);
            set
            {
                // A NaN length from the view is stored as 0.
                if (Model.LeftRod != null) Model.LeftRod.Length = double.IsNaN(value.Value) ? 0 : value.Value;

                NotifyPropertyChanged(nameof(TrapezedRodLeftLength));
                // Re-announced because writing a concrete length clears the VARIES_VALUE marker
                // the flag tests.
                NotifyPropertyChanged(nameof(IsTrapezedRodLeftLengthVaries));
            }
        }

        /// <summary>
        /// A missing rod gives a null double?, which never equals the marker, so the flag is false.
        /// </summary>
        public bool IsTrapezedRodLeftLengthVaries => Model.LeftRod?.Length == Constants.VARIES_VALUE;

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
            get => new Length(Model.RightRod?.Length ?? 0, LengthUnits.FractionalFootInches);
            set
            {
                // The same NaN-to-zero rule as the left rod.
                if (Model.RightRod != null) Model.RightRod.Length = double.IsNaN(value.Value) ? 0 : value.Value;

                NotifyPropertyChanged(nameof(TrapezedRodRightLength));
                NotifyPropertyChanged(nameof(IsTrapezedRodRightLengthVaries));
            }
        }

        public bool IsTrapezedRodRightLengthVaries => Model.RightRod?.Length == Constants.VARIES_VALUE;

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
            get => new Length(Model.CenterRod?.Length ?? 0, LengthUnits.FractionalFootInches);
            set
            {
                // The same NaN-to-zero rule; with no center rod only the two notifications are
                // raised.
                if (Model.CenterRod != null) Model.CenterRod.Length = double.IsNaN(value.Value) ? 0 : value.Value;

                NotifyPropertyChanged(nameof(TrapezedRodCenterLength));
                NotifyPropertyChanged(nameof(IsTrapezedRodCenterLengthVaries));
            }
        }

        public bool IsTrapezedRodCenterLengthVaries => Model.CenterRod?.Length == Constants.VARIES_VALUE;

        public Length TrapezedRodLeftOffsetBotLength
        {
            get => new Length(Model.LeftRod?.OffsetBot ?? 0, LengthUnits.FractionalFootInches);
            set
            {
                // Bottom offsets follow the length rule: NaN is stored as 0, and the varies flag
                // is re-announced because a concrete value clears the marker.
                if (Model.LeftRod != null) Model.LeftRod.OffsetBot = double.IsNaN(value.Value) ? 0 : value.Value;

                NotifyPropertyChanged(nameof(TrapezedRodLeftOffsetBotLength));
                NotifyPropertyChanged(nameof(IsTrapezedRodLeftOffsetBotVaries));
            }
        }

        public bool IsTrapezedRodLeftOffsetBotVaries => Model.LeftRod?.OffsetBot == Constants.VARIES_VALUE;

        public Length TrapezedRodRightOffsetBotLength
        {
            get => new Length(Model.RightRod?.OffsetBot ?? 0, LengthUnits.FractionalFootInches);
            set
            {
                if (Model.RightRod != null) Model.RightRod.OffsetBot = double.IsNaN(value.Value) ? 0 : value.Value;

                NotifyPropertyChanged(nameof(TrapezedRodRightOffsetBotLength));
                NotifyPropertyChanged(nameof(IsTrapezedRodRightOffsetBotVaries));
            }
        }

        public bool IsTrapezedRodRightOffsetBotVaries => Model.RightRod?.OffsetBot == Constants.VARIES_VALUE;

        public Length TrapezedRodCenterOffsetBotLength
        {
            get => new Length(Model.CenterRod?.OffsetBot ?? 0, LengthUnits.FractionalFootInches);
            set
            {
                if (Model.CenterRod != null) Model.CenterRod.OffsetBot = double.IsNaN(value.Value) ? 0 : value.Value;

                NotifyPropertyChanged(nameof(TrapezedRodCenterOffsetBotLength));
                NotifyPropertyChanged(nameof(IsTrapezedRodCenterOffsetBotVaries));
            }
        }

        /// <summary>
        /// The setter also re-announces IsRotationInverted and IsRotationVisible, since both are
        /// computed from Rotation.
        /// </summary>
        public HangerFittingRotation Rotation
        {
            get => Model.Rotation;
            set
            {
                Model.Rotation = value;
                NotifyPropertyChanged(nameof(Rotation));
                NotifyPropertyChanged(nameof(IsRotationInverted));
                NotifyPropertyChanged(nameof(IsRotationVisible));
            }
        }

        /// <summary>
        /// Hidden whenever IsRadius is true (null counts as false), and otherwise shown only for
        /// the DEFAULT and INVERTED rotations.
        /// </summary>
        public bool IsRotationVisible => !IsRadius.GetValueOrDefault() && ((Rotation == HangerFittingRotation.DEFAULT) || (Rotation == HangerFittingRotation.INVERTED));

        public bool IsRotationInverted
        {
            get => Rotation == HangerFittingRotation.INVERTED;
            // Writing goes through Rotation so its notifications fire. Unchecking stores DEFAULT,
            // which replaces any rotation other than INVERTED.
            set => Rotation = value ? HangerFittingRotation.INVERTED : HangerFittingRotation.DEFAULT;
        }

        /// <summary>
        /// True when IsBeamAttachment reports any of the three rods as a beam attachment.
        /// </summary>
        public bool IsClampAttachmentSettings => IsLeftRodClamp || IsRightRodClamp || IsCenterRodClamp;

        public bool IsLeftRodClamp => HangerViewModelUtils.IsBeamAttachment(Model.LeftRod);

        public bool IsCenterRodClamp => HangerViewModelUtils.IsBeamAttachment(Model.CenterRod);

        public bool IsRightRodClamp => HangerViewModelUtils.IsBeamAttachment(Model.RightRod);

        public bool LeftClampTopOfBeam
        {
            // A missing left rod reads as false.
            get => Model.LeftRod?.ClampTopOfBeam ?? false;
            set
            {
                // The setter writes the left rod directly, so it expects a left rod to exist.
                Model.LeftRod.ClampTopOfBeam = value;
                NotifyPropertyChanged(nameof(LeftClampTopOfBeam));
            }
        }

        public bool RightClampTopOfBeam
        {
            get => Model.RightRod?.ClampTopOfBeam ?? false;
            set
            {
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
            // A missing left rod reads as SideTopClampAttachment.None.
            get => Model.LeftRod?.CloseClampAttachment ?? SideTopClampAttachment.None;
            set
            {
                Model.LeftRod.CloseClampAttachment = value;
                // Choosing Center also clears ClampTopOfBeam and re-announces it. This matches
                // IsEnableLeftTopConnection, which is false for Center, so a disabled top-of-beam
                // option is not left checked.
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
                // Same Center rule as the left clamp side; this setter also expects a right rod to
                // exist.
                Model.RightRod.CloseClampAttachment = value;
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
                // Same Center rule, applied to the center rod, which must exist when this is set.
                Model.CenterRod.CloseClampAttachment = value;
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
        /// Enabled only when the top connection is visible and the clamp side is not Center. A
        /// missing rod gives null, which is not Center, so only the visibility check then decides.
        /// </summary>
        public bool IsEnableLeftTopConnection => IsLeftTopConnectionVisible && Model.LeftRod?.CloseClampAttachment != SideTopClampAttachment.Center;

        public bool IsEnableCenterTopConnection => IsCenterTopConnectionVisible && Model.CenterRod?.CloseClampAttachment != SideTopClampAttachment.Center;

        public bool IsEnableRightTopConnection => IsRightTopConnectionVisible && Model.RightRod?.CloseClampAttachment != SideTopClampAttachment.Center;

        public BeamAttachmentSideModes LeftRodBeamAttachmentSideMode => HangerViewModelUtils.GetBeamAttachmentSideMode(Model.LeftRod);

        public BeamAttachmentSideModes CenterRodBeamAttachmentSideMode => HangerViewModelUtils.GetBeamAttachmentSideMode(Model.CenterRod);

        public BeamAttachmentSideModes RightRodBeamAttachmentSideMode => HangerViewModelUtils.GetBeamAttachmentSideMode(Model.RightRod);

        public bool IsLeftTopConnectionVisible => HangerViewModelUtils.IsTopConnectionVisible(Model.LeftRod);

        public bool IsCenterTopConnectionVisible => HangerViewModelUtils.IsTopConnectionVisible(Model.CenterRod);

        public bool IsRightTopConnectionVisible => HangerViewModelUtils.IsTopConnectionVisible(Model.RightRod);

        /// <summary>
        /// The setter also re-announces the three selected attachment strings, so the views match
        /// them against the new list.
        /// </summary>
        public List<string> HangerToHangerAttachmentList
        {
            get => hangerToHangerAttachmentList;
            set
            {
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
            // The getter shows the hardware's description only in hanger-to-hanger mode and an
            // empty string otherwise; it reads LeftRod without a null check, so it relies on that
            // mode implying a rod.
            get => IsLeftHangerToHangerAttachment ? EnumExtensions.GetDescription(Model.LeftRod.RodTopHardware) : string.Empty;
            set
            {
                // A string that maps to RodTopHardware.None leaves the stored hardware unchanged.
                // The notification still fires so the view falls back to the stored value.
                RodTopHardware rodTop = HangerViewModelUtils.GetHangerToHangerAttachment(value);
                if (rodTop != RodTopHardware.None) Model.LeftRod.RodTopHardware = rodTop;
                NotifyPropertyChanged(nameof(LeftHangerToHangerAttachment));
            }
        }

        public string CenterHangerToHangerAttachment
        {
            get => IsCenterHangerToHangerAttachment ? EnumExtensions.GetDescription(Model.CenterRod.RodTopHardware) : string.Empty;
            set
            {
                RodTopHardware rodTop = HangerViewModelUtils.GetHangerToHangerAttachment(value);
                if (rodTop != RodTopHardware.None) Model.CenterRod.RodTopHardware = rodTop;
                NotifyPropertyChanged(nameof(CenterHangerToHangerAttachment));
            }
        }

        public string RightHangerToHangerAttachment
        {
            get => IsRightHangerToHangerAttachment ? EnumExtensions.GetDescription(Model.RightRod.RodTopHardware) : string.Empty;
            set
            {
                RodTopHardware rodTop = HangerViewModelUtils.GetHangerToHangerAttachment(value);
                if (rodTop != RodTopHardware.None) Model.RightRod.RodTopHardware = rodTop;
                NotifyPropertyChanged(nameof(RightHangerToHangerAttachment));
            }
        }

        public string LeftRodToRodCouplerName
        {
            // Shown only while the left rod's top hardware is Coupling. The setter stores the name
            // whatever the hardware is, and expects a left rod.
            get => IsLeftRodToRodAttachment ? Model.LeftRod.CouplingRodToRodAttachment : string.Empty;
            set
            {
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

        public bool IsTrapezedRodCenterOffsetBotVaries => Model.CenterRod?.OffsetBot == Constants.VARIES_VALUE;

        public List<string> LeftRodToRodCouplersList =>
            Model.LeftRod == null ? new List<string>() : HangerViewModelUtils.GetCouplerProductsNames(couplerProducts, Model.LeftRod.Diameter);

        public List<string> CenterRodToRodCouplersList =>
            !HasCenterRod ? new List<string>() : HangerViewModelUtils.GetCouplerProductsNames(couplerProducts, Model.CenterRod.Diameter);

        public List<string> RightRodToRodCouplersList =>
            Model.RightRod == null ? new List<string>() : HangerViewModelUtils.GetCouplerProductsNames(couplerProducts, Model.RightRod.Diameter);

        /// <summary>
        /// These six flags compare top hardware with Anchor or Coupling. A missing rod gives null,
        /// so both flags are false.
        /// </summary>
        public bool IsLeftAnchorAttachment => Model.LeftRod?.RodTopHardware == RodTopHardware.Anchor;

        public bool IsLeftRodToRodAttachment => Model.LeftRod?.RodTopHardware == RodTopHardware.Coupling;

        public bool IsCenterAnchorAttachment => Model.CenterRod?.RodTopHardware == RodTopHardware.Anchor;

        public bool IsCenterRodToRodAttachment => Model.CenterRod?.RodTopHardware == RodTopHardware.Coupling;

        public bool IsRightAnchorAttachment => Model.RightRod?.RodTopHardware == RodTopHardware.Anchor;

        public bool IsRightRodToRodAttachment => Model.RightRod?.RodTopHardware == RodTopHardware.Coupling;

        /// <summary>
        /// The setter re-announces IsAutoFloorModeOff and AttachmentName, both of which are
        /// computed from these settings.
        /// </summary>
        public RodAttachmentSettings RodAttachmentSettings
        {
            get => Model.RodAttachmentSettings;
            set
            {
                Model.RodAttachmentSettings = value;
                NotifyPropertyChanged(nameof(RodAttachmentSettings));
                NotifyPropertyChanged(nameof(IsAutoFloorModeOff));
                NotifyPropertyChanged(nameof(AttachmentName));
            }
        }

        public string AttachmentName =>
            RodAttachmentSettingsController.GetInstance().GetNameByAttachedTo(RodAttachmentSettings?.AttachedToUniqueId ?? Constants.INVALID_GUID);

        /// <summary>
        /// True only for settings whose Type is NONE. Null settings compare null with NONE, giving
        /// false.
        /// </summary>
        public bool IsAutoFloorModeOff => RodAttachmentSettings?.Type == RodAttachment.NONE;

        public bool? IncludeInsulation
        {
            get => Model.IncludeInsulation;
            set
            {
                Model.IncludeInsulation = value;
                NotifyPropertyChanged("IncludeInsulation");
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

        /// <summary>
        /// The offset lives on Rule. Without a Rule the getter returns a new default Length, and
        /// the setter only raises its notifications.
        /// </summary>
        public Length MaxVerticalOffset
        {
            get => Rule?.MaxVerticalOffset ?? new Length();
            set
            {
                if (Rule != null) Rule.MaxVerticalOffset = value;
                NotifyPropertyChanged(nameof(MaxVerticalOffset));
                NotifyPropertyChanged(nameof(IsMaxVerticalOffsetVaries));
            }
        }

        /// <summary>
        /// False when there is no Rule, because the null-conditional comparison yields false.
        /// </summary>
        public bool IsMaxVerticalOffsetVaries => Rule?.MaxVerticalOffset.Value == Constants.VARIES_VALUE;

        /// <summary>
        /// Replacing the Rule re-announces HasRule and both offset properties, since all three read
        /// through it.
        /// </summary>
        public DirectHangerPlacementRuleModel Rule
        {
            get => Model.Rule;
            set
            {
                Model.Rule = value;
                NotifyPropertyChanged(nameof(Rule));
                NotifyPropertyChanged(nameof(HasRule));
                NotifyPropertyChanged(nameof(MaxVerticalOffset));
                NotifyPropertyChanged(nameof(IsMaxVerticalOffsetVaries));
            }
        }

        public bool HasRule => Model.Rule != null;

        /// <summary>
        /// Read by RightRodName, CenterRodToRodCouplersList and RodDiameters, so any code that
        /// changes Model's rods should re-announce it, as RefreshRodsSettings does.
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
        /// This compares the raw diameter with the marker, while the anchor setters round it to
        /// E_DIGIT places first.
        /// </summary>
        public bool IsLeftRodDiameterVaries => Model.LeftRod?.Diameter == Constants.VARIES_VALUE;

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

        public bool IsCenterRodDiameterVaries => Model.CenterRod?.Diameter == Constants.VARIES_VALUE;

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

        public bool IsRightRodDiameterVaries => Model.RightRod?.Diameter == Constants.VARIES_VALUE;

        /// <summary>
        /// The beam-clamp choice and its override flag follow the same rule as the other rod
        /// properties: a missing rod reads as None or null, and setting does nothing.
        /// </summary>
        public RodTopHardware LeftSideBeamClamp
        {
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

        public ObservableCollection<RodTopHardware> PossibleLeftSideBeamClamp
        {
            // Stored through the base class's Get/SetNotify. HasLeftSideBeamClamp is passed to
            // SetNotify as well, because that flag is computed from this collection's count.
            get => Get<ObservableCollection<RodTopHardware>>();
            set => SetNotify(value, nameof(HasLeftSideBeamClamp));
        }

        public ObservableCollection<RodTopHardware> PossibleLeftCenterBeamClamp
        {
            get => Get<ObservableCollection<RodTopHardware>>();
            set => SetNotify(value, nameof(HasLeftCenterBeamClamp));
        }

        /// <summary>
        /// A choice is offered only with more than one entry. The refresh always appends VARIES, so
        /// if SideBeamClamps were empty the list would hold only VARIES, its count would be 1, and
        /// this flag would be false.
        /// </summary>
        public bool HasLeftSideBeamClamp => (PossibleLeftSideBeamClamp?.Count ?? 0) > 1;

        public bool HasLeftCenterBeamClamp => (PossibleLeftCenterBeamClamp?.Count ?? 0) > 1;

        public RodTopHardware CenterSideBeamClamp
        {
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

        public ObservableCollection<RodTopHardware> PossibleCenterSideBeamClamp
        {
            // Filled only when a center rod exists; otherwise it keeps whatever collection it held
            // before, or the initial Get value.
            get => Get<ObservableCollection<RodTopHardware>>();
            set => SetNotify(value, nameof(HasCenterSideBeamClamp));
        }

        public ObservableCollection<RodTopHardware> PossibleCenterCenterBeamClamp
        {
            get => Get<ObservableCollection<RodTopHardware>>();
            set => SetNotify(value, nameof(HasCenterCenterBeamClamp));
        }

        /// <summary>
        /// Same more-than-one rule as the left clamps, applied to the center rod's collections.
        /// </summary>
        public bool HasCenterSideBeamClamp => (PossibleCenterSideBeamClamp?.Count ?? 0) > 1;

        public bool HasCenterCenterBeamClamp => (PossibleCenterCenterBeamClamp?.Count ?? 0) > 1;

        public RodTopHardware RightSideBeamClamp
        {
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

        public ObservableCollection<RodTopHardware> PossibleRightSideBeamClamp
        {
            // Filled on every right-rod refresh, whether or not a right rod exists.
            get => Get<ObservableCollection<RodTopHardware>>();
            set => SetNotify(value, nameof(HasRightSideBeamClamp));
        }

        public ObservableCollection<RodTopHardware> PossibleRightCenterBeamClamp
        {
            get => Get<ObservableCollection<RodTopHardware>>();
            set => SetNotify(value, nameof(HasRightCenterBeamClamp));
        }

        /// <summary>
        /// Same more-than-one rule, applied to the right rod's collections.
        /// </summary>
        public bool HasRightSideBeamClamp => (PossibleRightSideBeamClamp?.Count ?? 0) > 1;

        public bool HasRightCenterBeamClamp => (PossibleRightCenterBeamClamp?.Count ?? 0) > 1;

        /// <summary>
        /// Starts from an empty TrapezeHangerSettings, so every rod property reads its missing-rod
        /// default until UpdateBySettings fills the model.
        /// </summary>
        public TrapezeHangerViewModel() : this(new TrapezeHangerSettings())
        {
        }

        public TrapezeHangerViewModel(TrapezeHangerSettings model)
        {
            Model = model;
            // The RodDiameters setter already runs here, so rod diameters that are not among the
            // tier types can be replaced during construction. couplerProducts is still null at
            // this point.
            RodDiameters = HangerViewModelUtils.GetDiametersList(Model.Trapezes.Select(t => t.Type));

            // Open attachment settings.
            OpenAttachmentCommand = new Command(
                _ => RodAttachmentSettingsController.GetInstance().OpenAttachmentSettings(settings => { RodAttachmentSettings = settings; }, RodAttachmentSettings));

            // Open trapeze settings.
            OpenTrapezeSettingsCommand = new Command(_ => OpenTrapezeSettings(), _ => !IsAdvancedSettingsWindowOpened);
        }

        /// <summary>
        ///     Sets the view model's values to the default (unknown) value.
        /// </summary>
        public void SetToUknown()
        {
            // Rods and tiers are emptied on Model directly, without rod notifications.
            // RodAttachmentSettings and Rule are set through their properties so their dependent
            // flags are announced.
            Model.Rods = new List<TrapezeRodModel>();
            RodAttachmentSettings = new RodAttachmentSettings(RodAttachment.NONE, Constants.INVALID_GUID);
            Model.Trapezes = new List<TrapezeModel>();
            // With no Rule, MaxVerticalOffset reads as a default Length and offset edits are not
            // stored.
            Rule = null;
        }

        /// <summary>
        ///     Merges the given hanger settings into the view model, marking differing values as varies.
        /// </summary>
        public void UpdateBySettings(IEnumerable<HangerSettings> hangerSettings)
        {
            // Flat fields are merged first. Rods and tiers are built separately below because they
            // are lists of nested models.
            DirectShapeVariesParameterUtils.SetSimpleParametersToViewModel(hangerSettings, Model, typeof(TrapezeHangerSettings));
            // Cast is lazy, so an entry that is not a TrapezeHangerSettings throws
            // InvalidCastException only when trapezeSettings is first enumerated, at the tier
            // grouping.
            var trapezeSettings = hangerSettings.Cast<TrapezeHangerSettings>();

            // Both are assigned through their properties so their notifications fire;
            // GetVariesValue merges the values taken from every hanger.
            Rotation = DirectShapeVariesParameterUtils.GetVariesValue(hangerSettings.Select(properties => properties.Rotation));
            RodAttachmentSettings = DirectShapeVariesParameterUtils.GetVariesValue(hangerSettings.Select(properties => properties.RodAttachmentSettings));

            // Tiers with the same name are merged together.
            var tierGroups = trapezeSettings
                .SelectMany(settings => settings.Trapezes)
                .GroupBy(tier => tier.TierName, tier => tier, (name, groupedTiers) => groupedTiers.ToList());
            // Each name group becomes one merged tier model. For example, hangers with tiers [A,
            // B] and [A] give an A group of two and a B group of one, so Model ends up with two
            // tiers.
            Model.Trapezes = tierGroups.Select(group => DirectShapeVariesParameterUtils.SetSimpleParametersToTrapezeModel(group)).ToList();

            // This reads the merged tiers, so it must follow the assignment above. It runs before
            // the rods are rebuilt, so any diameter correction it makes applies to the rods Model
            // held before this merge.
            RodDiameters = HangerViewModelUtils.GetDiametersList(Model.Trapezes.Select(t => t.Type));
            Tiers = HangerViewModelUtils.GetTiersList(Model.Trapezes);

            // A fresh rod model is merged from every hanger's left rod so that differing values
            // can be marked as varies; the right rod is built the same way.
            var leftRod = new TrapezeRodModel();
            DirectShapeVariesParameterUtils.SetSimpleParametersToTrapezeRodModel(trapezeSettings.Select(properties => properties.LeftRod), leftRod);

            var rightRod = new TrapezeRodModel();
            DirectShapeVariesParameterUtils.SetSimpleParametersToTrapezeRodModel(trapezeSettings.Select(properties => properties.RightRod), rightRod);

            // The list starts as left then right; a center rod is inserted at index 1, giving
            // [left, center, right].
            Model.Rods = new List<TrapezeRodModel> { leftRod, rightRod };

            var centerRods = trapezeSettings.Select(properties => properties.CenterRod);
            // A center rod is kept only when every hanger has one. All is also true for an empty
            // selection, so empty input gets a center rod model too.
            if (centerRods.All(cr => cr != null))
            {
                var centerRod = new TrapezeRodModel();
                DirectShapeVariesParameterUtils.SetSimpleParametersToTrapezeRodModel(centerRods, centerRod);
                Model.Rods.Insert(1, centerRod);
            }

            // Announced only after both rods and tiers are rebuilt, because the width reads the
            // outer rods' diameters and the tier offsets.
            NotifyPropertyChanged(nameof(HangerWidthLength));
            NotifyPropertyChanged(nameof(IsHangerWidthVaries));

            // Rebuilds the rod-dependent lists and re-announces every rod property for the new rod
            // models.
            RefreshRodsSettings();

            NotifyPropertyChanged(nameof(Level));
            NotifyPropertyChanged(nameof(IncludeInsulation));
            NotifyPropertyChanged(nameof(Rotation));
            NotifyPropertyChanged(nameof(RodAttachmentSettings));
            NotifyPropertyChanged(nameof(ElbowEvaluation));
            NotifyPropertyChanged(nameof(IsRadius));
            NotifyPropertyChanged(nameof(IsRotationVisible));
            NotifyPropertyChanged(nameof(IsElbowEvaluationEnabled));
            NotifyPropertyChanged(nameof(IsPositionEvaluated));

            // Without a Rule, the default MaxVerticalOffset is sent. Tiers are handed
            // over sorted by name, descending, and the offset is converted to decimal feet.
            TrapezeSettingsController.GetInstance().UpdateData(
                Model.Rods,
                Model.Trapezes.OrderByDescending(t => t.TierName).ToList(),
                IsAutoFloorModeOff,
                MaxVerticalOffset[LengthUnits.DecimalFeet]);
        }

        /// <summary>
        ///     Reloads the lists and values of all the rods.
        /// </summary>
        public void RefreshRodsSettings()
        {
            // Both lists are loaded before the per-rod refreshes, whose notifications announce
            // coupler and attachment values built from them.
            HangerToHangerAttachmentList = HangerViewModelUtils.GetHangerToHangerAttachments();
            couplerProducts = CouplerManager.GetInstance().GetCouplerProducts();

            RefreshLeftRodSettings();
            RefreshRightRodSettings();
            RefreshCenterRodSettings();

            // RightRodName depends on HasCenterRod, and IsClampAttachmentSettings depends on all
            // three rods, so both are announced after the rods are refreshed.
            NotifyPropertyChanged(nameof(HasCenterRod));
            NotifyPropertyChanged(nameof(RightRodName));
            NotifyPropertyChanged(nameof(IsClampAttachmentSettings));
        }

        private void RefreshLeftRodSettings()
        {
            // Anchors and couplers are rebuilt only for an existing rod; the clamp choices and
            // notifications below run either way.
            if (Model.LeftRod != null)
            {
                // Keep the current anchor while the anchors list is rebuilt.
                var currentAnchor = AnchorLeft;
                // This assignment can reset AnchorLeft through the setter. The next line writes
                // the saved anchor straight onto the model, so a value missing from the new list,
                // such as X when the list is [A, B], is put back instead of A.
                AnchorsLeftList = HangerViewModelUtils.GetAnchorsList(Model.LeftRod.Diameter);
                Model.LeftRod.Anchor = currentAnchor;
                // The coupler list follows the rod's diameter; the coupler is kept the same way.
                var currentCoupler = Model.LeftRod.CouplingRodToRodAttachment;
                // Announcing the coupler list may lead the view to change the selected coupler;
                // the saved name is written back straight afterwards.
                NotifyPropertyChanged(nameof(LeftRodToRodCouplersList));
                Model.LeftRod.CouplingRodToRodAttachment = currentCoupler;
            }

            // VARIES is appended after the constant clamp list, so the collection always holds at
            // least one entry.
            var sideBeamClamps = DirectShapeConstants.BeamClampConstants.SideBeamClamps.ToList();
            sideBeamClamps.Add(RodTopHardware.VARIES);
            PossibleLeftSideBeamClamp = new ObservableCollection<RodTopHardware>(sideBeamClamps);

            var centerBeamClamps = DirectShapeConstants.BeamClampConstants.CenterBeamClamps.ToList();
            centerBeamClamps.Add(RodTopHardware.VARIES);
            PossibleLeftCenterBeamClamp = new ObservableCollection<RodTopHardware>(centerBeamClamps);

            // Every left-rod property is re-announced, because the rod model may have been
            // replaced under them.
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
            NotifyPropertyChanged(nameof(LeftRodToRodCouplerName));
            NotifyPropertyChanged(nameof(IsLeftHangerToHangerAttachment));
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
            // Same sequence as the left rod: keep the anchor and coupler while the lists are
            // rebuilt for the rod's diameter.
            if (Model.RightRod != null)
            {
                // Keep the current anchor while the anchors list is rebuilt.
                var currentAnchor = AnchorRight;
                AnchorsRightList = HangerViewModelUtils.GetAnchorsList(Model.RightRod.Diameter);
                Model.RightRod.Anchor = currentAnchor;
                // The coupler list follows the rod's diameter; the coupler is kept the same way.
                var currentCoupler = Model.RightRod.CouplingRodToRodAttachment;
                NotifyPropertyChanged(nameof(RightRodToRodCouplersList));
                Model.RightRod.CouplingRodToRodAttachment = currentCoupler;
            }

            // Right clamp choices are rebuilt even when there is no right rod, with VARIES
            // appended as the last entry.
            var sideBeamClamps = DirectShapeConstants.BeamClampConstants.SideBeamClamps.ToList();
            sideBeamClamps.Add(RodTopHardware.VARIES);
            PossibleRightSideBeamClamp = new ObservableCollection<RodTopHardware>(sideBeamClamps);

            var centerBeamClamps = DirectShapeConstants.BeamClampConstants.CenterBeamClamps.ToList();
            centerBeamClamps.Add(RodTopHardware.VARIES);
            PossibleRightCenterBeamClamp = new ObservableCollection<RodTopHardware>(centerBeamClamps);

            // Re-announces every right-rod property after the rod model may have changed.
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
            NotifyPropertyChanged(nameof(RightRodToRodCouplerName));
            NotifyPropertyChanged(nameof(IsRightHangerToHangerAttachment));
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
            // Unlike the outer rods, the clamp choices are rebuilt inside this check, so without a
            // center rod the previous collections stay.
            if (Model.CenterRod != null)
            {
                // Keep the current anchor while the anchors list is rebuilt.
                var currentAnchor = AnchorCenter;
                AnchorsCenterList = HangerViewModelUtils.GetAnchorsList(Model.CenterRod.Diameter);
                Model.CenterRod.Anchor = currentAnchor;
                // The coupler list follows the rod's diameter; the coupler is kept the same way.
                var currentCoupler = Model.CenterRod.CouplingRodToRodAttachment;
                NotifyPropertyChanged(nameof(CenterRodToRodCouplersList));
                Model.CenterRod.CouplingRodToRodAttachment = currentCoupler;

                var sideBeamClamps = DirectShapeConstants.BeamClampConstants.SideBeamClamps.ToList();
                sideBeamClamps.Add(RodTopHardware.VARIES);
                PossibleCenterSideBeamClamp = new ObservableCollection<RodTopHardware>(sideBeamClamps);

                var centerBeamClamps = DirectShapeConstants.BeamClampConstants.CenterBeamClamps.ToList();
                centerBeamClamps.Add(RodTopHardware.VARIES);
                PossibleCenterCenterBeamClamp = new ObservableCollection<RodTopHardware>(centerBeamClamps);
            }

            // These notifications run even without a center rod, so the view re-reads the empty
            // defaults and clears its center fields.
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
            NotifyPropertyChanged(nameof(CenterRodToRodCouplerName));
            NotifyPropertyChanged(nameof(IsCenterHangerToHangerAttachment));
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

        /// <summary>
        ///     Opens the advanced trapeze settings window and applies its result on save.
        /// </summary>
        private void OpenTrapezeSettings()
        {
            // Set before anything else, so the open command's can-execute check turns false while
            // the window is up.
            IsAdvancedSettingsWindowOpened = true;

            try
            {
                // The controller's data is refreshed from the current Model right before opening,
                // so the window reflects edits made since the last merge.
                var controller = TrapezeSettingsController.GetInstance();
                // The controller receives the same data, in the same descending tier order, as
                // UpdateBySettings sends. Without a Rule, the default offset is sent.
                controller.UpdateData(
                    Model.Rods,
                    Model.Trapezes.OrderByDescending(t => t.TierName).ToList(),
                    IsAutoFloorModeOff,
                    MaxVerticalOffset[LengthUnits.DecimalFeet]);

                // The save callback replaces rods and tiers first, then refreshes the rod
                // properties, the tiers list and the width, then stores the offset, and raises
                // OnTrapezeSettingSave last. The close callback clears the open flag.
                controller.OpenAdvancedSettings(
                    (rods, trapezes, newVerticalOffset) =>
                    {
                        Model.Rods = rods;
                        Model.Trapezes = trapezes;
                        RefreshRodsSettings();
                        Tiers = HangerViewModelUtils.GetTiersList(Model.Trapezes);
                        NotifyPropertyChanged(nameof(HangerWidthLength));
                        // Stored through MaxVerticalOffset, so without a Rule the new offset is
                        // not kept.
                        MaxVerticalOffset = newVerticalOffset;
                        OnTrapezeSettingSave?.Invoke(this, EventArgs.Empty);
                    },
                    () => { IsAdvancedSettingsWindowOpened = false; },
                    false);
            }
            catch (Exception exception)
            {
                // On failure the window is closed, the exception is logged and the open flag is
                // cleared, so the command can open the window again.
                TrapezeSettingsController.GetInstance().CloseAdvancedSettings();
                Log.Instance.Error(exception);
                IsAdvancedSettingsWindowOpened = false;
            }
        }
    }
}
