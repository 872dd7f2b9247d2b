using System;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Static;
using DirectShapeModel.Catalogs;
using BradeLia.Net.Extensions.System_Classes;
using Newtonsoft.Json;

namespace DirectShapeModel.Clamps {
    /// <summary>
    /// Stored placement of one clamp on a tier. The model keeps only the size name, and its
    /// dimensions are looked up again from the catalog register.
    /// </summary>
    public class ClampModel : ICloneable {
        public string MepID { get; set; }
        /// <summary>
        /// Builds a new XYZ from CoordsOnTier on each read, so changing the returned point does not
        /// move the clamp.
        /// </summary>
        public XYZ LocationOnTier => GeometryUtils.ToXYZ(CoordsOnTier);

        /// <summary>
        /// The unique identifier for this clamp.
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// The name of the <see cref="IPipeClampDimensions"/> instance
        /// in the <see cref="CatalogRegister"/> that this model
        /// represents.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string TypeSize { get; set; }

        /// <summary>
        /// The name of the tier that bears this instance.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string OwnerTier { get; set; }

        /// <summary>
        /// The type of clamp.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public PipeClampTypes ClampType { get; set; }

        /// <summary>
        /// Reference to the instance in the <see cref="CatalogRegister"/>
        /// that explains the dimensions of this clamp.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [JsonIgnore]
        public IPipeClampDimensions Dimensions => CatalogRegistryClampsExtensions.GetByName(CatalogRegister.Instance, TypeSize);

        /// <summary>
        /// <c>True</c> if the clamp is inverted. <c>False</c> otherwise.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool IsInverted { get; set; }

        /// <summary>
        /// Holds X, Y and Z in that order. It starts at the origin until SetLocation is called.
        /// </summary>
        public double[] CoordsOnTier { get; set; } = new double[3];

        public ClampModel() {
            ID = Guid.NewGuid();
        }

        /// <summary>
        /// Keeps the given ID, so a clone keeps the same identity as its source.
        /// </summary>
        public ClampModel(Guid id) {
            ID = id;
        }

        public Element GetMepElement(Document doc) {
            // Returns null when no document is given.
            return doc?.GetElement(MepID);
        }

        public void SetLocation(XYZ location) {
            location.ThrowIfNull(nameof(location));
            CoordsOnTier = location.ToArray();
        }

        /// <summary>
        /// Compares only the locations, within the geometry tolerance. Type size, type and
        /// inversion are not checked.
        /// </summary>
        public bool HasEqualDimensions(ClampModel other) {
            return other != null
                && LocationOnTier.IsAlmostEqualTo(other.LocationOnTier, Constants.Geometry.E);
        }

        /// <summary>
        /// Copies the coordinate array so the clone and the source do not share it. Dimensions is
        /// not copied because it is looked up from TypeSize.
        /// </summary>
        public object Clone() {
            return new ClampModel(ID) {
                CoordsOnTier = CoordsOnTier.ToArray(),
                MepID = MepID,
                ClampType = ClampType,
                OwnerTier = OwnerTier,
                IsInverted = IsInverted,
                TypeSize = TypeSize,
            };
        }

        public ClampModel DeepClone() {
            return Clone() as ClampModel;
        }
    }
}
