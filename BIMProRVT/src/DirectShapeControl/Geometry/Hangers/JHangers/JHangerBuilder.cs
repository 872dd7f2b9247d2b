/*
 * Supplies J hangers to the hanger builders. It keeps one instance of each exported J variant, and
 * when settings arrive it picks the one matching their J type for geometry and rod position.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Hangers.Base.Hangers;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;

namespace DirectShapeControl.Geometry.Hangers.JHangers
{
  [Export(typeof(HangerBuilder))]
  public class JHangerBuilder : MonoRodHangerBuilder
  {
    public override HangerTypes HangerShape => HangerTypes.J;

    private static readonly IEnumerable<JHanger> _hangers;
    private JHanger hanger;

    static JHangerBuilder()
    {
      // Loaded once for the type, so every builder shares these instances and the Properties set
      // on them.
      _hangers = Composition.CompositionContainer.GetExportedValues<JHanger>().ToList();
    }

    public override HangerSettings Settings
    {
      get => hanger.Properties;
      set
      {
        var props = value as JHangerSettings;
        hanger = _hangers.FirstOrDefault(h => h.Type == props.JType);
        hanger.Properties = props;
        snappedMep = null;
      }
    }

    protected override MonoRodHanger monoRodHanger => hanger;

    protected override XYZ getRodCenter(XYZ center)
    {
      var rodTakeOut = hanger.HangerDimensions.RodTakeOut.Value;
      // The rod centre lies RodTakeOut above the MEP centre.
      return center + XYZ.BasisZ.Multiply(rodTakeOut);
    }
  }
}
