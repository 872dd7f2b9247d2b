/*
 * A view model row that pairs one anchor with one hanger by id and description. Selected,
 * Relationship and AttachmentStatus raise change notifications through the base view model; the
 * other values are plain properties. Status holds fixed status texts.
 */
using BradeLia.ViewModels;

namespace Hangers
{
    public class AnchorRelationship : IViewModel
    {
        public bool Selected
        {
            get => Get<bool>("Selected", null, false);
            set => SetNotify(value, propertyName: "Selected");
        }

        public int AnchorId { get; set; }
        public string AnchorDescription { get; set; }
        public int HangerId { get; set; }
        public string HangerDescription { get; set; }
        public string Relationship
        {
            get => Get<string>();
            set => SetNotify(value);
        }
        public string AttachmentStatus
        {
            get => Get<string>();
            set => SetNotify(value);
        }
        /// <summary>
        /// Updated and the ids are plain auto-properties, so changing them raises no notification.
        /// </summary>
        public bool Updated { get; set; }

        // Comparer information
        public string ConnectorId { get; set; }
        public string FPGuid { get; set; }

        public static class Status
        {
            public const string NoCalculatedValue = "No Calculated Value";
            public const string Correct = "Correct";
            public const string NoHanger = "No Hanger Found";
            public const string NoAnchor = "No Anchors Found";
            public const string UpdateHanger = "Update Hanger";
            public const string CalcuateAnchor = "Calculate Anchor";
        }
    }
}
