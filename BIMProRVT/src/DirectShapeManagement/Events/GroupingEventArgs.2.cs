using System;

namespace DirectShapeManagement.Events
{
    /// <summary>
    /// Container class for events. Used to publish the event with the relevant parameter.
    /// Grouping = true, UnGrouping = true. This is used to notify other views about the
    /// event that Grouping or UnGrouping has happened.
    /// </summary>
    public class GroupingEventArgs : EventArgs
    {
        /// <summary>
        /// Readonly property to set the grouping state in the publisher
        /// </summary>
        public bool IsGrouped { get; }

        /// <summary>
        /// Create the event argument with the appropriate information.
        /// </summary>
        /// <param name="isGrouped">True if event is raised due to Grouping else false</param>
        public GroupingEventArgs(bool isGrouped)
        {
            // Set only here; the value cannot change after the event is raised.
            IsGrouped = isGrouped;
        }
    }
}
