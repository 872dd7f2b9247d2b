using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using ObroLix.HELPERS.UI.Views;
using ObroLix.ProjectManagement.Views;
using BradeLia.Controllers;
using BradeLia.ViewModels;

namespace ObroLix.ProjectManagement.UI
{
    /// <summary>
    /// The Items Preview dialog's model: one grouping box per FabPro object property (named as the
    /// property, which is also the column header) and one row per group of objects that hold the
    /// same values in every checked property.
    /// </summary>
    internal class RunItemsPreviewDataModel : IViewModel
    {
        private readonly IEnumerable<FabProObject> _fabProObjects;

        public string ModelJobName { get; }

        public string ModelJobNumber { get; }

        public List<MultiSelectComboboxEntry> GroupingItems { get; }

        public ObservableCollection<FabProObjectGroupView> FabProObjects
        {
            get { return Get<ObservableCollection<FabProObjectGroupView>>(); }
            private set { SetNotify(value); }
        }

        /// <summary>
        /// Every property starts checked, as every column starts visible.
        /// </summary>
        internal RunItemsPreviewDataModel(Document doc, IEnumerable<FabProObject> fabProObjects, string modelJobName, string modelJobNumber)
        {
            _fabProObjects = fabProObjects;
            ModelJobName = modelJobName;
            ModelJobNumber = modelJobNumber;

            var properties = Enum.GetValues(typeof(FabProObjectProperty)).Cast<FabProObjectProperty>()
                .Where(p => p != FabProObjectProperty.None).ToList();
            GroupingItems = properties.Select(p => new MultiSelectComboboxEntry { ID = (int)p, Name = p.ToString(), IsChecked = true }).ToList();

            ApplyGrouping(doc, properties);
        }

        /// <summary>
        /// Rebuilds the rows: objects whose values agree in all the given properties share one row.
        /// With no property given, all the objects make one row.
        /// </summary>
        internal void ApplyGrouping(Document doc, List<FabProObjectProperty> properties)
        {
            var groups = _fabProObjects.GroupBy(o => string.Join("\u001F", properties.Select(p => getValue(o, p))));
            FabProObjects = new ObservableCollection<FabProObjectGroupView>(groups.Select(g => new FabProObjectGroupView(doc, g.ToList())));
        }

        private static string getValue(FabProObject fabProObject, FabProObjectProperty property)
        {
            switch (property)
            {
                case FabProObjectProperty.Type: return fabProObject.ObjectType_String;
                case FabProObjectProperty.JobName: return fabProObject.JobTitle;
                case FabProObjectProperty.PackageName: return fabProObject.PackageName;
                case FabProObjectProperty.SpoolName: return fabProObject.DrawingName;
                case FabProObjectProperty.Description: return fabProObject.Description;
                case FabProObjectProperty.MaterialName: return fabProObject.MaterialName;
                case FabProObjectProperty.Size: return fabProObject.Size;
                case FabProObjectProperty.Weight: return fabProObject.Weight?.ToString();
                case FabProObjectProperty.ServiceName: return fabProObject.ServiceName;
                case FabProObjectProperty.Insulation: return fabProObject.Insulation;
                case FabProObjectProperty.Length: return fabProObject.Length?.ToString();
                case FabProObjectProperty.EndPrep1: return fabProObject.EndPrep1;
                case FabProObjectProperty.EndPrep2: return fabProObject.EndPrep2;
                case FabProObjectProperty.EndPrep3: return fabProObject.EndPrep3;
                case FabProObjectProperty.EndPrep4: return fabProObject.EndPrep4;
                default: return null;
            }
        }
    }
}
