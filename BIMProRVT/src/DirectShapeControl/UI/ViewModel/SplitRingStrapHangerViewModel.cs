/*
 * Binds the second ("right") rod of a split ring strap hanger to the UI: every property reads or
 * writes Model.SecondRod and raises change notifications for the properties that depend on it.
 * Diameter drives the rest. Setting RightRodDiameter picks a fitting anchor and assigns
 * RightRodDiameterUnit. That setter rebuilds the anchor and coupler lists and re-raises the clamp
 * and attachment flags, and assigning RightRodAnchorsList may reset RightRodAnchor.
 * UpdateBySettings combines a group of hanger settings into one model, then pushes the combined
 * second rod back through these setters in a fixed order. SetToUknown clears the base state and
 * the second rod.
 */
using DirectShapeModel.PrimaryAnchors;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;

using DirectShapeControl.UI.ViewModel.Utils;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Model.Enums;
using DirectShapeModel.Enums;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Utils;
using System.Collections;
using BradeLia.Maths;
using DirectShapeControl.Static;
using Constants = DirectShapeControl.Static.Constants;

namespace DirectShapeControl.UI.ViewModel
{
    /// <summary>
    /// Exported through MEF under the IHangerViewModel contract, so an importer of that contract
    /// can pick it up.
    /// </summary>
    [Export(typeof(IHangerViewModel))]
    public class SplitRingStrapHangerViewModel : MonoRodHangerViewModel<SplitRingStrapHangerSettings>
    {
        /// <summary>
        /// Backing list for RightRodAnchorsList; the getter hands out copies of it.
        /// </summary>
        private List<string> rightRodAnchorsList;
        private List<string> rightRodCouplersList;
        /// <summary>
        /// Keeps the diameter with its unit as last assigned; the model itself stores only the bare
        /// Value.
        /// </summary>
        private BradeLia.Maths.Units.Length rightRodDiameterUnit;

        /// <summary>
        /// Both flags are false even though the base is MonoRodHangerViewModel, because this hanger
        /// carries a second rod.
        /// </summary>
        public override bool IsMonoRodType { get { return false; } }
        public override bool IsDuctStrapType { get { return false; } }

        /// <summary>
        /// Null when there is no second rod; in that case the setter does nothing and raises no
        /// notification.
        /// </summary>
        public bool? IsRightRodLengthOverridden
        {
            get
            {
                return Model.SecondRod?.IsLengthOverridden;
            }
            set
            {
                if (Model.SecondRod != null)
                {
                    Model.SecondRod.IsLengthOverridden = value;
                    NotifyPropertyChanged(nameof(IsRightRodLengthOverridden));
                }
            }
        }

        /// <summary>
        /// With no second rod the getter reports 0 in FractionalFootInches. The setter stores NaN
        /// as 0 and notifies even when no rod exists. IsRightRodLengthVaries is re-raised because
        /// it is derived from the length.
        /// </summary>
        public BradeLia.Maths.Units.Length RightRodLength
        {
            get
            {
                return new BradeLia.Maths.Units.Length(Model.SecondRod?.Length ?? 0, LengthUnits.FractionalFootInches);
            }
            set
            {
                if (Model.SecondRod != null)
                {
                    Model.SecondRod.Length = double.IsNaN(value.Value) ? 0 : value.Value;
                }
                NotifyPropertyChanged(nameof(RightRodLength));
                NotifyPropertyChanged(nameof(IsRightRodLengthVaries));
            }
        }

        public bool IsRightRodLengthVaries
        {
            // Exact comparison with the VARIES_VALUE sentinel; a missing second rod gives null,
            // which never equals it, so false.
            get { return Model.SecondRod?.Length == Constants.VARIES_VALUE; }
        }

        public bool? IsRightRodAnchorOverridden
        {
            get
            {
                return Model.SecondRod?.IsAnchorOverridden;
            }
            set
            {
                if (Model.SecondRod != null)
                {
                    Model.SecondRod.IsAnchorOverridden = value;
                    NotifyPropertyChanged(nameof(IsRightRodAnchorOverridden));
                }
            }
        }

        /// <summary>
        /// Requires Model.SecondRod to be set; unlike the override flags, neither accessor checks
        /// for null.
        /// </summary>
        public string RightRodAnchor
        {
            get
            {
                return Model.SecondRod.Anchor;
            }
            set
            {
                // When the diameter, rounded to E_DIGIT places, equals VARIES_VALUE, the incoming
                // value is ignored and DIFFERENT_VALUES is stored instead.
                Model.SecondRod.Anchor = Math.Round(Model.SecondRod.Diameter, Constants.Geometry.E_DIGIT) == Constants.VARIES_VALUE ? Constants.DIFFERENT_VALUES : value;
                // The top hardware is re-derived from the stored anchor through
                // PrimaryAnchorManager only when IsDifferentValuesAnchor accepts the rod.
                if (HangerViewModelUtils.IsDifferentValuesAnchor(Model.SecondRod))
                {
                    Model.SecondRod.RodTopHardware = PrimaryAnchorManager.GetHardwareType(Model.SecondRod.Anchor);
                }
                NotifyPropertyChanged(nameof(RightRodAnchor));
            }
        }

        public bool? IsRightRodDiameterOverridden
        {
            get { return Model.SecondRod?.IsDiameterOverridden; }
            set
            {
                if (Model.SecondRod != null)
                {
                    Model.SecondRod.IsDiameterOverridden = value;
                    NotifyPropertyChanged(nameof(IsRightRodDiameterOverridden));
                }
            }
        }

        /// <summary>
        /// Order matters here. The diameter is written to the model first, so the coupler lookup
        /// below reads the new value. Assigning RightRodAnchorsList can itself replace
        /// RightRodAnchor.
        /// </summary>
        public BradeLia.Maths.Units.Length RightRodDiameterUnit
        {
            get { return rightRodDiameterUnit; }
            set
            {
                rightRodDiameterUnit = value;
                Model.SecondRod.Diameter = value.Value;

                // Goes through the list setter, which selects the first entry when the current
                // anchor is not among the new ones.
                RightRodAnchorsList = HangerViewModelUtils.GetAnchorsList(value);
                HangerToHangerAttachmentList = HangerViewModelUtils.GetHangerToHangerAttachments();
                RightRodCouplersList = HangerViewModelUtils.GetCouplerProductsNames(Model.SecondRod.Diameter);

                // Every flag that depends on diameter or top hardware is re-raised, since any of
                // them may change with a new diameter.
                NotifyPropertyChanged(nameof(RightRodDiameterUnit));
                NotifyPropertyChanged(nameof(IsRightRodDiameterVaries));
                NotifyPropertyChanged(nameof(IsRightRodClamp));
                NotifyPropertyChanged(nameof(RightRodClampTopOfBeam));
                NotifyPropertyChanged(nameof(RightRodClampSide));
                NotifyPropertyChanged(nameof(IsRightRodTopConnectionVisible));
                NotifyPropertyChanged(nameof(RightRodBeamAttachmentSideMode));
                NotifyPropertyChanged(nameof(IsRightRodEnableTopConnection));
                NotifyPropertyChanged(nameof(IsRightRodHangerToHangerAttachment));
                NotifyPropertyChanged(nameof(IsRightRodToRodAttachment));
                NotifyPropertyChanged(nameof(IsRightRodAnchorAttachment));
            }
        }
        /// <summary>
        /// Exact comparison, unlike the RightRodAnchor setter, which rounds before testing for
        /// VARIES_VALUE.
        /// </summary>
        public bool IsRightRodDiameterVaries { get { return Model.SecondRod.Diameter == Constants.VARIES_VALUE; } }

        public double RightRodDiameter
        {
            get { return Model.SecondRod.Diameter; }
            set
            {
                Model.SecondRod.Diameter = value;
                // The raw model value is wrapped as DecimalFeet to look up an anchor that supports
                // this diameter.
                BradeLia.Maths.Units.Length rawDiameter = new BradeLia.Maths.Units.Length(Model.SecondRod.Diameter, LengthUnits.DecimalFeet);
                var anchor = HangerViewModelUtils.GetNewAnchor(Model.SecondRod.Anchor, rawDiameter);
                // If the found anchor lists a diameter equal to the raw one, that instance is
                // used; otherwise the raw wrapper is used.
                var tempDiameterUnit = anchor?.Diameters.FirstOrDefault(d => d == rawDiameter);
                // Runs the RightRodDiameterUnit setter, which refreshes the lists and may already
                // pick the first anchor in the list.
                RightRodDiameterUnit = tempDiameterUnit is null ? rawDiameter : tempDiameterUnit;
                // Runs after the list refresh, so it overrides any anchor chosen there. With no
                // matching anchor, the anchor ends as DIFFERENT_VALUES even if the list setter had
                // picked an entry. This writes the model directly and raises no RightRodAnchor
                // notification.
                Model.SecondRod.Anchor = anchor?.Number ?? Constants.DIFFERENT_VALUES;
            }
        }

        public bool IsRightRodClamp
        {
            get
            {
                return DirectShapeControl.DirectShapeUtils.BeamAttachmentUtils.IsClamp(Model.SecondRod);
            }
        }

        public bool RightRodClampTopOfBeam
        {
            get
            {
                // An unset (null) top-of-beam value reads as false.
                return Model.SecondRod.ClampTopOfBeam ?? false;
            }
            set
            {
                Model.SecondRod.ClampTopOfBeam = value;
                NotifyPropertyChanged(nameof(RightRodClampTopOfBeam));
            }
        }

        public SideTopClampAttachment RightRodClampSide
        {
            get
            {
                return Model.SecondRod.CloseClampAttachment;
            }
            set
            {
                Model.SecondRod.CloseClampAttachment = value;
                // A Center clamp cannot sit on top of the beam, so the flag is cleared.
                // IsRightRodEnableTopConnection is re-raised because it depends on the Center
                // case.
                if (Model.SecondRod.CloseClampAttachment == SideTopClampAttachment.Center)
                {
                    Model.SecondRod.ClampTopOfBeam = false;
                    NotifyPropertyChanged(nameof(RightRodClampTopOfBeam));
                }
                NotifyPropertyChanged(nameof(IsRightRodEnableTopConnection));
                NotifyPropertyChanged(nameof(RightRodClampSide));
            }
        }

        public BeamAttachmentSideModes RightRodBeamAttachmentSideMode
        {
            get 
            {
                return HangerViewModelUtils.GetBeamAttachmentSideMode(Model.SecondRod);
            }
        }
        public bool IsRightRodEnableTopConnection
        {
            get
            {
                // Requires both that the top connection is visible and that the clamp side is not
                // Center.
                return IsRightRodTopConnectionVisible && Model.SecondRod?.CloseClampAttachment != SideTopClampAttachment.Center;
            }
        }

        public bool IsRightRodTopConnectionVisible
        {
            get { return HangerViewModelUtils.IsTopConnectionVisible(Model.SecondRod); }
        }

        public bool IsRightRodHangerToHangerAttachment
        {
            // True for Bolt or StrutNut; a null model or rod gives false.
            get { return Model?.SecondRod?.RodTopHardware == RodTopHardware.Bolt || Model?.SecondRod?.RodTopHardware == RodTopHardware.StrutNut; }
        }

        public string RightRodHangerToHangerAttachment
        {
            get
            {
                if (!IsRightRodHangerToHangerAttachment)
                {
                    // Empty unless the hardware is one of the two hanger-to-hanger kinds.
                    return string.Empty;
                }
                return Model.SecondRod.RodTopHardware.GetDescription();
            }
            set
            {
                // A description that maps to RodTopHardware.None leaves the hardware unchanged;
                // the notification is still raised.
                var hardware = HangerViewModelUtils.GetHangerToHangerAttachment(value);
                if (hardware != RodTopHardware.None)
                {
                    Model.SecondRod.RodTopHardware = hardware;
                }
                NotifyPropertyChanged(nameof(RightRodHangerToHangerAttachment));
            }
        }

        public bool IsRightRodToRodAttachment
        {
            get { return Model?.SecondRod?.RodTopHardware == RodTopHardware.Coupling; }
        }
        public bool IsRightRodAnchorAttachment
        {
            get { return Model?.SecondRod?.RodTopHardware == RodTopHardware.Anchor; }
        }

        public string RightRodCouplerName
        {
            get
            {
                // Empty unless the top hardware is a coupling.
                if (!IsRightRodToRodAttachment)
                {
                    return String.Empty;
                }
                return Model.SecondRod.CouplingRodToRodAttachment;
            }
            set
            {
                Model.SecondRod.CouplingRodToRodAttachment = value;
                NotifyPropertyChanged(nameof(RightRodCouplerName));
            }
        }

        public List<string> RightRodCouplersList
        {
            get { return rightRodCouplersList; }
            set
            {
                rightRodCouplersList = value;
                NotifyPropertyChanged(nameof(RightRodCouplersList));
                // The displayed coupler name is re-raised along with the new list.
                NotifyPropertyChanged(nameof(RightRodCouplerName));
            }
        }

        public List<string> RightRodAnchorsList
        {
            // Returns a copy, so callers cannot change the stored list; null stays null.
            get { return rightRodAnchorsList?.ToList(); }
            set
            {
                rightRodAnchorsList = value;
                NotifyPropertyChanged(nameof(RightRodAnchorsList));
                // Expects a non-null list. If the current anchor is missing from the new list or
                // is the DIFFERENT_VALUES marker, the first entry is taken (null for an empty
                // list). It goes through the RightRodAnchor setter, so the varies rule and the
                // hardware update still apply.
                if (!rightRodAnchorsList.Contains(Model.SecondRod.Anchor) || Model.SecondRod.Anchor == Constants.DIFFERENT_VALUES)
                {
                    RightRodAnchor = rightRodAnchorsList.FirstOrDefault();
                }
            }
        }


        /// <summary>
        /// The beam clamp choices and their override flags below are plain pass-throughs to the
        /// second rod, without a null check, and each notifies only itself.
        /// </summary>
        public bool? IsRightRodSideBeamClampOverriden
        {
            get { return Model.SecondRod.IsSideBeamClampOverriden; }
            set
            {
                Model.SecondRod.IsSideBeamClampOverriden = value;
                NotifyPropertyChanged(nameof(IsRightRodSideBeamClampOverriden));
            }
        }
        public RodTopHardware RightRodCenterBeamClamp
        {
            get { return Model.SecondRod.CenterBeamAttachment; }
            set
            {
                Model.SecondRod.CenterBeamAttachment = value;
                NotifyPropertyChanged(nameof(RightRodCenterBeamClamp));
            }
        }

        public RodTopHardware RightRodSideBeamClamp
        {
            get { return Model.SecondRod.SideBeamAttachment; }
            set
            {
                Model.SecondRod.SideBeamAttachment = value;
                NotifyPropertyChanged(nameof(RightRodSideBeamClamp));
            }
        }
        public bool? IsRightRodCenterBeamClampOverriden
        {
            get { return Model.SecondRod.IsCenterBeamClampOverriden; }
            set
            {
                Model.SecondRod.IsCenterBeamClampOverriden = value;
                NotifyPropertyChanged(nameof(IsRightRodCenterBeamClampOverriden));
            }
        }

        public override void SetToUknown()
        {
            // Base state is reset first, then the second rod, then the hanger type returns to
            // DEFAULT.
            base.SetToUknown();
            SetSecodRodToUknown();
            Model.SplitRingStrapHangerType = SplitRingStrapHangerTypes.DEFAULT;
        }

        public bool HasRightRodSideBeamClamp
        {
            // False for a null list or a list with at most one entry.
            get { return PossibleSideBeamClamp?.Count > 1; }
        }

        public bool HasRightRodCenterBeamClamp
        {
            get { return PossibleCenterBeamClamp?.Count > 1; }
        }

        /// <summary>
        /// Writes the model directly and raises no change notifications. The top hardware defaults
        /// to Anchor, so IsRightRodAnchorAttachment reads true afterwards.
        /// </summary>
        public void SetSecodRodToUknown()
        {
            Model.SecondRod.Length = 0;
            Model.SecondRod.Diameter = 0;
            Model.SecondRod.Anchor = String.Empty;
            Model.SecondRod.ClampTopOfBeam = false;
            Model.SecondRod.CloseClampAttachment = DirectShapeModel.Enums.SideTopClampAttachment.None;
            Model.SecondRod.RodTopHardware = DirectShapeModel.Enums.RodTopHardware.Anchor;
            Model.SecondRod.BeamType = BeamTypes.None;
            Model.SecondRod.CouplingRodToRodAttachment = String.Empty;
        }

        public override void UpdateBySettings(IEnumerable<HangerSettings> hangerSettings)
        {
            // Cast is lazy. An element of another settings type throws InvalidCastException only
            // when UpdateBySettings1 enumerates the sequence.
            IEnumerable<TwoRodsSinglePipeHangerSettings> twoRodsMonoPipeHangerSettings = hangerSettings.Cast<TwoRodsSinglePipeHangerSettings>();
            // Rotation and RodAttachmentSettings are each combined across all settings into one
            // value.
            Rotation
                = DirectShapeVariesParameterUtils.GetVariesValue(hangerSettings.Select(properties => properties.Rotation));
            DirectShapeVariesParameterUtils.SetSimpleParametersToViewModel(hangerSettings, Model, typeof(TwoRodsSinglePipeHangerSettings));
            RodAttachmentSettings = DirectShapeVariesParameterUtils.GetVariesValue(
                hangerSettings.Select(properties => properties.RodAttachmentSettings));
            UpdateBySettings1(twoRodsMonoPipeHangerSettings);
        }

        private void UpdateBySettings1(IEnumerable<TwoRodsSinglePipeHangerSettings> twoRodsMonoPipeHangerSettings)
        {
            // The first rod is processed before the second rod is combined.
            ProcessMonoRodProperties(twoRodsMonoPipeHangerSettings);

            IEnumerable<DirectShapeControl.Model.RodModel> rodSettings
                = twoRodsMonoPipeHangerSettings
                .Select(properties => properties.SecondRod);

            // A scratch RodModel receives the combined second-rod values; selected fields are then
            // copied into the real second rod.
            DirectShapeControl.Model.RodModel rodViewModel = new DirectShapeControl.Model.RodModel();
            DirectShapeVariesParameterUtils.SetSimpleParametersToRodModel(rodSettings, rodViewModel);

            // These are plain model writes; their notifications are raised at the end of this
            // method.
            Model.SecondRod.RodTopHardware = rodViewModel.RodTopHardware;
            Model.SecondRod.CloseClampAttachment = rodViewModel.CloseClampAttachment;
            Model.SecondRod.ClampTopOfBeam = rodViewModel.ClampTopOfBeam;
            Model.SecondRod.BeamType = rodViewModel.BeamType;
            Model.SecondRod.CenterBeamAttachment = rodViewModel.CenterBeamAttachment;
            Model.SecondRod.SideBeamAttachment = rodViewModel.SideBeamAttachment;
            Model.SecondRod.IsCenterBeamClampOverriden = rodViewModel.IsCenterBeamClampOverriden;
            Model.SecondRod.IsSideBeamClampOverriden = rodViewModel.IsSideBeamClampOverriden;

            // Goes through the setter so the anchor lists are rebuilt for the new diameter. The
            // anchor chosen there is then replaced by the combined anchor from the settings, which
            // is why the explicit notification follows.
            RightRodDiameter = rodViewModel.Diameter;
            Model.SecondRod.Anchor = rodViewModel.Anchor;
            NotifyPropertyChanged(nameof(RightRodAnchor));
            // A combined length almost equal to 0 becomes 1 in FractionalFootInches; for example 0
            // becomes 1, while 2.5 stays 2.5.
            RightRodLength = rodViewModel.Length.IsAlmostEqualTo(0) ? new BradeLia.Maths.Units.Length(1, LengthUnits.FractionalFootInches) : new BradeLia.Maths.Units.Length(rodViewModel.Length, LengthUnits.FractionalFootInches);

            // Override flags are applied after the values they guard.
            IsRightRodLengthOverridden = rodViewModel.IsLengthOverridden;

            IsRightRodDiameterOverridden = rodViewModel.IsDiameterOverridden;
            IsRightRodAnchorOverridden = rodViewModel.IsAnchorOverridden;
            RightRodCouplerName = rodViewModel.CouplingRodToRodAttachment;

            // Covers the fields that were assigned directly to the model above.
            NotifyPropertyChanged(nameof(IsRightRodSideBeamClampOverriden));
            NotifyPropertyChanged(nameof(RightRodSideBeamClamp));
            NotifyPropertyChanged(nameof(IsRightRodCenterBeamClampOverriden));
            NotifyPropertyChanged(nameof(RightRodCenterBeamClamp));
            NotifyPropertyChanged(nameof(RightRodHangerToHangerAttachment));
        }
    }
}
