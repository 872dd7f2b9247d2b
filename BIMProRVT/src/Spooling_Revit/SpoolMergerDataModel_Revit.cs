/*
 * Revit-side view model for the spool merge dialog, keeping a name-keyed map of AssemblyInstance
 * objects alongside the names given to the base view model. SelectAdditionalSpools shows an option
 * bar whose confirm and cancel actions raise external events bound to this same model, and the
 * confirm handler feeds newly selected assemblies back through MergeToAssemblies. MergeSpools
 * looks up the chosen primary by name, treats every other stored assembly as secondary, and hands
 * them to the static merger, re-enabling the ribbon panel afterwards. The copy constructor shares
 * the source's assembly map instead of copying it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using ObroLix.Spools.UI;
using BradeLia.Logging;
using BradeLia.Revit.Application;
using BradeLia.Revit.Utilities;
using Spooling;
using Spooling_Revit.ExternalEventHandlers;
using Spooling_Revit.ExternalEventHandlers.Abstract;
using System;
using System.Collections.Generic;
using System.Linq;
using ComponentManager = Autodesk.Windows.ComponentManager;
using CustomOptionBar = ObroLix.DrawingAndProductivity.UI.CustomOptionBar;
using CustomOptionBarSetting = Legacy_RevitUI.DataModels.DrawingAndProductivity.CustomOptionBarSetting;

namespace Spooling_Revit
{
    public class SpoolMergerDataModel_Revit : SpoolMergerViewModel
    {
        protected UIDocument _uiDoc;
        /// <summary>
        /// Keyed by assembly name, so two assemblies with the same name leave only the one added
        /// last.
        /// </summary>
        protected Dictionary<string, AssemblyInstance> _assemblies = new Dictionary<string, AssemblyInstance>();

        /// <summary>
        /// COpy constructor, used when the window is reopened by the parallel external event so that 
        /// the selected spools aren't cleared from the list of Options
        /// </summary>
        /// <param name="dataModel"></param>
        public SpoolMergerDataModel_Revit(SpoolMergerDataModel_Revit dataModel) : base(dataModel._assemblies.Keys.ToList())
        {
            _uiDoc = dataModel._uiDoc;
            // Because the map is shared, additions made through either instance show up in both.
            _assemblies = dataModel._assemblies;
        }

        public SpoolMergerDataModel_Revit(UIDocument uIDocument, List<AssemblyInstance> assemblies) :
            base(assemblies.Select(a => a.Name).ToList())
        {
            _uiDoc = uIDocument;
            Populate(assemblies);
        }

        public override void SelectAdditionalSpools()
        {
            SelectionModeActive = true;

            // Each call creates new ExternalEvent objects whose handlers hold this model: cancel
            // reopens the dialog, and confirm adds the current selection and then reopens it.
            var bar = new CustomOptionBar(new CustomOptionBarSetting("Merge Spools", "Select More Spools to add")
            {
                ShowButtons = true,
                CancelExternalEvent = GetExternalEvent<ReopenMergeSpoolsEventHandler>(this),
                ExternalEvent = GetExternalEvent<AddNewAssembliesExternalEventHandler>(this)
            });

            RibbonController.ShowOptionsBar(bar, true);
        }

        public void MergeToAssemblies(List<AssemblyInstance> assemblies)
        {
            try
            {
                // Names go to the base model first; if that call throws, the map is left unchanged
                // and the exception is only logged.
                AddAssembly(assemblies.Select(a => a.Name).ToList());
                foreach (var assembly in assemblies)
                {
                    // Indexer assignment replaces an existing entry with the same name instead of
                    // throwing.
                    _assemblies[assembly.Name] = assembly;
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                return;
            }
        }

        public override void MergeSpools(string primaryAssemblyName)
        {
            try
            {
                // A name that is not in the map makes the method return without merging.
                if (!_assemblies.TryGetValue(primaryAssemblyName, out var primaryAssembly))
                    return;

                // Filtering by name rather than by reference also excludes any stored assembly
                // that has the same name as the primary.
                var secondaryAssemblies = _assemblies.Values.Where(s => s.Name != primaryAssembly.Name).ToList();

                SpoolMerger_Revit.MergeSpools(_uiDoc, primaryAssembly, secondaryAssemblies);

                // The ribbon is re-enabled after the merge, whether it succeeds or throws.
                ComponentManager.Ribbon.IsPanelEnabled = true;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                ComponentManager.Ribbon.IsPanelEnabled = true;
                return;
            }
        }


        private void Populate(List<AssemblyInstance> assemblyInstances)
        {
            foreach (var assembly in assemblyInstances)
            {
                _assemblies[assembly.Name] = assembly; //should never be populated when there's existing items
            }
        }

        /// <summary>
        /// Creates an external event for a merger event handler bound to the given data model.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dataModel"></param>
        /// <returns></returns>
        private ExternalEvent GetExternalEvent<T>(SpoolMergerDataModel_Revit dataModel) where T : MergerExternalEventHandler =>
            ExternalEvent.Create(Activator.CreateInstance(typeof(T), dataModel) as T);
    }
}
