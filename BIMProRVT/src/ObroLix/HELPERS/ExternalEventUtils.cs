using Autodesk.Revit.UI;

namespace ObroLix.HELPERS
{
    /// <summary>
    /// External event utilities.
    /// </summary>
    public static class ExternalEventUtils
    {
        /// <summary>
        /// Creates and returns a custom external event handler that is used to safely pass Actions to a Revit command. 
        /// </summary>
        /// <returns> Custom, actionable external event handler. </returns>
        public static ActionableEventHandler CreateExternalEventHandler()
        {
            ActionableEventHandler handler = new ActionableEventHandler();
            // The event is created with the handler and then given back to it, so the handler can
            // raise itself. Initialize must run before the handler is used.
            ExternalEvent externalEvent = ExternalEvent.Create(handler);
            handler.Initialize(externalEvent);
            return handler;

        }
    }
}
