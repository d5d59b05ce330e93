using System;
using System.Collections.Generic;
using System.Linq;

namespace VMControls.Interface
{
    /// <summary>
    /// The undo/redo service: two stacks of steps. Nothing is recorded while children are lazily
    /// loaded or while a step is being undone or redone, so the changes an undo makes do not
    /// become new steps. Undo runs a step's operations last to first, redo first to last.
    /// </summary>
    public class UnRedoService : IUnRedoService
    {
        private readonly Stack<IBuilder> undoSteps = new Stack<IBuilder>();
        private readonly Stack<IBuilder> redoSteps = new Stack<IBuilder>();
        private bool isLaziLoading;
        private bool isExecuting;

        public string CopyStatus { get; private set; }

        public string ExportMessage { get; private set; } = "";

        public bool CanUndo => undoSteps.Count > 0;

        public bool CanRedo => redoSteps.Count > 0;

        private bool IsRecording => !isLaziLoading && !isExecuting;

        public void SetIsLaziLoading(bool isLaziLoading)
        {
            this.isLaziLoading = isLaziLoading;
        }

        public void SetCopyStatus(string status)
        {
            CopyStatus = status;
        }

        public bool ValiteType(string type)
        {
            return IsRecording;
        }

        public bool IsNeedExport()
        {
            return IsRecording;
        }

        public void GetExportMessage(string message)
        {
            ExportMessage = message;
        }

        public void Register(IUnRedoOperation operation, string description, Func<IBuilder, IUnRedoOperation, bool> filter = null)
        {
            if (operation == null || !IsRecording)
                return;
            var latest = undoSteps.Count > 0 ? undoSteps.Peek() : null;
            if (filter != null && !filter(latest, operation))
                return;
            IBuilder step;
            if (filter != null && latest != null)
            {
                // A filtered operation completes the latest step.
                step = latest;
                step.Actions.Add(operation);
                if (operation is IUnRedoActionOperation part)
                    part.ParentNode = step;
                return;
            }
            step = new UnRedoBuilder(description);
            step.Actions.Add(operation);
            if (operation is IUnRedoActionOperation action)
                action.ParentNode = step;
            undoSteps.Push(step);
            // A new step makes the undone steps unreachable.
            foreach (var old in redoSteps)
                DisposeStep(old);
            redoSteps.Clear();
        }

        public void Undo()
        {
            if (!CanUndo)
                return;
            var step = undoSteps.Pop();
            Execute(() =>
            {
                // Records whose data is not complete take the state after the change first.
                foreach (var action in step.Actions.OfType<IUnRedoActionOperation>().Where(p => !p.IsDataComplete))
                {
                    action.Update();
                    action.IsDataComplete = true;
                }
                foreach (var operation in step.Actions.Reverse())
                    operation.Undo();
            });
            redoSteps.Push(step);
        }

        public void Redo()
        {
            if (!CanRedo)
                return;
            var step = redoSteps.Pop();
            Execute(() =>
            {
                foreach (var operation in step.Actions.ToList())
                    operation.Redo();
            });
            undoSteps.Push(step);
        }

        private void Execute(Action action)
        {
            isExecuting = true;
            try
            {
                action();
            }
            finally
            {
                isExecuting = false;
            }
        }

        private static void DisposeStep(IBuilder step)
        {
            foreach (var operation in step.Actions.OfType<IDisposable>())
                operation.Dispose();
        }
    }
}
