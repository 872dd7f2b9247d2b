using System;

namespace BradeLia.Revit.Ribbon
{
    /// <summary>
    /// A "Platform-Agnostic" definition class to make creating a standard push button static, standalone button easier.
    /// </summary>
    internal class PushButtonDefinition
    {
        public string ButtonName { get; set; }
        public string ButtonId { get; set; }
        public string ToolTip { get; set; }
        public string ClassDirectory { get; set; }
        public IntPtr Icon { get; set; }
        public IntPtr SmallIcon { get; set; }
        /// <summary>
        /// Describes the access level for the button.
        /// </summary>
        public BtnAccess ButtonAccess { get; set; }
    }

    /// <summary>
    /// A platform-agnostic, standardized definition class to make creating a standard split button of commands.
    /// </summary>
    internal class SplitPushButtonDefinition : PushButtonDefinition
    {
        /// <summary>
        /// Name of the SplitButton
        /// </summary>
        public string SplitName { get; set; }
    }

    /// <summary>
    /// A platform-agnostic, standardized definition class to make creating a standard static push button with three icon sizes.
    /// </summary>
    internal class PushButtonDefinitionThree : PushButtonDefinition
    {
    }
}
