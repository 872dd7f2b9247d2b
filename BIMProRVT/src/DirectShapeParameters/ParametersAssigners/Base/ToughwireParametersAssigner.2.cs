/*
 * Fills a direct shape's toughwire hanger parameters from the left wire of cable hanger settings.
 * AssignWireParameters first looks up every target parameter and then derives a rounded length and
 * the first rod point. It then writes the values and finishes by clearing the hardware parameters
 * through ParametersAssignerUtils. Only settings.LeftWire is read, and the wire quantity is always
 * written as 1.
 */
using DirectShapeModel.Hangers.Settings;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.DirectShapeUtils;
using DirectShapeControl.Model;
using DirectShapeControl.Utils;
using DirectShapeModel;
using DirectShapeParameters.TagsAssigners;
using DirectShapeRevitManagement;
using DirectShapeRevitManagement.Settings;
using BradeLia.Revit.Extensions;

namespace DirectShapeParameters.ParametersAssigners.Base
{
    /// <summary>
    /// Abstract base for single-toughwire hangers; the only thing it adds to ParametersAssigner is
    /// the shared wire step.
    /// </summary>
    public abstract class ToughwireParametersAssigner : ParametersAssigner
    {
        /// <summary>
        /// Virtual and instance-level, so a subclass can replace it, and any caller such as
        /// CableStrapHangerParametersAssigner.Assign must also be an instance method.
        /// </summary>
        protected virtual void AssignWireParameters(DirectShape directShape, CableHangerSettings settings)
        {
            // Fixed at one wire, since no right wire is read anywhere in this method.
            var numberOfWires = 1;
            // Rounding settings come from the element's own document, so the rounded length
            // follows that model's settings.
            var roundingSettings = RoundingSettings.GetSettings(directShape.Document);

            var wireAnchorNameParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hangers_Anchor_Name[0]);
            var wireAnchorNameCatalogParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hangers_Anchor_Name_Catalog[0]);
            var wireQuantityParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Wire_Quantity);
            
            var wirePointName = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hangers_Point_Name[0]);
            var wirePointDescriptionParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hangers_Point_Description[0]);

            var toughwireDeviceParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Toughwire_Locking_Device[0]);
            var toughwireDeviceCatalogParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Toughwire_Locking_Device_Catalog[0]);
            var toughwireAttachmentParameter =  HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Toughwire_Attachment[0]);
            var toughwireAttachmentCatalogParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Toughwire_Attachment_Catalog[0]);
            var toughwireLengthParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Toughwire_Length[0]);
            var toughwireSizeParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Toughwire_Size[0]);

            var leftToughwireModel = settings.LeftWire;
            
            // Only the first rod point is used; with no points FirstOrDefault gives null, and the
            // point name and description are then set from null.
            var pointData = HangerParametersUtils.GetRodsPointData(directShape).FirstOrDefault();
            // Without a left wire the length is 0, so such a hanger still gets a quantity of 1 and
            // a length of 0.
            var rodLength = leftToughwireModel != null ? RoundingUtils.GetRodRoundedLength(roundingSettings, leftToughwireModel.TotalLength) : 0;

            wireQuantityParameter.Set(numberOfWires);

            // Anchor name and catalog fall back to an empty string when any link in the chain is
            // null, unlike the other wire values below.
            wireAnchorNameParameter.Set(leftToughwireModel?.WirePrimaryAnchorDimensions?.Description ?? string.Empty);
            wireAnchorNameCatalogParameter.Set(leftToughwireModel?.PrimaryAnchor?.NameCatalog ?? string.Empty);
            wirePointName.Set(pointData?.Name);
            wirePointDescriptionParameter.Set(pointData?.Description);
            HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Wire_Component).Set(leftToughwireModel?.WireComponent);
            
            toughwireDeviceParameter.Set(leftToughwireModel?.WireLockingDevice);
            toughwireDeviceCatalogParameter.Set(leftToughwireModel?.WireLockingDeviceSKU);
            var wireAttachment = leftToughwireModel?.WireSecondaryAnchorDimensions?.Description;
            // The two attachment values are the only ones in this method written with SetOrClear
            // rather than Set.
            toughwireAttachmentParameter.SetOrClear(wireAttachment);
            var wireAttachmentCatalog = leftToughwireModel?.WireSecondaryAnchorDimensions?.Name;
            toughwireAttachmentCatalogParameter.SetOrClear(wireAttachmentCatalog);
            
            toughwireSizeParameter.Set(leftToughwireModel?.WireSize);
            toughwireLengthParameter.Set(rodLength);
            
            // Runs last, after all wire values are written.
            ParametersAssignerUtils.SetHardwareParametersEmpty(directShape, settings);
        }
    }
}
