/*
 * A selectable view entry for a list, with change notification on both properties.
 */
using BradeLia.ViewModels;

namespace ObroLix.ProjectManagement
{
    public class ViewView : IViewModel
    {
        public bool IsSelected
        {
            get { return Get<bool>(); }
            set { SetNotify(value, null, nameof(IsSelected)); }
        }
        public string ViewName
        {
            get { return Get<string>(); }
            set { SetNotify(value, null, nameof(ViewName)); }
        }

        /// <summary>
        /// Equality and the hash use only ViewName, so entries with the same name match even when
        /// IsSelected differs.
        /// </summary>
        public override bool Equals(object obj)
        {
            var view = obj as ViewView;
            return view != null &&
                   ViewName == view.ViewName;
        }

        public override int GetHashCode()
        {
            return -1352749357 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(ViewName);
        }
    }
}
