/*
 * String priorities for DataDog events; only normal and low are defined.
 */
namespace BradeLia.Logging.Analytics.DataDog
{
    public static class Priority
    {
        public const string Normal = "normal";
        public const string Low = "low";
    }
}
