/*
 * Wraps an Action in an ActionableEventHandler and registers it as a Revit ExternalEvent so the
 * handler runs when the event is raised. A null onCompleted adds no delegate, since combining with
 * null is a no-op.
 */
using Autodesk.Revit.UI;
using DirectShapeControl.directdockablepane.Events;
using System;

namespace DirectShapeRevitManagement.Utils
{
    class ExternalEventUtils
    {
        //For no return external events
        public static ExternalEvent CreateActionableExternalEvent(Action action, Action onCompleted = null)
        {
            ActionableEventHandler handler = new ActionableEventHandler();
            handler.Callback += action;
            handler.OnCompleted += onCompleted;
            return ExternalEvent.Create(handler);
        }
    }
}
