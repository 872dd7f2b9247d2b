/*
 * Specializes the hanger builder for hangers tied to one MEP element: snapping picks the nearest
 * candidate, narrows the stored ids to it and reads its insulation specification, and alignment
 * builds the new transform from that element.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using DirectShapeControl.Utils;
using Galrinix.Revit;

namespace DirectShapeControl.Geometry.Hangers
{
    public abstract class MonoHangerBuilder : HangerBuilder
    {
        protected Element snappedMep;

        public override IList<GeometryObject> BuildGeometry(Transform transform)
        {
            return BuildGeometry(transform, XYZ.Zero);
        }

        public override Transform GetNewAlignedDirectShapeTransform(XYZ oldPosition)
        {
            // With no snapped element there is nothing to align to, so null is returned.
            if (snappedMep == null)
                return null;

            return DirectShapeControl.Utils.HangerAlignUtils.GetAlignedTransform(snappedMep, oldPosition, Settings.Rotation, DirectShapeControl.Utils.HangerAlignUtils.GetRevitLinkTransform(Settings, Document), Settings.IncludeInsulation ?? false);
        }

        public override void RefreshSnappingProperties(XYZ origin, IEnumerable<Element> galrinix, bool clearOutOfScope)
        {
            base.RefreshSnappingProperties(origin, galrinix, clearOutOfScope);

            // The nearest element is picked from the list passed in, not from the one the base may
            // have emptied, with the last flag true when the hanger is not distributed.
            snappedMep = galrinix.Any() ? DirectShapeControl.Utils.HangerAlignUtils.GetNearestByLocationCurve(galrinix, origin, DirectShapeControl.Utils.HangerAlignUtils.GetRevitLinkTransform(Settings, Document), !Settings.IsDistributed)
               : null;

            // The stored ids are narrowed to the snapped element, or cleared, only when there were
            // several candidates.
            if (galrinix.Count() > 1)
            {
                if (snappedMep == null)
                {
                    Settings.MepIds.Clear();
                }
                else
                {
                    Settings.MepIds = new List<string>
                    {
                        snappedMep.UniqueId
                    };
                }
            }

            // IncludeInsulation treats null as false here, as alignment does.
            Settings.InsulationSpecification = MepUtils.GetMepInsulationSpecification(snappedMep, Settings.IncludeInsulation ?? false);
        }

        /// <summary>
        /// The center passes through unchanged, so geometry is built around the given point.
        /// </summary>
        protected override XYZ GetGeometryCenterByCenter(XYZ center) => center;
    }
}
