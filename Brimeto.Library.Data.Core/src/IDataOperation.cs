namespace Brimeto.Library.Data.Core {

    /// <summary>
    /// Marker shared by the add, update and remove operation interfaces.
    /// </summary>
    public interface IDataOperation {
    }
}
