/*
 * Shared base for hanger geometry builders: it holds the document, direct shape and settings that
 * Initialize sets, and records which MEP elements a hanger snaps to. RefreshSnappingProperties
 * filters the candidate elements and writes their ids, level and comma-joined service
 * abbreviations into the settings. Helpers find the nearest floor above a point, tell whether an
 * element is a floor, and build coupler geometry with an optional jam nut. Subclasses supply the
 * geometry, the aligned transform and the geometry center.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using DirectShapeControl.Geometry.Base;
using DirectShapeControl.Geometry.Hardware.HangerNuts;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Couplers.Management;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Utils;
using DirectShapeControl.Geometry.Utils;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.Extensions;
using DirectShapeParameters;
using BradeLia.Revit.ElementDistillation;
using DirectShapeControl.Geometry.Hardware.HangerNuts.HangerNutManagement;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Geometry.Couplers.Management;

namespace DirectShapeControl.Geometry.Hangers
{
    public abstract class HangerBuilder : IDirectGeometryBuilder, IAlignable
    {
        public DirectShape DirectShape { get; set; }

        public Document Document { get; internal set; }

        public abstract HangerTypes HangerShape { get; }

        public abstract HangerSettings Settings { get; set; }

        public abstract IList<GeometryObject> BuildGeometry(Transform transform);

        public abstract IList<GeometryObject> BuildGeometry(Transform transform, XYZ center);

        public abstract void RefreshAttachmentProperties(Document doc, Transform transform, DirectShape directShapeHanger);

        public virtual void RefreshSnappingProperties(XYZ origin, IEnumerable<Element> galrinix, bool clearOutOfScope)
        {
            // The update flag is cleared first, so it is reset even on the early return when there
            // are no elements.
            Settings.SnappingRequireUpdate = false;

            // A single candidate is dropped when clearOutOfScope is set and the origin lies
            // outside the scope of its location line, taken through the link transform from the
            // settings.
            if (clearOutOfScope && galrinix.Count() == 1 && !GeometryUtils.IsPointInsideLineScope(origin, galrinix.First().GetTransformedLocationCurveLine(DirectShapeControl.Utils.HangerAlignUtils.GetRevitLinkTransform(Settings, Document))))
            {
                galrinix = new List<Element>();
            }

            Settings.MepIds = galrinix.Select(p => p.UniqueId).ToList();

            // With no elements the level is cleared, but SystemAbbreviation keeps its previous
            // value.
            if (!galrinix.Any())
            {
                Settings.Level = null;
                return;
            }

            Settings.Level = DirectShapeControl.Utils.HangerAlignUtils.GetLevelByGalrinix(galrinix);

            // Ids that Document does not resolve are skipped, and repeated abbreviations are
            // merged.
            var serviceAbbreviations = Settings.MepIds.Select(mep => Document.GetElement(mep)).Where(el => el != null).Select(ServiceAbbreviationReceiver.GetServiceAbbreviation).Distinct();

            // If none resolve, the previous string is kept; otherwise two services with
            // abbreviations A and B give "A,B".
            if (serviceAbbreviations.Any())
                Settings.SystemAbbreviation = string.Join(",", serviceAbbreviations);

        }

        public abstract Transform GetNewAlignedDirectShapeTransform(XYZ oldPosition);

        protected abstract XYZ GetGeometryCenterByCenter(XYZ center);

        /// <summary>
        /// Must run before the snapping and alignment methods, which read Document and Settings.
        /// </summary>
        public virtual void Initialize(Document document, DirectShape directShape, HangerSettings hangerSettings)
        {
            this.Document = document;
            this.DirectShape = directShape;
            this.Settings = hangerSettings;
        }

        /// <summary>
        /// Вычисляет геометрию пола под которым находится трос.
        /// </summary>
        /// <param name="document">Документ</param>
        /// <param name="transform">Трансформация</param>
        /// <param name="rod">ТОчка начала троса</param>
        /// <returns>Пол</returns>
        protected static Floor calculateFloorByRod(Document document, Transform transform, XYZ rod)
        {
            // Among floors whose bounding box contains the rod in plan, picks the one whose box
            // center is above the transform origin by the smallest positive amount, or returns
            // null if none qualify. Example: origin Z 10 with boxes centered at Z 12 and 20 picks
            // the floor at 12.
            var floors = new FilteredElementCollector(document).OfClass(typeof(Floor)).ToElements().Cast<Floor>()
                .ToList();
            var offset = transform.Origin;
            Floor floor = null;
            var nearestToDeckFloorTopOffset = double.MaxValue;
            foreach (var revitFloor in floors)
            {
                var bbox = revitFloor.GetBoundingBoxXYZ();
                var floorCenter = bbox.Min.CenterByTwoPoints(bbox.Max);
                if (rod.PointIsInsideBBoxOfXYPlane(bbox))
                {
                    var deckOffset = floorCenter.Z - offset.Z;
                    if (deckOffset > 0 && deckOffset < nearestToDeckFloorTopOffset)
                    {
                        nearestToDeckFloorTopOffset = deckOffset;
                        floor = revitFloor;
                    }

                }
            }

            return floor;
        }

        public virtual bool isFloor(Element elem)
        {
            // True only when the category id is Floors; a null element gives false because the
            // null-propagated value compares as not equal to Floors.
            return !(elem?.Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_Levels || elem?.Category.Id.GetValue_Integer() != (int)BuiltInCategory.OST_Floors);
        }


        /// <summary>
        ///     Создаёт компоненты геометрии тросового подвеса, начинающегося в заданной точке и идущего
        ///     вверх до муфты (в том числе).
        /// </summary>
        /// <param name="rodCouplerCondition">
        ///     Условия использования муфт - описывает от длин троса длины используемых муфт
        ///     определенного вида
        /// </param>
        /// <param name="diameter">Диаметр троса</param>
        /// <param name="transform">Трансформация при построении геометрии</param>
        /// <param name="rodCenter">Координаты начала троса</param>
        /// <returns>Геометрия троса</returns>
        protected IEnumerable<GeometryObject> BuildCoupler(RodCouplerCondition rodCouplerCondition, double diameter,
            Transform transform, XYZ rodCenter, bool usingCouplerJamNut = false)
        {
            // добавить муфту в заданном диапазоне длин, считая от стены или потолка.
            var couplerOffset = rodCenter + XYZ.BasisZ.Multiply(rodCouplerCondition.MaxLength[BradeLia.Maths.Units.LengthUnits.DecimalFeet]);
            // MaxLength is converted to decimal feet, so MaxLength 0.5 ft above a rod starting at
            // Z 3 puts the coupler point at Z 3.5.
            return BuildCoupler(transform, rodCouplerCondition.Coupler, diameter, couplerOffset, usingCouplerJamNut);
        }

        /// <summary>
        ///     Создаёт компоненты геометрии тросового подвеса, начинающегося в заданной точке и идущего
        ///     вверх до муфты (в том числе).
        /// </summary>
        /// <param name="couplingName">Имя муфты</param>
        /// <param name="diameter">Диаметр троса</param>
        /// <returns>Геометрия троса</returns>
        protected IEnumerable<GeometryObject> BuildCoupler(Transform transform, string couplingName, double diameter,
            XYZ couplerPoint, bool usingCouplerJamNut = false)
        {
            var geometry = new List<GeometryObject>();

            // With no coupler matching both name and diameter, no geometry is returned, and no jam
            // nut either.
            var coupler = CouplerManager.GetInstance().GetCouplerByDiameter(couplingName, new BradeLia.Maths.Units.Length(diameter, BradeLia.Maths.Units.LengthUnits.DecimalFeet));
            if (coupler == null) return Enumerable.Empty<GeometryObject>();
            // The geometry builder is chosen by the coupler's number, not by the name passed in.
            var couplerBuilder = CouplerBuilderManager.GetInstance().GetCouplerGeometryByName(coupler.Number);
            geometry.AddRange(couplerBuilder.CreateGeometry(transform, couplerPoint));

            if (usingCouplerJamNut)
            {
                geometry.Add(BuildCouplerJamNut(transform, diameter, couplerPoint, couplerBuilder.Length));
            }

            return geometry;
        }

        protected GeometryObject BuildCouplerJamNut(Transform transform, double diameter, XYZ p, double couplerLength)
        {
            const string hangerNut = "Hex Nut";
            var jamNut = HangerNutBuilderManager.GetInstance().GetHangerNutGeometryByName(hangerNut);
            var jamNutHeight = jamNut.GetHeight(diameter);
            // The nut goes below p by half the coupler length plus the nut height; coupler length
            // 0.2 and nut height 0.05 put it 0.15 below.
            var jamNutOffset = p - XYZ.BasisZ.Multiply(couplerLength / 2 + jamNutHeight);

            return jamNut.CreateGeometry(transform, jamNutOffset, diameter);
        }

    }
}
