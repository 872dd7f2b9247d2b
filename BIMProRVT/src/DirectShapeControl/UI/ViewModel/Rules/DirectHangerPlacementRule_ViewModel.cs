/*
 * Exposes the direct (multi-hanger) placement limits of one DirectHangerPlacementRuleModel for
 * binding: two offsets, an overall width and a minimum run count. The view model stores nothing of
 * its own; each getter reads the wrapped model and each setter writes into it, then raises a
 * change notice for that one property only.
 */
using DirectShapeControl.Model;
using BradeLia.Maths.Units;
using BradeLia.ViewModels;

namespace DirectShapeControl.UI.ViewModel.Rules
{
    public class DirectHangerPlacementRule_ViewModel : IViewModel, ViewModel<DirectHangerPlacementRuleModel>
    {
        #region members and properties

        #region ViewModel

        /// <summary>
        /// Model and MultiHangersRules return the same instance, so code going through the generic
        /// ViewModel interface edits the same object as the bound properties.
        /// </summary>
        public DirectHangerPlacementRuleModel Model => MultiHangersRules;

        public DirectHangerPlacementRuleModel MultiHangersRules { get; }

        public Length MaxHorizontalOffset
        {
            get
            {
                return MultiHangersRules.MaxHorizontalOffset;
            }
            set
            {
                // The incoming length passes through Validate with 10 before it reaches the model,
                // so the model holds the validated result rather than the raw input.
                MultiHangersRules.MaxHorizontalOffset = value.Validate(10d);
                NotifyPropertyChanged(nameof(MaxHorizontalOffset));
            }
        } 

        public Length MaxVerticalOffset
        {
            get
            {
                return MultiHangersRules.MaxVerticalOffset;
            }
            set
            {
                // Unlike the horizontal offset and the overall width, which use 10, this setter
                // passes 1 to Validate.
                MultiHangersRules.MaxVerticalOffset = value.Validate(1d);
                NotifyPropertyChanged(nameof(MaxVerticalOffset));
            }
        }

        public Length MaxOverallWidth
        {
            get
            {
                return MultiHangersRules.MaxOverallWidth;
            }
            set
            {
                MultiHangersRules.MaxOverallWidth = value.Validate(10d);
                NotifyPropertyChanged(nameof(MaxOverallWidth));
            }
        } 

        public int MinNumberOfRun
        {
            get
            {
                return MultiHangersRules.MinNumberOfRun;
            }
            set
            {
                // No validation runs here: any int, including zero or a negative value, is stored
                // in the model as given.
                MultiHangersRules.MinNumberOfRun = value;
                NotifyPropertyChanged(nameof(MinNumberOfRun));
            }
        }
        #endregion
        #endregion

        #region constructor

        public DirectHangerPlacementRule_ViewModel(DirectHangerPlacementRuleModel multiHangersRules)
        {
            MultiHangersRules = multiHangersRules;
        }

        #endregion
    }
}
