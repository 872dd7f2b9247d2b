/*
 * Builds the view model for a single hanger from a Revit DirectShape. Create is the entry point:
 * it reads the header properties, then fills a MonoHangerReportBody_ViewModel with the lists made
 * by the static helpers. Those helpers read the shape's parameters through
 * HangerSettingsParameters and resolve the MEP elements listed in the settings' MepIds. The copy
 * constructor and Clone copy the report body through its own copy constructor. Equality and
 * hashing combine the base-class result with the report body.
 */
namespace DirectShapeParameters
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Plumbing;
    using DirectShapeControl;
    using DirectShapeControl.Model.Hangers;
    using DirectShapeManagement.Models;
    using DirectShapeManagement.Models.MonoSettings;
    using DirectShapeManagement.Utils;
    using DirectShapeManagement.ViewModels;
    using DirectShapeModel.Hangers;
    using HangerWorksPro_Revit.Settings;
    using Galrinix;
    using ZalraVel.Excel;
    using BradeLia.Maths.Units;
    using BradeLia.Revit;
    using BradeLia.Revit.PropertyData;
    using BradeLia.Revit.ElementDistillation;

    [Serializable]
    public class MonoHangerParameter_ViewModel : HangerParameter_ViewModel
    {
        private MultipleHangerReportBody_ViewModel _reportViewModel;
        /// <summary>
        /// Keeps its value in the base ReportBody. The getter casts with as, so it returns null
        /// when ReportBody holds some other report type.
        /// </summary>
        public MonoHangerReportBody_ViewModel ReportViewModel
        {
            get => ReportBody as MonoHangerReportBody_ViewModel;
            private set => ReportBody = value;
        }

        public MonoHangerParameter_ViewModel()
        {
        }

        /// <summary>
        /// The base constructor copies the shared state first. The report body is then rebuilt
        /// through its copy constructor, so the new instance does not share the source's report
        /// object.
        /// </summary>
        public MonoHangerParameter_ViewModel(MonoHangerParameter_ViewModel viewModel) : base(viewModel)
        {
            ReportViewModel = new MonoHangerReportBody_ViewModel(viewModel.ReportViewModel);
        }

        public override HangerParameter_ViewModel Clone()
        {
            return new MonoHangerParameter_ViewModel(this);
        }

        /// <summary>
        /// The name is read once and used for both ReportHeader.Name and the view model's Name.
        /// Every header field goes through AsStringSafe. The new item starts unselected. Its report
        /// body is built for settings.ClassHangerType, and its sections are filled one helper call
        /// each.
        /// </summary>
        public static MonoHangerParameter_ViewModel Create(DirectShape shape, HangerSettings settings)
        {
            var name = PropDefs.ValteZo.m_hanger_name.RetrieveProperty(shape).AsStringSafe();

            var reportHeader = new ReportHeader
            {
                Name = name,
                PackageName = PropDefs.ValteZo.m_package_name.RetrieveProperty(shape).AsStringSafe(),
                Description = PropDefs.ValteZo.m_hanger_description.RetrieveProperty(shape).AsStringSafe(),
                Area = PropDefs.ValteZo.m_area.RetrieveProperty(shape).AsStringSafe(),
                Type = PropDefs.ValteZo.m_hanger_type.RetrieveProperty(shape).AsStringSafe(),
                RodOverallSpan = PropDefs.ValteZo.m_hanger_rod_overall_span.RetrieveProperty(shape).AsStringSafe()
            };
            return new MonoHangerParameter_ViewModel()
            {
                Id = shape.Id,
                DirectShape = shape,
                Name = name,
                Selected = false,
                PackageName = reportHeader.PackageName,
                ReportHeader = reportHeader,
                ReportViewModel = new MonoHangerReportBody_ViewModel(settings.ClassHangerType)
                {
                    BillOfMaterial_Rods = GetRodsReportBody(shape),
                    Wires = GetWiresReportBody(shape),
                    Hanger = GetHangersReportBody(shape, settings),
                    BillOfMaterial_Hardware = GetBillOfMaterialHardware(shape, settings),
                    BillOfMaterial_Insulation = GetBillOfMaterialInsulation(shape, settings),
                    BillOfMaterial_UpperAttachment = GetBillOfMaterialUpperAttachment(shape),
                    BillOfMaterial_WireLockingDevice = GetBillOfMaterialLockingDevice(shape),
                    BillOfMaterial_WireComponent = GetBillOfMaterialWireComponent(shape),
                    Construction = GetConstructionReportBody(shape, settings),
                }
            };
        }

        public override IEnumerable<TabItem> GetValues()
        {
            // The base tabs come first, followed by the report body's tabs.
            return base.GetValues().Concat(ReportViewModel.GetValues());
        }

        public override int GetHashCode()
        {
            // The default hash includes the name, matching the Equals overload called with
            // includeName true.
            return GetHashCode(true);
        }

        public override bool Equals(Hanger_ViewModel obj, bool includeName)
        {
            if (!(obj is MonoHangerParameter_ViewModel hangerViewModel))
            {
                return false;
            }

            // Both the base comparison and the report comparison must hold. If this instance's
            // ReportViewModel is null, the ?. expression yields null, which is not equal to true,
            // so the result is false.
            return base.Equals(obj, includeName) && ReportViewModel?.Equals(hangerViewModel.ReportViewModel) == true;
        }

        public override int GetHashCode(bool includeName)
        {
            // The base hash, which honours includeName, is combined by XOR with a hash built only
            // from the report body.
            return base.GetHashCode(includeName) ^ GetMonoHangerHashCode();
        }

        private int GetMonoHangerHashCode()
        {
            // unchecked lets the addition wrap instead of throwing when it overflows.
            unchecked
            {
                // The seed is 437.
                var hashCode = (19 * 23);

                // With a report hash of 100 the result is 537. A null ReportViewModel makes the
                // sum null, and GetValueOrDefault then turns it into 0, not 437.
                hashCode = (hashCode + ReportViewModel?.GetHashCode()).GetValueOrDefault();

                return hashCode;
            }
        }

        /// <summary>
        /// Only index 0 of the anchor, length and extension parameter arrays is read, so the list
        /// holds at most one row.
        /// </summary>
        private static List<BillOfMaterial_RodsSettings> GetRodsReportBody(DirectShape shape)
        {
            List<BillOfMaterial_RodsSettings> reportList = new();
            var hangerRodSize = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hangers_Rod_Size);
            var anchorName = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hangers_Anchor_Name[0]);
            var totalRodLength = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hangers_Rod_Length[0]);
            var rodExtension = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hangers_Rod_Length_Extension[0]);

            // Without a rod size the empty list is returned and no other values are used.
            if (hangerRodSize == null || hangerRodSize.HasValue == false)
            {
                return reportList;
            }

            // Each length is converted to fractional inches. The anchor name stays a plain string.
            reportList.Add(new BillOfMaterial_RodsSettings()
            {
                RodAnchorDescription = anchorName.AsStringSafe(),
                RodSize = LengthUtils.ConvertTo(hangerRodSize.AsDoubleSafe(), LengthUnits.FractionalInches),
                TotalRodLength = LengthUtils.ConvertTo(totalRodLength.AsDoubleSafe(), LengthUnits.FractionalInches),
                RodExtension = LengthUtils.ConvertTo(rodExtension.AsDoubleSafe(), LengthUnits.FractionalInches),
            });

            return reportList;
        }

        /// <summary>
        /// Follows the same single-row pattern as the rod section. The wire extension is read from
        /// the rod length extension parameter.
        /// </summary>
        private static List<BillOfMaterial_WiresMonoSettings> GetWiresReportBody(DirectShape shape)
        {
            List<BillOfMaterial_WiresMonoSettings> reportList = new();
            var hangerWireSize = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hanger_Toughwire_Size[0]);
            var hangerWireLength = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hanger_Toughwire_Length[0]);
            var rodExtension = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hangers_Rod_Length_Extension[0]);

            // A missing wire size gives an empty list.
            if (hangerWireSize == null || hangerWireSize.HasValue == false)
            {
                return reportList;
            }

            reportList.Add(new BillOfMaterial_WiresMonoSettings()
            {
                WireSize = hangerWireSize.AsStringSafe(),
                TotalWireLength = LengthUtils.ConvertTo(hangerWireLength.AsDoubleSafe(), LengthUnits.FractionalInches),
                WireExtension = LengthUtils.ConvertTo(rodExtension.AsDoubleSafe(), LengthUnits.FractionalInches)
            });

            return reportList;
        }

        /// <summary>
        /// Always returns exactly one entry. Its elevation fields are set only when the settings
        /// are MonoHangerSettings, the first MEP id resolves to an element, and that element has an
        /// MEP system.
        /// </summary>
        private static List<BillOfMaterial_HangerMonoSettings> GetHangersReportBody(DirectShape shape, HangerSettings settings)
        {
            var hangerList = new List<BillOfMaterial_HangerMonoSettings>()
            {
                new BillOfMaterial_HangerMonoSettings()
                {
                    // The hanger type and size come from the shape's own parameters. The
                    // associated-element text comes from the MEP elements in the settings.
                    AssociatedElements = GetAssociatedElements(shape, settings),
                    HangerType = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hanger_Type).AsStringSafe(),
                    HangerSize = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hanger_Size).AsStringSafe(),
                    SystemAbbreviation = settings.SystemAbbreviation,
                }
            };

            // Settings of any other type return the entry without elevations.
            if (!(settings is MonoHangerSettings monoHangerSettings)) return hangerList;

            var firstMepId = monoHangerSettings.MepIds.FirstOrDefault();
            if (firstMepId == null) return hangerList;

            var mepElement = shape.Document.GetElement(firstMepId);
            if (mepElement == null) return hangerList;

            // The MEP system lookup supplies the insulation thickness. If no system is found, the
            // elevation fields stay unset.
            var checkStability = Galrinix.Revit.MepSystem.GetMepSystem(mepElement);
            if (checkStability != null)
            {
                // The list was built with one item just above, so this only names that item for
                // the assignments below.
                if (!(hangerList.FirstOrDefault() is BillOfMaterial_HangerMonoSettings hangerMonoSetting))
                    return hangerList;

                var thickness = checkStability.GetInsulationThickness();
                // The pipe bottom is the floor elevation plus the system's insulation thickness.
                // With ElevationFloor 10.0 and a thickness of 0.125, the displayed value is built
                // from 10.125 in fractional feet and inches.
                var bottomOfInsulationElevation = new Length(monoHangerSettings.ElevationFloor, LengthUnits.FractionalFootInches).DisplayValue;
                var bottomOfPipeElevation = new Length(monoHangerSettings.ElevationFloor + thickness, LengthUnits.FractionalFootInches).DisplayValue;

                hangerMonoSetting.BottomOfInsulationElevation = bottomOfInsulationElevation;
                hangerMonoSetting.BottomOfPipeElevation = bottomOfPipeElevation;
            }

            return hangerList;
        }

        private static List<Construction_MonoSettings> GetConstructionReportBody(DirectShape shape, HangerSettings settings)
        {
            var constructionList = new List<Construction_MonoSettings>()
            {
                new Construction_MonoSettings()
                {
                    // Uses the same associated-element text as the hanger section, computed again
                    // by a second call.
                    AssociatedElements = GetAssociatedElements(shape, settings)
                }
            };
            return constructionList;
        }

        /// <summary>
        /// Each resolvable MEP id becomes a label made of the diameter, the family name and, when
        /// present, the insulation. Equal labels are counted together, and GroupBy keeps the order
        /// in which each label first appears. For example, three pipes labelled A, B and A give
        /// "(2) A, (1) B".
        /// </summary>
        private static string GetAssociatedElements(DirectShape shape, HangerSettings settings)
        {
            // Ids whose element cannot be found are dropped before any label is built.
            var elements = settings.MepIds.Select(mep => shape.Document.GetElement(mep))
                    .Where(el => el != null)
                    .Select(m =>
                        {
                            var diameter = GetDiameter(m);
                            var type = (m.Document.GetElement(m.GetTypeId()) as ElementType).FamilyName;
                            var pipeInsulation = GetInsulation(m);
                            // The diameter is followed by the element type's family name. A
                            // non-empty insulation text is appended after " - ".
                            var associateValue = $"{diameter} {type}";
                            if (!string.IsNullOrEmpty(pipeInsulation))
                            {
                                associateValue += $" - {pipeInsulation}";
                            }
                            return associateValue;
                        })
                    .GroupBy(a => a)
                    .Select(a => $"({a.Count()}) {a.Key}");

            return string.Join(", ", elements);
        }

        private static string GetDisplayValueInFractionalInches(double value)
        {
            // The raw value is converted to fractional inches, then wrapped again in a Length of
            // that unit so DisplayValue formats it as fractional inches.
            return new Length(new Length(value).ConvertTo(LengthUnits.FractionalInches), LengthUnits.FractionalInches).DisplayValue;
        }
        private static string GetInsulation(Element element)
        {
            var document = element.Document;
            // Fabrication parts count as insulated when InsulationType is not empty. The text is
            // the insulation thickness followed by the part's own Name.
            if (element is FabricationPart fabricationPart && (fabricationPart.InsulationType != ""))
            {
                return GetDisplayValueInFractionalInches(fabricationPart.InsulationThickness) + " " + fabricationPart.Name;
            }

            else if (element is Pipe)
            {
                // For pipes the thickness and name come from the first PipeInsulation element
                // hosted on the pipe itself. If the pipe has none, an empty string is
                // returned.
                var firstInsulationElement = InsulationLiningBase.GetInsulationIds(document, element.Id).Select(id => document.GetElement(id)).OfType<PipeInsulation>().FirstOrDefault();
                // A pipe without hosted pipe insulation gives an empty string, so no " - " suffix
                // is added to its label.
                if (firstInsulationElement == null) return "";

                var thickness = GetDisplayValueInFractionalInches(firstInsulationElement.Thickness);
                var type = firstInsulationElement.Name;

                return thickness + " " + type;
            }
            // Any element that is neither kind contributes no insulation text.
            return "";
        }


        /// <summary>
        /// Returns the size text used at the start of each associated-element label.
        /// </summary>
        private static string GetDiameter(Element element)
        {
            if (element is FabricationPart fabricationPart)
            {
                // The fabrication size is used as written, with every "ø" removed; for example,
                // "2ø" becomes "2".
                return fabricationPart.FreeSize.Replace("ø", "");
            }
            else if (element is Pipe pipe)
            {
                // A pipe's diameter is shown in fractional inches.
                return GetDisplayValueInFractionalInches(pipe.Diameter);
            }
            // Any other element gets the fixed text "0.0".
            return "0.0";
        }
    }
}
