namespace CalviRex.Helpers.Enums
{
    /// <summary>
    /// The kind of data a package upload step sends, in the order the steps run: drawings (with
    /// their MAJ files and custom columns), then fabrication items (with their custom columns),
    /// then conduit bends.
    /// </summary>
    public enum OperationDataType
    {
        Drawings,
        MAJFiles,
        DrawingCustomColumns,
        FabProObjects,
        ItemsCustomColumns,
        ConduitBendData
    }
}
