/*
 * Shared base for the clamp dimension classes. They parse a JSON string in Initialize, format Name
 * with NameFormat, and supply a maximum diameter and a material thickness.
 */
using BradeLia.Maths.Units;
using DirectShapeModel.Catalogs;

namespace DirectShapeModel.Clamps;

internal abstract class PipeClampDimensionsBase : IPipeClampDimensions, ICatalogDimension
{
    protected const string NameFormat = "Fig. {0} - {1}";

    public abstract Length MaxDiameter { get; }

    public abstract Length MaterialThickness { get; }

    public abstract void Initialize(string jsonRepresentation);

    public virtual string Name { get; set; }

    public virtual string FigureNumber { get; set; }

    public virtual Length ConnectionSize { get; }


}
