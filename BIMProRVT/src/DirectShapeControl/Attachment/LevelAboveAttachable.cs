/*
 * Finds where a rod meets a level above a point. The level is either the one named by AttachTo or,
 * when AttachTo is the invalid-id marker, the lowest level strictly above the point. The result
 * keeps the point's X and Y, takes the level's elevation as Z, and never carries an element.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Static;
using Constants = DirectShapeControl.Static.Constants;
using DirectShapeControl.Utils;
using BradeLia.Maths;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace DirectShapeControl.Attachment
{
    [Export(typeof(Attachable))]
    public class LevelAboveAttachable : Attachable
    {
        public override RodAttachment AttachmentType => RodAttachment.LEVEL_ABOVE;

        public LevelAboveAttachable(string attachTo) : base(attachTo)
        {
        }

        /// <summary>
        /// Parameterless form used for the composition export. The invalid-id marker puts the
        /// lookup into automatic search mode.
        /// </summary>
        public LevelAboveAttachable() : base(Constants.INVALID_GUID)
        {
        }

        public override (XYZ Position, Element Element) GetAttachPosition(XYZ location, Document document, List<ElementId> excludedElements = null)
        {
            XYZ position = null;
            Level level = null;
            // A real unique id wins. Otherwise only the exact invalid marker triggers the search,
            // and any other value leaves level null and the position null.
            if (HangerUtils.IsNotEmptyUniqueId(AttachTo))
            {
                level = document.GetElement(AttachTo) as Level;
            }
            else if (AttachTo.Equals(Constants.INVALID_GUID))
            {
                // Example: a point at Z=10 with levels at 0, 12 and 20 keeps 12 and 20
                // (differences 2 and 10) and picks 12. A level at 10.0000005 is within the 1e-06
                // tolerance and is dropped.
                level = new FilteredElementCollector(document)
                    .OfClass(typeof(Level)).ToElements().Cast<Level>()
                    .Where(l => ScalarMath.IsGreaterThan(l.Elevation - location.Z, 0d, 1e-06))
                    .OrderBy(l => l.Elevation - location.Z).FirstOrDefault();
            }
            // Checked again because an explicitly named level may sit at or below the point; in
            // that case the position stays null.
            if (level != null && ScalarMath.IsGreaterThan(level.Elevation - location.Z, 0d, 1e-06))
            {
                position = new XYZ(location.X, location.Y, level.Elevation);
            }
            return (position, null);
        }
    }
}
