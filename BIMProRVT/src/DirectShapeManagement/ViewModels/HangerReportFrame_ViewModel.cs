/*
 * Holds the header/value cells shown in a report frame. The list starts empty, and the params
 * constructor fills it in argument order and then raises one change notice for FrameDetails.
 */
using BradeLia.ViewModels;
using System.Collections.Generic;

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
        public List<ReportFrameCell> FrameDetails
        {
            get { return _frameDetails; }
            set
            {
                _frameDetails = value;
                NotifyPropertyChanged("FrameDetails");
            }
        }

        public HangerReportFrame_ViewModel()
        {
            FrameDetails = new List<ReportFrameCell>();
        }

        /// <summary>
        /// Chaining to this() creates the list before any Add. Passing a null array explicitly
        /// makes the foreach throw NullReferenceException.
        /// </summary>
        public HangerReportFrame_ViewModel(params ReportFrameCell[] frameCells) : this()
        {
            foreach (var frameCell in frameCells)
            {
                FrameDetails.Add(frameCell);
            }

            // Add changes a plain List without notice, and the setter only announced the empty
            // list, so this call tells bindings to reread the filled one.
            NotifyPropertyChanged("FrameDetails");
        }
    }
}
