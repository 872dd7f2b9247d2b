/*
 * Presents the beam attachment settings to a view by wrapping the model object passed to the
 * constructor. Every property reads from and writes straight to that model, then raises a change
 * notification. Lengths are converted between feet in the model and fractional inches in the view.
 * The three attachment mode flags clear each other when one is switched on, and closing is
 * signalled through the Closed event that CloseCommand raises.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using DirectShapeControl.Model;
using BradeLia.Maths.Units;
using static BradeLia.UI.Extensions.EmbeddedResource;
using BradeLia.ViewModels;
using EvteRex.Commands;

namespace DirectShapeControl.UI.ViewModel.GlobalSettings
{
    /// <summary>
    /// Beam attachment settings. The three attachment modes (always clamp, always welded, automated
    /// detection) are mutually exclusive whenever one of them is turned on.
    /// </summary>
    public class AutomatedBeamDetectionSettings_ViewModel : IViewModel, ViewModel<AutomatedBeamDetectionSettings>
    {
        /// <summary>
        /// A public event field that the owner subscribes to before the command runs; it is raised
        /// with this view model as sender and null event arguments.
        /// </summary>
        public EventHandler Closed;
        /// <summary>
        /// Model and Settings return the same instance, so changes made through either are seen by
        /// both.
        /// </summary>
        public Model.AutomatedBeamDetectionSettings Model => Settings;
        public Model.AutomatedBeamDetectionSettings Settings { get; }


        /// <summary>
        /// Each diagram image is fetched from the embedded resource on every get rather than cached
        /// in a field.
        /// </summary>
        public ImageSource BeamClamp1Img => BeamClamp1.BitmapImage;
        public ImageSource BeamClamp2Img => BeamClamp2.BitmapImage;
        /// <summary>
        /// Fully qualified because this class's own BeamClampRodExtension property would otherwise
        /// be found first and hide the embedded resource of the same name.
        /// </summary>
        public ImageSource BeamClampRodExtensionImg => global::BradeLia.UI.Extensions.EmbeddedResource.BeamClampRodExtension.BitmapImage;
        public ImageSource BeamToleranceImg => BeamTolerance.BitmapImage;
        public ImageSource WeldBeamAttachmentImg => WeldBeamAttachment.BitmapImage;

        public Length AutomatedDetectionToleranceSetting
        {
            // All the tolerances are stored in feet and shown in fractional inches. For example, a
            // stored 0.25 appears as 3".
            get => new Length(new Length(Settings.AutomatedDetectionToleranceSetting, LengthUnits.FractionalFootInches)[LengthUnits.DecimalInches], LengthUnits.FractionalInches);
            set
            {
                // NaN input is saved as zero feet.
                Settings.AutomatedDetectionToleranceSetting = double.IsNaN(value.Value) ? 0 : value[LengthUnits.DecimalFeet];

                NotifyPropertyChanged(nameof(AutomatedDetectionToleranceSetting));
            }
        }
        public Length AutomaticBeamConnectionToleranceSetting
        {
            // Uses the same round trip as the detection tolerance: the stored number is read as
            // fractional foot-inches, taken out in decimal inches and wrapped as fractional
            // inches.
            get => new Length(new Length(Settings.AutomaticBeamConnectionToleranceSetting, LengthUnits.FractionalFootInches)[LengthUnits.DecimalInches], LengthUnits.FractionalInches);
            set
            {
                // An entry of 1.5" is written as 0.125, because 1.5 / 12 = 0.125 feet.
                Settings.AutomaticBeamConnectionToleranceSetting = double.IsNaN(value.Value) ? 0 : value[LengthUnits.DecimalFeet];

                NotifyPropertyChanged(nameof(AutomaticBeamConnectionToleranceSetting));
            }
        }
        public Length BeamClampRodExtension
        {
            get => new Length(new Length(Settings.BeamClampRodExtension, LengthUnits.FractionalFootInches)[LengthUnits.DecimalInches], LengthUnits.FractionalInches);
            set
            {
                // An entry of 6" is written as 0.5 feet, and a NaN entry as zero, as with the
                // other lengths.
                Settings.BeamClampRodExtension = double.IsNaN(value.Value) ? 0 : value[LengthUnits.DecimalFeet];

                NotifyPropertyChanged(nameof(BeamClampRodExtension));
            }
        }

        /// <summary>
        /// TopOfBeam and AutomaticBeamConnectionSettings are plain pass-throughs and take no part
        /// in the exclusion between the attachment modes.
        /// </summary>
        public bool TopOfBeam
        {
            get
            {
                return Settings.TopOfBeam;
            }
            set
            {
                Settings.TopOfBeam = value;
                NotifyPropertyChanged(nameof(TopOfBeam));
            }
        }

        public bool AutomaticBeamConnectionSettings
        {
            get
            {
                return Settings.AutomaticBeamConnectionSettings;
            }
            set
            {
                Settings.AutomaticBeamConnectionSettings = value;
                NotifyPropertyChanged(nameof(AutomaticBeamConnectionSettings));
            }
        }
        public bool AlwaysBeamClamp
        {
            get
            {
                return Settings.AlwaysBeamClamp;
            }
            set
            {
                Settings.AlwaysBeamClamp = value;
                NotifyPropertyChanged(nameof(AlwaysBeamClamp));

                // Turning this on switches the other two modes off. Turning it off leaves them
                // unchanged, so all three can end up false.
                if (value == true)
                {
                    // Inside this branch value is true, so !value writes false to both sibling
                    // flags.
                    Settings.AlwaysWeldedBeamAttachment = !value;
                    Settings.AutomatedDectection = !value;
                }

                // These notifications fire even when nothing else changed, so the view always
                // re-reads the sibling flags.
                NotifyPropertyChanged(nameof(AlwaysWeldedBeamAttachment));
                NotifyPropertyChanged(nameof(AutomatedDectection));
            }
        }
        public bool AlwaysWeldedBeamAttachment
        {
            get
            {
                return Settings.AlwaysWeldedBeamAttachment;
            }
            set
            {
                Settings.AlwaysWeldedBeamAttachment = value;
                // Unlike AlwaysBeamClamp, this setter notifies the sibling flags only when it
                // turns itself on; turning it off raises a notification for this property alone.
                NotifyPropertyChanged(nameof(AlwaysWeldedBeamAttachment));

                if (value == true)
                {
                    // Example: with clamp on, setting welded to true leaves welded true and both
                    // clamp and detection false.
                    Settings.AutomatedDectection = !value;
                    Settings.AlwaysBeamClamp = !value;
                    // The model fields are written directly rather than through the properties, so
                    // the exclusion rules of the other setters do not run again.
                    NotifyPropertyChanged(nameof(AutomatedDectection));
                    NotifyPropertyChanged(nameof(AlwaysBeamClamp));
                }
            }
        }
        public bool AutomatedDectection
        {
            get
            {
                return Settings.AutomatedDectection;
            }
            set
            {
                Settings.AutomatedDectection = value;
                NotifyPropertyChanged(nameof(AutomatedDectection));

                // Same exclusion as the other modes: with detection on, the two fixed attachment
                // choices are cleared.
                if (value == true)
                {
                    // Writing the model fields here instead of the sibling properties keeps the
                    // three setters from calling each other in a loop.
                    Settings.AlwaysBeamClamp = !value;
                    Settings.AlwaysWeldedBeamAttachment = !value;
                    NotifyPropertyChanged(nameof(AlwaysBeamClamp));
                    NotifyPropertyChanged(nameof(AlwaysWeldedBeamAttachment));
                }
            }
        }

        public Length AutomaticBeamConnectionSingleRodToleranceSetting
        {
            // The single-rod tolerance uses the same feet to inches round trip; a stored 0.25
            // appears as 3".
            get => new Length(new Length(Settings.AutomaticBeamConnectionSingleRodToleranceSetting, LengthUnits.FractionalFootInches)[LengthUnits.DecimalInches], LengthUnits.FractionalInches);
            set
            {
                // A NaN entry is saved as zero feet, like the other tolerances.
                Settings.AutomaticBeamConnectionSingleRodToleranceSetting = double.IsNaN(value.Value) ? 0 : value[LengthUnits.DecimalFeet];

                NotifyPropertyChanged(nameof(AutomaticBeamConnectionSingleRodToleranceSetting));
            }                                                              
        }


        /// <summary>
        /// Only the constructor assigns this command.
        /// </summary>
        public ICommand CloseCommand { get; private set; }

        public AutomatedBeamDetectionSettings_ViewModel(AutomatedBeamDetectionSettings settings)
        {
            // The settings object is stored without a check; if it is null, the first property
            // access throws.
            Settings = settings;
            // The command ignores its parameter and only raises Closed; when nothing is
            // subscribed, executing it has no effect.
            CloseCommand = new Command(obj => { Closed?.Invoke(this, null); });
        }
    }
}
