/*
 * Holds the header/value cells of a report frame. Cells can be added at construction and are
 * exposed through a property that raises change notifications. Because FrameDetails is a plain
 * List, adding cells to it raises no notification by itself, so the constructors notify
 * explicitly.
 */
using System.Collections.Generic;

using BradeLia.UI.Commands;
using BradeLia.ViewModels;

using static System.Net.Mime.MediaTypeNames;

namespace DirectShapeManagement.ViewModels
{
    public class ReportFrameCell
    {
        public ReportFrameCell(string header, string value)
        {
            Header = header;
            Value = value;
        }

        public string Header { get; set; }
        public string Value { get; set; }
    }

    public class HangerReportFrame_ViewModel : IViewModel
    {
        private List<ReportFrameCell> _frameDetails;
        /// <summary>
        /// Replacing the whole list raises a notification. Changing the list in place does not.
        /// </summary>
        public List<ReportFrameCell> FrameDetails
        {
            get
            {
                return _frameDetails;
            }
            set
            {
                _frameDetails = value;
                NotifyPropertyChanged(() => FrameDetails);
            }
        }

        public HangerReportFrame_ViewModel()
        {
            FrameDetails = new List<ReportFrameCell>();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so FrameDetails already holds an empty
        /// list before the cells are appended in argument order.
        /// </summary>
        public HangerReportFrame_ViewModel(params ReportFrameCell[] frameCells) : this()
        {
            foreach(var frameCell in frameCells)
            {
                FrameDetails.Add(frameCell);
            }

            // List.Add does not notify bindings, so a single notification after the loop publishes
            // all the added cells at once.
            NotifyPropertyChanged(() => FrameDetails);
        }
    }
}
