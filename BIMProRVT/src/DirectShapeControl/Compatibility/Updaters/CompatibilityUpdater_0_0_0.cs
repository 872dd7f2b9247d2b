/*
 * Upgrade step with order 0, exported for ICompatibilityUpdater, that moves a hanger from version
 * 0.0.0 to 0.0.1. It only stamps the new version on the settings and writes them back through
 * HangerParametersUtils.SetHangerProperties. Rollback stamps 0.0.0 and writes them back the same
 * way, with no other change.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Utils;
using System.ComponentModel.Composition;

namespace DirectShapeControl.Compatibility.Updaters
{
    [Export(typeof(ICompatibilityUpdater))]
    class CompatibilityUpdater_0_0_0 : ICompatibilityUpdater
    {
        int m_order = 0;
        public int Order => m_order;

        string _fromVersion = "0.0.0";
        public string FromVersion => _fromVersion;

        string _toVersion = "0.0.1";
        public string ToVersion => _toVersion;

        public bool IsImportant => true;

        public void Update(DirectShape hanger, HangerSettings hangerSettings)
        {
            hangerSettings.Version = ToVersion;
            HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
        }

        public void Rollback(DirectShape hanger, HangerSettings hangerSettings)
        {
            hangerSettings.Version = FromVersion;
            HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
        }
    }
}
