/*
 * Exposes the six conduit bend schedule settings to the UI, wrapping each in a TemplateSchedule_VM
 * on every read. Each wrapper shares the underlying setting object, so edits made through it land
 * directly in Settings.
 */
using BradeLia.Net.Extensions.Primitives;
using BradeLia.ViewModels;
using ViewFrames.Schedules;
using ViewFrames.Sheets;

namespace ViewFrames.UI.ViewModels
{
    public class ConduitSchedule_VM : IViewModel
    {

        public ConduitScheduleSettings Settings { get; set; }

        public ConduitSchedule_VM(ConduitScheduleSettings scheduleSettings)
        {
            // A null argument gives default settings with the six standard bend names.
            Settings = scheduleSettings ?? new ConduitScheduleSettings();
        }

        public TemplateSchedule_VM Angled
        {
            // A fresh wrapper is built on each get, so two reads return different objects over the
            // same setting.
            get => new TemplateSchedule_VM(Settings.Angled);

            // Stores the wrapper's Settings object, not the wrapper itself.
            set => Settings.Angled = value?.Settings;
        }


        public TemplateSchedule_VM FourPointSaddle
        {
            get => new TemplateSchedule_VM(Settings.FourPointSaddle); 

            set => Settings.FourPointSaddle = value?.Settings;
        }

        public TemplateSchedule_VM Kick90
        {
            get => new TemplateSchedule_VM(Settings.Kick90); 

            set => Settings.Kick90 = value?.Settings;
        }

        public TemplateSchedule_VM Offset
        {
            get => new TemplateSchedule_VM(Settings.Offset); 

            set => Settings.Offset = value?.Settings;
        }

        public TemplateSchedule_VM Stub90
        {
            get => new TemplateSchedule_VM(Settings.Stub90); 

            set => Settings.Stub90 = value?.Settings;
        }

        public TemplateSchedule_VM ThreePointSaddle
        {
            get => new TemplateSchedule_VM(Settings.ThreePointSaddle); 

            set => Settings.ThreePointSaddle = value?.Settings;
        }


    }
}
