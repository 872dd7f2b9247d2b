/*
 * Serializable batch of package messages under a Guid id with mapping settings; Packages starts as
 * an empty list.
 */
using IxviDex.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxviDex.Entities.Data
{
    [Serializable]
    public class BatchDataMessage : PipeDataMessage
    {
        public Guid Id { get; set; }
        public List<PackageDataMessage> Packages { get; set; } = new List<PackageDataMessage>();
        public MappingSettings MappingSettings { get; set; }
        /// <summary>
        /// Each read builds a new batch whose id is Guid.Empty, so callers never share or mutate
        /// one instance.
        /// </summary>
        public static BatchDataMessage Empty
        {
            get => new BatchDataMessage(Guid.Empty);
        }

        public BatchDataMessage()
        {
        }

        public BatchDataMessage(Guid id)
        {
            Id = id;
        }

        /// <summary>
        /// Replaces Packages with a new list that keeps only packages whose FabProObjects has at
        /// least one entry.
        /// </summary>
        public void FilterEmptyPackages()
        {
            Packages = Packages.Where(p => p.FabProObjects.Any()).ToList();
        }
    }
}
