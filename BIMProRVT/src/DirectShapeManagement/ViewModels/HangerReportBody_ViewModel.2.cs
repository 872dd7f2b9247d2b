/*
 * Holds the bill-of-material sections of a hanger report as change-notifying properties: four
 * sections are plain lists and three are BillOfMaterialItem wrappers. It can be built empty or
 * copied from another body. GetValues joins the values of the seven sections into one sequence of
 * TabItems. That sequence lists Rods, Hardware, Insulation, UpperAttachment, WireLockingDevice,
 * WireComponent and then BeamClamps, which is not the order the properties are declared in, so any
 * reordering must be done in GetValues.
 */
using DirectShapeManagement.Models;
using DirectShapeManagement.Models.Settings;
using DirectShapeManagement.Utils;
using HangerWorksPro_Revit.Settings;
using BradeLia.ViewModels;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeManagement.ViewModels
{
    /// <summary>
    /// The <see cref="IViewModel"/> the holds the report body data
    /// </summary>
    /// <remarks>Body contains every data pertaining each <see cref="Hanger_ViewModel"/></remarks>
    public class HangerReportBody_ViewModel : IViewModel
    {
        /// <inheritdoc cref="BillOfMaterial_Rods"/>
        public List<BillOfMaterial_RodsSettings> BillOfMaterial_Rods { get => Get<List<BillOfMaterial_RodsSettings>>(); set => SetNotify(value); }

        /// <inheritdoc cref="BillOfMaterial_Insulation"/>
        public List<BillOfMaterial_InsulationSettings> BillOfMaterial_Insulation { get => Get<List<BillOfMaterial_InsulationSettings>>(); set => SetNotify(value); }

        /// <inheritdoc cref="BillOfMaterial_Hardware"/>
        public BillOfMaterialItem<BillOfMaterial_HardwareSettings> BillOfMaterial_Hardware { get => Get<BillOfMaterialItem<BillOfMaterial_HardwareSettings>>(); set => SetNotify(value); }

        /// <inheritdoc cref="BillOfMaterial_UpperAttachment"/>
        public BillOfMaterialItem<BillOfMaterial_UpperAttachmentSettings> BillOfMaterial_UpperAttachment { get => Get<BillOfMaterialItem<BillOfMaterial_UpperAttachmentSettings>>(); set => SetNotify(value); }

        /// <inheritdoc cref="BillOfMaterial_WireLockingDevice"/>
        public BillOfMaterialItem<BillOfMaterial_WireLockingDeviceSettings> BillOfMaterial_WireLockingDevice { get => Get<BillOfMaterialItem<BillOfMaterial_WireLockingDeviceSettings>>(); set => SetNotify(value); }

        /// <inheritdoc cref="BillOfMaterial_WireComponent"/>
        public BillOfMaterialItem<BillOfMaterial_WireComponentSettings> BillOfMaterial_WireComponent { get => Get<BillOfMaterialItem<BillOfMaterial_WireComponentSettings>>(); set => SetNotify(value); }

        /// <inheritdoc cref="BillOfMaterial_BeamClamps"/>
        public List<BillOfMaterial_BeamClampSettings> BillOfMaterial_BeamClamps { get => Get<List<BillOfMaterial_BeamClampSettings>>(); set => SetNotify(value); }

        /// <summary>
        /// Leaves every section unset, so each one has to be assigned before GetValues is called or
        /// this instance is used as a copy source.
        /// </summary>
        public HangerReportBody_ViewModel()
        {
        }

        /// <summary>
        /// Copy ctor
        /// </summary>
        /// <param name="viewModel">View model to be copied</param>
        public HangerReportBody_ViewModel(HangerReportBody_ViewModel viewModel)
        {
            // Each list section becomes a new List, so adding or removing entries on the copy
            // leaves the source list unchanged, but both lists still point to the same settings
            // objects. The List constructor throws if a source list is null.
            BillOfMaterial_Rods = new List<BillOfMaterial_RodsSettings>(viewModel.BillOfMaterial_Rods);
            // The wrapper sections are passed to BillOfMaterialItem's constructor rather than
            // shared, so the copy gets its own item instances.
            BillOfMaterial_Hardware = new BillOfMaterialItem<BillOfMaterial_HardwareSettings>(viewModel.BillOfMaterial_Hardware);
            BillOfMaterial_Insulation = new List<BillOfMaterial_InsulationSettings>(viewModel.BillOfMaterial_Insulation);
            BillOfMaterial_UpperAttachment = new BillOfMaterialItem<BillOfMaterial_UpperAttachmentSettings>(viewModel.BillOfMaterial_UpperAttachment);
            BillOfMaterial_WireLockingDevice = new BillOfMaterialItem<BillOfMaterial_WireLockingDeviceSettings>(viewModel.BillOfMaterial_WireLockingDevice);
            BillOfMaterial_WireComponent = new BillOfMaterialItem<BillOfMaterial_WireComponentSettings>(viewModel.BillOfMaterial_WireComponent);
            BillOfMaterial_BeamClamps = new List<BillOfMaterial_BeamClampSettings>(viewModel.BillOfMaterial_BeamClamps);
        }

        /// <summary>
        /// Gets the values of every bill of material
        /// </summary>
        /// <returns>The values as <see cref="ZalraVel.Excel.TabItem"/>s</returns>
        public IEnumerable<ZalraVel.Excel.TabItem> GetValues() => BillOfMaterial_Rods.GetListOfValues()
            .Concat(BillOfMaterial_Hardware.GetListOfValues())
            .Concat(BillOfMaterial_Insulation.GetListOfValues())
            .Concat(BillOfMaterial_UpperAttachment.GetListOfValues())
            .Concat(BillOfMaterial_WireLockingDevice.GetListOfValues())
            .Concat(BillOfMaterial_WireComponent.GetListOfValues())
            .Concat(BillOfMaterial_BeamClamps.GetListOfValues());
    } // class
} // namespace
