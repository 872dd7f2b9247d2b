#region

using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeManagement.Models.MonoSettings;
using DirectShapeManagement.Utils;
using DirectShapeManagement.Models;
using DirectShapeManagement.ViewModels;
using DirectShapeModel.Hangers;
using HangerWorksPro_Revit.Settings;
using Galrinix;
using Galrinix.Revit;
using BradeLia.Maths.Units;
using BradeLia.Revit.ElementDistillation;
using ZalraVel.Excel;

#endregion

namespace DirectShapeParameters

{
	/// <summary>
	/// Represents the parametric properties and settings for a mono hanger in a DirectShape.
	/// Extends the base <see cref="HangerParameter_ViewModel"/> with mono-specifc report data.
	/// </summary>
	[Serializable]
	public class MonoHangerParameter_ViewModel : HangerParameter_ViewModel
	{
		/// <summary>
        /// Field of the <see cref="MultipleHangerReportBody_ViewModel"/> type.
        /// </summary>
        private MultipleHangerReportBody_ViewModel _reportViewModel;

        /// <summary>
        /// Gets the report view model associated with this DirectShape hanger. 
        /// </summary>
        public MonoHangerReportBody_ViewModel ReportViewModel
        {
            // The report body lives in the base ReportBody. This getter returns null whenever that
            // holds some other report type.
            get => ReportBody as MonoHangerReportBody_ViewModel;
            private set => ReportBody = value;
        }

        /// <summary>
		/// Initializes a new instance of the <see cref="MonoHangerParameter_ViewModel"/> class with default values.
		/// </summary>
		public MonoHangerParameter_ViewModel()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MonoHangerParameter_ViewModel"/> class
		/// using parameter values from the specified <see cref="DirectShape"/>.
		/// </summary>
		/// <param name="shape">The DirectShape from which to extract parameter values.</param>
		public MonoHangerParameter_ViewModel(DirectShape shape)
			: base(shape)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MonoHangerParameter_ViewModel"/> class
		/// as a deep copy of an existing <see cref="MonoHangerParameter_ViewModel"/>.
		/// </summary>
		/// <param name="viewModel">The source mono hanger parameter view model to copy.</param>
		public MonoHangerParameter_ViewModel(MonoHangerParameter_ViewModel viewModel)
			: base(viewModel)
		{
			// The base copy runs first, then the report body is rebuilt from the source's body so
			// the two instances never share it.
			ReportViewModel = new MonoHangerReportBody_ViewModel(viewModel.ReportViewModel);
		}

		/// <inheritdoc/>
		public override HangerParameter_ViewModel Clone()
        {
            return new MonoHangerParameter_ViewModel(this);
		}

        /// <summary>
        /// Factory method to create a new <see cref="MonoHangerParameter_ViewModel"/> from a DirectShape and associated hanger settings.
        /// Populates all report body sections and initializes hanger-specific metadata.
        /// </summary>
        /// <param name="shape">The DirectShape to extract parameters from.</param>
        /// <param name="settings">Settings relevant to the mono hanger configuration.</param>
        /// <returns>A fully initialized <see cref="MonoHangerParameter_ViewModel"/>.</returns>
        public static MonoHangerParameter_ViewModel Create(DirectShape shape, HangerSettings settings)
        {
            // The report body is assigned in the initializer, so InitializeReportBody below runs
            // on an instance whose report sections are already filled.
            var viewModel = new MonoHangerParameter_ViewModel(shape)
			{
				ReportViewModel = new MonoHangerReportBody_ViewModel(settings.ClassHangerType)
				{
					BillOfMaterial_BeamClamps = GetBillOfMaterialBeamClamps(shape),
					BillOfMaterial_Rods = GetRodsReportBody(shape),
					Wires = GetWiresReportBody(shape),
					Hanger = GetHangersReportBody(shape, settings),
					Construction = GetConstructionReportBody(shape, settings)
				}
			};

			// This runs after the sections are built, so it sees them populated.
			viewModel.InitializeReportBody(shape, settings);
			return viewModel;
		}

		/// <summary>
		/// Generates the value items used in Excel export or serialization,
		/// combining base hanger values with mono-specific report view model values.
		/// </summary>
		/// <returns>An enumerable of <see cref="TabItem"/> suitable for Excel integration.</returns>
		public override IEnumerable<TabItem> GetValues()
		{
			// Base values come first and report values are appended after them, so the exported
			// tab order follows that sequence.
			return base.GetValues()
				.Concat(ReportViewModel.GetValues());
		}

		/// <summary>
		/// Gets the hash code for this mono hanger based on values from this class and <see cref="ReportViewModel"/>.
		/// </summary>
		/// <returns>An integer hash code.</returns>
		public override int GetHashCode()
		{
			return GetHashCode(true);
		}

		/// <summary>
		/// Determines whether this object is equal to another hanger view model, including mono-specific report body values.
		/// </summary>
		/// <param name="obj">The other hanger view model to compare against.</param>
		/// <param name="includeName">Whether to include hanger name in the comparison.</param>
		/// <returns><c>true</c> if both instances are equal; otherwise, <c>false</c>.</returns>
		public override bool Equals(Hanger_ViewModel obj, bool includeName)
		{
			// Another hanger kind is never equal to a mono hanger, even if its base values match.
			if (obj is not MonoHangerParameter_ViewModel otherModel)
			{
				return false;
			}

			// When this instance's report body is null the result is false, even if the other's is
			// also null.
			return base.Equals(obj, includeName) && ReportViewModel?.Equals(otherModel.ReportViewModel) == true;
		}

		/// <summary>
		/// Gets the hash code for this mono hanger, including mono report view model properties,
		/// and optionally includes the hanger name.
		/// </summary>
		/// <param name="includeName">Flag indicating whether to include the name in the hash code calculation.</param>
		/// <returns>An integer hash code.</returns>
		public override int GetHashCode(bool includeName)
		{
			const int seed = 19;
			int prime = base.GetHashCode(includeName);

			// A null ReportViewModel makes this null through lifted arithmetic. Otherwise it is
			// 437 (19 * 23) plus the report hash.
			int? result = (seed * 23) + ReportViewModel?.GetHashCode();
			// XOR with a null operand stays null, so a missing report body gives a hash of 0 and
			// ignores the base hash.
			return (prime ^ result) ?? 0;
		}
		
        /// <summary>
        /// Extracts the rod material settings from the shape's parameters.
        /// </summary>
        private static List<BillOfMaterial_RodsSettings> GetRodsReportBody(DirectShape shape)
        {
            var reportBody = new List<BillOfMaterial_RodsSettings>();

            Parameter rodSize = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hangers_Rod_Size);
            // Index 0 picks the first entry of each indexed parameter set. Only one rod is
            // reported.
            Parameter description = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hangers_Anchor_Name[0]);
            Parameter rodLength = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hangers_Rod_Length[0]);
            Parameter rodExtension = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hangers_Rod_Length_Extension[0]);
            // Only the rod size decides whether a row is emitted. Missing description, length or
            // extension parameters still produce a row, converted through the safe accessors.
            if (rodSize == null || !rodSize.HasValue)
            {
                // No rod size gives an empty list rather than a row of blanks.
                return reportBody;
            }

            reportBody.Add(new BillOfMaterial_RodsSettings
			{
                RodAnchorDescription = description.AsStringSafe(),
                RodSize = LengthUtils.ConvertTo(rodSize.AsDoubleSafe(), LengthUnits.FractionalInches),
                TotalRodLength = LengthUtils.ConvertTo(rodLength.AsDoubleSafe(), LengthUnits.FractionalInches),
                RodExtension = LengthUtils.ConvertTo(rodExtension.AsDoubleSafe(), LengthUnits.FractionalInches)
            });
            return reportBody;
        }

        /// <summary>
        /// Extracts wire material information from the shape.
        /// </summary>
        private static List<BillOfMaterial_WiresMonoSettings> GetWiresReportBody(DirectShape shape)
        {
            var reportBody = new List<BillOfMaterial_WiresMonoSettings>();

            Parameter rodSize = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hanger_Toughwire_Size[0]);
            Parameter wireLength = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hanger_Toughwire_Length[0]);
            // The wire extension is taken from the same rod extension parameter the rod report
            // uses.
            Parameter rodExtension = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hangers_Rod_Length_Extension[0]);
            // A row is emitted only when the wire size has a value. Otherwise the list is empty.
            if (rodSize == null || !rodSize.HasValue)
            {
                return reportBody;
            }

            reportBody.Add(new BillOfMaterial_WiresMonoSettings
            {
                WireSize = rodSize.AsStringSafe(),
                TotalWireLength = LengthUtils.ConvertTo(wireLength.AsDoubleSafe(), LengthUnits.FractionalInches),
                WireExtension = LengthUtils.ConvertTo(rodExtension.AsDoubleSafe(), LengthUnits.FractionalInches)
            });
            return reportBody;
        }
        
        /// <summary>
        /// Constructs hanger-specific mono hanger details for reporting.
        /// Includes insulation and elevation data derived from connected MEP systems.
        /// </summary>
        private static List<BillOfMaterial_HangerMonoSettings> GetHangersReportBody(DirectShape shape, HangerSettings settings)
        {
            // The list always holds exactly one item. The elevation steps below only add to it.
            var reportBody = new List<BillOfMaterial_HangerMonoSettings>()
            {
                new()
                {
                    AssociatedElements = GetAssociatedElements(shape, settings),
                    HangerType = HangerSettingsParameters.GetHangerParameter(shape, HangerSettingsParameters.Hanger_Type).AsStringSafe(),
                    HangerSize = HangerSettingsParameters.GetHangerSize(shape),
                    SystemAbbreviation = settings.SystemAbbreviation
                }
            };

            // Settings of any other kind get the hanger row without pipe or insulation elevations.
            if (!(settings is MonoHangerSettings monoSettings))
            {
                return reportBody;
            }

            // Only the first MEP id is used for the elevation. Further ids are ignored here.
            string id = settings.MepIds.FirstOrDefault();
            if (id == null)
            {
                return reportBody;
            }

            Element element = shape.Document.GetElement(id);
            if (element == null)
            {
                return reportBody;
            }

            // When no MEP system can be resolved, the elevations stay unset but the row is still
            // returned.
            IMepSystem mepSystem = MepSystem.GetMepSystem(element);
            if (mepSystem != null)
			{
				var getFirstItem = reportBody.FirstOrDefault();
				if (getFirstItem == null)
				{
					return reportBody;
				}
				
                double insulationThickness = mepSystem.GetInsulationThickness();
                // The pipe bottom is the floor elevation plus the insulation thickness. For
                // example, 10.0 ft plus 0.125 ft gives 10.125 ft, shown in fractional feet and
                // inches.
                string insulationElevation = new Length(monoSettings.ElevationFloor, LengthUnits.FractionalFootInches).DisplayValue;
                string pipeElevation = new Length(monoSettings.ElevationFloor + insulationThickness, LengthUnits.FractionalFootInches).DisplayValue;

                getFirstItem.BottomOfInsulationElevation = insulationElevation;
                getFirstItem.BottomOfPipeElevation = pipeElevation;
            }
            return reportBody;
        }

        /// <summary>
        /// Constructs the mono hanger construction details for reporting,
        /// holding the elements associated with the hanger.
        /// </summary>
        private static List<Construction_MonoSettings> GetConstructionReportBody(DirectShape shape, HangerSettings settings)
        {
	        var reportBody = new List<Construction_MonoSettings>()
	        {
				new()
				{
					// Associated elements are gathered a second time, separately from the hanger
					// section, so the two lists are independent results of the same call.
					AssociatedElements = GetAssociatedElements(shape, settings)
				}
	        };

	        return reportBody;
        }
    }
}
