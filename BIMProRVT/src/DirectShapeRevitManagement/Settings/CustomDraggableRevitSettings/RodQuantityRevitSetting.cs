/*
 * Turns a hanger shape into the rod-count piece of its name by reading one shared parameter on the
 * shape, found by its GUID, and writing that integer as text. The hanger settings and naming
 * settings passed in are not used, so the piece follows whatever the parameter holds.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeManagement.Models.SettingsConfiguration;
using DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings;
using DirectShapeRevitManagement.Models.NamingConfigurations;
using static BradeLia.Revit.PropertyData.PropDefs.BIMPro;
using DirectShapeControl.DirectShapeUtils;

namespace DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings
{
    /// <summary>
    /// Name piece holding the rod count read from the shape's rod-quantity parameter, written as a
    /// whole number.
    /// </summary>
    internal class RodQuantityRevitSetting : DraggableRevitSetting
    {
        public RodQuantityRevitSetting() :
            base(DraggableSettings.RodQuantity)
        {
        }

        public RodQuantityRevitSetting(RodQuantityRevitSetting example) :
            base(example)
        {
        }

        public override string GetValue(DirectShape shape, HangerSettings settings, HangerNamingRevitConfiguration namingSettings)
        {
            // The result is a plain decimal integer with no unit or padding, so 4 rods give "4".
            return shape.get_Parameter(m_hanger_rod_quantity.Guid).AsIntegerSafe().ToString();
        }

    }
}
