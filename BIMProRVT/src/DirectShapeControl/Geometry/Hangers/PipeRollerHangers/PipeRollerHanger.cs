/*
 * Abstract base for pipe roller hangers. Each concrete roller variant reports its roller type and
 * builds its own roller geometry around a center under a transform. Hanger dimensions are looked
 * up from the MEP size held in the shared properties.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Hangers.Base.Hangers;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Dimensions;
using System.Collections.Generic;
using BradeLia.Logging;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Attachment;
using BradeLia.Revit.VectorMath;
using BradeLia.Revit;
using Autodesk.Revit.Attributes;
using BradeLia.Revit.ElementDistillation;
using System.Security.Cryptography;
using DirectShapeModel.Hangers.Settings;

namespace DirectShapeControl.Geometry.Hangers.PipeRollerHangers
{
    public abstract class PipeRollerHanger : WasherStyledMonoRodHanger
    {
        public abstract PipeRollerHangerTypes PipeRollerHangerType { get; }

        protected abstract IList<GeometryObject> CreateRollerGeometry(XYZ center, Transform transform);

        public override void UpdateDimensions()
        {
            // Replaces HangerDimensions with the table entry for the current MepSize, so
            // dimensions such as RodTakeOut follow the size only as of the last call to this
            // method.
            HangerDimensions = PipeRollerHangerDimensions.GetDimensionsBySize(_properties.MepSize);
        }
    }
}
