/*
 * Abstract base view model for merging spools into a primary assembly; it holds the assembly names
 * and leaves spool selection and merging to subclasses.
 */
using BradeLia.ViewModels;
using System.Collections.Generic;
using System.Linq;

namespace Spooling
{
    public abstract class SpoolMergerViewModel : IViewModel
    {
        private List<string> _assemblyNames = new List<string>();
        public ICollection<string> AssemblyNames { get { return _assemblyNames; } }
        public bool SelectionModeActive { get; set; }
        public SpoolMergerViewModel(List<string> assemblyNames)
        {
            // Keeps the caller's own list, so AddAssembly first adds into that list and then swaps
            // in a new deduplicated one.
            _assemblyNames = assemblyNames;
        }

        protected void AddAssembly(List<string> assemblyNames)
        {
            _assemblyNames.AddRange(assemblyNames);
            _assemblyNames = _assemblyNames.Distinct().ToList();
            NotifyPropertyChanged(nameof(AssemblyNames), null);
        }

        public abstract void SelectAdditionalSpools();

        public abstract void MergeSpools(string primaryAssemblyName);
    }
}
