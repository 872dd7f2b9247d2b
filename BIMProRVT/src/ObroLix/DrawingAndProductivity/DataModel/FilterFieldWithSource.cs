using BradeLia.ViewModels;
using System;

namespace ObroLix.DrawingAndProductivity.DataModel
{
    /// <summary>
    /// A property name together with where it comes from (its source), with a check mark for the
    /// grouping fields. Two fields are the same when name and source match, whatever the mark.
    /// </summary>
    public class FilterFieldWithSource : IViewModel, IEquatable<FilterFieldWithSource>
    {
        public string Name { get; set; }

        public string Source { get; set; }

        public bool IsChecked { get => Get<bool>(); set => SetNotify(value); }

        public FilterFieldWithSource() { }

        public FilterFieldWithSource(string name, bool isChecked, string source)
        {
            Name = name;
            IsChecked = isChecked;
            Source = source;
        }

        public bool Equals(FilterFieldWithSource other) => other != null && Name == other.Name && Source == other.Source;

        public override bool Equals(object obj) => Equals(obj as FilterFieldWithSource);

        public override int GetHashCode() => (Name, Source).GetHashCode();
    }
}
