/*
 * Edits the hanger naming configuration held in a Revit document. It also carries the rounding
 * configuration along when it saves. On construction it loads both configurations from the
 * document and wraps each of the five hanger-type name lists in its own draggable-settings view
 * model. Apply copies the edited lists back into the configuration object and then writes both
 * configurations as JSON into the document's extensible storage. Resets load default name sets
 * into the live child view models.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Services.Numbering;
using DirectShapeManagement.Models;
using DirectShapeManagement.Models.NamingConfigurations;
using DirectShapeManagement.ViewModels;
using DirectShapeRevitManagement.Models.NamingConfigurations;
using DirectShapeRevitManagement.Settings;
using Newtonsoft.Json;
using System.Collections.Generic;
using DirectShapeRevitManagement.ExtensibleStorage;

namespace DirectShapeRevitManagement.ViewModel
{
    public class HangerNamingRevit_ViewModel : HangerNaming_ViewModel<DraggableRevitSetting>
    {
        public Document Document { get; set; }
        public HangerNamingRevitConfiguration NamingSettings { get; set; }
        public RoundingConfiguration Rounding { get; set; }

        /// <summary>
        /// The document must be set before ReadProperties runs, because the settings are read from
        /// it and later written back to it.
        /// </summary>
        public HangerNamingRevit_ViewModel(Document doc)
        {
            Document = doc;
            NamingSettings = HangerNamingSettings.GetSettings(doc);
            Rounding = RoundingSettings.GetSettings(doc);
            ReadProperties();
        }
        
        /// <summary>
        /// Order matters here: WriteProperties first copies each child view model's Names back into
        /// NamingSettings. Without that step, SerializeJSON would save the configuration as it was
        /// first loaded.
        /// </summary>
        public override void OnApply()
        {
            WriteProperties();
            SerializeJSON();
        }

        /// <summary>
        /// A reset only replaces the names in the live child view model. The change reaches
        /// NamingSettings only when OnApply copies Names back.
        /// </summary>
        public override void ResetTrapezeSettings()
        {            
            TrapezeHangerSettings.UpdateNames(DefaultHangerRevitNamingSettings.DefaultMultipleRodHangerSettings);
        }
        public override void ResetSingleRodSettings()
        {
            SingleRodHangerSettings.UpdateNames(DefaultHangerRevitNamingSettings.DefaultSingleRodHangerSettings);
        }

        public override void ResetToughwireSettings()
        {
            ToughwireHangerSettings.UpdateNames(DefaultHangerRevitNamingSettings.DefaultToughwireHangerSettings);
        }

        public override void ResetToughwireTrapezeSettings()
        {
            ToughwireTrapezeHangerSettings.UpdateNames(DefaultHangerRevitNamingSettings.DefaultToughwireTrapezeHangerSettings);
        }

        public override void ResetStrapSettings()
        {
            StrapHangerSettings.UpdateNames(DefaultHangerRevitNamingSettings.DefaultStrapHangerSettings);
        }


        private void SerializeJSON()
        {
            // TypeNameHandling.All writes .NET type names into the JSON, so derived setting types
            // can be rebuilt as the same types when the text is read back.
            var settings = new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.All
            };

            var serializedConfiguration = JsonConvert.SerializeObject(NamingSettings, settings);
            HangersNamingConfigExtensibleStorage.Update(Document, serializedConfiguration);

            var serializedRounding = JsonConvert.SerializeObject(Rounding, settings);
            RoundingConfigExtensibleStorage.Update(Document, serializedRounding);
        }

        /// <summary>
        /// All five child view models share this one handler, so a toggle raised by any of them
        /// flips the single PopupOpened flag. Two toggles in a row cancel out.
        /// </summary>
        private void PopupToggled()
        {
            PopupOpened = !PopupOpened;
        }

        private void ReadProperties()
        {
            SingleRodHangerSettings = new HangerNamingDraggableSettingsRevit_ViewModel<DraggableRevitSetting>(NamingSettings.SingleRodHangerSettings, false);
            SingleRodHangerSettings.PopupToggled += PopupToggled;

            TrapezeHangerSettings = new HangerNamingDraggableSettingsRevit_ViewModel<DraggableRevitSetting>(NamingSettings.MultipleRodHangerSettings, true);
            TrapezeHangerSettings.PopupToggled += PopupToggled;

            ToughwireHangerSettings = new HangerNamingDraggableSettingsRevit_ViewModel<DraggableRevitSetting>(NamingSettings.ToughwireHangerSettings, false);
            ToughwireHangerSettings.PopupToggled += PopupToggled;

            ToughwireTrapezeHangerSettings = new HangerNamingDraggableSettingsRevit_ViewModel<DraggableRevitSetting>(NamingSettings.ToughwireTrapezeHangerSettings, false);
            ToughwireTrapezeHangerSettings.PopupToggled += PopupToggled;

            StrapHangerSettings = new HangerNamingDraggableSettingsRevit_ViewModel<DraggableRevitSetting>(NamingSettings.StrapHangerSettings, false);
            StrapHangerSettings.PopupToggled += PopupToggled;

            // A configuration without levels gets an empty list. WriteProperties then stores that
            // list, so the next save writes an empty list in place of null.
            Levels = NamingSettings.Levels ?? new List<LevelsAbbreviation>();
        }

        private void WriteProperties()
        {
            NamingSettings.SingleRodHangerSettings = SingleRodHangerSettings.Names;
            NamingSettings.MultipleRodHangerSettings = TrapezeHangerSettings.Names;
            NamingSettings.ToughwireHangerSettings = ToughwireHangerSettings.Names;
            NamingSettings.ToughwireTrapezeHangerSettings = ToughwireTrapezeHangerSettings.Names;
            NamingSettings.StrapHangerSettings = StrapHangerSettings.Names;
            NamingSettings.Levels = Levels;
        }
    }
}
