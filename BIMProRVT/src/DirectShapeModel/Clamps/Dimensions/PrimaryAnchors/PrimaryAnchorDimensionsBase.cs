using System.Collections.Generic;
using System.Linq;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors.JsonDimensions;
using BradeLia.Maths.Units;
using Newtonsoft.Json;

namespace DirectShapeModel.Clamps.Dimensions.PrimaryAnchors
{
    /// <summary>
    /// Base for primary anchor catalog entries. Subclasses call Initialize here, then add their own
    /// dimensions and connection sizes.
    /// </summary>
    public abstract class PrimaryAnchorDimensionsBase : ICatalogDimension
    {
        /// <summary>
        /// Defaults to needing a secondary anchor until set otherwise.
        /// </summary>
        public bool RequireSecondary { get; set; } = true;

        public BoltConnectorType[] SupportedConnectionTypes { get; set; }

        public virtual string VisualName => this.Description;

        /// <summary>
        /// This property represents connection size used by revit to create a connection between two or more structural foundation
        /// </summary>
        public virtual double[] ConnectionSizes { get; set; }

        public virtual string Description { get; set; }

        /// <summary>
        /// Primary anchors (same by its nature) can support the same rod diameters
        /// </summary>
        public double[] RodDiameters { get; set; }

        public bool RodsSupported { get; set; } = true;

        /// <summary>
        /// Range of wire sizes supported by the anchor.
        /// E.g., "6 - 2" represents the range of sizes of EMT it can support.
        /// </summary>
        public string[] SupportedWireSizeRange { get; set;}

        public string Name { get; set; }

        /// <summary>
        /// By default the wire touches at the anchor's ZOffset, whatever the secondary length is.
        /// </summary>
        public virtual double GetWireTouchPointZOffset(double secondaryAnchorLength)
        {
            return this.ZOffset;
        }

        /// <summary>
        /// Equivalent to a zero-length secondary, so overrides of the one-argument form also govern
        /// this call.
        /// </summary>
        public virtual double GetWireTouchPointZOffset()
        {
            return this.GetWireTouchPointZOffset(0);
        }

        public virtual BoltConnectorType ConnectorType { get; }

        public abstract double AvaliableInsert { get; }

        /// <summary>
        /// In revit model when creating primary anchor, it must identify its zOffset in relation to its coordinate system.
        /// All Mesh Hangers share this property since they have an internal coordinate system defined in the creation of their meshes.
        /// </summary>
        public abstract double ZOffset { get; }

        public virtual void Initialize(string jsonRepresentation)
        {
            var jsonModel = this.GetJsonModel<PrimaryAnchorDimensionsBaseJson>(jsonRepresentation);

            // The catalog number becomes Name. Description is what VisualName shows by default.
            this.Name = jsonModel.CatalogNumber;
            this.Description = jsonModel.Description;
            // Each diameter is parsed from foot-inch text and kept only as its numeric Value. A
            // missing RodDiameters array makes Select throw.
            this.RodDiameters = jsonModel.RodDiameters.Select(diameter => new Length(diameter, LengthUnits.FractionalFootInches).Value).ToArray();
        }

        /// <summary>
        /// True when no secondary is required, or when no connection sizes were ever set, so there
        /// is nothing to attach a secondary to.
        /// </summary>
        public bool CanSelfHangWire()
        {
            return !this.RequireSecondary || this.ConnectionSizes == null;
        }

        /// <summary>
        /// Throws on a JSON body of "null", so callers never see a null model. T must derive from
        /// the base JSON row.
        /// </summary>
        protected virtual T GetJsonModel<T>(string jsonRepresentation) where T : PrimaryAnchorDimensionsBaseJson
        {
            if (JsonConvert.DeserializeObject<T>(jsonRepresentation) is not { } jsonModel)
            {
                throw new System.InvalidOperationException($"Unable to deserialize catalog entry for {typeof(T).Name}. Json representation: {jsonRepresentation}");
            }
            return jsonModel;
        }

        /// <summary>
        /// Stores the array reference as given. Later edits to the caller's array show through.
        /// </summary>
        protected void SetConnectionSizes(double[] size)
        {
            this.ConnectionSizes = size;
        }

        protected void SetConnectionSizes(IEnumerable<Length> size)
        {
            this.ConnectionSizes = size.Select(s => s.Value).ToArray();
        }

        protected void SetConnectionSizes(double size)
        {
            this.SetConnectionSizes(new double[] { size });
        }

        /// <summary>
        /// A single size becomes a one-element array of its Value.
        /// </summary>
        protected void SetConnectionSizes(Length size)
        {
            this.SetConnectionSizes(new Length[] { size });
        }
    }
}
