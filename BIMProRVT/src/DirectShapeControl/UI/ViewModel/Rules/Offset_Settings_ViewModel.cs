/*
 * Pairs one offset settings object with the spacing-and-offsets view model that owns it, and
 * returns the same settings object as its model.
 */
using BradeLia.ViewModels;
using HangerWorksPro.Settings;

namespace DirectShapeControl.UI.ViewModel.Rules
{
    /// <summary>
    /// Wraps the offset settings of one condition's spacing and offsets.
    /// </summary>
    public class Offset_Settings_ViewModel : IViewModel, ViewModel<Offset_Settings>
    {
        public Offset_Settings Model => OffsetSettings;

        public Offset_Settings OffsetSettings { get; }

        public SpacingAndOffsets_ViewModel Parent { get; }

        public Offset_Settings_ViewModel(Offset_Settings offsetSettings, SpacingAndOffsets_ViewModel parent)
        {
            OffsetSettings = offsetSettings;
            Parent = parent;
        }
    }
}
