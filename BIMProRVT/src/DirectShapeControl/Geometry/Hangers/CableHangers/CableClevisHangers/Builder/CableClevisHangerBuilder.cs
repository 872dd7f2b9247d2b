/*
 * Builds cable clevis hanger geometry and keeps its settings in step with the model. Setting
 * Settings binds the first CableClevisHanger export from the composition container and hands it
 * the settings. Properties, Hanger and every build method then go through that hanger, so Settings
 * must be set first. BuildGeometry adds the clevis solids and then wires that start from the
 * hanger's wire center. Snapping refreshes MepSize from the nearest snapped MEP element, which
 * changes the clevis dimensions. Attachment refresh sizes the left wire up to its attachment and
 * updates the trapeze wire totals, the left wire point and the first field point.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Attachment;
using DirectShapeControl.Geometry.Hangers.Base.Hangers;
using DirectShapeControl.Geometry.Hardware;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeModel;
using DirectShapeModel.Hangers.Settings;
using DirectShapeModel.Hangers.Settings.Cable;
using DirectShapeControl.Utils;
using Galrinix.Revit;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace DirectShapeControl.Geometry.Hangers.CableHangers.CableClevisHangers.Builder
{
    [Export(typeof(HangerBuilder))]
    public class CableClevisHangerBuilder : CableHangerBuilder
    {
        #region Static Properties
        /// <summary>
        /// Built once per type and materialized by ToList, so every builder instance shares these
        /// hanger objects; on the shared hanger, the last assigned settings win.
        /// </summary>
        private static readonly IEnumerable<CableClevisHanger> _hangers = Composition.CompositionContainer
            .GetExportedValues<CableClevisHanger>().ToList();
        #endregion // Static Properties

        #region Instance Properties
        private CableClevisHanger _hanger;
        public override HangerSettings Settings
        {
            get => Properties;
            set
            {
                // A value that is not CableClevisHangerSettings becomes null here and is assigned
                // as is; with no exports, FirstOrDefault yields null and the next line throws.
                var hangerSettings = value as CableClevisHangerSettings;
                _hanger = _hangers.FirstOrDefault();
                _hanger.Properties = hangerSettings;
            }
        }

        public override HangerTypes HangerShape => HangerTypes.CABLE_CLEVIS;

        public override CableHangerSettings Properties => _hanger.Properties;

        public override CableHanger Hanger => _hanger;
        #endregion // Instance Properties
        public override IList<GeometryObject> BuildGeometry(Transform transform, XYZ center)
        {
            var geometry = new List<GeometryObject>();

            Transform.CreateTranslation(XYZ.Zero);

            // Clevis solids come first, then the wire and strut lock geometry.
            geometry.AddRange(_hanger.CreateHangerGeometry(center, transform));
            geometry.AddRange(BuildWires(transform, center));

            return geometry;
        }

        public override void RefreshSnappingProperties(XYZ origin, IEnumerable<Element> galrinix, bool clearOutOfScope)
        {
            // The base refresh runs first; the nearest MEP is then taken from galrinix, or set to
            // null when it is empty.
            base.RefreshSnappingProperties(origin, galrinix, clearOutOfScope);

            //Set the mep size if a mep is currently snapped
            snappedMep = galrinix.Any() ? HangerAlignUtils.GetNearestByLocationCurve(galrinix, origin, HangerAlignUtils.GetRevitLinkTransform(Settings, Document), !Settings.IsDistributed) : null;
            if(snappedMep != null)
            {
                // MepSize takes the outer width, including insulation only when IncludeInsulation
                // is true; because clevis dimensions are cached by MepSize, a changed size makes
                // the next dimension read look them up again.
                Properties.MepSize = snappedMep.GetOuterMepSize(Properties.IncludeInsulation ?? false, true).Width;
            }
        }

        public override void RefreshAttachmentProperties(Document doc, Transform transform, DirectShape directShapeHanger)
        {
            // Points are worked out in local coordinates at the origin and mapped into the model
            // with transform only where needed.
            var rodCenterGeometryBasePt = GetGeometryCenterByCenter(XYZ.Zero);

            var rodCenterGeometryPoint = transform.OfPoint(rodCenterGeometryBasePt);

            // The wire base lies half the MEP size below the rod center point.
            var wireBasePt = rodCenterGeometryBasePt - XYZ.BasisZ.Multiply(Properties.MepSize * 0.5);
            var startWirePoint = transform.OfPoint(wireBasePt);

            var anchorOffsetSettings = new GlobalHangerSettingStoringUtils(false).GetSettings();
            var attach = Attachable.GetAttach(Properties.RodAttachmentSettings.Type, Properties.RodAttachmentSettings.AttachedToUniqueId);
            var deckOffsetSettings = anchorOffsetSettings.AnchorDeckOffsetSettings;
            var (attachmentPt, elem) = attach.GetAttachPosition(startWirePoint, doc);
            double leftWireTopPointZ = _hanger.GetWireCenter(rodCenterGeometryPoint).Z;
            // Floors add the stored deck offset to the attachment height; other elements add
            // nothing.
            var elemOffset = isFloor(elem) ? deckOffsetSettings.DeckOffset : 0;
            // The length is the attachment height plus the offset minus the wire center height;
            // for example, 10 + 0.5 - 4 = 6.5. With no attachment point, it falls back to 1.
            Properties.LeftWire.Length = (attachmentPt != null) ? attachmentPt.Z + elemOffset - leftWireTopPointZ : 1;

            // The top point keeps the wire base X and Y and rises the new length above the local
            // wire center.
            var leftWireTopPoint = new XYZ(wireBasePt.X, wireBasePt.Y, _hanger.GetWireCenter(rodCenterGeometryBasePt).Z + Properties.LeftWire.Length);
            leftWireTopPoint += Properties.LeftWire.WireSecondaryAnchorDimensions?.GetHangerPointOffset() ?? new XYZ(0, 0, 0);
            // Every trapeze wire gets the same total: the hanger body length, plus the left wire's
            // locking-device-to-attachment distance, plus a default join loop sized by the left
            // wire diameter.
            foreach (TrapezeWireModel trapezeWireModel in Properties.TrapezeWireModels)
            {
                trapezeWireModel.TotalLength = this._hanger.GetHangerBodyLength()
                    + this.Properties.LeftWire.GetLockingDeviceToAttachmentDist()
                    + WireGeometryUtils.GetWireLoopLength(WireLoop.CreateDefaultWireJoinLoop(this.Properties.LeftWire.Diameter));
            }
            System.Numerics.Vector3 firstWirePointOfTrapezeHanger;
            firstWirePointOfTrapezeHanger = transform.OfPoint(leftWireTopPoint).AsVector3(9);
            Properties.LeftWire.Point = firstWirePointOfTrapezeHanger;
            // A null list is left alone. An empty list gets a field point at index 0; otherwise
            // the first point moves to the new wire top.
            if (Properties.FieldPoints != null)
            {

                var firstFieldPointModel = Properties.FieldPoints.FirstOrDefault();
                if (firstFieldPointModel == null)
                {
                    Properties.FieldPoints.Add(new FieldPointModel(0, firstWirePointOfTrapezeHanger));
                }
                else
                {
                    firstFieldPointModel.Point = firstWirePointOfTrapezeHanger;
                }
            }
        }

        #region Private Methods

        private List<GeometryObject> BuildWires(Transform transform, XYZ center)
        {
            var geometry = new List<GeometryObject>();

            var wireStart = _hanger.GetWireCenter(center);

            Properties.TrapezeWireModels.ForEach((wire, index) =>
            {
                // A wire shorter than its locking device is reset to length 1 before its geometry
                // is built.
                if (wire.GetLockingDeviceHeight() > wire.Length)
                {
                    wire.Length = 1;
                }

                // When start and center share Y, the flag compares X, otherwise Y. The clevis wire
                // center lies straight above center, so both differences are zero and the flag is
                // false.
                var deltaDir = Math.Abs(center.Y - wireStart.Y) == 0
                    ? ((wireStart.X - center.X) > 0)
                    : ((wireStart.Y - center.Y) > 0);
                var wireEnd = wire.GetWireTopHardwarePoint(wireStart.AsPoint(9)).AsXYZ();
                geometry.AddRange(WireGeometryUtils.CreateWireGeometry(
                    wire,
                    wireStart,
                    wireEnd,
                    transform, Document, deltaDir));

                // Each wire gets a strut lock at the shared wire start, sized by the wire size and
                // the clevis material thickness.
                geometry.AddRange(HardwareUtils.CreateStrutLock(wire.WireSize, wireStart, transform, _hanger.MaterialThickness));
            });

            return geometry;
        }

        #endregion // Private Methods
    }
}
