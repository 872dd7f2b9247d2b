// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum PrintRange { Select }

    public class DWGExportOptions
    {
    }

    public class DXFExportOptions
    {
    }

    public class IFCExportOptions
    {
    }

    public class PDFExportOptions
    {
        public string FileName { get; set; } = string.Empty;
    }

    /// <summary>A PDF export setting saved in the document under its name.</summary>
    public class ExportPDFSettings : Element
    {
        internal PDFExportOptions Options { get; set; } = new PDFExportOptions();

        public static IList<string> ListNames(Document document) =>
            document.Elements.OfType<ExportPDFSettings>().Select(s => s.Name).ToList();

        public static ExportPDFSettings FindByName(Document document, string name) =>
            document.Elements.OfType<ExportPDFSettings>().FirstOrDefault(s => s.Name == name);

        public PDFExportOptions GetOptions() => new PDFExportOptions { FileName = Options.FileName };
    }

    /// <summary>The print settings of a document: the range, and the view/sheet sets.</summary>
    public class PrintManager
    {
        public PrintRange PrintRange { get; set; }

        public ViewSheetSetting ViewSheetSetting { get; } = new ViewSheetSetting();

        public bool Apply() => true;

        /// <summary>Nothing is sent to a printer.</summary>
        public bool SubmitPrint() => true;
    }

    /// <summary>The current view/sheet set and the sets saved under a name.</summary>
    public class ViewSheetSetting
    {
        internal Dictionary<string, ViewSet> SavedSets { get; } = new Dictionary<string, ViewSet>();

        public ViewSheetSet CurrentViewSheetSet { get; set; } = new ViewSheetSet();

        public bool SaveAs(string newName)
        {
            SavedSets[newName] = CurrentViewSheetSet.Views;
            return true;
        }

        public bool Save()
        {
            SavedSets[CurrentViewSheetSet.Name] = CurrentViewSheetSet.Views;
            return true;
        }
    }

    public class ViewSheetSet : Element
    {
        public ViewSet Views { get; set; }
    }
}
