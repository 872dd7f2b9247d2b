// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum DimensionStyleType { Angular, Linear }

    public enum TagOrientation { Horizontal }

    public enum LeaderEndCondition { Free }

    public enum TextNoteLeaderTypes { TNLT_ARC_R }

    public enum LeaderAtachement { BottomLine }

    /// <summary>0 is the host's unset (left) alignment.</summary>
    public enum HorizontalAlignmentStyle { Center = 1 }

    public enum ImageTypeSource { Import }

    /// <summary>A dimension: keeps its references, line, type, texts and segments.</summary>
    public class Dimension : Element
    {
        public ReferenceArray References { get; } = new ReferenceArray();

        public Curve Curve { get; internal set; }

        public DimensionType DimensionType => Document?.GetElement(GetTypeId()) as DimensionType;

        public double? Value { get; internal set; }

        public XYZ TextPosition { get; set; } = XYZ.Zero;

        public string Below { get; set; } = string.Empty;

        public DimensionSegmentArray Segments { get; } = new DimensionSegmentArray();
    }

    public class AngularDimension : Dimension
    {
        /// <summary>Adds an angular dimension along the arc between the references to the document.</summary>
        public static AngularDimension Create(Document document, View dbView, Arc arc, IList<Reference> references, DimensionType dimensionType)
        {
            // Value stays null and TextPosition stays at the origin, since no measurement is made;
            // Revit computes both from the references.
            var dimension = new AngularDimension { Curve = arc, OwnerViewId = dbView.Id };
            foreach (Reference reference in references)
                dimension.References.Append(reference);
            document.AddElement(dimension);
            dimension.ChangeTypeId(dimensionType.Id);
            return dimension;
        }
    }

    public class DimensionSegment
    {
        public string Below { get; set; } = string.Empty;
    }

    public class DimensionSegmentArray : IEnumerable
    {
        internal List<DimensionSegment> Items { get; } = new List<DimensionSegment>();

        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class DimensionType : ElementType
    {
        public DimensionStyleType StyleType { get; internal set; }
    }

    /// <summary>A tag: keeps the references it tags, its head position and leader.</summary>
    public class IndependentTag : Element
    {
        private readonly List<Reference> taggedReferences = new List<Reference>();
        private readonly Dictionary<Reference, XYZ> leaderEnds = new Dictionary<Reference, XYZ>();
        private readonly Dictionary<Reference, XYZ> leaderElbows = new Dictionary<Reference, XYZ>();

        public XYZ TagHeadPosition { get; set; } = XYZ.Zero;

        public LeaderEndCondition LeaderEndCondition { get; set; }

        public static IndependentTag Create(Document document, ElementId tagTypeId, ElementId ownerDBViewId, Reference referenceToTag, bool addLeader, TagOrientation tagOrientation, XYZ pnt)
        {
            // addLeader and tagOrientation are ignored in this stub.
            var tag = new IndependentTag { OwnerViewId = ownerDBViewId, TagHeadPosition = pnt };
            tag.taggedReferences.Add(referenceToTag);
            document.AddElement(tag);
            tag.ChangeTypeId(tagTypeId);
            return tag;
        }

        public IList<Reference> GetTaggedReferences() => taggedReferences.ToList();

        public ICollection<ElementId> GetTaggedLocalElementIds() => taggedReferences.Select(r => r.ElementId).ToList();

        public ICollection<Element> GetTaggedLocalElements() =>
            taggedReferences.Select(r => Document.GetElement(r.ElementId)).Where(e => e != null).ToList();

        public void SetLeaderEnd(Reference referenceTagged, XYZ pnt) => leaderEnds[referenceTagged] = pnt;

        public void SetLeaderElbow(Reference referenceTagged, XYZ pnt) => leaderElbows[referenceTagged] = pnt;

        public XYZ GetLeaderElbow(Reference referenceTagged) => leaderElbows[referenceTagged];
    }

    /// <summary>A text note: keeps its position, directions, size and leaders.</summary>
    public class TextNote : Element
    {
        internal List<Leader> Leaders { get; } = new List<Leader>();

        public XYZ Coord { get; set; } = XYZ.Zero;

        public XYZ BaseDirection { get; internal set; } = XYZ.BasisX;

        public XYZ UpDirection { get; internal set; } = XYZ.BasisY;

        public double Width { get; set; }

        public double Height { get; internal set; }

        public LeaderAtachement LeaderLeftAttachment { get; set; }

        public static TextNote Create(Document document, ElementId viewId, XYZ position, string text, ElementId typeId)
        {
            // The text argument is not stored, and Width and Height stay 0, unlike Revit, where
            // the note shows the text and has a measured size.
            var note = document.AddElement(new TextNote { OwnerViewId = viewId, Coord = position });
            note.ChangeTypeId(typeId);
            return note;
        }

        public Leader AddLeader(TextNoteLeaderTypes leaderType)
        {
            // leaderType is ignored; the new leader's end is set to the note's current Coord.
            var leader = new Leader { End = Coord };
            Leaders.Add(leader);
            return leader;
        }
    }

    public class Leader
    {
        public XYZ End { get; set; }
    }

    public class TextNoteType : ElementType
    {
    }

    public class ImageType : ElementType
    {
        public string Path { get; internal set; } = string.Empty;

        public static ImageType Create(Document document, ImageTypeOptions options)
        {
            var imageType = document.AddElement(new ImageType { Path = options.Path, Name = System.IO.Path.GetFileName(options.Path) });
            imageType.Category = document.GetCategory(new ElementId(BuiltInCategory.OST_RasterImages));
            return imageType;
        }
    }

    public class ImageInstance : Element
    {
        public static ImageInstance Create(Document document, View view, ElementId typeId, ImagePlacementOptions options)
        {
            // options.Location and PlacementPoint are ignored, so the image gets no position,
            // unlike Revit, which places it at that location.
            var image = document.AddElement(new ImageInstance { OwnerViewId = view.Id });
            image.Category = document.GetCategory(new ElementId(BuiltInCategory.OST_RasterImages));
            image.ChangeTypeId(typeId);
            return image;
        }
    }

    public class ImageTypeOptions
    {
        public ImageTypeOptions(string path, bool useRelativePath, ImageTypeSource sourceType)
        {
            // useRelativePath and sourceType are ignored in this stub.
            Path = path;
        }

        internal string Path { get; }
    }

    public class ImagePlacementOptions
    {
        public XYZ Location { get; set; } = XYZ.Zero;

        public BoxPlacement PlacementPoint { get; set; }
    }
}
