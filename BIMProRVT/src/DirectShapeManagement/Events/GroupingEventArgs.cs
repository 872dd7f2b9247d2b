/*
 * Event data with one read-only flag, fixed at construction, that tells handlers whether items are
 * grouped.
 */
using System;

namespace DirectShapeManagement.Events
{
    public class GroupingEventArgs : EventArgs
    {
        #region Public Properties

        public bool IsGrouped { get; }

        #endregion

        #region Constructors

        public GroupingEventArgs(bool isGrouped) => this.IsGrouped = isGrouped;
        
        #endregion
    }
}
