using DirectShapeModel.Catalogs;
using DirectShapeModel.CableHangerSystems.JsonModels;
using DirectShapeModel.Enums;
using BradeLia.Maths.Units;
using Newtonsoft.Json;
using System;
using DirectShapeControl.Model.CableHangerSystems;
using Autodesk.Revit.DB;

namespace DirectShapeModel.CableHangerSystems.WireAttachments.Dimensions.WireAttachment
{
    /// <summary>
    /// Represents the dimensions and attributes of a threaded stud assembly used for wire attachment.
    /// </summary>
    /// <remarks>This class provides properties and methods to manage and compute dimensions related to the
    /// threaded stud assembly, including geometric offsets and connector type. It is designed to work with wire
    /// attachment systems that utilize threaded studs for structural connections.</remarks>
    internal class ThreadedStudAssemblyDimensions : WireAttachmentDimensions
    {
        /// <summary>
        /// The male connector type means this assembly mates with a female part on the
        /// wire-attachment side.
        /// </summary>
        public override BoltConnectorType ConnectorType => BoltConnectorType.Male;

        /// <summary>
        /// The geometric offset is half the head height of the referenced stud. For a head height
        /// of 0.25 it is 0.125. This lookup throws or misbehaves if ThreadedStud does not name a
        /// registered stud.
        /// </summary>
        public override double GeometricalOffset => CatalogRegister.Instance.GetThreadedStudDimensionsByName(this.ThreadedStud).HeadHeight.Value * 0.5;

        /// <summary>
        /// The logical offset adds the full stud length to the half head height. For a head height
        /// of 0.25 and a stud length of 1.0 it is 1.125.
        /// </summary>
        public override double LogicalOffset
        {
            get
            {
                var dims = CatalogRegister.Instance.GetThreadedStudDimensionsByName(this.ThreadedStud);

                return (dims.HeadHeight.Value * 0.5) + dims.StudLength.Value;
            }
        }

        /// <summary>
        /// This is the catalog name of the threaded stud. The offsets and ConnectionSize resolve it
        /// through the catalog register, so it must match a registered stud entry.
        /// </summary>
        public string ThreadedStud { get; set; }

        // Overriding properties
        public override WireSecondaryAnchorTypes WireSecondaryAnchorType => WireSecondaryAnchorTypes.THREADED_STUD_ASSEMBLY;

        public override string WireComponent => this.ThreadedStud;

        /// <summary>
        /// The wire touch point sits at the stud tip, so it uses the logical offset rather than the
        /// geometric offset.
        /// </summary>
        public override double GetWireTouchPointZOffset()
        {
            return LogicalOffset;
        }

        public override XYZ GetHangerPointOffset()
        {
            return XYZ.Zero;
        }

        /// <summary>
        /// Initializes a new instance of the class using the specified JSON representation of a threaded stud
        /// assembly.
        /// </summary>
        /// <remarks>This method deserializes the provided JSON string to configure the properties of
        /// the threaded stud assembly, such as drop length, size range, and connection size.</remarks>
        /// <param name="jsonRepresentation">A JSON string containing the configuration details for the threaded stud assembly. The JSON must fully
        /// represent a valid <see cref="ThreadedStudAssemblyDimensionJson"/> object.</param>
        /// <exception cref="InvalidOperationException">Thrown if the provided JSON string cannot be deserialized into a valid threaded stud assembly
        /// configuration.</exception>
        public override void Initialize(string jsonRepresentation)
        {
            // A JSON literal "null" deserializes to null and is rejected below. Fields missing
            // from the JSON are left null instead.
            var dims = JsonConvert.DeserializeObject<ThreadedStudAssemblyDimensionJson>(jsonRepresentation);

            if (dims == null)
            {
                throw new InvalidOperationException(
                    $"Unable to deserialize catalog entry for Threaded Stud Assembly wire attachment type. Json representation: {jsonRepresentation}"
                );
            }

            Name = dims.SKU;
            Description = dims.Description;
            ThreadedStud = dims.ThreadedStud;
            // The drop length string is parsed as feet and inches with fractional inches.
            DropLength = new Length(dims.DropLength, LengthUnits.FractionalFootInches);
            SizeRange = dims.SizeRange;
            // The connection size is taken from the referenced stud's diameter, so the stud
            // catalog must be loaded before this entry is initialized.
            ConnectionSize = CatalogRegister.Instance.GetThreadedStudDimensionsByName(this.ThreadedStud).StudDiameter;
        }
    }
}
