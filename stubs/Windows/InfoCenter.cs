// Stand-in for the CAD host's info center library (Autodesk.Internal.InfoCenter, not the library itself): written from the plug-in's callers.
using System;

namespace Autodesk.Internal.InfoCenter
{
    public interface IContextualHelp
    {
    }

    public class ResultItem
    {
        public bool IsNew { get; set; }

        public string Category { get; set; }

        public string Title { get; set; }

        public Uri Uri { get; set; }
    }
}
