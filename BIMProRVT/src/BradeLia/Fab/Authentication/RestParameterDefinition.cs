/*
 * Describes one RestSharp request parameter, sent as GetOrPost by default; IsValid requires a
 * non-blank name and a non-null value.
 */
using RestSharp;

namespace BradeLia.Fab.Authentication
{
    public class RestParameterDefinition
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public ParameterType ParameterType { get; set; } = ParameterType.GetOrPost;

        public bool IsValid => !string.IsNullOrWhiteSpace(this.Name) && this.Value != null;
    }
}
