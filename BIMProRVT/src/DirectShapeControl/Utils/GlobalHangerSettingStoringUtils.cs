/*
 * Loads and saves the global hanger settings as a JSON file beside the add-in assembly. It keeps
 * the last loaded or applied copy in a static field that every instance shares. GetSettings reads
 * the file through the base class only while that cache is empty, then hands out clones of the
 * cached object. An instance built with the refresh flag first rebuilds the cached point-load
 * lists from the active Revit document, so they match its current conduit types, insulation
 * specifications, fabrication services and piping system types. SaveSettings replaces the cache
 * and writes the file, while ApplySettings replaces only the cache.
 */
using DirectShapeControl.Model;
using DirectShapeControl.Static;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using BradeLia.Revit.Application;
using FabricationService = DirectShapeControl.Model.FabricationService;

namespace DirectShapeControl.Utils
{
    internal class GlobalHangerSettingStoringUtils : SettingsStoringUtils<GlobalHangerSettings>
    {
        /// <summary>
        /// Set once by the static constructor; it stays null when the assembly folder cannot be
        /// resolved.
        /// </summary>
        private static readonly string _globalHangerSettings_Path;
        /// <summary>
        /// Static, so every instance reads and writes the same object; it is filled on the first
        /// GetSettings call, later replaced only by ApplySettings or SaveSettings, and never reread
        /// from disk.
        /// </summary>
        private static GlobalHangerSettings _last_retrieved_settings;
        /// <summary>
        /// When true, every GetSettings call on this instance rebuilds the point-load lists from
        /// the active document before cloning.
        /// </summary>
        private bool _toRefreshPointLoadSettings;

        static GlobalHangerSettingStoringUtils()
        {
            string dllFolder = System.IO.Path.GetDirectoryName(typeof(GlobalHangerSettingStoringUtils).Assembly.Location);
            if (dllFolder != null)
                _globalHangerSettings_Path = System.IO.Path.Combine(dllFolder, Constants.Names.GLOBAL_HANGER_SETTINGS_FILE);
        }

        public GlobalHangerSettingStoringUtils(bool toRefreshPointLoadSettings = false)
        {
            _toRefreshPointLoadSettings = toRefreshPointLoadSettings;
        }

        protected override GlobalHangerSettings DefaultSettings => new GlobalHangerSettings();
        protected override string Path => _globalHangerSettings_Path;
        protected override JsonConverter Settings => null;

        /// <summary>
        /// The file is read only while the cache is empty, so a file changed on disk afterwards is
        /// not seen by any instance.
        /// </summary>
        internal override GlobalHangerSettings GetSettings()
        {
            if (_last_retrieved_settings == null)
                _last_retrieved_settings = base.GetSettings();

            if (_toRefreshPointLoadSettings)
                RefreshPointLoadSettings();

            // A clone is returned so callers can edit their copy freely; edits reach the cache
            // only through ApplySettings or SaveSettings.
            return _last_retrieved_settings.Clone();
        }

        /// <summary>
        /// Writes straight into the cached object, so the rebuilt lists also show up for later
        /// instances without the flag. Needs an active UI document.
        /// </summary>
        private void RefreshPointLoadSettings()
        {
            Document document = RevitRunTime.UiApp.ActiveUIDocument.Document;

            // A conduit type with no stored entry gets RMC as its material; stored entries for
            // types no longer in the document are dropped.
            _last_retrieved_settings.PointLoadSettings.ConduitMaterials = MergeSettings(
                GetConduitTypeNames(document),
                _last_retrieved_settings.PointLoadSettings.ConduitMaterials,
                name => new ConduitMaterial
                {
                    ConduitTypeName = name,
                    ConduitMaterialName = Utils.Enums.ConduitMaterialName.RMC
                },
                item => item.ConduitTypeName);

            // New insulation specifications start at density 1.0, and new fabrication services and
            // piping system types at 100 percent fill.
            _last_retrieved_settings.PointLoadSettings.InsulationWeights = MergeSettings(
                GetInsulationSpecificationNames(document),
                _last_retrieved_settings.PointLoadSettings.InsulationWeights,
                name => new InsulationWeight { Name = name, Density = 1.0 },
                item => item.Name);

            _last_retrieved_settings.PointLoadSettings.FabricationServices = MergeSettings(
                GetFabricationServiceNames(document),
                _last_retrieved_settings.PointLoadSettings.FabricationServices,
                name => new FabricationService { Name = name, FillWeightPercentage = 100 },
                item => item.Name);

            _last_retrieved_settings.PointLoadSettings.PipeSystemTypes = MergeSettings(
                GetPipingSystemTypeNames(document),
                _last_retrieved_settings.PointLoadSettings.PipeSystemTypes,
                name => new PipeSystemType { Name = name, FillWeightPercentage = 100 },
                item => item.Name);
        }

        /// <summary>
        /// The result follows the order and content of names: each name reuses the stored item with
        /// that name or gets a default. For example, names [A, B] and stored [A with density 2, C]
        /// give [A with density 2, B from defaultFactory], and C is left out.
        /// </summary>
        private ObservableCollection<T> MergeSettings<T>(
            IEnumerable<string> names,
            IEnumerable<T> retrievedItems,
            Func<string, T> defaultFactory,
            Func<T, string> getName)
        {

            // Stored items must have distinct, non-null names, since ToDictionary throws on a
            // repeated or null key.
            var retrievedDict = retrievedItems.ToDictionary(getName, item => item);

            return new ObservableCollection<T>(
                names.Select(name => retrievedDict.TryGetValue(name, out var item) ? item : defaultFactory(name))
            );
        }

        private List<string> GetPipingSystemTypeNames(Document doc)
        {
            return new FilteredElementCollector(doc)
                .OfClass(typeof(PipingSystemType))
                .Cast<PipingSystemType>()
                .Select(q => q.Name)
                .OrderBy(q => q)
                .ToList();
        }

        private List<string> GetFabricationServiceNames(Document doc)
        {
            FabricationConfiguration fabConfig = FabricationConfiguration.GetFabricationConfiguration(doc);

            // With no configuration the empty list makes MergeSettings clear FabricationServices.
            if (fabConfig == null)
                return new List<string>();

            return fabConfig
                .GetAllUsedServices()
                .ToList()
                .Select(q => q.Name)
                .OrderBy(q => q)
                .ToList();
        }

        private IList<string> GetConduitTypeNames(Document doc)
        {
            return new FilteredElementCollector(doc)
                .OfClass(typeof(ConduitType))
                .Select(q => q.Name)
                .OrderBy(q => q)
                .Distinct()
                .ToList();
        }

        private IList<string> GetInsulationSpecificationNames(Document doc)
        {
            List<string> insulationNames = new List<string>();

            // Insulation specifications are read per fabrication part, so one sample part is taken
            // from ductwork and one from hanger rod insulation; either may be null when the
            // document has none.
            List<FabricationPart> fabParts = new List<FabricationPart>
                                             {
                                                 new FilteredElementCollector(doc)
                                                     .OfClass(typeof(FabricationPart))
                                                     .OfCategory(BuiltInCategory.OST_FabricationDuctwork)
                                                     .Cast<FabricationPart>()
                                                     .FirstOrDefault(),

                                                 new FilteredElementCollector(doc)
                                                     .OfClass(typeof(FabricationPart))
                                                     .OfCategory(BuiltInCategory.OST_FabricationHangerRodInsulation)
                                                     .Cast<FabricationPart>()
                                                     .FirstOrDefault()
                                             };

            foreach (FabricationPart fabPart in fabParts)
            {
                if (fabPart != null)
                    insulationNames.AddRange(GetInsulationSpecificationNames(fabPart));
            }

            // Both sample parts can report the same specification, hence Distinct before sorting.
            return insulationNames.Distinct().OrderBy(q => q).ToList();
        }

        private IList<string> GetInsulationSpecificationNames(FabricationPart fabPart)
        {
            if (fabPart == null)
                return new List<string>();

            FabricationConfiguration fabConfig = FabricationConfiguration.GetFabricationConfiguration(fabPart.Document);

            if (fabConfig == null || fabPart == null)
                return new List<string>();

            // The configuration reports integer ids, which are turned into names below; null or
            // empty names are skipped.
            IList<int> fabPartSpecificationNamesId = fabConfig.GetAllInsulationSpecifications(fabPart);

            List<string> fabPartSpecificationNames = new List<string>();

            foreach (int fabPartId in fabPartSpecificationNamesId)
            {
                string fabPartSpecificationName = fabConfig.GetInsulationSpecificationName(fabPartId);
                if (!string.IsNullOrEmpty(fabPartSpecificationName))
                    fabPartSpecificationNames.Add(fabPartSpecificationName);
            }

            return fabPartSpecificationNames;
        }

        /// <summary>
        /// The shared cache is updated before writing, so later GetSettings calls return the saved
        /// values without reading the file.
        /// </summary>
        internal override void SaveSettings(GlobalHangerSettings placeHangers_Settings)
        {
            ApplySettings(placeHangers_Settings);
            base.SaveSettings(placeHangers_Settings);
        }

        /// <summary>
        /// Replaces only the in-memory cache with a clone and leaves the file untouched, which lets
        /// a caller switch settings for a while and restore them later.
        /// </summary>
        internal void ApplySettings(GlobalHangerSettings placeHangers_Settings)
        {
            _last_retrieved_settings = placeHangers_Settings.Clone();
        }
    }
}
