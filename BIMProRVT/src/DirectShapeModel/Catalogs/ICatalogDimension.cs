/*
 * A named catalog size entry that Initialize populates from its JSON text.
 */
namespace DirectShapeModel.Catalogs
{
	public interface ICatalogDimension
	{
		string Name { get; set; }

		void Initialize(string jsonRepresentation);
	}
}
