/*
 * Runs as a Revit external event handler. It invokes the Callback subscribers, then OnCompleted,
 * and logs any exception instead of rethrowing it.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.ExternalService;
using Autodesk.Revit.UI;
using ObroLix.Addin.Shared;
using BradeLia.Logging;

namespace DirectShapeControl.directdockablepane.Events
{
    class ActionableEventHandler : IExternalEventHandler
    {
        public event System.Action Callback;
        public event System.Action OnCompleted;

        public void Execute(UIApplication app)
        {
            try
            {
                // If Callback throws, OnCompleted is skipped.
                Callback();
                OnCompleted?.Invoke();
            }
            catch (Exception e)
            {
                Log.Instance.Error(e);
                return;
            }
        }

        public string GetName()
        {
            return "Actionable event handler";
        }

    }
}
