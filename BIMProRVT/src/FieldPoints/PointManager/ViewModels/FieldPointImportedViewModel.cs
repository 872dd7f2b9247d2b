using System.Collections.Generic;
using FieldPoints.PointManager;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;

namespace ObroLix.FieldPoints.PointManager.ViewModels
{
    /// <summary>
    /// A point read from an import file. The Imported* values come from the file; the others
    /// are those of the model point with the same name, when there is one.
    /// </summary>
    public class FieldPointImportedViewModel : FieldPointViewModel
    {
        public override FieldPointInstanceType InstanceType => FieldPointInstanceType.Family;

        public Length ImportedX { get => Get<Length>(); set => SetNotify(value, nameof(ImportedLocation)); }

        public Length ImportedY { get => Get<Length>(); set => SetNotify(value, nameof(ImportedLocation)); }

        public Length ImportedZ { get => Get<Length>(); set => SetNotify(value, nameof(ImportedLocation)); }

        public string ImportedDescription { get => Get<string>(); set => SetNotify(value); }

        public string ImportedType { get => Get<string>(); set => SetNotify(value); }

        public FieldPointStatus ImportedStatus { get => Get<FieldPointStatus>(); set => SetNotify(value); }

        public Dictionary<string, FieldPointCustomPropertyViewModel> ImportedCustomProperties { get; } = new Dictionary<string, FieldPointCustomPropertyViewModel>();

        /// <summary>
        /// The imported coordinates in the display units; a missing coordinate counts as 0.
        /// </summary>
        public Point ImportedLocation => new Point(ImportedX?.ConvertTo(_units) ?? 0, ImportedY?.ConvertTo(_units) ?? 0, ImportedZ?.ConvertTo(_units) ?? 0);

        /// <summary>
        /// An imported point is placed at its imported coordinates.
        /// </summary>
        public override Point Location => ImportedLocation;

        /// <summary>
        /// Takes the values of the model point this imported point updates.
        /// </summary>
        public void SetModelData(FieldPointViewModel modelPoint)
        {
            _units = modelPoint.Units;
            UniqueId = modelPoint.UniqueId;
            IdParameter = modelPoint.IdParameter;
            Name = modelPoint.Name;
            X = modelPoint.X?.Clone();
            Y = modelPoint.Y?.Clone();
            Z = modelPoint.Z?.Clone();
            Type = modelPoint.Type;
            Description = modelPoint.Description;
            Status = modelPoint.Status;
            OwnerId = modelPoint.OwnerId;
            Nested = modelPoint.Nested;
            Host = modelPoint.Host;
            VersionType = modelPoint.VersionType;
            Category = modelPoint.Category;
            foreach (var customProperty in modelPoint.CustomProperties)
            {
                CustomProperties[customProperty.Key] = customProperty.Value;
            }
        }

        /// <summary>
        /// Shows the model and imported coordinates in the given units.
        /// </summary>
        public void UpdateLengtUnits(LengthUnits units)
        {
            _units = units;
            foreach (var length in new[] { X, Y, Z, ImportedX, ImportedY, ImportedZ })
            {
                if (length != null)
                {
                    length.Units = units;
                }
            }

            NotifyPropertyChanged(nameof(Location));
            NotifyPropertyChanged(nameof(ImportedLocation));
        }
    }
}
