/*
 * Edits one AnchorRule for the settings UI: each property reads straight from the wrapped rule and
 * writes through NotifyPropertyChanged, which gets the assignment and the property name to
 * announce. Setting AnchorType or AnchorStructureType also derives AnchorShape again, so a change
 * to either raises two notifications and replaces any shape picked before. The settings framework
 * sees the rule through IBIMProSettingsRule, which uses Description as its name.
 */
using System.Runtime.CompilerServices;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;
using SelectAllLike.ViewModel;
using HangerWorksPro.UI;

namespace HangerWorksPro.AnchorPlacement {
    public class AnchorRule_ViewModel : IViewModel, IBIMProSettingsRule, ViewModel<AnchorRule> {
        internal AnchorRule AnchorRule { get; set; }
        public AnchorRule_FormData FormData { get; }

        public Search_ViewModel SelectAllLikeRule { get; set; }

        public AnchorRule_ViewModel(AnchorRule anchorRule, AnchorRule_FormData formData) {
            AnchorRule = anchorRule;
            FormData = formData;
            // The search view model is built over the rule's own search object, with its form data
            // taken from the shared FormData.
            SelectAllLikeRule = new SelectAllLike.ViewModel.Search_ViewModel(FormData.SelectAllLikeFormData, AnchorRule.SelectAllLikeRule);
        }

        public string Description {
            get => AnchorRule.Description;
            set => 
                NotifyPropertyChanged(() => AnchorRule.Description = value, nameof(Description));
        }

        public Length RodExtensionLength {
            get => AnchorRule.RodExtensionLength;
            set =>
                NotifyPropertyChanged(() => AnchorRule.RodExtensionLength = value, nameof(RodExtensionLength));
        }

        public Length AreaOfInfluenceLength {
            get => AnchorRule.AreaOfInfluenceLength;
            set =>
                NotifyPropertyChanged(() => AnchorRule.AreaOfInfluenceLength = value, nameof(AreaOfInfluenceLength));
        }

        public EnumViewModel AnchorShape {
            // Each read wraps the current enum value in a new EnumViewModel; the setter casts
            // EnumValue back, so it must hold an AnchorShape.
            get => new EnumViewModel(AnchorRule.AnchorShape);
            set => NotifyPropertyChanged(
                () => AnchorRule.AnchorShape = (AnchorShape)value.EnumValue,
                nameof(AnchorShape));
        }

        public AnchorType AnchorType {
            get => AnchorRule.AnchorType;
            set {
                // The model is written before updateAnchorShape runs, because that method reads
                // AnchorType and AnchorStructureType back from the rule.
                NotifyPropertyChanged(() => AnchorRule.AnchorType = value, nameof(AnchorType));
                updateAnchorShape();
            }
        }

        /// <summary>
        /// PostInstalled gives Cube, WeldLug gives TrapRevolve, CastInPlace on WoodFormed or
        /// PanDeck gives TripleCylinder, other CastInPlace gives Pyramid, and any other type gives
        /// Cube; for example CastInPlace on MetalDeck falls through to Pyramid.
        /// </summary>
        private void updateAnchorShape() {
            var selectedShape = AnchorType == AnchorType.PostInstalled
                ? HangerWorksPro.AnchorPlacement.AnchorShape.Cube
                : AnchorType == AnchorType.WeldLug
                    ? HangerWorksPro.AnchorPlacement.AnchorShape.TrapRevolve
                    : AnchorType == AnchorType.CastInPlace
                    && (AnchorStructureType == AnchorStructureType.WoodFormed
                        || AnchorStructureType == AnchorStructureType.PanDeck)
                        ? HangerWorksPro.AnchorPlacement.AnchorShape.TripleCylinder
                        : AnchorType == AnchorType.CastInPlace
                            ? HangerWorksPro.AnchorPlacement.AnchorShape.Pyramid
                            : HangerWorksPro.AnchorPlacement.AnchorShape.Cube;

            // Goes through the AnchorShape setter, so the derived shape is announced just like a
            // shape picked by the user.
            AnchorShape = new EnumViewModel(selectedShape);
        }

        public AnchorConnectionType AnchorConnectionType {
            get => AnchorRule.AnchorConnectionType;
            set =>
                NotifyPropertyChanged(() => AnchorRule.AnchorConnectionType = value, nameof(AnchorConnectionType));
        }

        public AnchorStructureType AnchorStructureType {
            get => AnchorRule.AnchorStructureType;
            set {
                NotifyPropertyChanged(() => AnchorRule.AnchorStructureType = value, nameof(AnchorStructureType));
                updateAnchorShape();
            }
        }

        public bool IsSelected {
            get => AnchorRule.IsSelected;
            set => NotifyPropertyChanged(() => AnchorRule.IsSelected = value, nameof(IsSelected));
        }

        /// <summary>
        /// Renaming the rule from the settings list goes through the Description setter, so the
        /// model changes and Description is announced.
        /// </summary>
        string IBIMProSettingsRuleBase.RuleName {
            get => Description;
            set => Description = value;
        }

        AnchorRule ViewModel<AnchorRule>.Model => AnchorRule;

        /// <summary>
        /// Copies the rule, id included, and shares the form data with this instance.
        /// </summary>
        IBIMProSettingsRuleBase ICloneable<IBIMProSettingsRuleBase>.Clone() {
            return new AnchorRule_ViewModel(AnchorRule.DeepCloneWithReflection(), FormData);
        }

        System.Windows.Controls.UserControl IBIMProSettingsRule.GetCollapsedCard() {
            return new AnchorRule_Expanded();
        }
    }
}
