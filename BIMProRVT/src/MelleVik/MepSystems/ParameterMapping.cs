/*
 * Pairs a Field string with a Parameter string as two settable properties, with no validation.
 */
namespace MelleVik.MepSystems
{
    public class ParameterMapping
    {
        public string Field { get; set; }
        public string Parameter { get; set; }
    }
}
