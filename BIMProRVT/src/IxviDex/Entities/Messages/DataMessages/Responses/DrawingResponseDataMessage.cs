/*
 * Flattens drawing data into a serializable record for response messages. Ids are nullable, and
 * progress, budget, time and status values are kept as strings. One constructor takes the four
 * identifying values directly, and another copies them from a DrawingDataMessage.
 */
using IxviDex.Entities.Messages.ResponseMessages;
using System;

namespace IxviDex.Entities.Messages.DataMessages.Responses
{
    [Serializable]
    public class DrawingResponseDataMessage
    {
        public int? Id { get; set; }
        public string OriginalName { get; set; }
        public int? PackageId { get; set; }
        public string DrawingName { get; set; }
        public string PercentComplete { get; set; }
        public string FpBudget { get; set; }
        public string HoursLeft { get; set; }
        public string EstimatedTimeLeft { get; set; }
        public string FabCompletedOn { get; set; }
        public int? WorkFlowId { get; set; }
        public string WorkFlowName { get; set; }
        public string Status { get; set; }
        public int? WorkItemsCount { get; set; }

        public DrawingResponseDataMessage()
        {

        }

        /// <summary>
        /// Sets only the identifying fields, so every progress, workflow and status field stays
        /// null or unset.
        /// </summary>
        public DrawingResponseDataMessage(int? id, string originalName, int? packageId, string drawingName)
        {
            Id = id;
            OriginalName = originalName;
            PackageId = packageId;
            DrawingName = drawingName;
        }

        /// <summary>
        /// Copies the same four fields from dataMessage and leaves the rest empty. dataMessage must
        /// not be null, or reading its Id throws.
        /// </summary>
        public DrawingResponseDataMessage(DrawingDataMessage dataMessage)
        {
            Id = dataMessage.Id;
            OriginalName = dataMessage.OriginalName;
            PackageId = dataMessage.PackageId;
            DrawingName = dataMessage.DrawingName;
        }
    }
}
