/*
 * Attaches to whatever element lies nearest above a point, with no stored target. AttachTo always
 * reads as the invalid-id marker and refuses writes. IsAutoModeOnly returns true so that the base
 * constructor and GetAttach skip assigning it.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Intersector;
using DirectShapeControl.Intersector.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Static;
using BradeLia.Net.Extensions.System_Classes;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace DirectShapeControl.Attachment
{
    [Export(typeof(Attachable))]
    public class NearestStructureAttachable : Attachable
    {
        public override string AttachTo
        {
            get
            {
                return Static.Constants.INVALID_GUID;
            }
            // Any write throws, so code that sets AttachTo must check IsAutoModeOnly first, as the
            // base class does.
            set
            {
                throw new InvalidOperationException("NEAREST_STRUCTURE does not support attachTo setting");
            }
        }

        public override RodAttachment AttachmentType => RodAttachment.NEAREST_STRUCTURE;

        public NearestStructureAttachable() : base(Constants.INVALID_GUID)
        {            
        }

        public override (XYZ Position, Element Element) GetAttachPosition(XYZ location, Document document, List<ElementId> excludedElements = null)
        {
            var intersector = new ElementIntersector(document, excludedElements);
            // When there are no exclusions, the search runs with both extra arguments at
            // double.MaxValue. Otherwise the overload without them is used, with the exclusions
            // given to the intersector.
            IntersectorResult result = excludedElements.IsNullOrEmpty()
                ? intersector.FindNearestPointOnElementAbovePoint(location, double.MaxValue, double.MaxValue)
                : intersector.FindNearestPointOnElementAbovePoint(location);
            return (result?.NearestPoint, result?.NearestElement);
        }

        /// <summary>
        /// The base class reads this through virtual dispatch, even during construction, so the
        /// throwing setter is not reached from there.
        /// </summary>
        protected override bool IsAutoModeOnly => true;
    }
}
