namespace BradeLia.Logging.Analytics.DataDog
{
    /// <summary>
    /// An object that is posted to the analytics service as its JSON body.
    /// </summary>
    public interface IDataDogObject
    {
    }
}
