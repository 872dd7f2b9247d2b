/*
 * Routes a trapeze model to the exported tier geometry class that matches its type. One shared
 * builder instance is used, and each GetInstance call overwrites the chosen tier's model and
 * settings. Because of that, a BuildGeometry call must use the result of the most recent
 * GetInstance.
 */
using Autodesk.Revit.DB;

using DirectShapeControl.Geometry.Base;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Hangers.Settings;

using NLog;

using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Geometry.Tiers
{
  public class TrapezeHangerTierBuilder : IDirectGeometryBuilder
  {
    private static TrapezeHangerTierBuilder _instance;
    private static readonly IEnumerable<TrapezeHangerTier> _tiers;

    static TrapezeHangerTierBuilder()
    {
      // All exported tier objects are gathered once, and the same objects are reused for every
      // model.
      _tiers = Composition.CompositionContainer.GetExportedValues<TrapezeHangerTier>().ToList();
    }

    private TrapezeHangerTierBuilder()
    {

    }

    private TrapezeHangerTier hangerTier;

    public TrapezeModel Tier
    {
      get { return hangerTier.Tier; }
      private set
      {
        // The first tier whose TierType matches the model's Type is chosen.
        hangerTier = _tiers.FirstOrDefault(tier => tier.TierType == value.Type);
        hangerTier.Tier = value;
      }
    }

    public static TrapezeHangerTierBuilder GetInstance(TrapezeModel tier, TrapezeHangerSettings hangerProperties)
    {
      if (_instance == null)
      {
        _instance = new TrapezeHangerTierBuilder();
      }

      _instance.Tier = tier;
      // The Tier setter must run first, because it selects the hangerTier that receives these
      // settings.
      _instance.hangerTier.HangerProperties = hangerProperties;

      return _instance;
    }

    public IList<GeometryObject> BuildGeometry(Transform transform)
    {
      // The center defaults to the origin.
      return BuildGeometry(transform, XYZ.Zero);
    }

    public IList<GeometryObject> BuildGeometry(Transform transform, XYZ center)
    {
      return hangerTier.CreateTrapeze(center, transform).ToList();
    }
  }
}
