using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Utils;
using DirectShapeManagement.Models.NamingConfigurations;
using DirectShapeModel.Hangers.Settings;
using DirectShapeRevitManagement.Models.NamingConfigurations;
using DirectShapeRevitManagement.Settings;
using DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;

namespace DirectShapeParameters
{
    /// <summary>
    /// Builds hanger names from the document's hanger naming settings, token by token. The hangers
    /// of the document are kept in a cache, so a number increment token can find the numbers its
    /// prefix already uses; the cache is cleared when the document closes.
    /// </summary>
    public static class HangerNamesCreator
    {
        private static readonly Dictionary<ElementId, HangerParameter_ViewModel> _hangers = new Dictionary<ElementId, HangerParameter_ViewModel>();

        private static Document _document;

        /// <summary>
        /// The name the naming settings give this hanger. The default token lists are used while
        /// default naming is on, the configured ones otherwise. When checkAutoNamingPlacement is set
        /// and naming on placement is switched off, the hanger keeps the name it has.
        /// </summary>
        public static string GetName(DirectShape directShape, HangerSettings settings, HangerNamingRevitConfiguration namingSettings = null, bool checkAutoNamingPlacement = true)
        {
            namingSettings ??= HangerNamingSettings.GetSettings(directShape.Document);
            if (checkAutoNamingPlacement && namingSettings?.AutoNamingPlacement?.Value == false)
            {
                return directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Name).AsStringSafe();
            }

            LoadCache(directShape.Document);

            // The hanger itself is taken out while its name is built, so its old number does not
            // count as taken.
            _hangers.Remove(directShape.Id);
            var hangerViewModel = HangerParameter_ViewModel.Create(directShape);

            bool useDefaultNaming = namingSettings?.UseDefaultNaming ?? true;
            var tokens = GetTokens(settings, namingSettings, useDefaultNaming);
            var name = UserDefinedNameBuilder.Build(tokens, (token, prefix) =>
            {
                if (token is NumberIncrementSetting numberIncrement)
                {
                    return numberIncrement.GetValue(hangerViewModel, prefix, namingSettings);
                }

                return (token as DraggableRevitSetting)?.GetValue(directShape, settings, namingSettings) ?? token.GetDefaultTokenValue();
            });

            if (hangerViewModel != null)
            {
                hangerViewModel.Name = name;
                hangerViewModel.IsDefaultName = useDefaultNaming;
                _hangers[directShape.Id] = hangerViewModel;
            }

            return name;
        }

        /// <summary>
        /// Names the hangers again, in one transaction, and gives back the same rows with their new
        /// names.
        /// </summary>
        public static IEnumerable<HangerParameter_ViewModel> Rename(Document doc, IEnumerable<HangerParameter_ViewModel> hangers)
        {
            var renamed = hangers.Where(hanger => hanger?.DirectShape != null).ToList();
            var namingSettings = HangerNamingSettings.GetSettings(doc);

            doc.WrapInTransaction(() =>
            {
                foreach (var hanger in renamed)
                {
                    var name = GetName(hanger.DirectShape, HangerParametersUtils.GetHangerProperties(hanger.DirectShape), namingSettings, false);
                    hanger.DirectShape.GetHangerParameter(HangerSettingsParameters.Hanger_Name)?.Set(name);
                    hanger.Name = name;
                    hanger.IsDefaultName = namingSettings?.UseDefaultNaming ?? true;
                    if (hanger.ReportHeader != null)
                    {
                        hanger.ReportHeader.Name = name;
                    }
                }
            }, "Auto rename hangers");

            return renamed;
        }

        /// <summary>
        /// The cached hangers whose name starts with the prefix.
        /// </summary>
        public static List<HangerParameter_ViewModel> ReceiveHangers(string prefix)
        {
            return _hangers.Values.Where(hanger => hanger.Name?.StartsWith(prefix ?? string.Empty) == true).ToList();
        }

        /// <summary>
        /// Drops a deleted hanger from the cache, so its name no longer counts as taken.
        /// </summary>
        public static bool TryRemoveFromCache(ElementId id)
        {
            return id != null && _hangers.Remove(id);
        }

        public static void ClearCache()
        {
            _hangers.Clear();
            _document = null;
        }

        /// <summary>
        /// Reads the hangers of the document into the cache the first time it is named from.
        /// </summary>
        private static void LoadCache(Document document)
        {
            if (_document != null && _document.Equals(document))
            {
                return;
            }

            ClearCache();
            _document = document;
            foreach (var shape in document.GetAllDirectShapeHangers())
            {
                var viewModel = HangerParameter_ViewModel.Create(shape);
                if (viewModel != null)
                {
                    _hangers[shape.Id] = viewModel;
                }
            }
        }

        /// <summary>
        /// The token list for the kind of hanger: toughwire hangers, toughwire trapezes, straps,
        /// hangers on several rods, or single rod hangers.
        /// </summary>
        private static IEnumerable<DraggableRevitSetting> GetTokens(HangerSettings settings, HangerNamingRevitConfiguration namingSettings, bool useDefaultNaming)
        {
            ObservableCollection<DraggableRevitSetting> Pick(ObservableCollection<DraggableRevitSetting> configured, ObservableCollection<DraggableRevitSetting> defaults)
                => useDefaultNaming || configured == null || configured.Count == 0 ? defaults : configured;

            switch (settings)
            {
                case CableHangerSettings _:
                    return Pick(namingSettings?.ToughwireHangerSettings, DefaultHangerRevitNamingSettings.DefaultToughwireHangerSettings);
                case CableUnistrutHangerSettings _:
                    return Pick(namingSettings?.ToughwireTrapezeHangerSettings, DefaultHangerRevitNamingSettings.DefaultToughwireTrapezeHangerSettings);
                case DuctStrapHangerSettings _:
                case RoundStrapHangerSettings _:
                    return Pick(namingSettings?.StrapHangerSettings, DefaultHangerRevitNamingSettings.DefaultStrapHangerSettings);
                case MultiHangerSettings _:
                case TwoRodsSinglePipeHangerSettings _:
                    return Pick(namingSettings?.MultipleRodHangerSettings, DefaultHangerRevitNamingSettings.DefaultMultipleRodHangerSettings);
                default:
                    return Pick(namingSettings?.SingleRodHangerSettings, DefaultHangerRevitNamingSettings.DefaultSingleRodHangerSettings);
            }
        }
    }
}
