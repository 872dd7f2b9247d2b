/*
 * Wraps a single report header, kept in a one-item list, together with a flag that marks mono rod
 * hangers.
 */
using DirectShapeManagement.Models;
using ZalraVel.Excel;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeManagement.ViewModels
{
    public class HangerReportHeader_ViewModel
    {
        public List<ReportHeader> ReportHeaders { get; set; }
        public bool IsMonoRodHanger { get; set; }

        /// <summary>
        /// First() throws InvalidOperationException if ReportHeaders is later replaced by an empty
        /// list.
        /// </summary>
        public ReportHeader FirstHeader => ReportHeaders.First();

        public HangerReportHeader_ViewModel(ReportHeader reportHeader, bool isMonoRodHanger)
        {
            ReportHeaders = new List<ReportHeader>() { reportHeader };

            IsMonoRodHanger = isMonoRodHanger;
        }
    }
}
