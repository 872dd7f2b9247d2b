/*
 * Extension helpers for SpoolView: finding views whose PDF file is absent, copying job and package
 * details onto a view, and converting a view into a Drawing record.
 */
using BradeLia.Net.Extensions.Primitives;
using PriraFen.Controllers_2_5;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ObroLix.ProjectManagement.Views
{
    public static class SpoolViewExtensions
    {
        internal static List<SpoolView> GetSpoolViewsWithInvalidPdfPaths(this IEnumerable<SpoolView> input)
        {
            // Distinct drops repeated entries under the type's default equality, so a view listed
            // twice is reported once.
            return input.Where(p => !p.HasValidPdfPath()).Distinct().ToList();
        }

        internal static bool HasValidPdfPath(this SpoolView spoolView) => spoolView.PdfPath.IsValidPdfPath();
        /// <summary>
        /// Checks the file system at call time, so the result can change if the file is moved or
        /// deleted later.
        /// </summary>
        internal static bool IsValidPdfPath(this string pdfPath) => !string.IsNullOrWhiteSpace(pdfPath) && File.Exists(pdfPath);
        internal static void SetJobAndPackage(this SpoolView spoolView, Job job, Package package)
        {
            // A null job clears JobId and a null package sets PackageId to 0 and DueDate to null;
            // FlowId is overwritten only when the package has a workflow, otherwise the view keeps
            // its previous flow.
            spoolView.JobId = job != null ? job.Id.ToString() : null;
            spoolView.PackageId = package != null ? package.Id.Value : 0;

            spoolView.DueDate = package != null && package.DueDate != null
                ? package.DueDate
                : null;

            if (package != null)
            {
                if (package.WorkFlowId != null)
                {
                    spoolView.FlowId = package.WorkFlowId;
                }
            }
        }

        internal static void SetJob(this SpoolView spoolView, Job job)
        {
            spoolView.JobId = job != null ? job.Id.ToString() : null;
        }

        internal static Drawing AsDrawing(this SpoolView spoolView)
        {
            var drawing = new Drawing
            {
                DrawingArea = spoolView.Area ?? string.Empty,
                Id = spoolView.Id,
                OriginalName = spoolView.OriginalName,
                PackageId = spoolView.PackageId,
                Name = spoolView.SpoolName,
                WorkFlowId = spoolView.FlowId
            };

            int jobId;
            // JobId is stored on the view as text; text that is not a whole number leaves the
            // drawing's JobId at its default.
            if (int.TryParse(spoolView.JobId, out jobId))
            {
                drawing.JobId = jobId;
            }

            System.DateTime dueDate;

            // The due date text is parsed with the current culture and stored as a Unix value;
            // unparsable text leaves DueDate unset.
            if (System.DateTime.TryParse(spoolView.DueDate, out dueDate))
            {
                drawing.DueDate = dueDate.AsUnix();
            }

            return drawing;
        }
    }
}
