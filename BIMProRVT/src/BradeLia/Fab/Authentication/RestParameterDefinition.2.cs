/*
 * Name and value for a RestSharp parameter, GetOrPost by default; IsValid needs a non-blank name
 * and a non-null value.
 */
using RestSharp;

namespace BradeLia.Fab.Authentication
{
    public class RestParameterDefinition
    {
        public ParameterType ParameterType { get; set; } = ParameterType.GetOrPost;
        public string Name { get; set; }
        public object Value { get; set; }
        public bool IsValid => !string.IsNullOrWhiteSpace(Name) && Value != null;
    }
}
