// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.UI
{
    /// <summary>
    /// No dialog is drawn here: its title and text go to the console and it answers its default
    /// button (DefaultButton if set, else the first of its buttons, else Close).
    /// </summary>
    public class TaskDialog
    {
        public TaskDialog(string title)
        {
            Title = title;
        }

        public string Title { get; set; }

        public bool TitleAutoPrefix { get; set; } = true;

        public string Id { get; set; }

        public string MainInstruction { get; set; }

        public string MainContent { get; set; }

        public TaskDialogCommonButtons CommonButtons { get; set; }

        public TaskDialogResult DefaultButton { get; set; }

        public void EnableDoNotShowAgain(string id, bool enable, string text)
        {
        }

        public TaskDialogResult Show()
        {
            Console.WriteLine($"[TaskDialog] {Title}: {MainInstruction}" + (string.IsNullOrEmpty(MainContent) ? "" : Environment.NewLine + MainContent));
            return DefaultButton != TaskDialogResult.None ? DefaultButton : defaultAnswer(CommonButtons);
        }

        public static TaskDialogResult Show(string title, string mainInstruction)
        {
            return new TaskDialog(title) { MainInstruction = mainInstruction }.Show();
        }

        public static TaskDialogResult Show(string title, string mainInstruction, TaskDialogCommonButtons buttons)
        {
            return new TaskDialog(title) { MainInstruction = mainInstruction, CommonButtons = buttons }.Show();
        }

        private static TaskDialogResult defaultAnswer(TaskDialogCommonButtons buttons)
        {
            var order = new List<(TaskDialogCommonButtons button, TaskDialogResult result)>
            {
                (TaskDialogCommonButtons.Ok, TaskDialogResult.Ok),
                (TaskDialogCommonButtons.Yes, TaskDialogResult.Yes),
                (TaskDialogCommonButtons.No, TaskDialogResult.No),
                (TaskDialogCommonButtons.Cancel, TaskDialogResult.Cancel),
                (TaskDialogCommonButtons.Close, TaskDialogResult.Close)
            };
            foreach (var (button, result) in order)
            {
                if (buttons.HasFlag(button))
                    return result;
            }
            return TaskDialogResult.Close;
        }
    }

    [Flags]
    public enum TaskDialogCommonButtons
    {
        None = 0,
        Ok = 1,
        Yes = 2,
        No = 4,
        Cancel = 8,
        Close = 32
    }

    public enum TaskDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
        Yes = 6,
        No = 7,
        Close = 8
    }

    public enum ItemSelectionDialogResult
    {
        Canceled
    }

    /// <summary>No color picker is drawn here: Show answers Canceled and the selected color stays the original.</summary>
    public class ColorSelectionDialog
    {
        public Autodesk.Revit.DB.Color OriginalColor { get; set; }

        public Autodesk.Revit.DB.Color SelectedColor => OriginalColor;

        public ItemSelectionDialogResult Show() => ItemSelectionDialogResult.Canceled;
    }

    /// <summary>
    /// A raised event waits until the host is idle: UIControlledApplication.RaiseIdling runs the
    /// handlers of every event raised since, with the idle UIApplication.
    /// </summary>
    public class ExternalEvent
    {
        private static readonly List<ExternalEvent> pending = new List<ExternalEvent>();

        private readonly IExternalEventHandler _handler;

        private ExternalEvent(IExternalEventHandler handler)
        {
            _handler = handler;
        }

        public static ExternalEvent Create(IExternalEventHandler handler)
        {
            return new ExternalEvent(handler);
        }

        public void Raise()
        {
            lock (pending)
            {
                if (!pending.Contains(this))
                    pending.Add(this);
            }
        }

        internal static void RunPending(UIApplication uiApplication)
        {
            List<ExternalEvent> raised;
            lock (pending)
            {
                raised = new List<ExternalEvent>(pending);
                pending.Clear();
            }
            foreach (ExternalEvent externalEvent in raised)
                externalEvent._handler.Execute(uiApplication);
        }
    }
}
