/*
 * Lowercase string constants for drawing creation source and app type; the fabcadmep value matches
 * the LoginApplication label of the same text.
 */
namespace PriraFen.Controllers_2_5
{
    public static class DrawingCreationSource
    {
        public const string None = "none";
        public const string FabCADmep = "fabcadmep";
        public const string Revit = "revit";
    }

    public static class AppTypes
    {
        public const string Bim = "bim";
        public const string Fab = "fab";
        public const string Field = "field";
    }
}
