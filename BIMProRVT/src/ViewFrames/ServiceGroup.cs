/*
 * Holds a named list of service or system names whose identity is a Guid assigned on construction.
 */
using System;
using System.Collections.Generic;

namespace ViewFrames
{
    public class ServiceGroup
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public List<string> ServiceOrSystemNames { get; set; }

        public ServiceGroup()
        {
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// Compares only Id, so groups with identical names and lists but different Ids are
        /// unequal; null or another type gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var group = obj as ServiceGroup;
            if (group != null)
            {
                return Id.Equals(group.Id);
            }
            else
            {
                return false;
            }

        }
        public override int GetHashCode()
        {
            return 2108858624 + Id.GetHashCode();
        }
    }
}
