/*
 * Holds the values of one spool row and orders rows by spool name. Each property reads and writes
 * through Get and SetNotify. SpoolName also drives two computed names: its non-digit text, and its
 * digit runs as numbers. A run too large for int, such as "99999999999", becomes int.MaxValue. The
 * abstract Set methods leave writing to the model to subclasses, and SettingsPath calls one of
 * them on each set unless _writeSettingsToModelOnSet is false. NumericComparer orders rows by
 * digit runs and LiteralComparer by the remaining text. Both accept only ILiteralNumerical values
 * and negate their result for any direction other than Descending.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using ObroLix.HELPERS;
using BradeLia.ViewModels;
using CydeVio.UserControls.ViewModels;

namespace ObroLix.Spools.Views
{
    /// <summary>
    /// One spool row of the spool manager. The values are held here; writing them back to the
    /// model is left to the host-specific subclass.
    /// </summary>
    public abstract class AssemblyDataModel : IViewModel, ILiteralNumerical
    {
        /// <summary>
        /// While false, setting SettingsPath only stores the value (used when it is read from the
        /// model).
        /// </summary>
        protected bool _writeSettingsToModelOnSet = true;

        protected AssemblyDataModel() { }

        /// <summary>
        /// Values go through the property setters, so each is stored by SetNotify; SettingsPath is
        /// not set here and so triggers no model write.
        /// </summary>
        protected AssemblyDataModel(string spoolName, string packageName, string packageID, bool hasSheet, bool isUpToDate, bool isPackageValid)
        {
            SpoolName = spoolName;
            PackageName = packageName;
            PackageID = packageID;
            HasSheet = hasSheet;
            SpoolUpToDate = isUpToDate;
            IsPackageValid = isPackageValid;
        }

        public string SpoolName
        {
            get => Get<string>();
            // Passes the names of LiteralSpoolName and NumericalSpoolName, which are computed from
            // SpoolName and have no setter of their own.
            set => SetNotify(value, new[] { nameof(LiteralSpoolName), nameof(NumericalSpoolName) });
        }

        /// <summary>
        /// The spool name without its digits, for example "SP-" for "SP-012".
        /// </summary>
        public string LiteralSpoolName => Regex.Replace(SpoolName ?? string.Empty, "[0-9]+", string.Empty);

        /// <summary>
        /// Each run of digits in the spool name as a number, for example [2, 10] for "SP-2-10".
        /// </summary>
        public int[] NumericalSpoolName => Regex.Matches(SpoolName ?? string.Empty, "[0-9]+")
            .Cast<Match>()
            .Select(m => int.TryParse(m.Value, out var number) ? number : int.MaxValue)
            .ToArray();

        public string PackageName { get => Get<string>(); set => SetNotify(value); }
        public string PackageID { get => Get<string>(); set => SetNotify(value); }
        public bool HasSheet { get => Get<bool>(); set => SetNotify(value); }
        public bool SpoolUpToDate { get => Get<bool>(); set => SetNotify(value); }
        public bool IsPackageValid { get => Get<bool>(); set => SetNotify(value); }
        public bool Selected { get => Get<bool>(); set => SetNotify(value); }

        /// <summary>
        /// Setting the path also writes it to the spool, unless _writeSettingsToModelOnSet is
        /// false.
        /// </summary>
        public SettingsPath_View SettingsPath
        {
            get => Get<SettingsPath_View>();
            set
            {
                SetNotify(value);
                // A null path view passes null on to SetSpoolSettingsPath rather than skipping the
                // write.
                if (_writeSettingsToModelOnSet)
                {
                    SetSpoolSettingsPath(value?.FullPath);
                }
            }
        }

        public string PrintSetting { get => Get<string>(); set => SetNotify(value); }
        public string Area { get => Get<string>(); set => SetNotify(value); }
        public string UploadedDateTime { get => Get<string>(); set => SetNotify(value); }
        public bool HasPdf { get => Get<bool>(); set => SetNotify(value); }
        public string PdfPath { get => Get<string>(); set => SetNotify(value); }
        public string MAJPath { get => Get<string>(); set => SetNotify(value); }
        public int? BrimetoLinkNumber { get => Get<int?>(); set => SetNotify(value); }

        #region FAB server values
        public string ServerStatus { get => Get<string>(); set => SetNotify(value); }
        public string WorkFlow { get => Get<string>(); set => SetNotify(value); }
        public string FpBudget { get => Get<string>(); set => SetNotify(value); }
        public string HoursLeft { get => Get<string>(); set => SetNotify(value); }
        public string EstimatedTimeLeft { get => Get<string>(); set => SetNotify(value); }
        public int? WorkItemsCount { get => Get<int?>(); set => SetNotify(value); }
        public string PercentComplete { get => Get<string>(); set => SetNotify(value); }
        public string FabCompletedOn { get => Get<string>(); set => SetNotify(value); }
        public string DueDate { get => Get<string>(); set => SetNotify(value); }
        #endregion

        /// <summary>
        /// These methods push values into the model; in this class only SetSpoolSettingsPath is
        /// called, from the SettingsPath setter.
        /// </summary>
        public abstract void SetIsUpToDate(bool isUpToDate);

        public abstract void SetSpoolSettingsPath(string path);

        public abstract void SetSpoolArea(string area);

        public abstract void SetPDFPathParameter(string PDFPath);

        public abstract void SetMAJPathParameter(string MAJPath);

        /// <summary>
        /// Returns the name the spool ends up with.
        /// </summary>
        public abstract string SetSpoolName(string newName);
    }

    /// <summary>
    /// Compares digit runs position by position, and the first run that differs decides. For
    /// "SP-2-10" [2, 10] against "SP-2-9" [2, 9], index 1 gives 10 &gt; 9, so the result is 1.
    /// </summary>
    class NumericComparer : IComparer<ILiteralNumerical>, System.Collections.IComparer
    {
        private readonly ListSortDirection _direction;
        internal NumericComparer(ListSortDirection direction = ListSortDirection.Descending)
        {
            this._direction = direction;
        }

        public int Compare(ILiteralNumerical x, ILiteralNumerical y)
        {
            var xNums = x.NumericalSpoolName;
            var yNums = y.NumericalSpoolName;
            var result = 0;
            // Only the positions both arrays share are compared; runs beyond the shorter array are
            // handled by the length check below.
            for (int i = 0; i < Math.Min(xNums.Length, yNums.Length); i++)
            {
                if (xNums[i] > yNums[i])
                {
                    result = 1;
                    break;
                }

                if (xNums[i] < yNums[i])
                {
                    result = -1;
                    break;
                }
            }
            if (result == 0)
            {
                // When every shared run is equal, the name with fewer runs comes first: "SP-2" [2]
                // against "SP-2-1" [2, 1] gives -1.
                result = xNums.Length.CompareTo(yNums.Length);
            }
            // Descending returns the raw result unchanged; Ascending negates it.
            return _direction == ListSortDirection.Descending ? result : -result;
        }

        /// <summary>
        /// Non-generic form for callers that sort plain objects. A null or any other type fails the
        /// as-cast and throws.
        /// </summary>
        public int Compare(object x, object y)
        {
            var xmodel = x as ILiteralNumerical;
            var ymodel = y as ILiteralNumerical;
            if (xmodel == null || ymodel == null)
            {
                throw new NotSupportedException("NumericComparer support only ILiteralNumerical types.");
            }

            return Compare(xmodel, ymodel);
        }
    }

    /// <summary>
    /// Compares only the text left after the digits are removed, so "SP-2" and "SP-10" are equal
    /// here, both being "SP-".
    /// </summary>
    public class LiteralComparer : IComparer<ILiteralNumerical>, System.Collections.IComparer
    {
        private readonly ListSortDirection _direction;
        internal LiteralComparer(ListSortDirection direction = ListSortDirection.Descending)
        {
            this._direction = direction;
        }

        public int Compare(ILiteralNumerical x, ILiteralNumerical y)
        {
            // string.CompareTo compares by the current culture, not ordinally.
            var result = x.LiteralSpoolName.CompareTo(y.LiteralSpoolName);
            return _direction == ListSortDirection.Descending ? result : -result;
        }

        public int Compare(object x, object y)
        {
            var xmodel = x as ILiteralNumerical;
            var ymodel = y as ILiteralNumerical;
            if (xmodel == null || ymodel == null)
            {
                throw new NotSupportedException("LiteralComparer support only ILiteralNumerical types.");
            }

            return Compare(xmodel, ymodel);
        }
    }
}
