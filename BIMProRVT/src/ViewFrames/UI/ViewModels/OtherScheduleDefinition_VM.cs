using BradeLia.Net.Extensions.Primitives;
using BradeLia.ViewModels;
using System.Collections.Generic;
using ViewFrames.Schedules;
using ViewFrames.Sheets;
using static BradeLia.Net.Utilities.StringValidators;

namespace ViewFrames.UI.ViewModels
{
    /// <summary>
    /// One row of the Other schedules tab; every property reads and writes through to its
    /// OtherScheduleDefinition.
    /// </summary>
    public class OtherScheduleDefinition_VM : IViewModel
    {
        public OtherScheduleDefinition Definition { get; }

        public OtherScheduleDefinition_VM(OtherScheduleDefinition definition)
        {
            Definition = definition ?? new OtherScheduleDefinition();
        }

        /// <summary>
        /// A new definition added to the tab's list becomes a row.
        /// </summary>
        public static implicit operator OtherScheduleDefinition_VM(OtherScheduleDefinition definition) => new OtherScheduleDefinition_VM(definition);

        public string Name
        {
            get => Definition.Name;
            set => NotifyPropertyChanged(() => Definition.Name = value, nameof(Name));
        }

        public string ViewTemplateName
        {
            get => Definition.ViewTemplateName;
            set => NotifyPropertyChanged(() => Definition.ViewTemplateName = value, nameof(ViewTemplateName));
        }

        /// <summary>
        /// The positions a row offers, as the conduit bend rows offer them.
        /// </summary>
        public Dictionary<SheetPositionType, string> SheetPositions { get; } = EnumExtensions.GetDescriptionMap<SheetPositionType>(x => x != SheetPositionType.Overall && x != SheetPositionType.Custom);

        public SheetPositionType Position
        {
            get => Definition.Position;
            set => NotifyPropertyChanged(() => Definition.Position = value, nameof(Position));
        }

        public int ScheduleType
        {
            get => Definition.ScheduleType;
            set => NotifyPropertyChanged(() => Definition.ScheduleType = value, nameof(ScheduleType));
        }

        /// <summary>
        /// The name must be usable as a schedule name, and a view template must be chosen.
        /// </summary>
        public bool HasErrors => BradeLiaFabClient_NameValidator.IsInvalid(Name) || string.IsNullOrWhiteSpace(ViewTemplateName);
    }
}
