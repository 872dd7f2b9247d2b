/*
 * Picks, from the hanger builders exported through the composition container, the one whose
 * HangerShape matches the given settings, initializes it with the document, direct shape and
 * settings, and then forwards every geometry, attachment, snapping and alignment call to it. The
 * builder list is a static field filled once for the type, so managers created for the same shape
 * share one builder instance. Every member after the constructor dereferences the chosen builder.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Base;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Hangers;
using static DirectShapeControl.Static.Constants;
using DirectShapeModel.Enums;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Geometry.Hangers
{
	public class HangerBuilderManager : IDirectGeometryBuilder, IAlignable
	{
		private HangerBuilder hangerBuilder;

		/// <summary>
		/// The exported builders are collected once, when the type is first used, and ToList fixes
		/// them in a list so each constructor searches that list instead of querying the container
		/// again.
		/// </summary>
		private static readonly IEnumerable<HangerBuilder> _hangerBuilders = DirectShapeControl.Model.Composition.Composition.CompositionContainer.GetExportedValues<HangerBuilder>().ToList();
        public HangerBuilderManager(Document document, DirectShape directShape, HangerSettings hangerSettings)
        {
			// Only the first builder with a matching shape is used; any later exports with the
			// same shape are ignored.
			this.hangerBuilder = _hangerBuilders.FirstOrDefault(builder => 
													builder.HangerShape == hangerSettings.HangerShape);
            // An unhandled shape throws here, so no manager exists without a builder to forward
            // to.
            if (this.hangerBuilder == null)
            {
				throw new NotImplementedException("Hanger with this type does not exists");
            }

			// The document, direct shape and settings given here become the state that the
			// builder's later geometry and refresh calls work with.
			this.hangerBuilder.Initialize(document, directShape, hangerSettings);
		}

		public IList<GeometryObject> BuildGeometry(Transform transform, XYZ center)
        {
            return hangerBuilder.BuildGeometry(transform, center);
		}

		public IList<GeometryObject> BuildGeometry(Transform transform)
		{
			return hangerBuilder.BuildGeometry(transform);
		}

		public void RefreshAttachmentProperties(Document doc, Transform transform, DirectShape directShapeHanger = null)
        {
			hangerBuilder.RefreshAttachmentProperties(doc, transform, directShapeHanger);
		}
        public void RefreshSnappingProperties(XYZ origin, IEnumerable<Element> galrinix, bool clearOutOfScope)
        {
			hangerBuilder.RefreshSnappingProperties(origin, galrinix, clearOutOfScope);
		}

		/// <summary>
		/// This overload passes the builder's own Settings.IsDistributed flag as clearOutOfScope.
		/// </summary>
		public void RefreshSnappingProperties(XYZ origin, IEnumerable<Element> galrinix)
		{
			RefreshSnappingProperties(origin, galrinix, 
				hangerBuilder.Settings.IsDistributed);
		}

		public Transform GetNewAlignedDirectShapeTransform(XYZ oldPosition)
        {
			return hangerBuilder.GetNewAlignedDirectShapeTransform(oldPosition);
        }
    }
}
