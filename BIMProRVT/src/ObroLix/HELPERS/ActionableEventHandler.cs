using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Logging;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace ObroLix.HELPERS
{
    /// <summary>
    /// Runs queued work inside Revit's external event context. Callers on any thread enqueue a task
    /// and raise the event, and Execute drains the whole queue in one call.
    /// </summary>
    public class ActionableEventHandler : IExternalEventHandler
    {
        // Queue to hold tasks that require actions in the Revit environment

        private interface IRevitTask
        {
            Document Document { get; }

            void Run();

            //    Each task should also have a Fail method that is called when the Execute method fails
            void Fail(Exception exception);
        }

        /// <summary>
        /// Completes its TaskCompletionSource with the function's result. On any exception it
        /// completes with default(T) rather than faulting, unless faultOnError is set, in which
        /// case the task faults with the exception.
        /// </summary>
        private class RevitTask<T> : IRevitTask
        {
            //    The Task should contain a property for the document that the method is initiating on
            public Document Document { get; }

            private readonly Func<T> function;
            private readonly TaskCompletionSource<T> taskCompletionSource;
            private readonly bool faultOnError;

            public RevitTask(Document document, Func<T> function, TaskCompletionSource<T> taskCompletionSource, bool faultOnError = false)
            {
                Document = document;
                this.function = function;
                this.taskCompletionSource = taskCompletionSource;
                this.faultOnError = faultOnError;
            }

            public void Run()
            {
                try
                {
                    T result = function.Invoke();
                    taskCompletionSource.TrySetResult(result);
                }
                catch (Exception exception)
                {
                    Fail(exception);
                }
            }

            public void Fail(Exception exception)
            {
                Log.Instance.Error(exception);
                // A failure sets default instead of an exception, unless faultOnError is set.
                if (faultOnError)
                    taskCompletionSource.TrySetException(exception);
                else
                    taskCompletionSource.TrySetResult(default);
            }
        }

        /// <summary>
        /// A fire-and-forget task with no completion source. Errors are only logged.
        /// </summary>
        private class RevitActionTask : IRevitTask
        {
            public Document Document { get; }

            private readonly Action action;

            public RevitActionTask(Document document, Action action)
            {
                Document = document;
                this.action = action;
            }

            public void Run()
            {
                try
                {
                    action.Invoke();
                }
                catch (Exception exception)
                {
                    Log.Instance.Error(exception);
                }
            }

            public void Fail(Exception exception)
            {
                Log.Instance.Error(exception);
            }
        }

        /// <summary>
        /// A concurrent queue so that Raise can be called from background threads while Execute
        /// dequeues on Revit's thread.
        /// </summary>
        private ConcurrentQueue<IRevitTask> tasksQueue = new ConcurrentQueue<IRevitTask>();
        private ExternalEvent externalEvent;
        internal ExternalEvent ExternalEvent => externalEvent;

        //  The Execute method should iterate the tasks queue until empty and execute each task if the task's document is valid and not in a family
        public void Execute(UIApplication app)
        {
            // Tasks enqueued while this loop runs are picked up in the same pass. Each raise does
            // not need its own Execute.
            while (tasksQueue.TryDequeue(out var action))
            {
                try
                {
                    var document = action.Document;
                    // The document is checked again here because it may have been closed or
                    // invalidated between enqueue and execution.
                    if (document == null || !document.IsValidObject || document.IsFamilyDocument)
                    {
                        //  If the Task document is null or invalid or is a family, the task should Fail
                        action.Fail(new InvalidOperationException("Failed to run an external event in the current Revit document."));
                    }
                    else
                    {
                        //  Each task should run the method in a try catch block and pipe all exceptions to the Fail method of that task.  Exceptions that are not caught will make Revit crash
                        action.Run();
                    }
                }
                catch (Exception e)
                {
                    // Fail is reached here only if Run or the validity check throws past the
                    // task's own catch. Because TrySetResult and TrySetException ignore a second
                    // completion, it cannot double-complete.
                    action.Fail(e);
                    Log.Instance.Error(e);
                }
            }
        }

        //  Each Executable should also have a GetName method that returns it's name (in case something fails)
        public string GetName()
        {
            return "Actionable Event Handler";
        }

        public void Initialize(ExternalEvent externalEvent) => this.externalEvent = externalEvent;

        /// <summary>
        /// Invalid input is dropped silently, with no log and no exception. Until Initialize is
        /// called, the task is queued but not raised, so it waits for a later raise.
        /// </summary>
        public void Raise(Document document, Action action)
        {
            if (document == null || !document.IsValidObject || document.IsFamilyDocument || action == null)
                return;
            RevitActionTask queueAction = new RevitActionTask(document, action);
            tasksQueue.Enqueue(queueAction);
            externalEvent?.Raise();
        }

        public Task<T> RaiseAsync<T>(Document document, Func<T> function)
        {
            // RunContinuationsAsynchronously keeps awaiting continuations off Revit's thread.
            // Otherwise they would run inline inside Execute.
            var taskCompletionSource = new TaskCompletionSource<T>(
                TaskCreationOptions.RunContinuationsAsynchronously);

            // Unlike Raise, this does not reject invalid or family documents up front. Execute
            // fails those later, which completes the task with default rather than an exception.
            if (document == null || function == null)
            {
                // If Task document is null set completion source with ArgumentNullException.
                taskCompletionSource.SetException(
                    new ArgumentNullException("Document or Function is null."));
                return taskCompletionSource.Task;
            }

            var task = new RevitTask<T>(document, function, taskCompletionSource);
            tasksQueue.Enqueue(task);
            externalEvent?.Raise();
            
            return taskCompletionSource.Task;
        }

        public Task RaiseAsync(Document document, Action action)
        {
            var taskCompletionSource = new TaskCompletionSource<bool>(
                TaskCreationOptions.RunContinuationsAsynchronously);

            if (document == null || action == null)
            {
                taskCompletionSource.SetException(
                    new ArgumentNullException("Document or Action is null."));
                return taskCompletionSource.Task;
            }

            // Wraps the action so it can reuse RevitTask<bool>. A successful run yields true.
            Func<bool> func = () =>
            {
                action.Invoke();
                return true;
            };
            var task = new RevitTask<bool>(document, func, taskCompletionSource, true);
            tasksQueue.Enqueue(task);
            externalEvent?.Raise();

            return taskCompletionSource.Task;
        }
    }
}
