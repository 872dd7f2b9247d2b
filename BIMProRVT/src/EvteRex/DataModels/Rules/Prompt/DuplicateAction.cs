/*
 * Choices for handling a duplicate rule; None is explicitly zero, so a default value means no
 * choice.
 */
using System.ComponentModel;

namespace EvteRex.DataModels.Rules.Prompt
{
    enum DuplicateAction
    {
        None = 0,

        [Description("Skip Duplicate Rule")]
        Skip,

        [Description("Replace Existing Rule")]
        Replace,

        [Description("Create Duplicate Rule")]
        Create
    }
}
