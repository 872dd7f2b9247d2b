/*
 * Builds the Revit-side data model for hanger placement from a fabrication configuration, the
 * selected straight elements and the open document. The constructor pulls the
 * service-to-hanger-button pairs, derives a hanger-to-services map, the hanger buttons per
 * service, the loaded family symbols whose family names are in FamilyFilePath.FamilyNames, and the
 * service, material and ancillary kit name lists. It then loads the placement rules from the XML
 * settings and calls PostProcessDataModel. Each list property raises OnPropertyChanged when
 * assigned. SerializeRulesToSettings later writes the edited rules back to the settings file with
 * their images embedded.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using ObroLix.HELPERS.Creation;
using ObroLix.Hangers.DataModel;
using ObroLix.Hangers.Views;

using BradeLia.Revit.Data;
using BradeLia.UI.Extensions;
using BradeLia.XMLSettings;

using ZalraVel.Hangers;

using SydeNor.Data;

namespace ObroLix.Hangers
{
    internal class HangerPlacementDataModel_Revit : IHangerPlacementDataModel
    {
        private List<string> _modelServices;
        private List<string> _selectedServices;
        private List<string> _modelMaterials;
        private List<string> _selectedMaterials;
        private List<string> _modelHangerRods;
        private List<HangerServicesView> _selectedHangers;

        /// <summary>
        /// Filled in the constructor from the straights and the pair data, and flattened by
        /// getHangerViews into one view per distinct hanger.
        /// </summary>
        public Dictionary<FabricationService, List<FabricationServiceButton>> HangerFabricationButtonsByService;
        /// <summary>
        /// Holds only families whose name is in _braterioFamilyNames, grouped by family name; it
        /// stays null if construction cancels early.
        /// </summary>
        public Dictionary<string, List<FamilySymbol>> BrateRioHangerFamilySymbolsByFamilyName;
        /// <summary>
        /// Set when the fabrication configuration yields no service and hanger button data, in
        /// which case the other members are left unset.
        /// </summary>
        public bool IsCancelled; 
        public bool IsSaveAndClose;
        private Document _doc;
        private BIMProElementPool _elementPool;

        public override List<string> ModelServices
        {
            get => _modelServices;
            set
            {
                _modelServices = value ;
                OnPropertyChanged(nameof(ModelServices));
            }
        }

        public override List<string> ServicesFromElementSelection
        {
            get => _selectedServices;
            set
            {
                _selectedServices = value ;
                OnPropertyChanged(nameof(ServicesFromElementSelection));
            }
        }

        public override List<string> ModelMaterials
        {
            get => _modelMaterials;
            set
            {
                _modelMaterials = value ;
                OnPropertyChanged(nameof(ModelMaterials));
            }
        }

        public override List<string> MaterialsFromElementSelection
        {
            get => _selectedMaterials;
            set
            {
                _selectedMaterials = value ;
                OnPropertyChanged(nameof(MaterialsFromElementSelection));
            }
        }

        public override List<string> ModelHangerRods
        {
            get => _modelHangerRods;
            set
            {
                _modelHangerRods = value ;
                OnPropertyChanged(nameof(ModelHangerRods));
            }
        }

        public override List<HangerServicesView> ValidHangersForElementSelection
        {
            get => _selectedHangers;
            set
            {
                _selectedHangers = value ;
                OnPropertyChanged(nameof(ValidHangersForElementSelection));
            }
        }
        public override Dictionary<string, HashSet<string>> HangerToServicesMap { get; set; }

        /// <summary>
        /// Created lazily on first read with a null element list and then reused; it returns null
        /// while no document is set.
        /// </summary>
        internal BIMProElementPool ElementPool
        {
            get
            {
                if (_elementPool == null && _doc != null)
                {
                    _elementPool = new BIMProElementPool(_doc, (List<Element>)null);
                }

                return _elementPool;
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this set is ready for the family
        /// symbol filter below.
        /// </summary>
        private HashSet<string> _braterioFamilyNames = new HashSet<string>(FamilyFilePath.FamilyNames.Distinct());

        public HangerPlacementDataModel_Revit(FabricationConfiguration fabConfig,
            SettingsXML<HangerPlacementSettings> settings, List<Element> straights, Document doc)
           
        {
            // Order: Services+Accepted Hangers -> Element Accepted Services/Materials/Ancillary Kits -> PlacementRules
            Settings = settings;

            _doc = doc;
            var allHangerServiceAndButtonData = HangerHelpers.GetFabricationServiceAndHangerButtonPairs(fabConfig);
            // A null result ends construction at once, so callers should check IsCancelled before
            // using any other member.
            if (allHangerServiceAndButtonData == null)
            {
                IsCancelled = true;
                return;
            }

            // This map must exist before getHangerViews runs, because each view looks up its
            // services here by hanger name.
            HangerToServicesMap = HangerHelpers.GetHangerToAssociatedServicesMap(allHangerServiceAndButtonData);
            HangerFabricationButtonsByService = HangerHelpers.GetHangerFabricationServiceButtons(fabConfig, straights, allHangerServiceAndButtonData);


            // Group all braterio hanger family symbols by name
            BrateRioHangerFamilySymbolsByFamilyName = new FilteredElementCollector(doc)
                .OfClass(typeof(FamilySymbol))
                .OfType<FamilySymbol>()
                .Where(p => _braterioFamilyNames.Contains(p.FamilyName))
                .GroupBy(p => p.FamilyName)
                .ToDictionary(p => p.Key, p => p.ToList());

            ValidHangersForElementSelection = getHangerViews(HangerFabricationButtonsByService);

            var allServices = fabConfig.GetAllLoadedServices();

            ModelServices = allServices
                .Select(x => x.Name)
                .ToList();


            // With no straights selected, this holds the same list instance as ModelServices.
            ServicesFromElementSelection = straights.Any() ? HangerHelpers.GetServices(fabConfig, straights) : ModelServices;

            var allMaterialIds = fabConfig.GetAllMaterials(null);
            // Distinct is applied because several material ids can map to one name, and no
            // materials gives an empty list.
            ModelMaterials = allMaterialIds.Any() ? allMaterialIds.Select(x => fabConfig.GetMaterialName(x)).Distinct().ToList() : new List<string>();

            // A null result from the selection is replaced by an empty list, while an empty
            // selection falls back to ModelMaterials.
            MaterialsFromElementSelection = straights.Any() ? HangerHelpers.GetElementMaterials(fabConfig, straights) ?? new List<string>() : ModelMaterials;


           var ancillaryKitIds = HangerHelpers.GetAncillaryKitIds(fabConfig);
            // Assigned through the backing field, so no property change notification is raised for
            // this list.
            _modelHangerRods = HangerHelpers.GetValidAncillaryKitNames(fabConfig, ancillaryKitIds);

            // PostProcessDataModel runs last, after every list and the rules are in place.
            HangerPlacementRules = new BIMProSettingsCollection<HangerPlacementRule>(Settings.XMLSettings.HangerPlacementRules);
            PostProcessDataModel();

        }

        /// <summary>
        /// Distinct works on the (name, base64 image) pair, so a hanger listed under two services
        /// with the same image gives one view, while a differing image gives two views with the
        /// same name.
        /// </summary>
        private List<HangerServicesView> getHangerViews(Dictionary<FabricationService, List<FabricationServiceButton>> fabricationButtonsByService) =>
            fabricationButtonsByService
            .SelectMany(x => x.Value)
            .Select(x => (x.Name, x.GetImage().AsBytes().AsBase64()))
            .Distinct()
            .Select(hangerButton =>
            new HangerServicesView()
            {
                HangerName = hangerButton.Item1,
                IsBearerHanger = HangerUtilities.CanSupportMultiRun(hangerButton.Item1),
                ImageBase64 = hangerButton.Item2,
                AvailableServices = HangerToServicesMap[hangerButton.Item1] ?? new HashSet<string>(),

            }).ToList();

        /// <summary>
        /// The XMLSettings object is replaced by a new one that holds only the current rules, and
        /// each hanger image is set before SerializeToXML so the images are written out.
        /// </summary>
        public override void SerializeRulesToSettings()
        {
            // for each item in hanger rules set image base64.
            // Instead of trying to make braterio images reachable via rest api (no), just serialize the image and pop it into the xml
            Settings.XMLSettings = new HangerPlacementSettings() { HangerPlacementRules = HangerPlacementRules.ToList() };
            Settings.XMLSettings.HangerPlacementRules.ForEach(p => p.Hanger.SetImageBase64());
            Settings.SerializeToXML();
        }
    }
}
