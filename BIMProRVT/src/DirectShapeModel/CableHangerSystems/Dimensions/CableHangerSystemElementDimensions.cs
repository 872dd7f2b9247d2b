/*
 * Abstract base for catalog dimension types, holding a name, a description and size-range strings.
 * Each subclass must parse a JSON representation in its Initialize.
 */
namespace DirectShapeModel.CableHangerSystems.Dimensions
{
    public abstract class CableHangerSystemElementDimensions : DirectShapeModel.Catalogs.ICatalogDimension
    {
        public virtual string Name { get; set; }

        // default property for all CHS elements
        public virtual string Description { get; set; }

        public virtual string[] SizeRange { get; set; }


        public abstract void Initialize(string jsonRepresentation);
    }
}
