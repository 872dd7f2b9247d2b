/*
 * Exposes the hanger clamp builders found by composition through one lazily created manager. It
 * hands them to the HangerClampManager base and lets callers fetch one by name as an
 * IHangerClampBuilder.
 */
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.HangerClamps;
using DirectShapeControl.Model.HangerClamps.Management;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Geometry.HangerClamps.Management
{
    public class HangerClampBuilderManager : HangerClampManager
    {
        private static HangerClampBuilderManager _instance;
        private HangerClampBuilderManager(IEnumerable<SimpleHangerClamp> hangerClamps) : base(hangerClamps)
        {
        }

        public IHangerClampBuilder GetHangerClampGeometryByName(string name)
        {
            // The base lookup result is converted with as, so a clamp that does not implement
            // IHangerClampBuilder, or a null lookup result, yields null rather than an exception.
            return GetHangerClampByName(name) as IHangerClampBuilder;
        }

        public static HangerClampBuilderManager GetInstance()
        {
            if (_instance == null)
            {
                // Each export is cast to SimpleHangerClamp, so a builder that does not derive from it
                // throws InvalidCastException here.
                _instance = new HangerClampBuilderManager(Composition.CompositionContainer.GetExportedValues<IHangerClampBuilder>().Cast<SimpleHangerClamp>().ToList());
            }
            return _instance;
        }
    }
}
