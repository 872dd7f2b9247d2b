/*
 * Maps a spool view and a PDF path onto a drawing data message. A blank area is filled with the
 * text NULL, and the message is always marked not on hold.
 */
using System;
using ObroLix.ProjectManagement.Views;
using BradeLia.Net.Extensions.Primitives;
using IxviDex.Entities;

namespace Revit_Core.Extensions;

internal static class DrawingInfoExtensions
{
	internal static DrawingDataMessage AsDrawingInfo(this SpoolView spoolView, string pdfPath)
	{
		DrawingDataMessage drawingDataMessage = new DrawingDataMessage
		{
			Area = (string.IsNullOrWhiteSpace(spoolView.Area) ? "NULL" : spoolView.Area),
			Id = spoolView.Id,
			OriginalName = spoolView.OriginalName,
			PackageId = spoolView.PackageId,
			DrawingName = spoolView.SpoolName,
			WorkFlowId = spoolView.FlowId,
			PdfPath = pdfPath,
			MajPath = spoolView.MajPath,
			OnHold = 0
		};
		// JobId and DueDate are set only when the view's text parses. Otherwise they keep their
		// defaults instead of raising an error.
		if (int.TryParse(spoolView.JobId, out var jobId))
		{
			drawingDataMessage.JobId = jobId;
		}
		if (DateTime.TryParse(spoolView.DueDate, out var dueDate))
		{
			drawingDataMessage.DueDate = dueDate.AsUnix();
		}
		return drawingDataMessage;
	}
}
