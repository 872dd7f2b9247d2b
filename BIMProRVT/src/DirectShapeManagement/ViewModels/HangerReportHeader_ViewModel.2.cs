/*
 * Wraps a single ReportHeader in a list, along with a flag saying whether the hanger is mono-rod.
 */
using DirectShapeManagement.Models;
using DirectShapeManagement.Services;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeManagement.ViewModels
{
    public class HangerReportHeader_ViewModel
    {
        public HangerReportHeader_ViewModel(ReportHeader reportHeader, bool isMonoRodHanger)
        {
            ReportHeaders = new List<ReportHeader>() { reportHeader };
            IsMonoRodHanger = isMonoRodHanger;
        }

        public List<ReportHeader> ReportHeaders { get; set; }

        public bool IsMonoRodHanger { get; set; }

        /// <summary>
        /// First throws on an empty list. The constructor always seeds one header, but assigning a
        /// new ReportHeaders list can remove that guarantee.
        /// </summary>
        public ReportHeader FirstHeader => ReportHeaders.First();
    }            
}
