/*
 * Writes the wire-related parameters of a hanger DirectShape from a CableHangerSettings, reading
 * only the left wire model. The class is abstract, so a derived assigner such as the cable strap
 * one calls AssignWireParameters after its own base assignment. The method first looks up every
 * target parameter through HangerSettingsParameters. It then takes the first rod point and the
 * rounded wire length, writes the values, and finishes by emptying the hardware parameters.
 */
using DirectShapeControl;
using DirectShapeControl.DirectShapeUtils;
using DirectShapeControl.Model;
using DirectShapeControl.Utils;
using DirectShapeManagement.Models;
using BradeLia.Revit.Extensions;
using Autodesk.Revit.DB;
using System.Linq;

using DirectShapeControl.Extensions;
using DirectShapeModel;
using DirectShapeModel.Hangers.Settings;
using DirectShapeRevitManagement.Settings;
using DirectShapeParameters.TagsAssigners;

namespace DirectShapeParameters.ParametersAssigners.Base
{ 
    /// <summary>
    /// Abstract base that adds a shared wire-parameter step to ParametersAssigner, for hanger types
    /// hung on a single wire.
    /// </summary>
    public abstract class ToughwireParametersAssigner : ParametersAssigner
    {
        #region Methods

        /// <summary>
        /// Virtual, so a derived assigner can replace the whole wire step. Most lookups pass the
        /// first entry ([0]) of a parameter-name list, while the quantity and wire-component
        /// lookups pass a single name.
        /// </summary>
        protected virtual void AssignWireParameters(DirectShape directShape, CableHangerSettings settings)

        {
            // One wire is counted per hanger, so the quantity parameter always receives 1.
            int quantity = 1;
            // Rounding rules are read per document and used only for the wire length below.
            RoundingConfiguration roundingConfiguration = RoundingSettings.GetSettings(directShape.Document);
            Parameter anchorParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hangers_Anchor_Name[0]);
            Parameter anchorCatalogParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hangers_Anchor_Name_Catalog[0]);
            Parameter hangerQuantityParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Wire_Quantity);
            Parameter hangersPointNameParam = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hangers_Point_Name[0]);
            Parameter hangersPointDescriptionParam = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hangers_Point_Description[0]);
            Parameter wireLockingDeviceParam = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Toughwire_Locking_Device[0]);
            Parameter wireLockingDeviceCatalogParam = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Toughwire_Locking_Device_Catalog[0]);
            Parameter wireAecessoryParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Toughwire_Attachment[0]);
            Parameter wireAccessoryCatalogParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Toughwire_Attachment_Catalog[0]);
            Parameter anchorLeftWireLengthParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Toughwire_Length[0]);
            Parameter wireSizeParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Toughwire_Size[0]);
            // Only the left wire is used. When it is null, every null-conditional read below
            // yields null or the empty-string fallback, and the length becomes 0.
            TrapezeWireModel leftWireModel = settings.LeftWire;
            // Only the first rod point is used. If there is none, the point name and description
            // are written as null.
            PointData rodData = HangerParametersUtils.GetRodsPointData(directShape).FirstOrDefault();

            // The raw TotalLength goes through the rod rounding rule from the document's
            // configuration. With no left wire, the length is 0 and RoundingUtils is not called.
            double lengthLeftWire = leftWireModel != null ? RoundingUtils.GetRodRoundedLength(roundingConfiguration, leftWireModel.TotalLength) : 0;
            // The quantity is written whether or not a left wire exists.
            hangerQuantityParameter.Set(quantity);

            // The anchor description and catalog name fall back to an empty string, so these two
            // parameters get "" rather than null.
            anchorParameter.Set(leftWireModel?.WirePrimaryAnchorDimensions?.Description ?? string.Empty);
            anchorCatalogParameter.Set(leftWireModel?.PrimaryAnchor?.NameCatalog ?? string.Empty);
            hangersPointNameParam.Set(rodData?.Name);
            hangersPointDescriptionParam.Set(rodData?.Description);
            
            // The wire component parameter is looked up and set in one step; no local is kept for
            // it.
            HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Wire_Component).Set(leftWireModel?.WireComponent);
            wireLockingDeviceParam.Set(leftWireModel?.WireLockingDevice);
            wireLockingDeviceCatalogParam.Set(leftWireModel?.WireLockingDeviceSKU);
            // setting wire accesory name and catalog
            string wireSecondaryAnchorDescription = leftWireModel?.WireSecondaryAnchorDimensions?.Description;
            // The accessory fields use SetOrClear with the secondary anchor's description and
            // name, unlike the neighbouring fields, which use Set.
            wireAecessoryParameter.SetOrClear(wireSecondaryAnchorDescription);

            string wireSecondaryAnchorName = leftWireModel?.WireSecondaryAnchorDimensions?.Name;
            wireAccessoryCatalogParameter.SetOrClear(wireSecondaryAnchorName);


            wireSizeParameter.Set(leftWireModel?.WireSize);
            // The length parameter receives the rounded value from above, not TotalLength itself.
            anchorLeftWireLengthParameter.Set(lengthLeftWire);


            // Runs last, after every wire value has been written.
            ParametersAssignerUtils.SetHardwareParametersEmpty(directShape, settings);
        }

        #endregion
    }
}
