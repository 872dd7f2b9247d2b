/*
 * Describes one hanger that clashes with other elements: its id, name and mark, the ids it clashes
 * with, per-group counts, and review fields a user can set. The per-group details are turned into
 * a multi-line summary that is built on first read and cached until a new detail list is assigned.
 * Two clashes count as equal when their HangerId values match, so the class can serve as its own
 * comparer for Distinct or hash sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BradeLia.ViewModels;

namespace ObroLix.Hangers
{
    public class HangerClash : IViewModel, IEqualityComparer<HangerClash>
    {
        private List<ClashDetail> _clashingElementDetails;

        public bool IsSelected { get => Get(() => IsSelected); set => SetNotify(value); }

        public int HangerId { get; set; }

        /// <summary>
        /// Model name
        /// </summary>
        public string HangerName { get; set; }

        public string Mark { get; set; }

        public List<int> ClashingElementIds { get; set; }

        /// <summary>
        /// A null id list gives 0.
        /// </summary>
        public int ClashingElementCount => ClashingElementIds?.Count ?? 0;

        public List<ClashDetail> ClashingElementDetails 
        { 
            get => _clashingElementDetails;
            // Assigning a list drops the cached summary and notifies the summary property, so
            // bindings read rebuilt text; changing the existing list in place does neither.
            set
            {
                _clashingElementDetails = value;
                _clashingElementDetailsSummary = null;

                NotifyPropertyChanged(nameof(ClashingElementDetailsSummary));
            }
        }

        public bool IsMultipleGroupClashes => ClashingElementDetails.Count > 1;

        #region ClashingElementSummary
        /// <summary>
        /// Null means not yet built; string.Empty means it was built from a null or empty detail
        /// list.
        /// </summary>
        private string _clashingElementDetailsSummary;
        /// <summary>
        /// Reused for every rebuild of this instance's summary and cleared before each one.
        /// </summary>
        private readonly StringBuilder _stringBuilder = new StringBuilder();
        public string ClashingElementDetailsSummary
        {
            get
            {
                // Example: details (Pipes, 3) and (Ducts, 1) give "Pipes - (3)", a line break,
                // then "Ducts - (1)", with no trailing line break because the last entry uses
                // Append.
                if (_clashingElementDetailsSummary == null)
                {
                    if (ClashingElementDetails != null && ClashingElementDetails.Any())
                    {
                        var count = 1;
                        _stringBuilder.Clear();

                        foreach (var clashingElementDetail in ClashingElementDetails)
                        {
                            // Don't append "Environment.NewLine" if the element is the last one
                            if (count == ClashingElementDetails.Count)
                            {
                                _stringBuilder.Append($"{clashingElementDetail.GroupName} - ({clashingElementDetail.ItemsCount})");
                            }
                            else
                            {
                                _stringBuilder.AppendLine($"{clashingElementDetail.GroupName} - ({clashingElementDetail.ItemsCount})");
                            }

                            count = count + 1;
                        }
                        _clashingElementDetailsSummary = _stringBuilder.ToString();
                    }
                    else
                    {
                        _clashingElementDetailsSummary = string.Empty;
                    }
                }

                return _clashingElementDetailsSummary;
            }
        }
        #endregion

        /// <summary>
        /// Whether or not a hanger clash has been reviewed/marked as viewed.
        /// </summary>
        public bool Reviewed { get => Get(() => Reviewed); set => SetNotify(value); }

        public string Notes { get => Get(() => Notes); set => SetNotify(value); }

        public HangerClash()
        {
            _clashingElementDetails = new List<ClashDetail>();          
            ClashingElementIds = new List<int>();
        }

        /// <summary>
        /// Only HangerId is compared, so two clashes with different names or notes but the same id
        /// are equal.
        /// </summary>
        public bool Equals(HangerClash x, HangerClash y)
        {
            //Check whether the compared objects reference the same data.
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            //Check whether the products' properties are equal.
            return x.HangerId == y.HangerId;
        }

        /// <summary>
        /// Returns the id itself, matching Equals so equal clashes share a hash code.
        /// </summary>
        public int GetHashCode(HangerClash obj)
        {
            return obj.HangerId;
        }
    }

    public class ClashDetail
    {
        /// <summary>
        /// Model group/category name
        /// </summary>
        public string GroupName { get; set; }

        public int ItemsCount { get; set; }

        public ClashDetail()
        {
            GroupName = string.Empty;
            ItemsCount = 0;
        }

        public ClashDetail(string groupName, int groupItemsCount)
        {
            GroupName = groupName;
            ItemsCount = groupItemsCount;
        }
    }
}
