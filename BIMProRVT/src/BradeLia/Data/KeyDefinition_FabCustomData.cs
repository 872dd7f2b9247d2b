/*
 * Keys a fabrication custom-data property by part id and name: 7 and "Gauge" give "7_FabCustomData
 * | Gauge".
 */
namespace BradeLia.Data
{
    internal class KeyDefinition_FabCustomData : KeyDefinition
    {
        internal override string GetKey() => string.Format("{0}_FabCustomData | {1}", CustomPartId, PropertyName);
        int CustomPartId { get; }
        string PropertyName { get; }
        internal KeyDefinition_FabCustomData(int customPartId, string propertyName)
        {
            CustomPartId = customPartId;
            PropertyName = propertyName;
        }
    }
}
