/*
 * Builds half strap hanger geometry as an exported HangerBuilder registered under
 * HangerTypes.HALF_STRAP. Setting Settings creates a new DefaultHalfStrapHanger around the
 * settings and clears snappedMep. After the base snapping refresh, a snapped element causes
 * BottomExtension to be capped at MaxBottomExtension. BuildGeometry joins the hanger's own pieces
 * with the base class's upper attachment pieces around the adjusted center.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeModel.Hangers.Settings;
using DirectShapeControl.Geometry.Hangers.DuctStrapHangers.Builder;
using DirectShapeControl.Geometry.Hangers.HalfStrapHangers.Hangers;

namespace DirectShapeControl.Geometry.Hangers.HalfStrapHangers.Builder
{
    [Export(typeof(HangerBuilder))]
    public class HalfStrapHangerBuilder : DuctStrapHangerBuilder
    {
        private HalfStrapHanger _hanger;

        public override HangerTypes HangerShape => HangerTypes.HALF_STRAP;

        public override HangerSettings Settings
        {
            get => _hanger.Properties;
            set
            {
                HalfStrapHangerSettings settings = value as HalfStrapHangerSettings;
                _hanger = new DefaultHalfStrapHanger() {Properties = settings};
                snappedMep = null;
            }
        }

        public override void RefreshSnappingProperties(XYZ origin, IEnumerable<Element> galrinix, bool clearOutOfScope)
        {
            base.RefreshSnappingProperties(origin, galrinix, clearOutOfScope);
            if (snappedMep == null)
                return;
            // Properties is the settings object itself, so the cap below changes the caller's
            // settings and what the next BuildGeometry uses.
            HalfStrapHangerSettings properties = _hanger.Properties;
            // Example: BottomExtension 0.5 with MaxBottomExtension 0.3 is cut to 0.3; a value of
            // 0.2 is left as is.
            if (properties.BottomExtension <= properties.MaxBottomExtension)
                return;
            properties.BottomExtension = properties.MaxBottomExtension;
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
