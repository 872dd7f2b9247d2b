/*
 * Builds the geometry of a full strap hanger as an exported HangerBuilder registered under
 * HangerTypes.FULL_STRAP. Assigning Settings wraps the given settings in a new
 * DefaultFullStrapHanger and clears snappedMep, so Settings must be set before BuildGeometry is
 * called. BuildGeometry shifts the requested center with GetGeometryCenterByCenter, then puts the
 * hanger's strap pieces and the base class's upper attachment pieces into one list.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Hangers.DuctStrapHangers.Builder;
using DirectShapeControl.Geometry.Hangers.FullStrapHangers.Hangers;
using DirectShapeModel.Hangers.Settings;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;

namespace DirectShapeControl.Geometry.Hangers.FullStrapHangers.Builder
{
    [Export(typeof(HangerBuilder))]
    public class FullStrapHangerBuilder : DuctStrapHangerBuilder
    {
        private FullStrapHanger _hanger;

        public override HangerTypes HangerShape => HangerTypes.FULL_STRAP;

        public override HangerSettings Settings
        {
            get => _hanger.Properties;
            set
            {
                // The as cast gives null when value is not a FullStrapHangerSettings, and that
                // null becomes the hanger's Properties.
                FullStrapHangerSettings settings = value as FullStrapHangerSettings;
                _hanger = new DefaultFullStrapHanger() {Properties = settings};
                snappedMep = null;
            }
        }

        public override IList<GeometryObject> BuildGeometry(Transform transform)
        {
            return BuildGeometry(transform, XYZ.Zero);
        }

        public override IList<GeometryObject> BuildGeometry(Transform transform, XYZ center)
        {
            XYZ geometryCenterByCenter = GetGeometryCenterByCenter(center);
            List<GeometryObject> geometryObjectList = new List<GeometryObject>();
            geometryObjectList.AddRange(_hanger.CreateGeometry(transform, geometryCenterByCenter));
            geometryObjectList.AddRange(GetUpperAttachment(transform, geometryCenterByCenter, (DuctStrapHangerSettings) _hanger.Properties));
            return geometryObjectList;
        }
    }
}
