/*
 * Holds the catalog dimensions of a D-clip wire attachment. Initialize parses one JSON catalog
 * entry into lengths, and the geometry getters derive the hanger and wire-touch offsets from the
 * thickness T. The connector is reported as female. The suggested screw or bolt size is reused as
 * the connection size that anchor selection matches against.
 */
using Autodesk.Revit.DB;
using DirectShapeModel.CableHangerSystems.JsonModels;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Enums;
using BradeLia.Maths.Units;
using Newtonsoft.Json;

namespace DirectShapeModel.CableHangerSystems.WireAttachments.Dimensions.WireAttachment
{
	internal class DClipDimensions : WireAttachmentDimensions
	{
		public override BoltConnectorType ConnectorType => BoltConnectorType.Female;

		public Length ClearenceHoleSize { get; set; }

		public Length L { get; set; }

		public Length W { get; set; }

		public Length T { get; set; }

		public Length SuggestedScrewBolt { get; set; }

		/// <summary>
		/// Half of T.Value, so GetWireTouchPointZOffset returns 0.75 × T.Value: with T.Value 0.2
		/// this is 0.1, and the touch offset is 0.15.
		/// </summary>
		public double MaterialThickness => T.Value * 0.5;

		public override WireSecondaryAnchorTypes WireSecondaryAnchorType => WireSecondaryAnchorTypes.D_CLIP_WIRE_COMPONENT;

		public override string WireComponent => DirectShapeControl.Static.Constants.None;

		/// <summary>
		/// The X offset of half of T equals MaterialThickness.
		/// </summary>
		public override XYZ GetHangerPointOffset() => new XYZ(0.5 * T.Value, 0, 0);

		public override double GetWireTouchPointZOffset() => MaterialThickness * 1.5;

		public override void Initialize(string jsonRepresentation)
		{
			DClipDimensionJson jsonModel = JsonConvert.DeserializeObject<DClipDimensionJson>(jsonRepresentation);
			// Newtonsoft returns null for a JSON literal null, and the exception includes the raw
			// text so the bad catalog entry can be identified.
			if (jsonModel == null)
			{
				throw new System.InvalidOperationException($"Unable to deserialize catalog entry for DClip wire attachment type. Json representation: {jsonRepresentation}");
			}

			Name = jsonModel.Name;
			Description = jsonModel.Description;
			// Every length in the entry is read in fractional foot-inch notation.
			ClearenceHoleSize = new Length(jsonModel.ClearenceHoleSize, LengthUnits.FractionalFootInches);
			L = new Length(jsonModel.L, LengthUnits.FractionalFootInches);
			W = new Length(jsonModel.W, LengthUnits.FractionalFootInches);
			T = new Length(jsonModel.T, LengthUnits.FractionalFootInches);
			SuggestedScrewBolt = new Length(jsonModel.SuggestedScrewBolt, LengthUnits.FractionalFootInches);
			SizeRange = jsonModel.SizeRange; ;
			// This must be set, because anchor selection drops every dimension whose
			// ConnectionSize is null.
			ConnectionSize = SuggestedScrewBolt;
		}
	}
}
