/*
 * Turns a Revit element into a BIMItem, with each subclass supplying the element test and the
 * fields for its content type. Build fills the item in a fixed order: first the content-type flag,
 * then the internal default properties, then the shared user-facing properties, and last the
 * subclass's SetCustomProperties, which can therefore overwrite anything set before it. Code
 * holding an IBIMItemBuilder reaches UseBuilder and Build through explicit interface members that
 * forward to the internal ones. Wherever GetProperty returns null, the matching field is left
 * null.
 */
using BradeLia.Revit.PropertyData;
using static BradeLia.Revit.PropertyData.PropDefs;
using PriraFen.Controllers_2_5;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;

namespace ContentManager_Revit.BradeLiaFab.BIMItemBuilders
{
    internal abstract partial class BIMItemBuilder<T> : IBIMItemBuilder
    {
        internal BIMItemBuilder(ContentManager.Settings.ContentManagerSettings settings)
        {
            this.ContentManagerSettings = settings;
        }

        /// <summary>
        /// Decides whether this builder handles the element; subclasses implement it, and callers
        /// reach it through IBIMItemBuilder.UseBuilder.
        /// </summary>
        abstract internal bool UseBuilder(Autodesk.Revit.DB.Element element);
        /// <summary>
        /// Fills the fields particular to the content type; Build calls it last, and only when the
        /// new BIMItem is a T.
        /// </summary>
        abstract internal void SetCustomProperties(T bimItem, Autodesk.Revit.DB.Element element);

        /// <summary>
        /// Chooses which flag setContentTypeFlag raises on each built item.
        /// </summary>
        abstract public ContentType ContentType { get; }
        internal ContentManager.Settings.ContentManagerSettings ContentManagerSettings { get; }

        /// <summary>
        /// These explicit interface members forward to the internal UseBuilder and Build, so code
        /// holding an IBIMItemBuilder gets the same behaviour as the class itself.
        /// </summary>
        bool IBIMItemBuilder.UseBuilder(Autodesk.Revit.DB.Element element) => this.UseBuilder(element);
        BIMItem IBIMItemBuilder.Build(Autodesk.Revit.DB.Element element) => this.Build(element);

        /// <summary>
        /// A new item flagged with this builder's content type, holding the element's default and
        /// common properties and then the properties particular to the content type.
        /// </summary>
        internal BIMItem Build(Autodesk.Revit.DB.Element element)
        {
            var item = new BIMItem();
            setContentTypeFlag(item);
            setNonUserFacingProperties(item, element);
            setCommonUserFacingProperties(item, element);
            // The pattern test is true only when a BIMItem can be viewed as T, for example when T
            // is BIMItem itself or a type that BIMItem derives from or implements; for any other T
            // the custom step is skipped and the item carries only the common fields.
            if (item is T customItem)
            {
                // This runs after the common setters, so any value it assigns replaces the one
                // read above.
                SetCustomProperties(customItem, element);
            }

            return item;
        }

        void setContentTypeFlag(BIMItem item)
        {
            // Each listed content type sets exactly one flag to 1, and Material marks the item as
            // bomable; any other content type falls to the default branch and leaves every flag at
            // the value a new BIMItem starts with.
            switch (this.ContentType)
            {
                case BradeLiaFab.BIMItemBuilders.ContentType.ConduitBend: item.IsConduitBendFlag = 1; break;
                case BradeLiaFab.BIMItemBuilders.ContentType.Cut: item.IsCutFlag = 1; break;
                case BradeLiaFab.BIMItemBuilders.ContentType.Joint: item.IsJointFlag = 1; break;
                case BradeLiaFab.BIMItemBuilders.ContentType.Material: item.IsBomableFlag = 1; break;

                default: return;
            }
        }

        /// <summary>
        /// Text fields take DisplayValue, while typed fields cast Value with as, so a value of
        /// another runtime type becomes null rather than throwing, for example a boxed long where
        /// int? is expected.
        /// </summary>
        BIMItem setNonUserFacingProperties(BIMItem item, Autodesk.Revit.DB.Element element)
        {
            item.Alias  = BradeLiaFabDefaults.Alias.GetProperty( element )?.DisplayValue;
            item.Area = BradeLiaFabDefaults.Area.GetProperty( element )?.DisplayValue;
            item.BIMFileName = BradeLiaFabDefaults.BIMFileName.GetProperty( element )?.DisplayValue;
            item.BIMFilePath = BradeLiaFabDefaults.BIMFilePath.GetProperty( element )?.DisplayValue;
            item.BoughtOutFlag = BradeLiaFabDefaults.BoughtOut.GetProperty( element )?.Value as int?;
            item.CategoryName = BradeLiaFabDefaults.CategoryName.GetProperty( element )?.DisplayValue;
            item.CID = BradeLiaFabDefaults.CID.GetProperty( element )?.Value as int?;
            item.CloudModelGuid = BradeLiaFabDefaults.CloudModelGuid.GetProperty( element )?.DisplayValue;
            item.CloudProjectGuid = BradeLiaFabDefaults.CloudProjectGuid.GetProperty( element )?.DisplayValue;
            item.ContentName = BradeLiaFabDefaults.ContentName.GetProperty( element )?.DisplayValue;
            // Coordinates are kept only when Value is a List of CoordinateModel; any other
            // collection type yields null.
            item.Coordinates = BradeLiaFabDefaults.Coordinates.GetProperty( element )?.Value as List<Elements.CoordinateModel>;
            item.DrawingColorArgb = BradeLiaFabDefaults.DrawingColorArgb.GetProperty( element )?.DisplayValue;
            item.DrawingName = BradeLiaFabDefaults.DrawingName.GetProperty( element )?.DisplayValue;
            item.ElementId = BradeLiaFabDefaults.ElementId.GetProperty( element )?.DisplayValue;
            item.ElementType = BradeLiaFabDefaults.BIMElementType.GetProperty( element )?.DisplayValue;
            item.FormType = BradeLiaFabDefaults.FormType.GetProperty( element )?.DisplayValue;
            item.GloballyUniqueId = BradeLiaFabDefaults.GloballyUniqueId.GetProperty( element )?.DisplayValue;
            item.InsulationArea = BradeLiaFabDefaults.InsulationArea.GetProperty( element )?.Value as double?;
            item.InsulationSpecification = BradeLiaFabDefaults.InsulationSpecification.GetProperty( element )?.DisplayValue;
            item.JobId = BradeLiaFabDefaults.JobId.GetProperty( element )?.Value as int?;
            item.MepType = BradeLiaFabDefaults.MEPType.GetProperty( element )?.DisplayValue;
            item.PackageId = BradeLiaFabDefaults.PackageId.GetProperty( element )?.Value as int?;
            item.PartGuid = BradeLiaFabDefaults.PartGuid.GetProperty( element )?.DisplayValue;
            item.ProductCode = BradeLiaFabDefaults.ProductCode.GetProperty( element )?.DisplayValue;
            item.SourceName = BradeLiaFabDefaults.SourceName.GetProperty( element )?.DisplayValue;
            item.Status = BradeLiaFabDefaults.Status.GetProperty( element )?.DisplayValue;
            item.TagEndCoordinate = BradeLiaFabDefaults.TagEndCoordinate.GetProperty( element )?.Value as Elements.CoordinateModel;
            item.TagNumber = BradeLiaFabDefaults.TagNumber.GetProperty( element )?.DisplayValue;
            item.UniqueId = BradeLiaFabDefaults.UniqueId.GetProperty( element )?.DisplayValue;
            item.VersionNumber = BradeLiaFabDefaults.VersionNumber.GetProperty( element )?.DisplayValue;

            return item;
        }

        /// <summary>
        /// The shared user-facing fields are read by the same rules: text comes from DisplayValue,
        /// and numbers come from Value through as-casts that turn a missing property or a
        /// mismatched type into null.
        /// </summary>
        void setCommonUserFacingProperties(BIMItem item, Autodesk.Revit.DB.Element element)
        {
            item.Description = PropDefs.BIMPro.m_description.GetProperty( element )?.DisplayValue;
            item.Gauge = PropDefs.BIMPro.m_gauge.GetProperty( element )?.Value as double?;
            item.Insulation = PropDefs.BIMPro.m_insulation_name.GetProperty( element )?.DisplayValue;
            item.InsulationGauge = PropDefs.BIMPro.m_insulation_gauge.GetProperty( element )?.Value as double?;
            item.Length = PropDefs.BIMPro.m_length.GetProperty( element )?.Value as double?;
            item.Manufacturer = PropDefs.BIMPro.m_manufacturer.GetProperty( element )?.DisplayValue;
            item.MaterialAbbrv = PropDefs.BIMPro.m_material_abbreviation.GetProperty( element )?.DisplayValue;
            // MaterialGauge is read as int?, while Gauge and InsulationGauge are read as double?,
            // so each value must be stored with the matching numeric type to survive the cast.
            item.MaterialGauge = PropDefs.BIMPro.m_part_material_gauge.GetProperty( element )?.Value as int?;
            item.MaterialName = PropDefs.BIMPro.m_material_name.GetProperty( element )?.DisplayValue;
            item.MaterialThickness = PropDefs.BIMPro.m_part_material_thickness.GetProperty( element )?.Value as double?;
            item.Notes = PropDefs.BIMPro.m_notes.GetProperty( element )?.DisplayValue;
            item.ServiceAbbreviation = PropDefs.BIMPro.m_service_abbreviation.GetProperty( element )?.DisplayValue;
            item.ServiceName = PropDefs.BIMPro.m_service_name.GetProperty( element )?.DisplayValue;
            item.ServiceType = PropDefs.BIMPro.m_service_type.GetProperty( element )?.DisplayValue;
            item.Size = PropDefs.BIMPro.m_size.GetProperty( element )?.DisplayValue;
            item.Specification = PropDefs.BIMPro.m_specification.GetProperty( element )?.DisplayValue;
            item.SpecificationAbbreviation = PropDefs.BIMPro.m_specification_abbreviation.GetProperty( element )?.DisplayValue;
            item.Weight = PropDefs.BIMPro.m_weight.GetProperty( element )?.Value as double?;
        }
    }
}
