/*
 * Hands out one shared builder that produces cable hanger tier geometry through a CableHangerTier
 * export. The static constructor gathers the CableHangerTier exports once from the composition
 * container. Each GetInstance call points the shared instance at the DEFAULT-type export and
 * writes the tier and settings into it, and BuildGeometry then delegates to that export's
 * CreateTrapeze.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Base;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeModel.Enums;
using DirectShapeModel.Hangers.Settings;

namespace DirectShapeControl.Geometry.Tiers.Builder
{
    public class CableHangerTierBuilder
        : IDirectGeometryBuilder
    {
        #region Fields

        private static readonly IEnumerable<CableHangerTier> _tiers;
        private static CableHangerTierBuilder _instance;
        private CableHangerTier _hangerTier;

        #endregion

        #region Initializers

        private CableHangerTierBuilder()
        {

        }

        static CableHangerTierBuilder()
        {
            _tiers = DirectShapeControl.Model.Composition.Composition.CompositionContainer.GetExportedValues<CableHangerTier>().ToList();
        }

        #endregion

        #region Properties implementation

        public TrapezeModel Tier
        {
            get
            {
                return _hangerTier.Tier;
            }
            private set
            {
                // Each assignment selects the first export of type DEFAULT again, so no other tier
                // type can be reached through this builder.
                _hangerTier = _tiers.FirstOrDefault(tier => tier.TierType == CableMultiTierHangerTypes.DEFAULT);

                _hangerTier.Tier = value;
            }
        }

        #endregion

        #region Implementation

        public static CableHangerTierBuilder GetInstance(TrapezeModel tier, CableUnistrutHangerSettings hangerProperties)
        {
            if (_instance == null)
            {
                _instance = new CableHangerTierBuilder();
            }
            _instance.Tier = tier;
            // This must follow the Tier assignment, which is what sets _hangerTier. Because both
            // the instance and the export are shared, each call overwrites the tier and settings
            // that earlier callers see.
            _instance._hangerTier.HangerProperties = hangerProperties;

            return _instance;
        }

        public IList<GeometryObject> BuildGeometry(Transform transform)
        {
            // Uses the origin as the center.
            return BuildGeometry(transform, XYZ.Zero);
        }

        public IList<GeometryObject> BuildGeometry(Transform transform, XYZ center)
        {
            return _hangerTier.CreateTrapeze(center, transform).ToList();
        }

        public static IList<GeometryObject> BuildGeometry(TrapezeModel trapeze, CableUnistrutHangerSettings settings, Transform transform, XYZ center)
        {
            return GetInstance(trapeze, settings).BuildGeometry(transform, center);
        }

        #endregion
    }
}
