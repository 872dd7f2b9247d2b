using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Revit.Application;

namespace BradeLia.Revit.Families
{
    /// <summary>
    /// A family the product ships as an .rfa file in its families folder, and the symbol of it that a
    /// document holds.
    /// </summary>
    public abstract class RevitContent_Base
    {
        protected RevitContent_Base(Document doc)
        {
            Doc = doc;
        }

        internal Document Doc { get; }

        /// <summary>
        /// The families folder of the running product, without a trailing separator.
        /// </summary>
        protected string basePath => RevitRunTime.BradeLiaApp?.FamiliesLocation?.TrimEnd('\\') ?? string.Empty;

        internal abstract FileInfo FilePath { get; }

        internal abstract double Version { get; }

        internal abstract string HumanReadableName { get; }

        /// <summary>
        /// Whether a loaded family is compared with <see cref="Version"/>.
        /// </summary>
        internal virtual bool RequiresVersionCheck => true;

        /// <summary>
        /// The type of the family to use; null for the first type the family has.
        /// </summary>
        internal virtual string FamilyTypeName => null;

        /// <summary>
        /// The name of the family as loaded in the document; null when it is not loaded.
        /// </summary>
        internal string FamilyName => FamilySymbol?.FamilyName;

        /// <summary>
        /// The symbol of the family (named after its file) and type in the document; null when the family is not loaded.
        /// </summary>
        internal FamilySymbol FamilySymbol
        {
            get
            {
                if (Doc == null || FilePath == null)
                {
                    return null;
                }

                var familyName = Path.GetFileNameWithoutExtension(FilePath.Name);
                return new FilteredElementCollector(Doc)
                    .OfClass(typeof(FamilySymbol))
                    .OfType<FamilySymbol>()
                    .FirstOrDefault(x => x.FamilyName == familyName && (FamilyTypeName == null || x.Name == FamilyTypeName));
            }
        }
    }
}
