/*
 * Abstract base for cable hangers whose one contract is a body length, which the clevis builder
 * adds into each trapeze wire's total length.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Utils;
using BradeLia.Net.Extensions.System_Classes;

namespace DirectShapeControl.Geometry.Hangers.Base.Hangers
{
    public abstract class CableHanger
    {
        public abstract double GetHangerBodyLength();
    }
}
