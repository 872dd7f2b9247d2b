/*
 * Exposes point-load settings for binding. The weight, system type, service and material lists and
 * the water-weight flag all read from and write to the wrapped PointLoadSettings, and the close
 * command only raises Closed.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using DirectShapeControl.Model;
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;
using EvteRex.Commands;

namespace DirectShapeControl.UI.ViewModel.GlobalSettings
{
    public class PointLoadViewModel : IViewModel, ViewModel<PointLoadSettings>
    {
        public EventHandler Closed;
        public Model.PointLoadSettings Model => Settings;
        public Model.PointLoadSettings Settings { get; }

        /// <summary>
        /// The getter hands back the model's own ObservableCollection, so items added or removed
        /// through the view change the model directly. The setter is only needed to swap in a whole
        /// new collection, which is why it raises a notice.
        /// </summary>
        public ObservableCollection<InsulationWeight> InsulationWeights
        {
            get
            {
                return Settings.InsulationWeights;
            }
            set
            {
                Settings.InsulationWeights = value;
                NotifyPropertyChanged(nameof(InsulationWeights));
            }
        }

        public ObservableCollection<PipeSystemType> PipeSystemTypes
        {
            get
            {
                return Settings.PipeSystemTypes;
            }
            set
            {
                Settings.PipeSystemTypes = value;
                NotifyPropertyChanged(nameof(PipeSystemTypes));
            }
        }

        public ObservableCollection<FabricationService> FabricationServices
        {
            get
            {
                return Settings.FabricationServices;
            }
            set
            {
                Settings.FabricationServices = value;
                NotifyPropertyChanged(nameof(FabricationServices));
            }
        }

        public ObservableCollection<ConduitMaterial> ConduitMaterials
        {
            get
            {
                return Settings.ConduitMaterials;
            }
            set
            {
                Settings.ConduitMaterials = value;
                NotifyPropertyChanged(nameof(ConduitMaterials));
            }
        }

        /// <summary>
        /// Toggling this writes straight to the model with no apply step.
        /// </summary>
        public bool IncludeWaterWeight
        {
            get
            {
                return Settings.IncludeWaterWeight;
            }
            set
            {
                Settings.IncludeWaterWeight = value;
                NotifyPropertyChanged(nameof(IncludeWaterWeight));
            }
        }

        public ICommand CloseCommand { get; private set; }

        /// <summary>
        /// Settings is get-only and set here once, so every property keeps pointing at this one
        /// model object.
        /// </summary>
        public PointLoadViewModel(Model.PointLoadSettings settings)
        {
            Settings = settings;
            CloseCommand = new Command(obj => { Closed?.Invoke(this, null); });
        }
    }
}
