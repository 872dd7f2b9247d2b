/*
 * A content catalog entry identified by its key and name, adding an image, a category,
 * identifiers, a manufacturer and four flags.
 */
using System.Windows.Media;

namespace ContentManager;

public interface IContentItem : IContentKey
{
    ImageSource Image { get; }
    string Category { get; }
    string ID { get; }
    string Manufacturer { get; }
    string FabProId { get; }

    //reference only
    bool Ignore { get; }
    bool Cut { get; }
    bool BOM { get; }
    bool Joint { get; }
}

public interface IContentKey
{
    string ContentKey { get; }
    string ContentName { get; }
}
