/*
 * Revit external event handler that, when raised, invokes Callback and then OnCompleted. If
 * Callback has no subscriber or throws, the error is logged and OnCompleted is not raised.
 */
using System;
using Autodesk.Revit.UI;
using BradeLia.Logging;

namespace DirectShapeControl.directdockablepane.Events
{
    internal class ActionableEventHandler : IExternalEventHandler
    {
        public event Action Callback;
        public event Action OnCompleted;

        public void Execute(UIApplication app)
        {
            try
            {
                Callback.Invoke();
                OnCompleted?.Invoke();
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        public string GetName()
        {
            return "Actionable event handler";
        }
    }
}
