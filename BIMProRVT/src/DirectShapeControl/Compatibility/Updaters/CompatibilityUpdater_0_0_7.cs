/*
 * Moves a hanger's settings from version 0.0.7 to 0.0.8 by copying one string parameter into its
 * replacement and deleting the old one. Rollback performs the same steps in reverse. Each method
 * first checks the version, so repeating a call does nothing. Each then rewrites the hanger
 * properties from the updated settings. Both delete document elements, so they must run inside an
 * open Revit transaction.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Utils;
using BradeLia.Revit.PropertyData;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace DirectShapeControl.Compatibility.Updaters
{
    [Export(typeof(ICompatibilityUpdater))]
    internal class CompatibilityUpdater_0_0_7 : ICompatibilityUpdater
    {
        public int Order => 7;

        /// <summary>
        /// Maps the legacy parameter GUID to its replacement. Update reads from the keys and writes
        /// to the values; Rollback does the opposite.
        /// </summary>
        private Dictionary<Guid, Guid> parametersToUpdate = new Dictionary<Guid, Guid>()
        {
            {new Guid("61124744-01ee-4b56-8c04-036f904da3d0"), PropDefs.BIMPro.m_hanger_rod_overall_span.Guid},
         };

        public string FromVersion => "0.0.7";

        public string ToVersion => "0.0.8";

        public bool IsImportant => true;

        public void Update(DirectShape hanger, HangerSettings hangerSettings)
        {
            // A hanger already at 0.0.8 is skipped, so nothing is copied or deleted twice.
            if (!hangerSettings.Version.Equals(ToVersion))
            {
                hangerSettings.Version = ToVersion;
                List<ElementId> idsToDelete = new List<ElementId>();
                foreach (var pair in parametersToUpdate)
                {
                    Parameter oldParameter = hanger.get_Parameter(pair.Key);
                    Parameter newParameter = hanger.get_Parameter(pair.Value);
                    // The old parameter is queued whenever it exists, whether or not the new
                    // parameter was found.
                    if (oldParameter != null)
                        idsToDelete.Add(oldParameter.Id);
                    // The value is carried over as a string only when both parameters exist and
                    // the old one holds a value.
                    if (oldParameter != null && newParameter != null && oldParameter.HasValue)
                        newParameter.Set(oldParameter.AsString());
                }
                // One Delete call runs after the loop with every collected id, so removal never
                // happens mid-copy.
                hanger.Document.Delete(idsToDelete);
                HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
            }
        }

        public void Rollback(DirectShape hanger, HangerSettings hangerSettings)
        {
            // Runs only when the hanger is exactly at 0.0.8.
            if (hangerSettings.Version.Equals(ToVersion))
            {
                hangerSettings.Version = FromVersion;
                List<ElementId> idsToDelete = new List<ElementId>();
                foreach (var pair in parametersToUpdate)
                {
                    Parameter oldParameter = hanger.get_Parameter(pair.Key);
                    Parameter newParameter = hanger.get_Parameter(pair.Value);
                    // Mirror of Update: the new parameter is queued whenever present, and its
                    // value is copied back only if both exist and it has a value.
                    if (newParameter != null)
                        idsToDelete.Add(newParameter.Id);
                    if (newParameter != null && oldParameter != null && newParameter.HasValue)
                        oldParameter.Set(newParameter.AsString());
                }
                hanger.Document.Delete(idsToDelete);
                HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
            }
        }
    }
}
