/*
 * Adjusts Newtonsoft.Json serialization by treating marker converters on properties as rules.
 * Properties marked with either IgnoreOnPostConverter type are always dropped. Properties marked
 * with either IgnoreIfFeatureLockedConverter type are dropped unless the supplied callback returns
 * true for their FeatureLock. The marker converter is then cleared, so any kept property is
 * written with default conversion.
 */
using System;
using System.Collections.Generic;
using BradeLia.Fab.Authentication;
using IxviDex.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CalviRex.Helpers
{
    internal class IgnoreJsonAttributeResolver : DefaultContractResolver
    {
        // The feature to check if the lock is on or off.
        private Func<FeatureLocks, bool> _isFeatureLock;

        /// <summary>
        /// The callback runs once for each feature-locked property whenever a contract is created
        /// for its type; when it returns false, that property is left out.
        /// </summary>
        public IgnoreJsonAttributeResolver(Func <FeatureLocks, bool> isFeatureLock)
        {
            _isFeatureLock = isFeatureLock;
        }

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            var properties = base.CreateProperties(type, memberSerialization);

            foreach (var property in properties)
            {
                if (property.Converter is IxviDex.Helpers.IgnoreOnPostConverter || property.Converter is BradeLia.Fab.Authentication.IgnoreOnPostConverter)
                {
                    property.Ignored = true;
                }
                else if (property.Converter is IxviDex.Helpers.IgnoreIfFeatureLockedConverter ignoreIfFeatureLockedConverter)
                {
                    if (!_isFeatureLock(ignoreIfFeatureLockedConverter.FeatureLock))
                    {
                        property.Ignored = true;
                    }
                }
                else if (property.Converter is BradeLia.Fab.Authentication.IgnoreIfFeatureLockedConverter bradeLiaFeatureLockedConverter)
                {
                    if (!_isFeatureLock(bradeLiaFeatureLockedConverter.FeatureLock))
                    {
                        property.Ignored = true;
                    }
                }
                // Runs after the ignore decision for all four marker types, so a kept
                // feature-locked property is serialized normally and not through its marker
                // converter.
                if (property.Converter is IxviDex.Helpers.IgnoreOnPostConverter || property.Converter is BradeLia.Fab.Authentication.IgnoreOnPostConverter
                    || property.Converter is IxviDex.Helpers.IgnoreIfFeatureLockedConverter || property.Converter is BradeLia.Fab.Authentication.IgnoreIfFeatureLockedConverter)
                {
                    property.Converter = null;
                }
            }

            return properties;
        }
    }
}
