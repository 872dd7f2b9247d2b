/*
 * JSON contract resolver that omits, on serialization only, every property whose resolved name was
 * passed to the constructor; such properties can still be read when deserializing.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Reflection;

namespace DirectShapeManagement
{
    public class IgnorePropertiesResolver : DefaultContractResolver
    {
        private readonly HashSet<string> _ignoreProps;
        public IgnorePropertiesResolver(IEnumerable<string> propNamesToIgnore)
        {
            _ignoreProps = new HashSet<string>(propNamesToIgnore);
        }
        protected override JsonProperty CreateProperty(
            MemberInfo member,
            MemberSerialization memberSerialization)
        {
            var prop = base.CreateProperty(member, memberSerialization);
            // Matches the resolved JSON name, case-sensitively, so a property renamed by an
            // attribute must be listed under its JSON name.
            if (_ignoreProps.Contains(prop.PropertyName))
            {
                prop.ShouldSerialize = _ => false;
            }
            return prop;
        }
    }
}
