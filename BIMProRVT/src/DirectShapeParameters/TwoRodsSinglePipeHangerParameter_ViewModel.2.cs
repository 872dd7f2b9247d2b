/*
 * Builds the view model that shows one two-rod, single-pipe hanger in a report. Create reads the
 * hanger's stored parameters from its DirectShape into a header and a report body of
 * bill-of-material lists, and it describes the supported MEP elements using the settings' MEP ids.
 * The rod and wire lists are filled from the first parameter slot only. The copy constructor and
 * Clone give a copy whose report body is itself copied through the body's own copy constructor.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using DirectShapeControl.Model.Hangers;
using DirectShapeManagement.Managers;
using DirectShapeManagement.Models;
using DirectShapeManagement.Models.MonoSettings;
using DirectShapeManagement.Utils;
using DirectShapeManagement.ViewModels;
using DirectShapeRevitManagement.Settings;
using HangerWorksPro_Revit.Settings;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.PropertyData;

namespace DirectShapeParameters;

internal class TwoRodsSinglePipeHangerParameter_ViewModel : HangerParameter_ViewModel
{
    /// <summary>
    /// Typed view over the base ReportBody; reading it yields null when ReportBody holds a
    /// different body type.
    /// </summary>
    public TwoRodsSinglePipeHangerReportBody_ViewModel ReportViewModel
    {
        get => ReportBody as TwoRodsSinglePipeHangerReportBody_ViewModel;
        private set => ReportBody = value;
    }

    public TwoRodsSinglePipeHangerParameter_ViewModel()
    {
    }

    /// <summary>
    /// The base copy constructor copies the shared fields, and the report body is copied here so
    /// the clone does not share it with the source.
    /// </summary>
    public TwoRodsSinglePipeHangerParameter_ViewModel(TwoRodsSinglePipeHangerParameter_ViewModel viewModel) : base(viewModel)
    {
        ReportViewModel = new TwoRodsSinglePipeHangerReportBody_ViewModel(viewModel.ReportViewModel);
    }

    public override HangerParameter_ViewModel Clone()
    {
        return new TwoRodsSinglePipeHangerParameter_ViewModel(this);
    }

    /// <summary>
    /// Each report section is filled by its own reader. The hardware, insulation and construction
    /// sections are also given the settings, while the rest read only the shape.
    /// </summary>
    public static TwoRodsSinglePipeHangerParameter_ViewModel Create(DirectShape shape, HangerSettings settings)
    {
        // The stored hanger name fills both the view model's Name and the header's Name.
        var hangerName = PropDefs.BIMPro.m_hanger_name.RetrieveProperty(shape).AsStringSafe();

        return new TwoRodsSinglePipeHangerParameter_ViewModel
        {
            Id = shape.Id,
            DirectShape = shape,
            Name = hangerName,
            Selected = false,
            ReportHeader = new ReportHeader
            {
                Name = hangerName,
                Description = PropDefs.BIMPro.m_hanger_description.RetrieveProperty(shape).AsStringSafe(),
                Area = PropDefs.BIMPro.m_area.RetrieveProperty(shape).AsStringSafe(),
                Type = PropDefs.BIMPro.m_hanger_type.RetrieveProperty(shape).AsStringSafe(),
                RodOverallSpan = PropDefs.BIMPro.m_hanger_rod_overall_span.RetrieveProperty(shape).AsStringSafe()
            },
            ReportViewModel = new TwoRodsSinglePipeHangerReportBody_ViewModel
            {
                BillOfMaterial_Rods = GetRodsReportBody(shape),
                Wires = GetWiresReportBody(shape),
                Hanger = GetHangersReportBody(shape),
                BillOfMaterial_Hardware = GetBillOfMaterialHardware(shape, settings),
                BillOfMaterial_Insulation = GetBillOfMaterialInsulation(shape, settings),
                BillOfMaterial_UpperAttachment = GetBillOfMaterialUpperAttachment(shape),
                BillOfMaterial_WireLockingDevice = GetBillOfMaterialLockingDevice(shape),
                BillOfMaterial_WireComponent = GetBillOfMaterialWireComponent(shape),
                Construction = GetConstructionReportBody(shape,settings)
            }
        };
    }

    private static List<BillOfMaterial_RodsSettings> GetRodsReportBody(DirectShape shape)
    {
        var rodsReportSettings = new List<BillOfMaterial_RodsSettings>();

        // Rod size decides whether a rod line appears at all. Anchor, length and extension are
        // read from the first slot of their parameter arrays.
        var rodSize = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hangers_Rod_Size);

        var rodAnchorDescription = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hangers_Anchor_Name[0]);
        var rodLength = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hangers_Rod_Length[0]);
        var rodExtension = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hangers_Rod_Length_Extension[0]);

        // A missing or unset rod size yields an empty list, so the report shows no rods rather
        // than a zero-sized rod.
        if (rodSize == null || !rodSize.HasValue)
        {
            return rodsReportSettings;
        }

        rodsReportSettings.Add(new BillOfMaterial_RodsSettings
        {
            RodAnchorDescription = rodAnchorDescription.AsStringSafe(),
            RodSize = LengthUtils.ConvertTo(rodSize.AsDoubleSafe(), BradeLia.Maths.Units.LengthUnits.FractionalInches),
            TotalRodLength =  LengthUtils.ConvertTo(rodLength.AsDoubleSafe(), BradeLia.Maths.Units.LengthUnits.FractionalInches),
            RodExtension = LengthUtils.ConvertTo(rodExtension.AsDoubleSafe(), BradeLia.Maths.Units.LengthUnits.FractionalInches)
        });

        return rodsReportSettings;
    }

    private static List<BillOfMaterial_WiresMonoSettings> GetWiresReportBody(DirectShape shape)
    {
        var wireReportSettings = new List<BillOfMaterial_WiresMonoSettings>();

        // Only the first wire slot is reported, and without a set wire size the list stays empty.
        var wireSize = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hanger_Toughwire_Size[0]);

        if (wireSize == null || !wireSize.HasValue)
        {
            return wireReportSettings;
        }
        
        wireReportSettings.Add(new BillOfMaterial_WiresMonoSettings
        {
            WireSize = wireSize.AsStringSafe(),
            TotalWireLength = LengthUtils.ConvertToFractionalInches(HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hanger_Toughwire_Length[0]).AsDoubleSafe()),
            WireExtension = LengthUtils.ConvertToFractionalInches(HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hangers_Rod_Length_Extension[0]).AsDoubleSafe())
        });

        return wireReportSettings;
    }

    private static List<BillOfMaterial_HangerMonoSettings> GetHangersReportBody(DirectShape shape)
    {
        return new List<BillOfMaterial_HangerMonoSettings>
        {
            new BillOfMaterial_HangerMonoSettings
            {
                // There is always exactly one entry, built from the hanger type and hanger size
                // parameters.
                HangerType = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hanger_Type).AsStringSafe(),
                HangerSize = LengthUtils.ConvertToFractionalInches(HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hanger_Size).AsDoubleSafe())
            }
        };
    }

    /// <summary>
    /// Ids that no longer resolve to an element are skipped. Each remaining element becomes "size
    /// family", plus " - insulation" when it has insulation. Identical texts are grouped and
    /// prefixed with their count, so two elements that both give text T and one that gives U become
    /// "(2) T, (1) U" in a single entry.
    /// </summary>
    private static List<Construction_MonoSettings> GetConstructionReportBody(DirectShape shape, HangerSettings settings)
    {
        // Get associated elements and format them nicely
        var associatedElements = settings.MepIds
            .Select(mep => shape.Document.GetElement(mep))
            .Where(el => el != null)
            .Select(m =>
            {
                var elementDiameterOrSize = GetDiameter(m);
                var elementType = shape.Document.GetElement(m.GetTypeId());
                // The family name comes from the element's type, not from the element itself.
                var elementTypeName = (elementType as ElementType).FamilyName;

                var associatedElementText = $"{elementDiameterOrSize} {elementTypeName}";

                var insulation = GetInsulation(m);
                if (!string.IsNullOrEmpty(insulation))
                {
                    associatedElementText += $" - {insulation}";
                }
                return associatedElementText;
            })
            .Select(a => a)
            .GroupBy(a => a)
            .Select(a => $"({a.Count()}) {a.Key}");

        return new List<Construction_MonoSettings>
        {
            new Construction_MonoSettings
            {
                // When no element resolves, the string is empty, but the list still holds one
                // entry.
                AssociatedElements = string.Join(", ", associatedElements)
            }
        };
    }
    
    /// <summary>
    /// Fabrication parts report their free size with the ø sign removed, pipes report their
    /// diameter in fractional inches, and any other element reports the fixed text 0.0.
    /// </summary>
    private static string GetDiameter(Element element)
    {
        if (element is FabricationPart fabricationPart)
        {
            return fabricationPart.FreeSize.Replace("ø", "");
        }

        if (element is Pipe pipe)
        {
            return GetDisplayValueInFractionalInches(pipe.Diameter);
        }

        return "0.0";
    }
    
    private static string GetInsulation(Element element)
    {
        var document = element.Document;

        // A fabrication part counts as insulated only when its insulation type is a non-empty
        // string; the text then pairs the thickness with the part's own name.
        if (element is FabricationPart mechanicalElement && mechanicalElement.InsulationType != "")
        {
            var insulation = $"{GetDisplayValueInFractionalInches(mechanicalElement.InsulationThickness)} {mechanicalElement.Name}";
            return insulation;
        }

        // Each call scans every PipeInsulation in the document to find the one hosted by this
        // pipe.
        if (element is Pipe)
        {
            // Takes the first PipeInsulation in the document whose host is this pipe.
            var pipeInsulation = new FilteredElementCollector(document).OfClass(typeof(PipeInsulation))
                .Cast<PipeInsulation>()
                .FirstOrDefault(i => i.HostElementId == element.Id);

            // A pipe with no hosted insulation gets no insulation suffix.
            if (pipeInsulation == null)
            {
                return "";
            }

            // Pipe insulation text pairs the thickness with the insulation element's name.
            var insulation = $"{GetDisplayValueInFractionalInches(pipeInsulation.Thickness)} {pipeInsulation.Name}";
            return insulation;
        }

        // Elements other than fabrication parts and pipes never report insulation.
        return "";
    }

    private static string GetDisplayValueInFractionalInches(double value)
    {
        // The value is wrapped in a Length in that type's default unit and converted to fractional
        // inches. It is then wrapped again in that unit, and its display string is returned.
        return new BradeLia.Maths.Units.Length(new BradeLia.Maths.Units.Length(value)
                .ConvertTo(BradeLia.Maths.Units.LengthUnits.FractionalInches), BradeLia.Maths.Units.LengthUnits.FractionalInches)
            .DisplayValue;
    }
}
