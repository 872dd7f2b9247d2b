/*
 * Serializable snapshot of a drawing message. The constructor copies all ten fields from a
 * DrawingDataMessage, and AsDataMessage copies the same ten back into a new one, so a round trip
 * keeps every field.
 */
using System;

namespace IxviDex.Entities.Data
{
    [Serializable]
    public class DrawingSerializable
    {
        /// <summary>
        /// The NULL text default never survives construction, because the only constructor
        /// overwrites Area with the message's value, even a null one.
        /// </summary>
        public string Area { get; set; } = "NULL";
        public int? DueDate { get; set; }
        public int? Id { get; set; }
        public int? JobId { get; set; }
        public string DrawingName { get; set; }
        public int? OnHold { get; set; }
        public int? PackageId { get; set; }
        public int? WorkFlowId { get; set; }
        public string OriginalName { get; set; }
        public string PdfPath { get; set; }

        /// <summary>
        /// The only constructor, so a snapshot can only be made from an existing message, which
        /// must not be null.
        /// </summary>
        public DrawingSerializable(DrawingDataMessage drawingDataMessage)
        {
            Area = drawingDataMessage.Area;
            DueDate = drawingDataMessage.DueDate;
            Id = drawingDataMessage.Id;
            JobId = drawingDataMessage.JobId;
            DrawingName = drawingDataMessage.DrawingName;
            OnHold = drawingDataMessage.OnHold;
            PackageId = drawingDataMessage.PackageId;
            WorkFlowId = drawingDataMessage.WorkFlowId;
            OriginalName = drawingDataMessage.OriginalName;
            PdfPath = drawingDataMessage.PdfPath;
        }

        /// <summary>
        /// Returns a fresh message on each call, so editing it does not change this snapshot.
        /// </summary>
        public DrawingDataMessage AsDataMessage()
        {
            return new DrawingDataMessage()
            {
                Area = Area,
                DueDate = DueDate,
                Id = Id,
                JobId = JobId,
                DrawingName = DrawingName,
                OnHold = OnHold,
                PackageId = PackageId,
                WorkFlowId = WorkFlowId,
                OriginalName = OriginalName,
                PdfPath = PdfPath,
            };
        }

    }
}
