using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using BradeLia.ViewModels;

namespace DirectShapeControl.UI.ViewModel.HealthCheck
{
    /// <summary>
    /// The ViewModel for the corrupted hanger
    /// </summary>
    public class CorruptedHangerViewModel : IViewModel, ViewModel<CorruptedHanger>
    {
        /// <summary>
        /// The data model that corrupted hanger view-model is using
        /// </summary>
        public CorruptedHanger DataModel { get; }

        /// <inheritdoc/>
        public CorruptedHanger Model => DataModel;

        /// <summary>
        /// Returns the actual name of the hanger without the instance numbers
        /// </summary>
        /// <example>For a 'B2.1.00' hanger, the Literal Name would be 'B'</example>
        public string LiteralName => Regex.Replace(Name ?? string.Empty, @"\d+(?:\.\d+)*", string.Empty);
        /// <summary>
        /// Returns the instance numbers of the hanger without the literal string
        /// </summary>
        /// <example>For a 'B2.1.00' hanger, the literal number would be [2, 1, 0]</example>
        public double[] NumericalName => Regex.Split(Name ?? string.Empty, @"\.(?=\d+)|[^\d.]+").Where(str => !string.IsNullOrEmpty(str)).Select(double.Parse).ToArray();

        /* CorruptedHangerModel Mimicry -------------------------------- */
        /// <summary>
        /// Returns whether the corrupted hanger is valid or not
        /// </summary>
        public bool IsValid => Model.Issues.Contains(HangerIssue.Valid);
        /// <summary>
        /// Returns the name of the corrupted hanger
        /// </summary>
        public string Name => Model.Name;
        /// <summary>
        /// Returns the element id of the corrupted hanger
        /// </summary>
        public int ElementId => Model.ElementId;
        /// <summary>
        /// Returns the type of the corrupted hanger
        /// </summary>
        public string Type => Model.Type;
        /// <summary>
        /// Returns the status of the corrupted hanger
        /// </summary>
        public string Status => Model.Status;
        /// <summary>
        /// Returns the issue of the corrupted hanger
        /// </summary>
        public string Issue => Model.Issue;
        /* -------------------------------------- /CorruptedHangerModel Mimicry */

        /// <summary>
        /// Returns whether the hanger is selected or not
        /// </summary>
        public bool IsSelected { get => Get<bool>(); set => SetNotify(value); }

        /// <summary>
        /// The constructor of the corrupted hanger 
        /// </summary>
        /// <param name="dataModel">The data model of the corrupted hanger</param>
        public CorruptedHangerViewModel(CorruptedHanger dataModel)
        {
            // The wrapped hanger is fixed for the lifetime of the view-model; the name, id, type,
            // status and issue properties all read from it on demand.
            DataModel = dataModel;
        }
    }
}
