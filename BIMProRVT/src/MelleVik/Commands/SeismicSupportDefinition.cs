/*
 * Describes one seismic brace: its location, direction, brace type and configuration, an optional
 * anchor elevation, its span and the hanger element it belongs to. Equals and GetHashCode use only
 * the Guid made at construction. IsEquivalentTo compares the geometric and type values within a
 * small tolerance, which lets two separate definitions be recognised as the same brace without
 * their becoming equal.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using BradeLia.Maths.Vectors;
using MelleVik.Common;
using MelleVik.MepSystems;
using System;
using System.Linq;
using System.Numerics;

namespace MelleVik.Commands
{
    internal class SeismicSupportDefinition
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public BraceConfiguration BraceConfiguration { get; set; }
        public BraceType BraceType { get; set; }
        public Vector3 Location { get; set; }
        public Vector3 Direction { get; set; }
        public double? AnchorElevation { get; set; }
        public Element ParentHanger { get; set; }

        /// <summary>
        /// True only when the parent is a family instance whose family name is in the hanger and
        /// seismic support name list. Any other element kind, or a null parent, gives false.
        /// </summary>
        public bool IsBrateRioHanger
        {
            get
            {
                if (ParentHanger is FamilyInstance _familyInstance)
                {
                    var _hangerSeismicFamilyNames = HWFamilyName.GetAllHangerAndSeismicSupportFamilyNames();

                    if (_hangerSeismicFamilyNames.Any(x => x == _familyInstance.GetFamilyName()))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public float SupportSpan { get; set; }

        public SeismicSupportDefinition(Vector3 location, Vector3 direction, BraceType braceType, BraceConfiguration braceConfiguration, Element parentHanger)
        {
            Id = Guid.NewGuid();
            Location = location;
            Direction = direction;
            BraceConfiguration = braceConfiguration;
            BraceType = braceType;
            ParentHanger = parentHanger;
        }

        /// <summary>
        /// One 0.001 tolerance serves direction, location and span; brace type and configuration
        /// must match exactly. AnchorElevation, ParentHanger and Id are ignored. For example, spans
        /// of 10.0 and 10.0005 match, but 10.0 and 10.002 do not.
        /// </summary>
        public bool IsEquivalentTo(SeismicSupportDefinition other)
        {
            float tolerance = 0.001f;
            return Direction.IsAlmostEqualTo_Point(other.Direction, tolerance) &&
                Location.IsAlmostEqualTo_Point(other.Location, tolerance) &&
                Math.Abs(SupportSpan - other.SupportSpan) < tolerance &&
                BraceType == other.BraceType &&
                BraceConfiguration == other.BraceConfiguration;
        }

        public override bool Equals(object obj)
        {
            if (obj is SeismicSupportDefinition support)
            {
                return this.Id.Equals(support.Id);
            }
            return false;
        }

        /// <summary>
        /// Built from Id alone to stay consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return 2108858624 + Id.GetHashCode();
        }
    }
}
