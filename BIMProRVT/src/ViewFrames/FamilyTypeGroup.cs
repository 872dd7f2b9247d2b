/*
 * Holds a named list of family type names whose identity is a Guid assigned on construction.
 */
using System;
using System.Collections.Generic;

namespace ViewFrames
{
    public class FamilyTypeGroup
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public List<string> FamilyTypeNames { get; set; }

        public FamilyTypeGroup()
        {
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// Compares only Id, so two groups with equal names and lists but different Ids are
        /// unequal; a null or non-group argument gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var group = obj as FamilyTypeGroup;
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
