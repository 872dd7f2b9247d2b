/*
 * Gathers values from a set of Revit elements that are fabrication parts, shows them in a
 * change-tracked table, and writes edited values back to the model. The constructor turns each
 * part into a FabData holding one FabDataValue per custom data item, ancillary field, dimension
 * and connector field. It then builds a TrackedTable with one keyed row per part but no value
 * columns. LoadDataIntoTrackedTable adds one column per property name on demand and links each
 * FabDataValue to its cell. SaveData reads those linked cells for modified columns, so a
 * property's column must be loaded before its edits can be saved.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Dimensions_Revit;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using BradeLia;
using BradeLia.Data;
using BradeLia.Logging;
using BradeLia.Maths.Units;
using BradeLia.Revit.Data;
using BradeLia.Revit.ElementDistillation;
using PriraFen.Data;
using CydeVio.TrackChanges;
using RevitDevelopmentMethod.ObroLix.HELPERS.FabParts;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using ABI = Autodesk.Revit.Attributes;
using ADB = Autodesk.Revit.DB;
using ADBF = Autodesk.Revit.DB.Fabrication;
using ADBP = Autodesk.Revit.DB.Plumbing;
using ADBS = Autodesk.Revit.DB.Structure;
using ADM = Autodesk.Revit.DB.Mechanical;
using AER = Autodesk.Revit.Exceptions;
using AUI = Autodesk.Revit.UI;
using AUIS = Autodesk.Revit.UI.Selection;

namespace ObroLix.DrawingAndProductivity
{
    #region Model
    /// <summary>
    /// Table model over fabrication parts, with each row identified by the part's ElementId stored
    /// in the key column.
    /// </summary>
    internal class Revit_FabricationPropertiesData : DataModel.IFabricationPropertiesDataModel
    {
        #region local
        /// <summary>
        /// Key column that holds each row's ElementId; it is passed to TrackedTable as the primary
        /// key column and is the column rows are matched on.
        /// </summary>
        private const string ElementIdColumnName = "#HIDE#ElementId";
        private BIMProElementPool _elementPool;
        #endregion

        #region Overrides
        public override TrackedTable FabricationTrackedTable { get; set; }
        public override bool AllowShowInModel => true;
        /// <summary>
        /// Distinct property names across all parts, in order of first appearance; filled by the
        /// constructor and used as the candidate column names.
        /// </summary>
        public override List<string> Properties { get; set; }
        #endregion

        #region Properties
        internal List<FabData> AllFabData { get; set; }
        #endregion

        #region Methods
        public override void ShowSelectedItemInModel()
        {
            // Each selected row's primary key is cast to ElementId; a key of another type becomes
            // null in the list.
            List<ElementId> ids = FabricationTrackedTable
                .Tracked_SelectedRows
                .Select(x => x.PK.Value as ElementId)
                .ToList();

            if (ids != null && ids.Any())
            {
                uiDoc.ShowElements(ids);
                try
                {
                    var filter = new ISel();
                    var refer = ids.Select(x => new Reference(document.GetElement(x))).ToList();
                    // Starts a pick session with the selected elements preselected and a filter
                    // that accepts anything, which keeps them highlighted until the user presses
                    // Esc. Esc ends the pick with an exception that the catch absorbs, and in that
                    // case SetElementIds below is skipped.
                    uiDoc.Selection.PickObjects(
                        AUIS.ObjectType.Nothing,
                        filter,
                        "Temporary view of selected items from Fabrication Properties. Esc to return.",
                        refer);
                    uiDoc.Selection.SetElementIds(ids);
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// Writes every modified cell of every modified row back to its part inside one
        /// transaction. Rows go back to Unmodified only after a successful commit. If anything
        /// throws, the whole transaction is rolled back and the rows keep their Modified status, so
        /// the next save tries again.
        /// </summary>
        public override void SaveData()
        {
            using (var transaction = new ADB.Transaction(document, "Updating Fabrication Part Properties"))
            {
                try
                {
                    transaction.Start();
                    foreach (var modifiedTrackedRow in FabricationTrackedTable.Tracked_GetTrackedRowsByStatus(TrackedStatus.Modified))
                    {
                        var _fabData = AllFabData.Where(x => x.ElementId == modifiedTrackedRow.PK.Value as ElementId).FirstOrDefault();
                        var modifiedColumns = modifiedTrackedRow.Tracked_GetTrackedItemsByStatus(TrackedStatus.Modified)?.Select(x => x.ColumnName);
                        // Column names equal FabDataValue.PropertyName because
                        // LoadDataIntoTrackedTable names each column after the property it loads.
                        var updateableProperties = _fabData.FabProperties.Where(x => modifiedColumns.Contains(x.PropertyName)).ToList();
                        updateableProperties.ForEach(x => SetValue(x));
                    }
                    if (transaction.Commit() == ADB.TransactionStatus.Committed)
                    {
                        // Statuses are cleared in a second pass so they change only once Revit has
                        // accepted the changes.
                        foreach (var modifiedTrackedRow in FabricationTrackedTable.Tracked_GetTrackedRowsByStatus(TrackedStatus.Modified))
                        {
                            modifiedTrackedRow.Tracked_SetRowStatus(TrackedStatus.Unmodified);
                        }
                    }
                }
                catch (Exception ex)
                {
                    transaction.RollBack();
                    Log.Instance.Error(ex);
                }
            }
        }

        /// <summary>
        /// Adds a column for one property name and fills it for every row. Nothing happens when
        /// there is no data or the column already exists, so repeated calls with the same name do
        /// nothing. A part that lacks the property gets a read-only placeholder; for example, if
        /// only part A has "Dimension Data\nWidth", part B's cell in that column shows "&lt;No Data
        /// Avaiable&gt;".
        /// </summary>
        public override void LoadDataIntoTrackedTable(string property)
        {
            if (AllFabData.Any() && !FabricationTrackedTable.Columns.Contains(property))
            {
                FabricationTrackedTable.Columns.Add(property, typeof(TrackedItem));
                foreach (var _fabData in AllFabData)
                {
                    // Finds the row for this part by comparing the key column's ElementId.
                    var fabRow = FabricationTrackedTable.Tracked_Rows
                        .Where(x => x.Tracked_GetTrackedItemByColumn(ElementIdColumnName).Value as ElementId == _fabData.ElementId).FirstOrDefault();
                    if (fabRow != null)
                    {
                        var fprop = _fabData.FabProperties
                            .Where(x => x.PropertyName == property)
                            .FirstOrDefault();
                        TrackedItem trackedValue = fprop != null
                            ? new TrackedItem(fprop.Value, fabRow, fprop.PropertyName, TrackedStatus.Unmodified)
                            { IsEditable = fprop.IsEditable }
                            : new TrackedItem("<No Data Avaiable>", fabRow, property, TrackedStatus.Unmodified)
                            { IsEditable = false };
                        fabRow[property] = trackedValue;

                        // SaveData and the setters read the edited value through this link; an
                        // unlinked property has no cell to read from.
                        if (fprop != null)
                            fprop.TrackedItem = trackedValue;

                        // The row's overall status is recomputed now that it holds a new cell.
                        fabRow.Tracked_ComputeRowStatus();
                    }
                }
            }
        }
        #endregion

        #region Constructors
        private UIDocument uiDoc { get; }
        private Document document => uiDoc.Document;

        /// <summary>
        /// Gets and caches a BIMProElementPool for this document.
        /// </summary>
        internal BIMProElementPool ElementPool
        {
            // The pool is created on first access and reused afterwards. It is null while the
            // document is null.
            get
            {
                if (_elementPool == null && document != null)
                {
                    _elementPool = new BIMProElementPool(document, (List<Element>)null);
                }
                return _elementPool;
            }
        }

        internal Revit_FabricationPropertiesData(UIDocument _uiDoc, List<Element> _elements)
        {
            uiDoc = _uiDoc;

            #region Data Fetching
            // Custom data definitions come from the document's fabrication configuration and are
            // then looked up on each part.
            var _config = FabricationConfiguration.GetFabricationConfiguration(document);
            var customDataIds = FabricationParts.GetAllPartCustomData_Safe(_config);

            AllFabData = new List<FabData>();

            foreach (var _element in _elements)
            {
                // Create can return null; such elements are skipped, as is any element that is not
                // a FabricationPart.
                BIMProElement_Revit bProEl = BIMProElement_Revit.Create(_element, ElementPool);
                if (bProEl != null)
                {
                    Element e = bProEl.Element;
                    if (e is FabricationPart part)
                    {
                        var _fabData = new FabData(part);

                        var modelItems = customDataIds
                            .Select(x => CustomDataModelExtensions.CreateCustomDataModel(part, x))
                            .Where(x => x != null)
                            .ToList();

                        // Custom data entries keep the default isEditable of true, so they are the
                        // editable cells besides modifiable dimensions. Their names are prefixed
                        // with the category and a line break.
                        modelItems
                            .ForEach(x => _fabData.FabProperties.Add(new FabDataValue(_fabData, x, FabDataType.CustomData, $"Custom Data\n{x.Name}", x.Value)));

                        // Ancillary fields are read by reflection from these property names. A
                        // name that the ancillary model lacks yields a null value through the
                        // null-conditional calls. Every ancillary cell is read-only.
                        var hangerProps = new List<string>()
                        {
                            "Name",
                            "Length",
                            "Depth",
                            "Width",
                            "Quantity",
                            "Support",
                            "Usage Type",
                            "Hanger Rod Kit"
                        };

                        var ancillaryDatas = part.GetPartAncillaryUsage()
                            .Select(x => AncillaryModelExtensions.CreateAncillaryModel(x, _config))
                            .Where(x => x != null)
                            .ToList();

                        foreach (var adata in ancillaryDatas)
                        {
                            foreach (var hp in hangerProps)
                            {
                                var val = adata.GetType()?.GetProperty(hp)?.GetValue(adata);
                                _fabData.FabProperties.Add(new FabDataValue(_fabData, adata, FabDataType.AncillaryData, $"Ancillary\n{adata.Name} {hp}", val, false));
                            }
                        }

                        // Dimensions
                        var dimdatas = part.GetDimensions()
                            .Select(x => DimensionModel_Revit.Create(part, x))
                            .Where(x => x != null).ToList();

                        foreach (var dimData in dimdatas)
                        {
                            FabDataValue fabValue = null;
                            // Length dimensions holding a double are wrapped as a Length in
                            // FractionalFootInches. Other dimensions keep their raw value and are
                            // editable only if they are modifiable and their text is not "Auto".
                            if (dimData.UnitType == ADB.FabricationDimensionUnitType.Length.ToString() && dimData.Value is double l)
                            {
                                fabValue = new FabDataValue(_fabData, dimData, FabDataType.DimensionData, $"Dimension Data\n{dimData.Name}", new Length(l, LengthUnits.FractionalFootInches), dimData.IsModifiable);
                            }
                            else
                            {
                                fabValue = new FabDataValue(_fabData, dimData, FabDataType.DimensionData, $"Dimension Data\n{dimData.Name}", dimData.Value, dimData.IsModifiable && dimData.Value.ToString() != "Auto");
                            }
                            _fabData.FabProperties.Add(fabValue);
                        }

                        // Connectors are numbered from 1, and each adds two read-only columns, for
                        // example "Connector\nC1 Group" and "Connector\nC1 Value".
                        int j = 1;
                        foreach (ConnectorData_Revit cpData in bProEl.ConnectorDatas)
                        {
                            _fabData.FabProperties.Add(new FabDataValue(_fabData, cpData, FabDataType.ConnectorData, $"Connector\nC{j} Group", cpData.Group, false));
                            _fabData.FabProperties.Add(new FabDataValue(_fabData, cpData, FabDataType.ConnectorData, $"Connector\nC{j} Value", cpData.Name, false));
                            j++;
                        }

                        AllFabData.Add(_fabData);
                    }
                }
            }

            #endregion

            #region Setup Tracked Table
            var table = new DataTable();
            table.Columns.Add(ElementIdColumnName, typeof(ElementId));
            // Only the key column exists here; value columns are added later by
            // LoadDataIntoTrackedTable.
            Properties = AllFabData.SelectMany(x => x.FabProperties.Select(y => y.PropertyName)).Distinct().ToList();
            FabricationTrackedTable = new TrackedTable(table, ElementIdColumnName, "Fabrication Parts", TrackedStatus.Unmodified);
            
            foreach (var fabData in AllFabData)
            {
                // Every row starts with only its key cell, which is Unmodified.
                var fabRow = FabricationTrackedTable.NewRow() as TrackedRow;
                fabRow[ElementIdColumnName] = new TrackedItem(fabData.ElementId, fabRow, ElementIdColumnName, TrackedStatus.Unmodified);
                FabricationTrackedTable.Rows.Add(fabRow);
            }

            #endregion
        }

        #endregion

        #region Help Methods
        /// <summary>
        /// Only custom data and dimension values are written. Ancillary and connector values have
        /// no case and are never written back.
        /// </summary>
        internal static void SetValue(FabDataValue fabValue)
        {
            switch(fabValue.FabDataType)
            {
                case FabDataType.CustomData:
                    SetCustomDataValue(fabValue);
                    break;
                case FabDataType.DimensionData:
                    SetDimensionValue(fabValue);
                    break;
            }
        }
        /// <summary>
        /// Writes only if the part has this custom data id and the model's DataType string parses
        /// as a FabricationCustomDataType. Text is written as the cell's string form. Integer and
        /// real values are written only if the text parses; otherwise the value is left unchanged
        /// without an error.
        /// </summary>
        internal static void SetCustomDataValue(FabDataValue fabValue)
        {
            var data = fabValue.DataObject as CustomDataModel;
            if (fabValue.FabPart.HasCustomData(data.Id)
                && Enum.TryParse<ADBF.FabricationCustomDataType>(data.DataType, out ADBF.FabricationCustomDataType type))
            {
                switch (type)
                {
                    case ADBF.FabricationCustomDataType.Text:
                        fabValue.FabPart.SetPartCustomDataText(data.Id, fabValue.TrackedItem.Value.ToString());
                        break;
                    case ADBF.FabricationCustomDataType.Integer:
                        if (int.TryParse(fabValue.TrackedItem.Value?.ToString() ?? "", out int i))
                            fabValue.FabPart.SetPartCustomDataInteger(data.Id, i);
                        break;
                    case ADBF.FabricationCustomDataType.Real:
                        if (double.TryParse(fabValue.TrackedItem.Value?.ToString() ?? "", out double d))
                            fabValue.FabPart.SetPartCustomDataReal(data.Id, d);
                        break;
                }
            }
        }
        /// <summary>
        /// Sets the Dimension value for a provided fabValue.
        /// </summary>
        /// <param name="fabValue">FabDataValue DataObject must be DimensionModel_Revit type.</param>
        internal static void SetDimensionValue(FabDataValue fabValue)
        {
            var data = fabValue.DataObject as DimensionModel_Revit;
            // Plain numbers such as "0.5" are used directly. Other text, such as a formatted
            // length, is read through the document's length units. A result of 0 counts as
            // unreadable and returns without writing, so formatted text that reads as zero leaves
            // the dimension unchanged.
            if (!double.TryParse(fabValue.TrackedItem.Value?.ToString() ?? "", out double d))
            {
                var unitFormatter = new UnitFormatter(fabValue.FabPart.Document);
                d = unitFormatter.ReadVal(fabValue.TrackedItem.Value?.ToString(), HELPERS.UnitType.Length);
                if (d == 0)
                {
                    return;
                }
            }
            fabValue.FabPart.SetDimensionValue(data.DimensionDefinition, d);
        }
        #endregion
    }
    /// <summary>
    /// Selection filter that accepts every element and reference; ShowSelectedItemInModel uses it
    /// for its pick session.
    /// </summary>
    internal class ISel : AUIS.ISelectionFilter
    {
        public bool AllowElement(ADB.Element elem)
        {
            return true;
        }
        public bool AllowReference(ADB.Reference reference, ADB.XYZ position)
        {
            return true;
        }
    }

    /// <summary>
    /// Groups one fabrication part with all values collected from it; ElementId is always taken
    /// from the part.
    /// </summary>
    internal class FabData
    {
        internal ElementId ElementId => FabPart.Id;
        internal FabricationPart FabPart { get; set; }
        internal List<FabDataValue> FabProperties { get; set; }
        internal FabData(FabricationPart fabPart)
        {
            FabPart = fabPart;
            FabProperties = new List<FabDataValue>();
        }
    }

    /// <summary>
    /// One table cell's source. DataObject is the model the value came from, matching FabDataType:
    /// a custom data, ancillary, dimension or connector model. Value is the value read at load
    /// time. TrackedItem is set only when the property's column is loaded.
    /// </summary>
    internal class FabDataValue
    {
        internal string PropertyName { get; set; }
        internal object Value { get; set; }
        internal bool IsEditable { get; set; }
        internal TrackedItem TrackedItem { get; set; }
        internal FabData FabData { get; set; }
        internal object DataObject { get; set; }
        internal ADB.ElementId ElementId => FabData.ElementId;
        internal FabricationPart FabPart => FabData.FabPart;
        internal FabDataType FabDataType { get; set; }
        internal FabDataValue(FabData fabData, object dataObject, FabDataType fabDataType, string propertyName, object value, bool isEditable = true)
        {
            FabData = fabData;
            FabDataType = fabDataType;
            DataObject = dataObject;
            PropertyName = propertyName;
            Value = value;
            IsEditable = isEditable;
        }

    }
    #endregion
}
