using DirectShapeControl.Model;
using BradeLia.ViewModels;
using BradeLia.Maths.Units;

namespace DirectShapeControl.UI.ViewModel.Rules
{
    /// <summary>
    /// Thin wrapper: every property reads and writes straight through to the SpacingAndOffsets
    /// instance passed in, so edits change that shared object immediately.
    /// </summary>
    public class SpacingAndOffsets_ViewModel : IViewModel, ViewModel<SpacingAndOffsets>
    {
        public SpacingAndOffsets Model => SpacingAndOffsets;

        /// <summary>
        /// Returns the underlying SpacingAndOffsets object
        /// </summary>
        public SpacingAndOffsets SpacingAndOffsets { get; }

        /// <summary>
        /// The distance between hangers
        /// </summary>
        public Length Spacing
        {
            get => SpacingAndOffsets.Spacing;
            set
            {
                // The value goes through Validate with 8.0 before it is stored, and the stored
                // result is what the getter returns afterwards.
                SpacingAndOffsets.Spacing = value.Validate(8.0);
                NotifyPropertyChanged(nameof(Spacing));
            }
        }
        
        /// <summary>
        /// Length MaxLength, the maximum length a hanger can be
        /// </summary>
        public Length MaxLength
        {
            get => SpacingAndOffsets.MaxLength;
            set
            {
                // Same pattern as Spacing, validated with 1.0 before storing.
                SpacingAndOffsets.MaxLength = value.Validate(1.0);
                NotifyPropertyChanged(nameof(MaxLength));
            }
        }

        /// <summary>
        /// Returns the representative value of the symbol sequences distribution type
        /// </summary>
        public BradeLia.Maths.Sequences.SequenceType DistributionType
        {
            get => SpacingAndOffsets.DistributionType;
            set
            {
                SpacingAndOffsets.DistributionType = value;
                NotifyPropertyChanged(nameof(DistributionType));
            }
        }

        /// <summary> Whether hanger spacing (vs a custom distribution type) should be applied </summary>
        public bool HasSpacing
        {
            get => SpacingAndOffsets.HasSpacing;
            set
            {
                SpacingAndOffsets.HasSpacing = value;
                NotifyPropertyChanged(nameof(HasSpacing));
            }
        }

        // Offsets -------------------------------------------------------------------
        /// <summary> The Offset Settings of this element </summary>
        /// <returns> The Offset Settings of this element </returns>
        public Offset_Settings_ViewModel Offsets
        {
            // Each read builds a new wrapper around the current offsets, so callers should not
            // keep a reference and expect it to follow a later replacement of Offsets.
            get => new Offset_Settings_ViewModel(SpacingAndOffsets.Offsets, this);
            set 
            { 
                // The setter stores only the inner OffsetSettings; the wrapper object passed in is
                // not kept.
                SpacingAndOffsets.Offsets = value.OffsetSettings; 
                NotifyPropertyChanged(nameof(Offsets)); 
            }
        }

        /// <summary>
        /// A public field, not an event, so any holder can replace or invoke it; nothing in this
        /// class raises it.
        /// </summary>
        public System.EventHandler<string> CustomOptionChanged;
        
        public SpacingAndOffsets_ViewModel(SpacingAndOffsets spacingAndOffsets)
        {
            SpacingAndOffsets = spacingAndOffsets;
        }
    }
}
