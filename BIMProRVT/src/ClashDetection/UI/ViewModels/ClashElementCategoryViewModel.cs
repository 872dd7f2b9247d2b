/*
 * A selectable element category whose identity comes only from its name. The hash is built once
 * from a deterministic name hash and cached. Id and Equals both go through it, so two categories
 * with the same name are equal whatever their Group or CategoryType. The cache is filled on the
 * first call to GetHashCode, Id or Equals. After that a new Name does not change the identity, so
 * Name must be set before any of these is used.
 */
using ClashDetection.UI.Utils;
using BradeLia.ViewModels;
using System;
using System.Linq;

namespace ClashDetection.UI.ViewModels
{
    public class ClashElementCategoryViewModel : IViewModel, IEquatable<ClashElementCategoryViewModel>
    {
        /// <summary>
        /// Null until the first GetHashCode call; never cleared afterwards.
        /// </summary>
        protected int? cachedHashCode;

        #region Properties

        public bool IsSelected
        {
            get { return Get<bool>(); }
            set { SetNotify(value); }
        }

        /// <summary>
        /// Id is the cached name hash.
        /// </summary>
        public int Id => GetHashCode();

        public string Name
        {
            get { return Get<string>(); }
            protected set { SetNotify(value); }
        }

        public ClashCategoryGroup Group
        {
            get { return Get("Group", null, ClashCategoryGroup.BrateRioMep); }
            protected set { SetNotify(value); }
        }

        public ClashCategoryType CategoryType { get; protected set; }

        #endregion Properties

        public ClashElementCategoryViewModel() { }

        public ClashElementCategoryViewModel(string name, ClashCategoryGroup group, ClashCategoryType categoryType = ClashCategoryType.Assembly)
        {
            Name = name;
            Group = group;
            CategoryType = categoryType;
        }

        public override int GetHashCode()
        {
            if (!cachedHashCode.HasValue)
            {
                // Example: the name "AB" gives NameHash 65 * 31 + 66 = 2081, so the hash is 17 *
                // 23 + 2081 = 2472. A null name gives 391. Arithmetic wraps on overflow under the
                // default unchecked context.
                int hash = 17;
                hash = (hash * 23) + NameHash(Name);

                cachedHashCode = hash;
            }

            return cachedHashCode.Value;
        }

        /// <summary>
        /// The name's part of the hash; zero for a null name. Not string.GetHashCode, which differs
        /// from one session to the next: the hash is the Id that saved tests and exported rules keep.
        /// </summary>
        protected static int NameHash(string name) => name?.Aggregate(0, (h, c) => h * 31 + c) ?? 0;

        public override bool Equals(object obj) => Equals(obj as ClashElementCategoryViewModel);

        public bool Equals(ClashElementCategoryViewModel other)
        {
            if (other == null) return false;
            else if (ReferenceEquals(this, other)) return true;

            // Different names whose hashes happen to collide also compare equal here.
            return GetHashCode() == other.GetHashCode();
        }
    }
}
