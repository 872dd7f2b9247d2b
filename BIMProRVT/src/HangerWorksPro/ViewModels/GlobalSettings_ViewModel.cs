/*
 * Exposes the global hanger settings to the UI, writing each change straight into GlobalSettings
 * with change notification.
 */
using HangerWorksPro.Settings;
using BradeLia.ViewModels;

namespace HangerWorksPro.ViewModels
{
    public class GlobalSettings_ViewModel : IViewModel
    {
        internal GlobalSettings Settings { get; }

        public GlobalSettings_ViewModel( GlobalSettings settings )
        {
            // A null argument is replaced with default settings.
            settings = settings ?? new GlobalSettings();
            this.Settings = settings;
        }

        /// <summary>
        /// Each rounding switch is paired with the length it rounds to.
        /// </summary>
        public bool RoundRodLength       { get => this.Settings.RoundRodLength;             set => NotifyPropertyChanged( () => this.Settings.RoundRodLength       = value ); }
        public BradeLia.Maths.Units.Length RodRoundingLength    { get => this.Settings.RodRoundingLength;    set => NotifyPropertyChanged( () => this.Settings.RodRoundingLength    = value ); }
        
        public bool RoundAttachmentLength    { get => this.Settings.RoundAttachmentLength;    set => NotifyPropertyChanged( () => this.Settings.RoundAttachmentLength    = value ); }
        public BradeLia.Maths.Units.Length AttachmentRoundingLength { get => this.Settings.AttachmentRoundingLength; set => NotifyPropertyChanged( () => this.Settings.AttachmentRoundingLength = value ); }
        
        /// <summary>
        /// A request to turn this off is ignored while LoadITMContent is off, and LoadITMContent's
        /// setter does the same in reverse, so these setters never turn off the last source that is
        /// on; for example, with both on, turning ITM off works, but a later attempt to turn
        /// BradeLia off is dropped without notification.
        /// </summary>
        public bool LoadBradeLiaContent    { get => this.Settings.LoadBradeLiaContent; set { if ( !value && !this.LoadITMContent ) return; NotifyPropertyChanged( () => this.Settings.LoadBradeLiaContent = value ); } }
        public bool LoadITMContent       { get => this.Settings.LoadITMContent; set { if ( !value && !this.LoadBradeLiaContent ) return; NotifyPropertyChanged( () => this.Settings.LoadITMContent = value ); } }
    }
}
