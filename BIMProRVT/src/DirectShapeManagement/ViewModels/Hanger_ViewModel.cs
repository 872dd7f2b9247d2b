using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DirectShapeManagement.Models;
using ObroLix.Spools.Views;
using ZalraVel.Excel;
using BradeLia.ViewModels;

namespace DirectShapeManagement.ViewModels
{
    /// <summary>
    /// One row of the hanger manager: the hanger's header values, its report body and the row's
    /// selection. Two rows are equal when their headers and report bodies match, so equal hangers
    /// are shown once with a quantity. Rows sort by the letters of their names, then by the numbers
    /// in them.
    /// </summary>
    public abstract class Hanger_ViewModel : IViewModel, ILiteralNumerical
    {
        public string Name
        {
            get => Get<string>(nameof(Name));
            set => SetNotify(value, new[] { nameof(LiteralSpoolName), nameof(NumericalSpoolName) }, nameof(Name));
        }

        /// <summary>
        /// The name without its digits.
        /// </summary>
        public string LiteralSpoolName => Regex.Replace(Name ?? string.Empty, "[0-9]+", string.Empty);

        /// <summary>
        /// The numbers in the name, in order: "L01_H12" gives 1, 12.
        /// </summary>
        public int[] NumericalSpoolName => Regex.Matches(Name ?? string.Empty, "[0-9]+")
            .Cast<Match>()
            .Select(match => int.TryParse(match.Value, out var number) ? number : int.MaxValue)
            .ToArray();

        public string PackageName
        {
            get => Get<string>(nameof(PackageName));
            set => SetNotify(value, propertyName: nameof(PackageName));
        }

        public string PackageId
        {
            get => Get<string>(nameof(PackageId));
            set => SetNotify(value, propertyName: nameof(PackageId));
        }

        /// <summary>
        /// The row's check box in the manager.
        /// </summary>
        public bool Selected
        {
            get => Get<bool>(nameof(Selected));
            set => SetNotify(value, propertyName: nameof(Selected));
        }

        /// <summary>
        /// Set when the hanger was changed in the model after the list was loaded.
        /// </summary>
        public bool NeedsUpdate
        {
            get => Get<bool>(nameof(NeedsUpdate));
            set => SetNotify(value, propertyName: nameof(NeedsUpdate));
        }

        public ReportHeader ReportHeader
        {
            get => Get<ReportHeader>(nameof(ReportHeader));
            set => SetNotify(value, propertyName: nameof(ReportHeader));
        }

        public HangerReportBody_ViewModel ReportBody
        {
            get => Get<HangerReportBody_ViewModel>(nameof(ReportBody));
            set => SetNotify(value, propertyName: nameof(ReportBody));
        }

        /// <summary>
        /// Whether the hanger has a report sheet, so it can be exported to PDF.
        /// </summary>
        public virtual bool IsSheetAvaliable => true;

        /// <summary>
        /// The header columns of the export row.
        /// </summary>
        public virtual IEnumerable<TabItem> GetValues()
        {
            return ReportHeader?.GetValues() ?? new List<TabItem>();
        }

        /// <summary>
        /// Hangers of the same header (type and description), and of the same name when
        /// includeName is set.
        /// </summary>
        public virtual bool Equals(Hanger_ViewModel obj, bool includeName)
        {
            if (obj == null)
            {
                return false;
            }

            return object.Equals(ReportHeader, obj.ReportHeader) && (!includeName || string.Equals(Name, obj.Name));
        }

        public virtual int GetHashCode(bool includeName)
        {
            unchecked
            {
                int hash = 19 * 23 + (ReportHeader?.GetHashCode() ?? 0);
                return includeName ? hash * 23 + (Name?.GetHashCode() ?? 0) : hash;
            }
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Hanger_ViewModel, true);
        }

        public override int GetHashCode()
        {
            return GetHashCode(true);
        }
    }
}
