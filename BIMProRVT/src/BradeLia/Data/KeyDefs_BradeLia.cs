/*
 * Declares the m_-prefixed shared-parameter keys, each built by an explicit conversion from a pair
 * of a GUID string and a name text.
 */
using BradeLia.UI;

namespace BradeLia.Data
{
    internal static partial class KeyDefs
    {
        /// <summary>
        /// Shared parameters declared with KeyDefinition_SharedParam_BradeLiaBIM. The GUIDs overlap
        /// with other classes.
        /// </summary>
        internal static class BradeLia
        {
            /// <summary>
            /// Members here are internal static, so a GetProperties scan with BindingFlags.Public,
            /// like those in Groupings, would not return them, and Groupings declares no set for
            /// this class.
            /// </summary>
            internal static KeyDefinition_SharedParam_BradeLiaBIM ChildIds { get; } = (KeyDefinition_SharedParam_BradeLiaBIM)("030c5fad-ebba-487f-b907-6b9ac1947bd3", "m_child_ids");
            /// <summary>
            /// The cut length of the straight.
            /// </summary>
            internal static KeyDefinition_SharedParam_BradeLiaBIM CutLength{ get; } = (KeyDefinition_SharedParam_BradeLiaBIM)("9c27dafb-e90a-42e3-81ee-4d687f7ad8c4", "m_cut_length");
            /// <summary>
            /// The pipe diameter.
            /// </summary>
            internal static KeyDefinition_SharedParam_BradeLiaBIM Diameter{ get; } = (KeyDefinition_SharedParam_BradeLiaBIM)("34ad3e80-9afb-4f36-92e4-9aa473dcbd80", "m_diameter");
            /// <summary>
            /// Every name text in this class starts with "m_" and gives the property name in
            /// snake_case, e.g. FamilyVersion holds "m_family_version" and ChildIds holds
            /// "m_child_ids".
            /// </summary>
            internal static KeyDefinition_SharedParam_BradeLiaBIM FamilyVersion { get; } = (KeyDefinition_SharedParam_BradeLiaBIM)("d7748e1a-61a3-4393-aa59-f63bac4eb28b", "m_family_version");
            /// <summary>
            /// OwnerId here and ChildIds above are separate shared parameters, each with its own
            /// GUID.
            /// </summary>
            internal static KeyDefinition_SharedParam_BradeLiaBIM OwnerId { get; } = (KeyDefinition_SharedParam_BradeLiaBIM)("feeb35f4-fc42-46fd-a9f3-46103533322d", "m_owner_id");
            internal static KeyDefinition_SharedParam_BradeLiaBIM RuleId { get; } = (KeyDefinition_SharedParam_BradeLiaBIM)("39a0cb84-ae88-4a4c-9c43-d6ed2b7d5ca7", "m_rule_id");
            internal static KeyDefinition_SharedParam_BradeLiaBIM RuleName { get; } = (KeyDefinition_SharedParam_BradeLiaBIM)("9f69f416-c0f4-49a4-bb23-7302033560d1", "m_rule_name");

            
        }
    }
}
