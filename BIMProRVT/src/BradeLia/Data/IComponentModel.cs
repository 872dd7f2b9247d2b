namespace BradeLia.Data
{
    /// <summary>
    /// A component that travels with an item in the fabrication data (an ancillary, for instance).
    /// Nothing reads components through this interface yet; it marks the models that are one.
    /// </summary>
    public interface IComponentModel
    {
    }
}
