/*
 * Wraps one ColorSelection for WPF binding. Each getter reads straight from the model, and each
 * setter writes through NotifyPropertyChanged, which applies the change and announces it under
 * that property's name. The constructor keeps the caller's object rather than a copy, so edits
 * made here change the shared ColorSelection. ColorDisplay and TransparencyDisplay are text
 * derived from other properties, and the setters of those properties announce them again.
 */
using System.Windows.Controls;
using System.Xml.Serialization;

using ZalraVel;

using BradeLia.ViewModels;

using Newtonsoft.Json;

using BradeLia.XMLSettings;
using System.Drawing;

namespace EvteRex.DataModels.Colors
{
    public class ColorSelection_ViewModel : IViewModel, ViewModel<ColorSelection>
    {
        /// <summary>
        /// This is internal, so only this assembly can replace the wrapped model, while Model
        /// exposes it read-only.
        /// </summary>
        internal ColorSelection ColorSelection { get; set; }

        public ColorSelection Model
        {
            get 
            {
                
                return ColorSelection; 
            }
        }

        public bool IsSelected
        {
            get 
            { 
                return Model.IsSelected; 
            }
            set 
            {
                NotifyPropertyChanged(() => { Model.IsSelected = value; }, nameof(IsSelected));
            }
        }

        public string Identifier
        {
            get 
            { 
                return Model.Identifier; 
            }
            set 
            {
                NotifyPropertyChanged(() => { Model.Identifier = value; }, nameof(Identifier));
            }
        }

        public Color ColorValue
        {
            get 
            { 
                return Model.ColorValue; 
            }
            set 
            {
                NotifyPropertyChanged(() => { Model.ColorValue = value; }, nameof(ColorValue));
                // Raised after the model write, so bindings to the hex text read it again from the
                // new color.
                NotifyPropertyChanged(nameof(ColorDisplay), null);
            }
        }

        public string ColorDisplay
        {
            get
            {
                return ToHex(Model.ColorValue);
            }
            set
            {
                SetNotify(value);
            }
        }

        public bool ColorLines
        {
            get 
            { 
                return Model.ColorLines; 
            }
            set 
            {
                NotifyPropertyChanged(() => { Model.ColorLines = value; }, nameof(ColorLines));
            }
        }

        public bool ColorSurface
        {
            get 
            { 
                return Model.ColorSurface; 
            }
            set 
            {
                NotifyPropertyChanged(() => { Model.ColorSurface = value; }, nameof(ColorSurface));
            }
        }

        public int Transparency
        {
            get 
            { 
                return Model.Transparency;
            }
            set 
            {
                NotifyPropertyChanged(() => { Model.Transparency = value; }, nameof(Transparency));
                // The display text is computed from Transparency, so it has to be announced again
                // after the value changes.
                NotifyPropertyChanged(nameof(TransparencyDisplay), null);
            }
        }

        public string TransparencyDisplay
        {
            get
            {
                // A transparency of 0 shows as "<Override>", and any other value such as 40 shows
                // as "40 %".
                if (Model.Transparency == 0)
                {
                    return "<Override>";
                }
                else
                {
                    return $"{Model.Transparency} %";
                }
            }
            set
            {
                SetNotify(value);
            }
        }

        public ColorSelection_ViewModel(ColorSelection colorSelection)
        {
            ColorSelection = colorSelection;
        }

        /// <summary>
        /// Each channel becomes two uppercase hex digits and alpha is left out, so R=255, G=128,
        /// B=0 gives "#FF8000".
        /// </summary>
        private static string ToHex(Color c) => $"#{c.R:X2}{c.G:X2}{c.B:X2}";
    }
}
