/*
 * Wraps one AnnotationGroup enum value for display, taking its description as Name; equality and
 * hashing follow the wrapped value, so separately built wrappers of the same value compare equal.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.ViewModels;

namespace Tags.UI.ViewModel
{
    public class AnnotationGroup_ViewModel : ViewModel<AnnotationGroup>
    {
        public AnnotationGroup_ViewModel(AnnotationGroup annotationGroup)
        {
            Model = annotationGroup;

            this.Name = this.Model.GetDescription();
        }

        public string Name { get; }

        public AnnotationGroup Model { get; }

        /// <summary>
        /// AnnotationGroupOptions builds new wrappers on every read, so value equality is what lets
        /// them match the wrappers already held in a rule's AnnotationGroups.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is AnnotationGroup_ViewModel viewModel)) return false;

            return this.Model == viewModel.Model;
        }

        /// <summary>
        /// Both parts depend only on Model, so wrappers that are Equals always get the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return -2126970621 + this.Model.GetHashCode();
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
