/*
 * Wraps one TemplateScheduleSetting for binding: every property reads straight from Settings, and
 * each setter passes the write, with the property's name, to NotifyPropertyChanged. It also offers
 * a map of sheet positions for selection.
 */
using BradeLia.Net.Extensions.Primitives;
using BradeLia.ViewModels;
using System.Collections.Generic;
using ViewFrames.Schedules;
using ViewFrames.Sheets;

namespace ViewFrames.UI.ViewModels
{
    public class TemplateSchedule_VM : IViewModel
    {
        public Dictionary<SheetPositionType, string> SheetPositions { get; set; }

        /// <summary>
        /// Get-only, so the wrapper stays tied to the same setting object for its life;
        /// ConduitSchedule_VM relies on this when it stores that object back.
        /// </summary>
        public TemplateScheduleSetting Settings { get;  }

        public TemplateSchedule_VM(TemplateScheduleSetting settings)
        {
            // A null setting is replaced by a default one with no names, TopRight position and
            // both flags false.
            Settings = settings ?? new TemplateScheduleSetting();
            // Overall and Custom are filtered out, so only the remaining SheetPositionType values,
            // each paired with a string, are offered.
            SheetPositions = EnumExtensions.GetDescriptionMap<SheetPositionType>(x => x != SheetPositionType.Overall && x != SheetPositionType.Custom);

        }
        public string TemplateName
        {
            get
            {
                return Settings.TemplateName;
            }
            set
            {

                NotifyPropertyChanged(() => Settings.TemplateName = value, nameof(TemplateName));
            }
        }

        public string ScheduleTitle
        {
            get
            {
                return Settings.ScheduleTitle;
            }
            set
            {

                NotifyPropertyChanged(() => Settings.ScheduleTitle = value, nameof(ScheduleTitle));
            }
        }

        public SheetPositionType Postition
        {
            get
            {
                return Settings.Postition;
            }
            set
            {

                NotifyPropertyChanged(() => Settings.Postition = value, nameof(Postition));
            }
        }

        public bool PlaceOnSheet
        {
            get
            {
                return Settings.PlaceOnSheet;
            }
            set
            {

                NotifyPropertyChanged(() => Settings.PlaceOnSheet = value, nameof(PlaceOnSheet));
            }
        }

        public bool AssignToSchedule
        {
            get
            {
                return Settings.AssignToSchedule;
            }
            set
            {

                NotifyPropertyChanged(() => Settings.AssignToSchedule = value, nameof(AssignToSchedule));
            }
        }

    }
}
