/*
 * Holds the plain setting groups for several module screens, shaped for Newtonsoft.Json. Property
 * initializers set the values a new instance starts with. The four groups with a Clone method copy
 * their values into a fresh instance. Only the point load clone shares state with its source,
 * because it reuses the source's collections.
 */
using DirectShapeModel.Enums;
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace DirectShapeControl.Model
{
    /// <summary>
    /// Contained setting items for the module -> Hardware screen.
    /// </summary>
    public class HardwareSettings
    {
        /// <summary>
        /// Using top nut and washer for each bolt on the point load sheet. Default is true.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool TrapezeTopNutAndWasher { get; set; } = true;

        /// <summary>
        /// Copies the single flag. Any property added to this class must also be set here, or the
        /// copy quietly takes its initializer value, which is true for TrapezeTopNutAndWasher.
        /// </summary>
        public HardwareSettings Clone()
            => new HardwareSettings { TrapezeTopNutAndWasher = TrapezeTopNutAndWasher };
    }

    /// <summary>
    /// Contained setting items for the module -> Point Loads screen.
    /// </summary>
    public class PipeSystemType
    {
        /// <summary>
        /// Pairs a pipe system type name with a fill weight percentage. Nothing here limits the
        /// percentage to any range.
        /// </summary>
        public string Name { get; set; }
        public double FillWeightPercentage { get; set; }
    }

    public class FabricationService
    {
        public string Name { get; set; }
        public double FillWeightPercentage { get; set; }
    }

    public class InsulationWeight
    {
        public string Name { get; set; }

        public double Density { get; set; }
    }

    public class ConduitMaterial
    {
        public string ConduitTypeName { get; set; }
        /// <summary>
        /// Fully qualified because ConduitMaterialName lives in DirectShapeControl.Utils.Enums, a
        /// namespace this file does not import.
        /// </summary>
        public DirectShapeControl.Utils.Enums.ConduitMaterialName ConduitMaterialName { get; set; }
    }

    public class PointLoadSettings
    {
        /// <summary>
        /// All four collections start empty rather than null, so callers can add items without a
        /// null check. ObservableCollection raises change notifications for lists bound to it.
        /// </summary>
        public ObservableCollection<ConduitMaterial> ConduitMaterials { get; set; } = new ObservableCollection<ConduitMaterial>();

        public ObservableCollection<InsulationWeight> InsulationWeights { get; set; } = new ObservableCollection<InsulationWeight>();

        public ObservableCollection<FabricationService> FabricationServices { get; set; } = new ObservableCollection<FabricationService>();

        public ObservableCollection<PipeSystemType> PipeSystemTypes { get; set; } = new ObservableCollection<PipeSystemType>();

        /// <summary>
        /// This property handles inclusion of water weight in pipe point loads.
        /// It's default value should be false.
        /// </summary>
        public bool IncludeWaterWeight { get; set; }

        /// <summary>
        /// Shallow copy: the clone holds the very same four collection objects, so adding or
        /// removing an item through the clone also changes the source. Only IncludeWaterWeight is
        /// copied by value.
        /// </summary>
        public PointLoadSettings Clone() => 
            new PointLoadSettings 
            { 
                ConduitMaterials = ConduitMaterials, 
                InsulationWeights = InsulationWeights, 
                FabricationServices = FabricationServices, 
                PipeSystemTypes = PipeSystemTypes,
                IncludeWaterWeight = IncludeWaterWeight
            };
    }

    /// <summary>
    /// Contained setting items for the module -> Hardware Attachment screen.
    /// </summary>
    public class AttachmentSettings
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool UsingCouplerJamNut { get; set; }

        /// <summary>
        /// Starts as an empty string, not null, so a fresh instance still writes this key despite
        /// the null-ignore handling.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DefaultRodToRodAttachmentCouplerName { get; set; } = string.Empty;

        /// <summary>
        /// A fresh instance uses Bolt. JSON without this key keeps that value, because the
        /// deserializer only sets the keys it finds.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public RodTopHardware HangerToHangerMode { get; set; } = RodTopHardware.Bolt;

        public AttachmentSettings Clone() =>
            new AttachmentSettings
            {
                DefaultRodToRodAttachmentCouplerName = DefaultRodToRodAttachmentCouplerName,
                HangerToHangerMode = HangerToHangerMode,
                UsingCouplerJamNut = UsingCouplerJamNut,
            };
    }

    public class AutomatedBeamDetectionSettings
    {
        /// <summary>
        /// The three tolerances and the rod extension start at 0. This class enforces no unit or
        /// range on them.
        /// </summary>
        public double AutomatedDetectionToleranceSetting { get; set; }

        public double AutomaticBeamConnectionToleranceSetting { get; set; }

        public double AutomaticBeamConnectionSingleRodToleranceSetting { get; set; }

        public double BeamClampRodExtension { get; set; }

        // Default value of false
        public bool AlwaysBeamClamp { get; set; } = false;

        // Default value of false
        public bool AlwaysWeldedBeamAttachment { get; set; } = false;

        // Default value of false
        public bool AutomatedDectection { get; set; } = false;

        // Default value of false
        public bool AutomaticBeamConnectionSettings { get; set; } = false;

        // Default value of false
        public bool TopOfBeam { get; set; } = false;


        public bool ManualAttachFunctionality { get; set; }

        // Default value false
        public bool ChangesByDockablePanelValue { get; set; } = false;

        public AutomatedBeamDetectionSettings()
        {
        }

        /// <summary>
        /// Copies all eleven properties, each a value type, so the clone is fully independent. A
        /// property added later but left out here resets to its default in the copy.
        /// </summary>
        public AutomatedBeamDetectionSettings Clone() => new AutomatedBeamDetectionSettings()
        {
            AutomatedDetectionToleranceSetting = AutomatedDetectionToleranceSetting,
            AutomaticBeamConnectionToleranceSetting = AutomaticBeamConnectionToleranceSetting,
            AutomaticBeamConnectionSingleRodToleranceSetting = AutomaticBeamConnectionSingleRodToleranceSetting,
            BeamClampRodExtension = BeamClampRodExtension,
            AlwaysBeamClamp = AlwaysBeamClamp,
            AlwaysWeldedBeamAttachment = AlwaysWeldedBeamAttachment,
            AutomatedDectection = AutomatedDectection,
            AutomaticBeamConnectionSettings = AutomaticBeamConnectionSettings,
            TopOfBeam = TopOfBeam,
            ManualAttachFunctionality = ManualAttachFunctionality,
            ChangesByDockablePanelValue = ChangesByDockablePanelValue,
        };
    }
}
