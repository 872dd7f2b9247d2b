using System;
using System.Collections.Generic;
using BradeLia.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace BradeLia.Fab.Authentication
{

    /// <summary>
    /// Specifies the ignore json attributes resolver.
    /// </summary>
    /// <seealso cref="DefaultContractResolver"/>
    internal class IgnoreJsonAttributesResolver : DefaultContractResolver
    {
        /// <summary>
        /// The converter types below act only as markers. This resolver turns them into ignore
        /// decisions, then strips them so they never take part in reading or writing.
        /// </summary>
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            IList<JsonProperty> props = base.CreateProperties(type, memberSerialization);

            foreach (var prop in props)
            {
                // IgnoreOnPostConverter properties are always left out of the JSON this resolver
                // produces.
                if (prop.Converter is IgnoreOnPostConverter)
                {
                    prop.Ignored = true;
                }
                else if (prop.Converter is IgnoreIfFeatureLockedConverter featureLocked && !BradeLiaFabRestClient.Instance.IsFeatureEnabled(featureLocked.FeatureLock))
                {
                    // Dropped only while the feature is disabled. Contracts are cached per
                    // resolver instance, so the feature state seen on first use of a type sticks
                    // for that instance.
                    prop.Ignored = true;
                }

                // Remove the converter once it's been checked; we don't want it running incorrectly during JSON serialization
                prop.Converter = null;

            }
            return props;
        }
    }

    /// <summary>
    /// Specifies the ignore converters resolver.
    /// </summary>
    /// <seealso cref="DefaultContractResolver"/>
    internal class IgnoreConvertersResolver : DefaultContractResolver
    {
        /// <summary>
        /// Keeps every property but removes the marker converters, so marked fields serialize and
        /// deserialize as plain values.
        /// </summary>
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            IList<JsonProperty> props = base.CreateProperties(type, memberSerialization);

            foreach (var prop in props)
            {
                if (prop.Converter is IgnoreOnPostConverter)
                {
                    prop.Converter = null;
                } 
                
                // Checked after the first test may already have set the converter to null; at most
                // one of the two branches applies.
                if (prop.Converter is IgnoreIfFeatureLockedConverter)
                {
                    prop.Converter = null;
                }
            }
            return props;
        }
    }

    /// <summary>
    /// Specifies the ignore on post converter.
    /// </summary>
    /// <seealso cref="JsonConverter"/>
    internal class IgnoreOnPostConverter : JsonConverter
    {
        /// <summary>
        /// Handles only strings, so it can mark only string properties.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Writes the value unchanged; it matters only as a marker that the resolvers look for.
            writer.WriteValue(value);
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Returns the value already on the object, so the incoming JSON value is not applied
            // by this converter.
            return existingValue;
        }
    }

    /// <summary>
    /// Specifies the ignore if feature does not have lock converter.
    /// </summary>
    /// <seealso cref="JsonConverter"/>
    internal class IgnoreIfFeatureLockedConverter : JsonConverter
    {
        /// <summary>
        /// Gets or sets the feature lock list.
        /// </summary>
        /// <value>
        /// The feature lock list.
        /// </value>
        internal FeatureLocks FeatureLock { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="IgnoreIfFeatureLockedConverter"/> class.
        /// </summary>
        /// <param name="featureLock">
        /// The feature lock.
        /// </param>
        public IgnoreIfFeatureLockedConverter(FeatureLocks featureLock)
        {
            // Holds the feature whose enabled state decides whether the property is ignored.
            FeatureLock = featureLock;
        }

        /// <summary>
        /// Determines whether this instance can convert the specified object type.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <returns>
        ///   <c>true</c> if this instance can convert the specified object type; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanConvert(Type objectType)
        {
            // Handles only strings, so only string properties can be feature-gated.
            return objectType == typeof(string);
        }

        /// <summary>
        /// Writes the json.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="value">The value.</param>
        /// <param name="serializer">The serializer.</param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value);
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="IgnoreIfFeatureLockedConverter"/> can read.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can read; otherwise, <c>false</c>.
        /// </value>
        public override bool CanRead
        {
            get { return true; }
        }

        /// <summary>
        /// Reads the json.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="existingValue">The existing value.</param>
        /// <param name="serializer">The serializer.</param>
        /// <returns>The existing value.</returns>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Returns the value already on the object rather than the value read from the JSON.
            return existingValue;
        }
    }

}
