// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum PartType { Cap, Cross, Elbow, LateralTee, MultiPort, PipeFlange, SpudPerpendicular, TapAdjustable, TapPerpendicular, Tee, Transition, Union, Wye }

    /// <summary>A pipe, duct, tray or conduit run: keeps its size, system, level and connectors.</summary>
    public class MEPCurve : Element
    {
        public MEPCurve()
        {
            ConnectorManager = new ConnectorManager(this);
        }

        public ConnectorManager ConnectorManager { get; }

        public double Diameter { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public MEPSystem MEPSystem { get; set; }

        public Level ReferenceLevel { get; set; }
    }

    public class InsulationLiningBase : Element
    {
        public ElementId HostElementId { get; set; } = ElementId.InvalidElementId;

        public double Thickness { get; set; }

        /// <summary>Adds the insulation or lining of that type and thickness on the host element to the document.</summary>
        internal static T Add<T>(Document document, ElementId hostElementId, ElementId typeId, double thickness) where T : InsulationLiningBase, new()
        {
            var insulation = document.AddElement(new T { HostElementId = hostElementId, Thickness = thickness });
            insulation.ChangeTypeId(typeId);
            return insulation;
        }
    }

    /// <summary>The MEP part of a family instance: keeps its connectors.</summary>
    public class MEPModel
    {
        internal MEPModel(Element owner)
        {
            ConnectorManager = new ConnectorManager(owner);
        }

        public ConnectorManager ConnectorManager { get; }
    }

    public class MechanicalFitting : MEPModel
    {
        internal MechanicalFitting(Element owner) : base(owner)
        {
        }

        public PartType PartType { get; set; }
    }

    public class MEPSystem : Element
    {
        public MEPSystem()
        {
            ConnectorManager = new ConnectorManager(this);
        }

        public ConnectorManager ConnectorManager { get; }
    }

    public class MEPSystemType : ElementType
    {
        public string Abbreviation { get; set; } = string.Empty;
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public class Pipe : MEPCurve
    {
        public PipeSegment PipeSegment { get; set; }
    }

    public class PipeSegment : ElementType
    {
        public ElementId MaterialId { get; set; } = ElementId.InvalidElementId;
    }

    public class FlexPipe : MEPCurve
    {
    }

    public class PipeInsulation : InsulationLiningBase
    {
        public static PipeInsulation Create(Document document, ElementId pipeOrContentElementId, ElementId pipeInsulationTypeId, double thickness) =>
            Add<PipeInsulation>(document, pipeOrContentElementId, pipeInsulationTypeId, thickness);
    }

    /// <summary>The pipe settings of a document: one element a document, holding the slopes.</summary>
    public class PipeSettings : Element
    {
        internal List<double> Slopes { get; } = new List<double>();

        /// <summary>
        /// When the document holds no settings element, one is created and added on the first call,
        /// whereas in Revit every document already holds its pipe settings.
        /// </summary>
        public static PipeSettings GetPipeSettings(Document document) =>
            document.Elements.OfType<PipeSettings>().FirstOrDefault() ?? document.AddElement(new PipeSettings());

        public IList<double> GetPipeSlopes() => Slopes.ToList();
    }

    public class PipingSystemType : MEPSystemType
    {
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class Duct : MEPCurve
    {
        public DuctType DuctType => Document?.GetElement(GetTypeId()) as DuctType;
    }

    public class DuctType : ElementType
    {
    }

    public class FlexDuct : MEPCurve
    {
    }

    public class DuctInsulation : InsulationLiningBase
    {
        public static DuctInsulation Create(Document document, ElementId ductOrContentElementId, ElementId ductInsulationTypeId, double thickness) =>
            Add<DuctInsulation>(document, ductOrContentElementId, ductInsulationTypeId, thickness);
    }

    public class DuctLining : InsulationLiningBase
    {
        public static DuctLining Create(Document document, ElementId ductOrContentElementId, ElementId ductLiningTypeId, double thickness) =>
            Add<DuctLining>(document, ductOrContentElementId, ductLiningTypeId, thickness);
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public class CableTray : MEPCurve
    {
    }

    public class Conduit : MEPCurve
    {
    }

    public class ConduitType : ElementType
    {
    }
}
