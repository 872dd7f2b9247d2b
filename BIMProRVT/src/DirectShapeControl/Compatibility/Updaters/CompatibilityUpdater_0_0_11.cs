/*
 * Upgrade step with order 11 taking hangers from 0.0.11 to 0.0.12 by repointing the hanger's MEP
 * references from insulation or lining elements to the elements they sit on. Update does nothing
 * when the settings already carry 0.0.12, so a second call changes nothing. Rollback only restores
 * the version string and leaves the repointed ids in place.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Utils;
using Galrinix;
using Galrinix.Revit;
using Galrinix.Revit.Filters;
using System.ComponentModel.Composition;
using System.Linq;

namespace DirectShapeControl.Compatibility.Updaters
{
    [Export(typeof(ICompatibilityUpdater))]
    class CompatibilityUpdater_0_0_11 : ICompatibilityUpdater
    {
        int m_order = 11;
        public int Order => m_order;

        string _fromVersion = "0.0.11";
        public string FromVersion => _fromVersion;

        string _toVersion = "0.0.12";
        public string ToVersion => _toVersion;

        public bool IsImportant => true;

        public void Update(DirectShape hanger, HangerSettings hangerSettings)
        {
            if (!hangerSettings.Version.Equals(ToVersion))
            {
                hangerSettings.Version = ToVersion;
                FixInsulationSnapping(hanger.Document, hangerSettings);
                HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
            }
        }

        public void Rollback(DirectShape hanger, HangerSettings hangerSettings)
        {
            hangerSettings.Version = FromVersion;
            HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
        }

        private void FixInsulationSnapping(Document document, HangerSettings hangerSettings)
        {
            if (hangerSettings.MepIds == null)
            {
                return;
            }
            MepFilter mepFilter = MepFilter.GetInstance(MepSystemShape.ANY);
            var newMepIds = new System.Collections.Generic.List<string>();
            // Each id is resolved in the document. An insulation or lining is replaced by its
            // host's UniqueId when the host exists and passes the MEP filter for any system shape,
            // and is dropped otherwise; any other id is kept as is. Example: [duct A, insulation
            // on pipe P] becomes [A, P's UniqueId].
            foreach (var mepId in hangerSettings.MepIds)
            {
                var insulationInstance = document.GetElement(mepId) as InsulationLiningBase;
                if (insulationInstance != null)
                {
                    Element element = null;
                    Element hostElement = document.GetElement(insulationInstance.HostElementId);
                    element = hostElement;
                    if (hostElement != null && mepFilter.AllowElement(element))
                    {
                        newMepIds.Add(element.UniqueId);
                    }
                }
                else
                {
                    newMepIds.Add(mepId);
                }
            }
            // The list is replaced only when its count changed or some old id is absent from the
            // new list.
            if (hangerSettings.MepIds.Count != newMepIds.Count || hangerSettings.MepIds.Any(mId => !newMepIds.Contains(mId)))
            {
                hangerSettings.MepIds = newMepIds;
            }
        }
    }
}
