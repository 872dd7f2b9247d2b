/*
 * Specializes SpoolMergerViewModel by passing the assembly names to its base constructor and
 * overriding the merge and additional-selection steps, each of which shows a message box naming
 * the call.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;


namespace EvteRex.Utilities
{
    internal class MergeSpools_ViewModel : Spooling.SpoolMergerViewModel
    {
        public MergeSpools_ViewModel(List<string> assemblyNames) : base(assemblyNames)
        {
        }

        public override void MergeSpools(string primaryAssemblyName)
        {
            System.Windows.MessageBox.Show("Merge spools is called.");
        }

        public override void SelectAdditionalSpools()
        {
            System.Windows.MessageBox.Show("Select additional spools is called.");
        }
    }
}
