using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FieldPoints.PointManager;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.ViewModels;

namespace ObroLix.FieldPoints.PointManager.ViewModels
{
    /// <summary>
    /// One row of the Point Manager grid. The properties with a Description are the data columns:
    /// the export writes them under that description, and the import reads the same headers back.
    /// </summary>
    public abstract class FieldPointViewModel : IViewModel
    {
        /// <summary>
        /// The units the coordinates and drill sizes are shown in.
        /// </summary>
        protected LengthUnits _units = LengthUnits.DecimalFeet;

        public LengthUnits Units => _units;

        public bool IsSelected
        {
            get => Get<bool>();
            set => SetNotify(value);
        }

        public string UniqueId { get; set; }

        /// <summary>
        /// The point's number within its owner; -1 when the point has none.
        /// </summary>
        public int IdParameter
        {
            get => Get(nameof(IdParameter), null, -1);
            set => SetNotify(value);
        }

        [Description("Name")]
        public string Name
        {
            get => Get<string>();
            set => SetNotify(value);
        }

        [Description("X")]
        public Length X
        {
            get => Get<Length>();
            set => SetNotify(value, nameof(Location));
        }

        [Description("Y")]
        public Length Y
        {
            get => Get<Length>();
            set => SetNotify(value, nameof(Location));
        }

        [Description("Z")]
        public Length Z
        {
            get => Get<Length>();
            set => SetNotify(value, nameof(Location));
        }

        [Description("Type")]
        public string Type
        {
            get => Get<string>();
            set => SetNotify(value, nameof(IsTypeValid));
        }

        [Description("Description")]
        public string Description
        {
            get => Get<string>();
            set => SetNotify(value);
        }

        [Description("Status")]
        public FieldPointStatus Status
        {
            get => Get<FieldPointStatus>();
            set => SetNotify(value);
        }

        [Description("Exported Date")]
        public string ExportedDate
        {
            get => Get<string>();
            set => SetNotify(value);
        }

        [Description("Layer")]
        public string Layer
        {
            get => Get<string>();
            set => SetNotify(value);
        }

        [Description("Custom Parameter 1")]
        public string CustomParameter1
        {
            get => Get<string>();
            set => SetNotify(value);
        }

        [Description("Custom Parameter 2")]
        public string CustomParameter2
        {
            get => Get<string>();
            set => SetNotify(value);
        }

        [Description("Custom Parameter 3")]
        public string CustomParameter3
        {
            get => Get<string>();
            set => SetNotify(value);
        }

        public Length DrillDiameter
        {
            get => Get<Length>();
            set => SetNotify(value);
        }

        public Length DrillDepth
        {
            get => Get<Length>();
            set => SetNotify(value);
        }

        public string OwnerId
        {
            get => Get<string>();
            set => SetNotify(value);
        }

        public bool Nested
        {
            get => Get<bool>();
            set => SetNotify(value);
        }

        /// <summary>
        /// The name of the element the point belongs to.
        /// </summary>
        public string Host
        {
            get => Get<string>();
            set => SetNotify(value);
        }

        /// <summary>
        /// The group the grid shows the point under when grouping is on.
        /// </summary>
        public string GroupProperty
        {
            get => Get<string>();
            set => SetNotify(value);
        }

        public FieldPointVersionType VersionType
        {
            get => Get(nameof(VersionType), null, FieldPointVersionType.New);
            set => SetNotify(value, nameof(IsNewVersion));
        }

        public bool IsNewVersion => VersionType == FieldPointVersionType.New;

        public FieldPointCategory Category
        {
            get => Get<FieldPointCategory>();
            set => SetNotify(value);
        }

        public abstract FieldPointInstanceType InstanceType { get; }

        /// <summary>
        /// False when another point has the same name; set by the Point Manager's name validation.
        /// </summary>
        public bool IsUniqueName
        {
            get => Get(nameof(IsUniqueName), null, true);
            set => SetNotify(value);
        }

        /// <summary>
        /// The values of the custom columns, keyed by column.
        /// </summary>
        public Dictionary<string, FieldPointCustomPropertyViewModel> CustomProperties { get; } = new Dictionary<string, FieldPointCustomPropertyViewModel>();

        /// <summary>
        /// The coordinates in the display units.
        /// </summary>
        public virtual Point Location => new Point(X?.ConvertTo(_units) ?? 0, Y?.ConvertTo(_units) ?? 0, Z?.ConvertTo(_units) ?? 0);

        public IList<string> AvailablePointTypes => GetAvailablePointTypes();

        /// <summary>
        /// A type is valid when it is one of the types the point can take.
        /// </summary>
        public bool IsTypeValid => !string.IsNullOrEmpty(Type) && AvailablePointTypes.Contains(Type);

        /// <summary>
        /// The legacy point types, by description, without None.
        /// </summary>
        protected virtual IList<string> GetAvailablePointTypes()
        {
            return EnumExtensions.GetDescriptionMap<FieldPointType>(t => t != FieldPointType.None).Values.ToList();
        }

        /// <summary>
        /// Points are grouped by their category.
        /// </summary>
        protected virtual string GetGroupPropertyValue()
        {
            return Category.GetDescription();
        }

        /// <summary>
        /// Shows the point in the given coordinate system with the given number of decimals.
        /// </summary>
        public virtual void UpdateCoordinates(PointManagerCoordinateSystem coordinateSystem, int precision)
        {
        }

        public virtual void ChangeName(string newName) => Name = newName;

        public virtual void ChangeDescription(string newDescription) => Description = newDescription;

        public virtual void ChangeType(string newType) => Type = newType;

        public virtual void ChangeStatus(FieldPointStatus newStatus) => Status = newStatus;

        public virtual void ChangeExportedDate(string newExportedDate) => ExportedDate = newExportedDate;

        public virtual void ChangeLayer(string newLayer) => Layer = newLayer;

        public virtual void ChangeCustomParam1(string newCustomParam1) => CustomParameter1 = newCustomParam1;

        public virtual void ChangeCustomParam2(string newCustomParam2) => CustomParameter2 = newCustomParam2;

        public virtual void ChangeCustomParam3(string newCustomParam3) => CustomParameter3 = newCustomParam3;
    }
}
