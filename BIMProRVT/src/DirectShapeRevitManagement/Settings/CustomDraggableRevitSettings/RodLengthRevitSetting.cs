/*
 * Formats a hanger's rod length as a name segment. The length is rounded with the document's
 * rounding settings, shown in fractional inches, and spaces are turned into underscores.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeManagement.Models.SettingsConfiguration;
using DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings;
using DirectShapeRevitManagement.Models.NamingConfigurations;
using BradeLia.Maths.Units;
using System.Linq;

namespace DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings
{
    internal class RodLengthRevitSetting : DraggableRevitSetting
    {
        public RodLengthRevitSetting() :
            base(DraggableSettings.RodLength)
        {
        }

        public RodLengthRevitSetting(RodLengthRevitSetting example) :
            base(example)
        {
        }



        public override string GetValue(DirectShape shape, HangerSettings settings, HangerNamingRevitConfiguration namingSettings)
        {
            var document = shape.Document;
            // The rounded number is wrapped as a feet-and-inches length so it can be converted.
            // The converted number is then wrapped again as fractional inches, so that
            // DisplayValue uses the inch format.
            var lengthValue = new Length(GetRodLength(document, settings), LengthUnits.FractionalFootInches);

            return new Length(lengthValue.ConvertTo(LengthUnits.FractionalInches), LengthUnits.FractionalInches).DisplayValue.Replace(" ", "_");
        }

        /// <summary>
        /// Mono hangers use their single rod, and trapeze hangers use their first rod. A trapeze
        /// with no rods, or any other settings type, gives 0, which still goes through rounding.
        /// </summary>
        private double GetRodLength(Document document, HangerSettings settings)
        {
            var length = 0.0;

            if (settings is MonoHangerSettings monoHanger)
            {
                length = monoHanger.Rod.Length;
            }
            else if (settings is TrapezeHangerSettings trapezeHanger)
            {
                var rod = trapezeHanger.Rods.FirstOrDefault();
                length = rod != null ? rod.Length : 0;
            }

            return DirectShapeControl.DirectShapeUtils.RoundingUtils.GetRodRoundedLength(RoundingSettings.GetSettings(document), length);
        }
    }
}
