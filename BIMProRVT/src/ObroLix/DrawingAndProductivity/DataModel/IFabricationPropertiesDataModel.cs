using CydeVio.TrackChanges;
using System.Collections.Generic;

namespace ObroLix.DrawingAndProductivity.DataModel
{
    /// <summary>
    /// Data model of the Fabrication Properties dialog: a tracked table of parts with one column
    /// per property the user picks, and the way its edits go back to the model.
    /// </summary>
    public abstract class IFabricationPropertiesDataModel
    {
        public abstract TrackedTable FabricationTrackedTable { get; set; }

        /// <summary> True when the rows can be shown in the model (the dialog then offers "Show in Model"). </summary>
        public abstract bool AllowShowInModel { get; }

        /// <summary> The names of all properties that can be added as columns. </summary>
        public abstract List<string> Properties { get; set; }

        public abstract void ShowSelectedItemInModel();

        /// <summary> Writes the modified cells back to the model. </summary>
        public abstract void SaveData();

        /// <summary> Adds the column of the property to the table and fills it, once. </summary>
        public abstract void LoadDataIntoTrackedTable(string property);
    }
}
