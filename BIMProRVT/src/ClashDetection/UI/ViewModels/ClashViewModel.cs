/*
 * Wraps one clash result for display and comparison: the constructor copies a ClashModel into
 * notifying properties, and Model builds a new ClashModel back from them. Two instances are equal
 * when they involve the same two elements in either order, matched on each element's UniqueId and
 * LinkUniqueId. GetHashCode puts the two id pairs in a fixed order before hashing, so both orders
 * give one value, and Equals uses that hash as a quick reject before comparing ids. MatchSearch
 * lets a list filter keep the clash when the text hits either element or the notes.
 */
using ClashDetection.UI.Models;
using ClashDetection.UI.Utils;
using BradeLia.Maths.Units;
using BradeLia.ViewModels;
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;

namespace ClashDetection.UI.ViewModels
{
    public abstract class ClashViewModel : IViewModel, ViewModel<ClashModel>
    {
        #region Properties

        /// <summary>
        /// Builds a fresh ClashModel on each read; the element models come from the child view
        /// models and the distance is cloned, while a null child or distance yields null.
        /// </summary>
        public ClashModel Model => new ClashModel
        {
            ItemDetails = ItemDetails?.Model,
            ClashInformation = ClashInformation?.Model,
            Level = Level,
            Location = Location,
            Distance = Distance?.Clone(),
            Severity = Severity,
            Reviewed = Reviewed,
            Notes = Notes
        };

        /// <summary>
        /// JsonIgnore keeps this UI selection state out of serialized output.
        /// </summary>
        [JsonIgnore]
        public bool IsSelected { get => Get(nameof(IsSelected), defaultValue: false); set => SetNotify(value); }
        public ClashElementViewModel ItemDetails { get => Get<ClashElementViewModel>(nameof(ItemDetails)); set => SetNotify(value); }
        public ClashElementViewModel ClashInformation { get => Get<ClashElementViewModel>(nameof(ClashInformation)); set => SetNotify(value); }
        public string Level { get => Get<string>(nameof(Level)); set => SetNotify(value); }
        public string Location { get => Get<string>(nameof(Location)); set => SetNotify(value); }
        public Length Distance { get => Get<Length>(nameof(Distance)); set => SetNotify(value); }
        public ClashSeverity Severity { get => Get(nameof(Severity), defaultValue: ClashSeverity.None); set => SetNotify(value); }
        public bool Reviewed { get => Get(nameof(Reviewed), defaultValue: false); set => SetNotify(value); }
        public string Notes { get => Get<string>(nameof(Notes)); set => SetNotify(value); }

        #endregion

        #region Constructor

        public ClashViewModel() { }


        public ClashViewModel(ClashModel model)
        {
            ItemDetails = new ClashElementViewModel(model.ItemDetails);
            ClashInformation = new ClashElementViewModel(model.ClashInformation);
            Level = model.Level;
            Location = model.Location;
            Distance = model.Distance;
            // Intersection results are shown as Critical, so a round trip through Model gives back
            // Critical, not Intersection.
            Severity = model.Severity == ClashSeverity.Intersection ? ClashSeverity.Critical : model.Severity;
            Reviewed = model.Reviewed;
            Notes = model.Notes;
        }

        #endregion

        #region Equility_Methodds

        /// <summary>
        /// Filled on the first GetHashCode call and kept for the object's lifetime, so the element
        /// ids must be set before the instance is hashed or stored in a hashed collection.
        /// </summary>
        private int? cachedHashCode;

        public override int GetHashCode()
        {
            if (!cachedHashCode.HasValue)
            {
                // Missing elements or ids count as empty strings, so a null ItemDetails hashes and
                // compares like one with empty ids.
                string itemDetailsUniqueId = ItemDetails?.UniqueId ?? string.Empty;
                string itemDetailsLinkUniqueId = ItemDetails?.LinkUniqueId ?? string.Empty;

                string clashInformationUniqueId = ClashInformation?.UniqueId ?? string.Empty;
                string clashInformationLinkUniqueId = ClashInformation?.LinkUniqueId ?? string.Empty;

                (string, string) pair1 = (itemDetailsLinkUniqueId, itemDetailsUniqueId);
                (string, string) pair2 = (clashInformationLinkUniqueId, clashInformationUniqueId);

                // Orders the pairs by link id, then by element id, so the larger pair goes first.
                // Example: item link "B" and clash link "A" give a positive result and (pair1,
                // pair2); the same clash with roles swapped gives a negative result and (pair2,
                // pair1), which is the same tuple and so the same hash.
                int compareResult = string.CompareOrdinal(itemDetailsLinkUniqueId, clashInformationLinkUniqueId);

                if (compareResult == 0)
                {
                    compareResult = string.CompareOrdinal(itemDetailsUniqueId, clashInformationUniqueId);
                }

                if (compareResult > 0)
                {
                    cachedHashCode = (pair1, pair2).GetHashCode();
                }
                else
                {
                    cachedHashCode = (pair2, pair1).GetHashCode();
                }
            }

            return cachedHashCode.Value;
        }

        public override bool Equals(object obj)
        {
            // An argument that is not a ClashViewModel becomes null through as, and the typed
            // overload returns false for it.
            return Equals(obj as ClashViewModel);
        }

        public bool Equals(ClashViewModel other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Different hashes prove different element pairs, so the id checks are skipped; equal
            // hashes still need them because hashes can collide.
            if (GetHashCode() != other.GetHashCode())
                return false;

            string itemDetailsUniqueId = ItemDetails?.UniqueId ?? string.Empty;
            string itemDetailsLinkUniqueId = ItemDetails?.LinkUniqueId ?? string.Empty;

            string clashInformationUniqueId = ClashInformation?.UniqueId ?? string.Empty;
            string clashInformationLinkUniqueId = ClashInformation?.LinkUniqueId ?? string.Empty;

            string otherItemDetailsUniqueId = other.ItemDetails?.UniqueId ?? string.Empty;
            string otherItemDetailsLinkUniqueId = other.ItemDetails?.LinkUniqueId ?? string.Empty;

            string otherClashInformationUniqueId = other.ClashInformation?.UniqueId ?? string.Empty;
            string otherClashInformationLinkUniqueId = other.ClashInformation?.LinkUniqueId ?? string.Empty;

            bool sameRoles = 
                itemDetailsUniqueId == otherItemDetailsUniqueId
                && itemDetailsLinkUniqueId == otherItemDetailsLinkUniqueId
                && clashInformationUniqueId == otherClashInformationUniqueId
                && clashInformationLinkUniqueId == otherClashInformationLinkUniqueId;

            if (sameRoles)
                return true;


            // The same two elements with the item and clash roles exchanged, matching the
            // order-free hash.
            bool swappedRoles = 
                itemDetailsUniqueId == otherClashInformationUniqueId
                && itemDetailsLinkUniqueId == otherClashInformationLinkUniqueId
                && clashInformationUniqueId == otherItemDetailsUniqueId
                && clashInformationLinkUniqueId == otherItemDetailsLinkUniqueId;

            return swappedRoles;
        }

        #endregion

        #region Filter_Methods

        /// <summary>
        /// Checks the item element, then the clash element, then the notes, stopping at the first
        /// hit; null Notes makes the last test null &gt;= 0, which is false, so a clash without
        /// notes matches only through its elements.
        /// </summary>
        public bool MatchSearch(string searchText)
        {
            bool itemDetailsMatch = ItemDetails != null && ItemDetails.MatchSearch(searchText);
            if (itemDetailsMatch)
                return true;

            bool clashInformationMatch = ClashInformation != null && ClashInformation.MatchSearch(searchText);
            if (clashInformationMatch)
                return true;

            // notesMatch
            return Notes?.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        #endregion Filter_Methods
    }
}
