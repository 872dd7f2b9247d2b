using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Extensions;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.XMLSettings;
using ViewFrames_Revit.Sheets;

namespace ObroLix.ProjectManagement
{
    /// <summary>
    /// The Cloud Spooling upload dialog's model: the 3D views of the model to choose from (the
    /// views chosen last time come back checked), the job assigned to the model and the spool sheet
    /// settings that decide how the items are read.
    /// </summary>
    internal class UploadDataDataModel_Revit
    {
        private readonly Document _doc;
        private readonly SettingsXML<UploadDataSettings> _settings;

        internal SpoolSheetSettings SpoolSheetSettings { get; }

        /// <summary>
        /// The id of the job assigned to the model; 0 when none is.
        /// </summary>
        internal int JobId { get; }

        public string JobName { get; }

        public string ModelName { get; }

        /// <summary>
        /// One entry per 3D view of the model (templates left out), by name.
        /// </summary>
        public ObservableCollection<ViewView> SpoolingViewViews { get; }

        internal UploadDataDataModel_Revit(Document doc, SettingsXML<UploadDataSettings> settings)
        {
            _doc = doc;
            _settings = settings;
            SpoolSheetSettings = SpoolSheetSettings.GetFromModelOrUser(doc);

            var job = doc.GetAssignedJob();
            JobId = job?.Id ?? 0;
            JobName = job?.JobName;
            ModelName = doc.Title;

            var savedViews = settings.XMLSettings.SpoolingViewViews ?? new List<ViewView>();
            SpoolingViewViews = new ObservableCollection<ViewView>(get3DViews()
                .Select(p => p.Name)
                .Distinct()
                .OrderBy(p => p)
                .Select(p => new ViewView { ViewName = p, IsSelected = savedViews.Any(s => s.ViewName == p && s.IsSelected) }));
        }

        /// <summary>
        /// Keeps the checked views for the next upload from this model.
        /// </summary>
        internal void SaveSettings()
        {
            _settings.XMLSettings.SpoolingViewViews = SpoolingViewViews.Where(p => p.IsSelected).ToList();
            _settings.SerializeToXML();
        }

        /// <summary>
        /// The 3D views whose names are checked.
        /// </summary>
        internal List<View3D> GetViewsToUpload()
        {
            var selectedNames = SpoolingViewViews.Where(p => p.IsSelected).Select(p => p.ViewName).ToList();
            return get3DViews().Where(p => selectedNames.Contains(p.Name)).ToList();
        }

        /// <summary>
        /// The elements visible in any of the views that belong to a spoolable category, each once.
        /// </summary>
        internal List<ElementId> GetElementIdsToUpload(List<View3D> views)
        {
            return views
                .SelectMany(view => new FilteredElementCollector(_doc, view.Id).WhereElementIsNotElementType().ToElements())
                .Where(p => p.Category != null && CategoryHelpers.AssemblyCategories.Contains((BuiltInCategory)p.Category.Id.GetValue_Integer()))
                .Select(p => p.Id)
                .Distinct()
                .ToList();
        }

        private List<View3D> get3DViews()
        {
            return new FilteredElementCollector(_doc).OfClass(typeof(View3D)).Cast<View3D>().Where(p => !p.IsTemplate).ToList();
        }
    }
}
