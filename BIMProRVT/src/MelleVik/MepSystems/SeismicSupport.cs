/*
 * Wraps a Revit family instance that acts as a seismic brace, and caches its attachment elevation,
 * locked flag, facing direction (the instance's Y axis), location point and vertical angle from
 * its parameters. There are three constructors: one takes the tier and support type from the
 * caller, one works out the tier, cable flag and support type from the geometry of a
 * HangerAttachment, and one reads only the basic geometry with no hanger. SetHangerAttachment
 * links the support to a hanger and registers it there as longitudinal, transverse or splayed.
 * Move, ToggleSide and UpdateReferenceElevations change the Revit element itself, and the cached
 * Location and Direction are not refreshed afterwards.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Xml.Linq;
using SydeNor.MepSystems.Geometry;
using SydeNor.MepSystems.Model;
using BradeLia.Extensions;
using MelleVik.Common;

namespace MelleVik.MepSystems
{
    public class SeismicSupport
    {
        public enum SupportConfigs
        {
            None,
            PerpendicularCable,
            PerpendicularStrut,
            SplayedCable,
            SplayedStrut
        }

        /// <summary>
        /// Front and Back give the sign of the brace direction along the hanger direction, and
        /// Right and Left give its sign along the hanger's perpendicular vector. Unknown is only a
        /// starting value while the type is being worked out.
        /// </summary>
        public enum SupportTypes
        {
            BackLeftDiagonal,
            BackLeftLongitudinal,
            BackLongitudinal,
            BackRightDiagonal,
            BackRightLongitudinal,
            FrontLeftDiagonal,
            FrontLeftLongitudinal,
            FrontLongitudinal,
            FrontRightDiagonal,
            FrontRightLongitudinal,
            LeftTransverse,
            RightTransverse,
            Unknown
        }

        /// <summary>
        /// This is the raw Attachment1Elevation value. The hanger-based constructor adds the host
        /// level elevation only for tier matching and never stores that sum here.
        /// </summary>
        public double AttachmentElevation { get; private set; }

        public Element CutoffElevationElement { get; private set; }

        /// <summary>
        /// This is XYZ.Zero when the element is not a FamilyInstance. Every classification of the
        /// support compares against this vector.
        /// </summary>
        public XYZ Direction { get; private set; }

        public Element Element { get; private set; }

        public ElementId ElementId { get; private set; }

        public HangerAttachment Hanger { get; private set; }

        public bool IsCableSupport { get; private set; }

        public bool IsLocked { get; private set; }

        public XYZ Location { get; private set; }

        /// <summary>
        /// This is one-based. The hanger-free constructor never sets it, so it stays 0.
        /// </summary>
        public int TierID { get; private set; }

        public SupportTypes SupportType { get; private set; }

        public string UniqueId { get; private set; }

        public double VerticalSupportAngle { get; private set; }



        /// <summary>
        /// The caller supplies the tier and type, and nothing is derived from geometry. This is the
        /// only constructor that sets CutoffElevationElement, which UpdateReferenceElevations needs
        /// before it will do anything.
        /// </summary>
        public SeismicSupport(Element cutoffElevationElement, Element element, HangerAttachment hangerAttachment, int tierID, 
            SupportTypes type, bool isCableSupport)
        {
            Parameter param = ParameterHelper.LookupParameterAssert(element, ParameterName.Attachment1Elevation); 
            AttachmentElevation = param.AsDouble();
            CutoffElevationElement = cutoffElevationElement;
            Element = element;
            Direction = XYZ.Zero;
            FamilyInstance fam = element as FamilyInstance;
            if (fam != null)
            {
                Direction = fam.GetTransform().BasisY;
            }
            ElementId = element.Id;
            Hanger = hangerAttachment;
            IsCableSupport = isCableSupport;

            Parameter lockedParameter = ParameterHelper.LookupParameterAssert(element, ParameterName.Locked); 
            // The support counts as locked only when the integer value is exactly 1, so any other
            // value reads as unlocked.
            IsLocked = lockedParameter.AsInteger().Equals(1) ? true : false;
            Location = XYZ.Zero;
            LocationPoint loc = element.Location as LocationPoint;
            if (loc != null)
            {
                Location = loc.Point;
            }
            TierID = tierID;
            SupportType = type;
            UniqueId = element.UniqueId;
            Parameter verticalSupportAngleParameter = ParameterHelper.LookupParameterAssert(element, ParameterName.VerticalSupportAngle); 
            VerticalSupportAngle = verticalSupportAngleParameter.AsDouble();
        }

        /// <summary>
        /// hangerAttachment must not be null, because the shared setup reads its Direction,
        /// IsSingleHanger and TierList.
        /// </summary>
        public SeismicSupport(Element element, HangerAttachment hangerAttachment)
        {
            SeismicSupportShared(element, hangerAttachment);
        }

        private void SeismicSupportShared(Element element, HangerAttachment hangerAttachment)
        {
            Parameter param = ParameterHelper.LookupParameterAssert(element, ParameterName.Attachment1Elevation); 
            AttachmentElevation = param.AsDouble();
            Element = element;
            ElementId = element.Id;
            Direction = XYZ.Zero;
            FamilyInstance fam = element as FamilyInstance;
            // This absolute elevation is used only to match a tier below. If the instance is
            // hosted on a Level, that level's ProjectElevation is added, for example 2.0 relative
            // on a level at 10.0 gives 12.0.
            double absoluteAttachmentElevation = AttachmentElevation;
            if (fam != null)
            {
                Direction = fam.GetTransform().BasisY;
                if (fam.Host != null)
                {
                    Level hostLevel = fam.Host as Level;
                    if (hostLevel != null)
                    {
                        absoluteAttachmentElevation += hostLevel.ProjectElevation;
                    }
                }
            }
            Hanger = hangerAttachment;

            Parameter compressionParameter = ParameterHelper.LookupParameterAssert(element, ParameterName.Support1Compression);
            // A compression value of exactly 0.0 marks the support as a cable. Any other value,
            // however small, does not.
            IsCableSupport = compressionParameter.AsDouble().Equals(0);

            Parameter lockedParameter = ParameterHelper.LookupParameterAssert(element, ParameterName.Locked); 
            IsLocked = lockedParameter.AsInteger().Equals(1) ? true : false;
            Location = XYZ.Zero;
            LocationPoint loc = element.Location as LocationPoint;
            if (loc != null)
            {
                Location = loc.Point;
            }
            
            SupportType = SupportTypes.Unknown;

            // Built by PerpVector from the hanger direction and the Z axis. A positive projection
            // onto this vector counts as Right and zero or negative counts as Left in every branch
            // below.
            XYZ hangerPerpToTrueNorth = XYZExtensions_Deprecated.PerpVector(Hanger.Direction, XYZ.BasisZ);
            
            //Set SupportType parameter for single hangers
            if (Hanger.IsSingleHanger)
            {
                // A single hanger always has tier 1. Only exact forward or backward alignment gets
                // a type here, and any other direction falls through to the transverse and
                // diagonal checks.
                TierID = 1;
                if (Tolerance.AreVectorsEqual(Hanger.Direction, Direction))
                {
                    SupportType = SupportTypes.FrontLongitudinal;
                }
                else if (Tolerance.AreVectorsEqual(Hanger.Direction.Negate(), Direction))
                {
                    SupportType = SupportTypes.BackLongitudinal;
                }
            }
            //Set SupportType parameter for MultipleHangers
            else
            {
                // Takes the index of the first tier whose origin Z lies within 0.0001 of the
                // absolute elevation, then adds one. For tiers at Z 10 and 12 and an elevation of
                // 12.00005 the result is 2. When no tier matches, FirstOrDefault yields 0, so
                // TierID becomes 1.
                TierID = Hanger.TierList
                        .Select((value, index) => new { value, index })
                        .Where(pair => Math.Abs(pair.value.Origin.Z - absoluteAttachmentElevation) < 0.0001)
                        .Select(pair => pair.index)
                        .FirstOrDefault() + 1;

                // The unit vector from the hanger attachment point to the brace location. Its side
                // of the hanger, not the brace direction, decides Left or Right for longitudinal
                // supports on hangers with several tiers.
                XYZ pointDifVec = (Location - MepSystemsGeometryPointExtensions.ToPoint(Hanger.AttachmentPoint)).Normalize();
                
                if (Tolerance.AreVectorsEqual(Hanger.Direction, Direction))
                {
                    // Dividing by the length keeps only the sign of the projection, so the test is
                    // simply which side of the hanger the brace sits on.
                    if ((pointDifVec.DotProduct(hangerPerpToTrueNorth)) / hangerPerpToTrueNorth.GetLength() > 0)
                    {
                        SupportType = SupportTypes.FrontRightLongitudinal;
                    }
                    else
                    {
                        SupportType = SupportTypes.FrontLeftLongitudinal;
                    }
                }
                else if (Tolerance.AreVectorsEqual(Hanger.Direction.Negate(), Direction))
                {
                    if ((pointDifVec.DotProduct(hangerPerpToTrueNorth)) / hangerPerpToTrueNorth.GetLength() > 0)
                    {
                        SupportType = SupportTypes.BackRightLongitudinal;
                    }
                    else
                    {
                        SupportType = SupportTypes.BackLeftLongitudinal;
                    }
                }
            }

            // Reached for single and multi-tier hangers alike whenever the brace did not align
            // with the hanger direction.
            if (SupportType.Equals(SupportTypes.Unknown))
            {
                if (Tolerance.AreVectorsEqual(hangerPerpToTrueNorth, Direction))
                {
                    SupportType = SupportTypes.RightTransverse;
                }
                else if (Tolerance.AreVectorsEqual(hangerPerpToTrueNorth.Negate(), Direction))
                {
                    SupportType = SupportTypes.LeftTransverse;
                }
            }

            // Any direction that is neither parallel nor perpendicular ends up as a diagonal. For
            // example, with a hanger direction of (1,0,0) and a brace of (0.7,-0.7,0), the
            // positive projection 0.7 gives Front, and the sign along the perpendicular vector
            // then picks Right or Left.
            if (SupportType.Equals(SupportTypes.Unknown))
            {
                if ((Direction.DotProduct(Hanger.Direction)) / Hanger.Direction.GetLength() > 0)
                {
                    if ((Direction.DotProduct(hangerPerpToTrueNorth)) / hangerPerpToTrueNorth.GetLength() > 0)
                    {
                        SupportType = SupportTypes.FrontRightDiagonal;
                    }
                    else
                    {
                        SupportType = SupportTypes.FrontLeftDiagonal;
                    }
                }
                else 
                {
                    if ((Direction.DotProduct(hangerPerpToTrueNorth)) / hangerPerpToTrueNorth.GetLength() > 0)
                    {
                        SupportType = SupportTypes.BackRightDiagonal;
                    }
                    else
                    {
                        SupportType = SupportTypes.BackLeftDiagonal;
                    }
                }
            }

            UniqueId = element.UniqueId;
            Parameter verticalSupportAngleParameter = ParameterHelper.LookupParameterAssert(element, ParameterName.VerticalSupportAngle); 
            VerticalSupportAngle = verticalSupportAngleParameter.AsDouble();
        }

        /// <summary>
        /// Hanger, TierID, IsCableSupport and VerticalSupportAngle keep their defaults here.
        /// SupportType stays BackLeftDiagonal, the enum's zero value, so SetHangerAttachment must
        /// be called before any method that uses Hanger.
        /// </summary>
        public SeismicSupport(Element element, SystemGraphCollection systemGraphCollection, ISystemMappingManager systemMappingManager)
        {
            Parameter param = ParameterHelper.LookupParameterAssert(element, ParameterName.Attachment1Elevation); 
            AttachmentElevation = param.AsDouble();
            Element = element;
            ElementId = element.Id;
            Direction = XYZ.Zero;
            FamilyInstance fam = element as FamilyInstance;
            if (fam != null)
            {
                Direction = fam.GetTransform().BasisY;
            }

            Parameter lockedParameter = ParameterHelper.LookupParameterAssert(element, ParameterName.Locked); 
            IsLocked = lockedParameter.AsInteger().Equals(1) ? true : false;
            Location = XYZ.Zero;
            LocationPoint loc = element.Location as LocationPoint;
            if (loc != null)
            {
                Location = loc.Point;
            }

            UniqueId = element.UniqueId;
        }



        /// <summary>
        /// Moves only the Revit element, so the cached Location still holds the old point
        /// afterwards.
        /// </summary>
        public void Move(XYZ translation)
        {
            Element.Location.Move(translation);
        }

        /// <summary>
        /// When the flag is true, Hanger must be set. The support is first removed from the
        /// hanger's lists by UniqueId, and only then is the reference cleared. When the flag is
        /// false, nothing happens.
        /// </summary>
        public void RemoveHanger(bool isRemoveSeismicSupportFromHanger)
        {
            if (isRemoveSeismicSupportFromHanger)
            {
                Hanger.RemoveSeismicSupport(UniqueId);
                Hanger = null;
            }
        }

        /// <summary>
        /// Sorts the support by Direction using a parallel tolerance of 0.0001 and a looser
        /// perpendicular tolerance of 0.01, and anything in between counts as splayed. Nothing
        /// removes the support from an earlier hanger. The hanger's seismic parameters are
        /// refreshed after each addition.
        /// </summary>
        public void SetHangerAttachment(HangerAttachment hangerAttachment)
        {
            Hanger = hangerAttachment;
            if (XYZExtensions_Deprecated.IsParallelTo(Direction, hangerAttachment.Direction, 0.0001))
            {
                hangerAttachment.AddLongitudinalSeismicSupports(new List<SeismicSupport>() { this });
            }
            else if (XYZExtensions_Deprecated.IsPerpendicularTo(Direction, hangerAttachment.Direction, 0.01))
            {
                hangerAttachment.AddTransverseSeismicSupports(new List<SeismicSupport>() { this });
            }
            else
            {
                hangerAttachment.AddSplayedSeismicSupports(new List<SeismicSupport>() { this });
            }
            hangerAttachment.SetSeismicSupportParameterValue();
        }

        /// <summary>
        /// Turns the brace half a turn about a vertical line through the hanger's current point,
        /// which moves it to the opposite side. If the element or hanger is deleted or has no
        /// location, the method silently does nothing.
        /// </summary>
        public void ToggleSide()
        {
            if (Element != null && Element.IsValidObject && Hanger != null && Hanger.Element != null &&
                Hanger.Element.IsValidObject && Hanger.CurrentLocation != null && Hanger.CurrentLocation.Point != null)
            {
                Element.Location.Rotate(Line.CreateUnbound(new XYZ(Hanger.CurrentLocation.Point.X,
                    Hanger.CurrentLocation.Point.Y, Hanger.CurrentLocation.Point.Z), XYZ.BasisZ), Math.PI);
            }
        }

        /// <summary>
        /// Sets Anchor1Elevation to the adjusted cutoff level elevation, keyed by that level's
        /// UniqueId, minus the host level's ProjectElevation, which turns an absolute height into
        /// one relative to the host. For example, an adjustment of 30.0 on a host at 10.0 writes
        /// 20.0. The method runs only when the document is modifiable and both the cutoff element
        /// and the host are Levels.
        /// </summary>
        public void UpdateReferenceElevations(Dictionary<string, double> levelCutoffAdjustments)
        {
            if (Element != null && Element.Document != null && Element.Document.IsModifiable &&
                levelCutoffAdjustments != null && CutoffElevationElement is Level)
            {
                FamilyInstance fam = Element as FamilyInstance;
                if (fam != null && fam.Host is Level)
                {
                    Level hostLevel = fam.Host as Level;
                    Level cutLevel = CutoffElevationElement as Level;
                    if (cutLevel != null && levelCutoffAdjustments.ContainsKey(cutLevel.UniqueId))
                    {
                        Parameter cutLevelParam = ParameterHelper.LookupParameter(Element, ParameterName.Anchor1Elevation);
                        if (cutLevelParam != null)
                        {
                            double adj = levelCutoffAdjustments[cutLevel.UniqueId] - hostLevel.ProjectElevation;
                            // The value is skipped when it already matches exactly, so an
                            // unchanged support causes no write.
                            if (!cutLevelParam.HasValue || cutLevelParam.AsDouble() != adj)
                            {
                                ParameterHelper.SetParameterValueWithRetry(cutLevelParam, adj, 4);
                            }
                        }
                    }
                }
            }
        }
    }
}
