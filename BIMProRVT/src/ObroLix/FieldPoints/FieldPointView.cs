/*
 * Wraps a FieldPoint so a UI can read and edit its fields as plain strings. Name and Description
 * drop every double quote when read and when written, so no quote reaches the wrapped object
 * through this class. PointType is shown and set by enum description text, and PointTypeOptions
 * supplies the matching choices. Edits go straight to the wrapped instance, which GetFieldPoint
 * returns as it is.
 */
using FieldPoints;
using BradeLia.Net.Extensions.Primitives;
using System;
using System.Collections.Generic;
using FieldPoints.Revit;

namespace ObroLix.FieldPoints
{
    internal class FieldPointView
    {
        private FieldPoint _fieldPoint = null;
        public string Description
        {
            get => _fieldPoint.Description.Replace("\"", string.Empty);
            set => _fieldPoint.Description = value.Replace("\"", string.Empty);
        }

        public string Name
        {
            get => _fieldPoint.Name.Replace("\"", string.Empty);
            set => _fieldPoint.Name = value.Replace("\"", string.Empty);
        }

        public string PointType
        {
            get => EnumExtensions.GetDescription(_fieldPoint.PointType);
            // Scans every FieldPointType value in declaration order and stops at the first whose
            // description equals the given text; text that matches no description sets the type to
            // None.
            set
            {
                string selectedDescription = value;

                FieldPointType type = FieldPointType.None;

                foreach (FieldPointType fType in Enum.GetValues(typeof(FieldPointType)))
                {
                    if (selectedDescription == fType.GetDescription())
                    {
                        type = fType;
                        break;
                    }
                }

                _fieldPoint.PointType = type;
            }
        }

        public static List<string> PointTypeOptions
        {
            get
            {
                // Lists seven types and leaves out None, so a picker built from this list cannot
                // choose it; the order here does not matter to the setter, which matches by text.
                return new List<string>()
                {
                    FieldPointType.Control.GetDescription(),
                    FieldPointType.Hanger.GetDescription(),
                    FieldPointType.Layout.GetDescription(),
                    FieldPointType.Penetration.GetDescription(),
                    FieldPointType.Slab.GetDescription(),
                    FieldPointType.Survey.GetDescription(),
                    FieldPointType.Sleeve.GetDescription()
                };
            }
        }

        /// <summary>
        /// Coordinates are read-only here and use the default ToString of the underlying values.
        /// </summary>
        public string X => _fieldPoint.X.ToString();
        public string Y => _fieldPoint.Y.ToString();
        public string Z => _fieldPoint.Z.ToString();

        internal FieldPointView(FieldPoint fieldPoint)
        {
            _fieldPoint = fieldPoint;
        }

        internal FieldPoint GetFieldPoint()
        {
            return _fieldPoint;
        }
    }
}
