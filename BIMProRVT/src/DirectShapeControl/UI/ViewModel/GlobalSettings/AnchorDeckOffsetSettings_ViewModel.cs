/*
 * Exposes an anchor deck offset setting for editing. The model keeps the value as a plain number,
 * and the view model presents and accepts it as an inch length. It also offers an image and a
 * close command that only raises Closed, leaving the response to the owner.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using DirectShapeControl.Model;
using BradeLia.Maths.Units;
using BradeLia.UI.Extensions;
using static BradeLia.UI.Extensions.EmbeddedResource;
using BradeLia.ViewModels;
using EvteRex.Commands;

namespace DirectShapeControl.UI.ViewModel.GlobalSettings
{
    public class AnchorDeckOffsetSettings_ViewModel : IViewModel, ViewModel<AnchorDeckOffsetSettings>
    {
        public EventHandler Closed;
        public Model.AnchorDeckOffsetSettings Model => Settings;
        public Model.AnchorDeckOffsetSettings Settings { get; }


        public ImageSource DeckOffsetImg => DeckOffset.BitmapImage;
        public Length DeckOffsetLength
        {
            // Reads the stored number as a fractional feet-and-inches length, takes its
            // decimal-inch value and rewraps that as fractional inches.
            get => new Length(new Length(Settings.DeckOffset, LengthUnits.FractionalFootInches)[LengthUnits.DecimalInches], LengthUnits.FractionalInches);
            set
            {
                // An empty entry (NaN) is stored as zero; otherwise the model keeps the value in
                // decimal feet, which the getter then reads back.
                Settings.DeckOffset = double.IsNaN(value.Value) ? 0 : value[LengthUnits.DecimalFeet];

                NotifyPropertyChanged(nameof(DeckOffsetLength));
            }
        }


        public ICommand CloseCommand { get; private set; }

        public AnchorDeckOffsetSettings_ViewModel(AnchorDeckOffsetSettings settings)
        {
            Settings = settings;
            CloseCommand = new Command(obj => { Closed?.Invoke(this, null); });
        }
    }
}
