/*
 * Drawing records for the pipe, plus a response that returns a list of them together with the
 * counts and time the base response keeps. Neither class has JsonProperty attributes, so their
 * JSON keys are the property names exactly as written.
 */
using IxviDex.Abstractions;
using System;
using System.Collections.Generic;

namespace IxviDex.Entities
{
    [Serializable]
    public class DrawingDataMessage : PipeDataMessage
    {
        /// <summary>
        /// Dates come in two forms here: DueDate is a nullable int, while FabCompletedOn is text.
        /// </summary>
        public int? DueDate { get; set; }
        public int? Id { get; set; }
        public int? JobId { get; set; }
        public string DrawingName { get; set; }
        public int? OnHold { get; set; }
        public int? PackageId { get; set; }
        public int? WorkFlowId { get; set; }
        public string WorkFlowName { get; set; }
        public string OriginalName { get; set; }
        public string PdfPath { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Percent complete, budget, hours and time left are all strings, so any arithmetic on them
        /// needs parsing first.
        /// </summary>
        public string PercentComplete { get; set; }
        public string FpBudget { get; set; }
        public string HoursLeft { get; set; }
        public string EstimatedTimeLeft { get; set; }
        public string FabCompletedOn { get; set; }
        public int? WorkItemsCount { get; set; }
        /// <summary>
        /// Area defaults to the four-letter text "NULL", not a null reference, so a null check will
        /// not detect an unset area.
        /// </summary>
        public string Area { get; set; } = "NULL";

        public string MajPath { get; set; }
    }

    [Serializable]
    public class DrawingResponseMessage : ResponseMessage
    {
        public List<DrawingDataMessage> Drawings { get; set; }

        /// <summary>
        /// Drawings starts as null here, unlike the empty lists used elsewhere. Callers must assign
        /// it before iterating.
        /// </summary>
        /// <summary>
        /// For reading the message back from the pipe.
        /// </summary>
        public DrawingResponseMessage() { }

        /// <summary>
        /// The success count, failure count and elapsed time go unchanged to the ResponseMessage
        /// base.
        /// </summary>
        public DrawingResponseMessage(int successedMessages, int failedMessages, long timeSpent) : base(successedMessages, failedMessages, timeSpent)
        {
            Drawings = null;
        }
    }
}
