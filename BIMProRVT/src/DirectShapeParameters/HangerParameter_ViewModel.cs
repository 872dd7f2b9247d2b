using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using DirectShapeControl.DirectShapeUtils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Utils;
using DirectShapeManagement.Models;
using DirectShapeManagement.Models.Settings;
using DirectShapeManagement.Utils;
using DirectShapeManagement.ViewModels;
using DirectShapeModel.Enums;
using DirectShapeModel.Hangers.Clamps;
using DirectShapeModel.Hangers.Settings;
using HangerWorksPro_Revit.Settings;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.PropertyData;
using Constants = DirectShapeControl.Static.Constants;

namespace DirectShapeParameters
{
    /// <summary>
    /// A hanger manager row read from a hanger DirectShape: its header comes from the hanger's
    /// parameters, and each kind of hanger adds its own report body. <see cref="Create(Element)"/>
    /// picks the kind from the hanger's settings.
    /// </summary>
    [Serializable]
    public abstract class HangerParameter_ViewModel : Hanger_ViewModel
    {
        #region Properties

        public ElementId Id { get; set; }

        public DirectShape DirectShape { get; set; }

        /// <summary>
        /// Set when the hanger's name came from the default naming rather than the custom one;
        /// such names hold no number increment of their own.
        /// </summary>
        public bool IsDefaultName { get; set; }

        #endregion

        #region Constructors

        protected HangerParameter_ViewModel()
        {
        }

        /// <summary>
        /// Reads the name, package and header columns from the hanger's parameters.
        /// </summary>
        protected HangerParameter_ViewModel(DirectShape shape)
        {
            Id = shape.Id;
            DirectShape = shape;
            Name = PropDefs.BIMPro.m_hanger_name.RetrieveProperty(shape).AsStringSafe();
            PackageName = PropDefs.BIMPro.m_package_name.RetrieveProperty(shape).AsStringSafe();
            PackageId = PropDefs.BIMPro.m_package_id.RetrieveProperty(shape).AsStringSafe();

            var rodOverallSpan = PropDefs.BIMPro.m_hanger_rod_overall_span.RetrieveProperty(shape);
            ReportHeader = new ReportHeader
            {
                Name = Name,
                Quantity = 1,
                PackageName = PackageName,
                Description = PropDefs.BIMPro.m_hanger_description.RetrieveProperty(shape).AsStringSafe(),
                Area = PropDefs.BIMPro.m_area.RetrieveProperty(shape).AsStringSafe(),
                Type = PropDefs.BIMPro.m_hanger_type.RetrieveProperty(shape).AsStringSafe(),
                RodOverallSpan = rodOverallSpan == null || !rodOverallSpan.HasValue ? string.Empty : LengthUtils.ConvertToFractionalFootInches(rodOverallSpan.AsDouble())
            };
        }

        /// <summary>
        /// Copies the row; the header is copied too, the report body is left to the derived copy.
        /// </summary>
        protected HangerParameter_ViewModel(HangerParameter_ViewModel viewModel)
        {
            Id = viewModel.Id;
            DirectShape = viewModel.DirectShape;
            Name = viewModel.Name;
            PackageName = viewModel.PackageName;
            PackageId = viewModel.PackageId;
            Selected = viewModel.Selected;
            IsDefaultName = viewModel.IsDefaultName;
            ReportHeader = viewModel.ReportHeader == null ? null : new ReportHeader(viewModel.ReportHeader) { PackageName = viewModel.ReportHeader.PackageName };
        }

        #endregion

        #region Public Methods

        public abstract HangerParameter_ViewModel Clone();

        /// <summary>
        /// The row of a hanger, or null when the element is not a hanger DirectShape.
        /// </summary>
        public static HangerParameter_ViewModel Create(Element element)
        {
            return Create(element, false);
        }

        public static HangerParameter_ViewModel Create(Element element, bool selected)
        {
            if (!(element is DirectShape shape) || !HangerUtils.IsHanger(shape))
            {
                return null;
            }

            var settings = HangerParametersUtils.GetHangerProperties(shape);
            HangerParameter_ViewModel viewModel;
            switch (settings)
            {
                case TwoRodsSinglePipeHangerSettings _:
                    viewModel = TwoRodsSinglePipeHangerParameter_ViewModel.Create(shape, settings);
                    break;
                case MonoHangerSettings _:
                case CableHangerSettings _:
                    viewModel = MonoHangerParameter_ViewModel.Create(shape, settings);
                    break;
                case MultiHangerSettings _:
                    viewModel = MultipleHangerParameter_ViewModel.Create(shape, settings);
                    break;
                case DuctStrapHangerSettings _:
                case RoundStrapHangerSettings _:
                    viewModel = StrapHangerParameter_ViewModel.Create(shape, settings);
                    break;
                default:
                    return null;
            }

            viewModel.Selected = selected;
            return viewModel;
        }

        /// <summary>
        /// Fills the report parts every kind of hanger shares: hardware, jam nuts, rod couplings,
        /// insulation, upper attachments and the wire locking devices and components. Parts a
        /// derived row already set are kept.
        /// </summary>
        public void InitializeReportBody(DirectShape shape, HangerSettings settings)
        {
            var reportBody = ReportBody;
            if (reportBody == null)
            {
                return;
            }

            var rods = (settings as IHasRods)?.RodsData ?? new List<RodModel>();
            var rodDiameter = rods.Select(rod => rod.Diameter.GetLength()).FirstOrDefault() ?? string.Empty;

            reportBody.BillOfMaterial_Hardware = GetBillOfMaterialHardware(shape, rodDiameter);
            reportBody.BillOfMaterial_JamNuts = GetBillOfMaterialJamNuts(settings, rodDiameter);
            reportBody.BillOfMaterial_RodCoupling = GetBillOfMaterialRodCoupling(rods);
            reportBody.BillOfMaterial_Insulation = GetBillOfMaterialInsulation(shape, settings);
            reportBody.BillOfMaterial_UpperAttachment = GetBillOfMaterialUpperAttachment(shape);
            reportBody.BillOfMaterial_WireLockingDevice = GetBillOfMaterialWireLockingDevice(shape);
            reportBody.BillOfMaterial_WireComponent = GetBillOfMaterialWireComponent(shape);
            if (reportBody.BillOfMaterial_BeamClamps == null)
            {
                reportBody.BillOfMaterial_BeamClamps = new List<BillOfMaterial_BeamClampSettings>();
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// One line for each distinct "size type - insulation" of the hanger's MEP elements, with
        /// its count, for example "(2) 4" Pipe Types - 1" Fiberglass". Ids that no longer resolve
        /// are skipped.
        /// </summary>
        protected static string GetAssociatedElements(DirectShape shape, HangerSettings settings)
        {
            var elements = settings.MepIds.Select(mep => shape.Document.GetElement(mep))
                .Where(element => element != null)
                .Select(element =>
                {
                    var associateValue = $"{GetDiameter(element)} {(element.Document.GetElement(element.GetTypeId()) as ElementType)?.FamilyName}";
                    var insulation = GetInsulation(element, LengthUnits.FractionalInches);
                    return string.IsNullOrEmpty(insulation) ? associateValue : $"{associateValue} - {insulation}";
                })
                .GroupBy(value => value)
                .Select(group => $"({group.Count()}) {group.Key}");

            return string.Join(",\n", elements);
        }

        /// <summary>
        /// The insulation of an MEP element as "thickness name", or an empty string when it has
        /// none: a fabrication part's own insulation, or for a pipe the first pipe insulation
        /// hosted on it.
        /// </summary>
        protected static string GetInsulation(Element element, LengthUnits lengthUnits)
        {
            if (element is FabricationPart fabricationPart && !string.IsNullOrEmpty(fabricationPart.InsulationType))
            {
                return $"{LengthUtils.ConvertTo(fabricationPart.InsulationThickness, lengthUnits)} {fabricationPart.Name}";
            }

            if (element is Pipe)
            {
                var insulation = new FilteredElementCollector(element.Document).OfClass(typeof(PipeInsulation)).Cast<PipeInsulation>().FirstOrDefault(i => i.HostElementId == element.Id);
                return insulation == null ? string.Empty : $"{LengthUtils.ConvertTo(insulation.Thickness, lengthUnits)} {insulation.Name}";
            }

            return string.Empty;
        }

        /// <summary>
        /// One row for each distinct beam clamp the hanger's rods hang from (a beam clamp or a
        /// heavy beam clamp as top hardware), with the rod size and the count.
        /// </summary>
        protected static List<BillOfMaterial_BeamClampSettings> GetBillOfMaterialBeamClamps(DirectShape shape)
        {
            var rods = (HangerParametersUtils.GetHangerProperties(shape) as IHasRods)?.RodsData ?? new List<RodModel>();
            return rods
                .Where(rod => rod.RodTopHardware == RodTopHardware.Clamp || rod.RodTopHardware == RodTopHardware.Heavy)
                .GroupBy(rod => (Name: rod.GetRodTopHardwareName(), Size: rod.Diameter.GetLength()))
                .Select(group => new BillOfMaterial_BeamClampSettings(group.Key.Name, group.Key.Size, group.Count()))
                .ToList();
        }

        /// <summary>
        /// One row for each distinct clamp type and size on the hanger's tiers, with its count.
        /// </summary>
        protected static List<BillOfMaterial_ClampSettings> GetBillOfMaterialClamps(DirectShape shape, IClampsOwner clampsOwner)
        {
            return (clampsOwner?.Clamps ?? new List<DirectShapeModel.Clamps.ClampModel>())
                .GroupBy(clamp => (clamp.ClampType, clamp.TypeSize))
                .Select(group => new BillOfMaterial_ClampSettings
                {
                    Type = group.Key.ClampType.GetDescription(),
                    Size = group.Key.TypeSize,
                    Quantity = group.Count()
                })
                .ToList();
        }

        #endregion

        #region Private Methods

        private static string GetDiameter(Element element)
        {
            if (element is FabricationPart fabricationPart)
            {
                return fabricationPart.FreeSize.Replace("ø", "");
            }

            if (element is Pipe pipe)
            {
                return LengthUtils.ConvertToFractionalInches(pipe.Diameter);
            }

            return "0.0";
        }

        /// <summary>
        /// The hardware the assigners wrote; "None" or an empty value gives no row.
        /// </summary>
        private static BillOfMaterialItem<BillOfMaterial_HardwareSettings> GetBillOfMaterialHardware(DirectShape shape, string rodDiameter)
        {
            var items = new List<BillOfMaterial_HardwareSettings>();
            var description = shape.GetHangerParameter(HangerSettingsParameters.Hanger_Hardware).AsStringSafe();
            if (!string.IsNullOrEmpty(description) && description != Constants.None)
            {
                items.Add(new BillOfMaterial_HardwareSettings
                {
                    Quantity = shape.GetHangerParameter(HangerSettingsParameters.Hanger_Hardware_Quantity).AsIntegerSafe(),
                    Description = description,
                    RodDiameter = rodDiameter
                });
            }

            return new BillOfMaterialItem<BillOfMaterial_HardwareSettings>(items);
        }

        private static BillOfMaterialItem<BillOfMaterial_JamNutsSettings> GetBillOfMaterialJamNuts(HangerSettings settings, string rodDiameter)
        {
            var items = new List<BillOfMaterial_JamNutsSettings>();
            if (settings != null && settings.CouplingJamNutQuantity > 0)
            {
                items.Add(new BillOfMaterial_JamNutsSettings
                {
                    Quantity = settings.CouplingJamNutQuantity,
                    Description = $"{rodDiameter} Jam Nut".Trim(),
                    RodDiameter = rodDiameter
                });
            }

            return new BillOfMaterialItem<BillOfMaterial_JamNutsSettings>(items);
        }

        /// <summary>
        /// One row for each coupler the global rod coupler rules give the hanger's rods, with the
        /// number of rods that need it.
        /// </summary>
        private static BillOfMaterialItem<BillOfMaterial_RodCouplingSettings> GetBillOfMaterialRodCoupling(List<RodModel> rods)
        {
            var items = new List<BillOfMaterial_RodCouplingSettings>();
            if (rods.Any())
            {
                var rodCouplerSettings = new GlobalHangerSettingStoringUtils(false).GetSettings()?.RodCouplerSettings;
                items.AddRange(rods
                    .Select(rod => (Rod: rod, Coupler: rodCouplerSettings?.GetConditionByRodSizeAndLength(rod.Diameter, rod.Length)?.Coupler))
                    .Where(rod => !string.IsNullOrEmpty(rod.Coupler))
                    .GroupBy(rod => (rod.Coupler, Diameter: rod.Rod.Diameter.GetLength()))
                    .Select(group => new BillOfMaterial_RodCouplingSettings
                    {
                        Quantity = group.Count(),
                        Description = group.Key.Coupler,
                        RodDiameter = group.Key.Diameter
                    }));
            }

            return new BillOfMaterialItem<BillOfMaterial_RodCouplingSettings>(items);
        }

        private static List<BillOfMaterial_InsulationSettings> GetBillOfMaterialInsulation(DirectShape shape, HangerSettings settings)
        {
            var insulation = shape.GetHangerParameter(HangerSettingsParameters.Hanger_Insulation_Specification).AsStringSafe();
            if (string.IsNullOrEmpty(insulation))
            {
                return new List<BillOfMaterial_InsulationSettings>();
            }

            return new List<BillOfMaterial_InsulationSettings>
            {
                new BillOfMaterial_InsulationSettings
                {
                    Quantity = settings?.MepIds?.Count ?? 0,
                    Insulation = insulation,
                    PipeAndInsulationThickness = settings?.InsulationSpecification?.Thickness_DisplayValue ?? string.Empty
                }
            };
        }

        /// <summary>
        /// The upper attachments of the rods, and of the wires, each distinct one with its count.
        /// </summary>
        private static BillOfMaterialItem<BillOfMaterial_UpperAttachmentSettings> GetBillOfMaterialUpperAttachment(DirectShape shape)
        {
            var attachments = shape.GetListOfStringParameters(HangerSettingsParameters.Hangers_Rod_Upper_Attachement)
                .Concat(shape.GetListOfStringParameters(HangerSettingsParameters.Hanger_Toughwire_Attachment));
            return new BillOfMaterialItem<BillOfMaterial_UpperAttachmentSettings>(GroupNonEmpty(attachments)
                .Select(group => new BillOfMaterial_UpperAttachmentSettings(group.Count(), group.Key))
                .ToList());
        }

        private static BillOfMaterialItem<BillOfMaterial_WireLockingDeviceSettings> GetBillOfMaterialWireLockingDevice(DirectShape shape)
        {
            return new BillOfMaterialItem<BillOfMaterial_WireLockingDeviceSettings>(GroupNonEmpty(shape.GetListOfStringParameters(HangerSettingsParameters.Hanger_Toughwire_Locking_Device))
                .Select(group => new BillOfMaterial_WireLockingDeviceSettings { Quantity = group.Count(), WireLockingDevice = group.Key })
                .ToList());
        }

        private static BillOfMaterialItem<BillOfMaterial_WireComponentSettings> GetBillOfMaterialWireComponent(DirectShape shape)
        {
            var wireComponent = shape.GetHangerParameter(HangerSettingsParameters.Hanger_Wire_Component).AsStringSafe();
            return new BillOfMaterialItem<BillOfMaterial_WireComponentSettings>(GroupNonEmpty(new[] { wireComponent })
                .Select(group => new BillOfMaterial_WireComponentSettings { Quantity = shape.GetHangerParameter(HangerSettingsParameters.Hanger_Wire_Quantity).AsIntegerSafe(), WireComponent = group.Key })
                .ToList());
        }

        private static IEnumerable<IGrouping<string, string>> GroupNonEmpty(IEnumerable<string> values)
        {
            return values.Where(value => !string.IsNullOrEmpty(value) && value != Constants.None).GroupBy(value => value);
        }

        #endregion
    }
}
