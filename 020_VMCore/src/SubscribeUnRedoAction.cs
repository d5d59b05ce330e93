/*
 * Undo/redo support for changes to a module's subscription list. UnRedo_SubscribeData keeps the
 * old and new list, and SubscribeUnRedoAction hands that data with Params to the delegates
 * supplied at construction, without inspecting either value.
 */
using System;
using VM.PlatformSDKCS;
using VMControls.Interface;

namespace VM.Core
{
    public class UnRedo_SubscribeData
    {
        public string ModuleFullName;

        public object OldSubList;

        public object NewSubList;
    }

    public class SubscribeUnRedoAction : DisplayNotify, IUnRedoActionOperation, IUnRedoDataDone<UnRedo_SubscribeData>
    {

        public IUnRedoParams Params { get; set; }
        public IBuilder ParentNode { get; set; }

        public UnRedo_SubscribeData Data { get; set; }

        public bool IsPart { get; set; } = true;

        public Action<UnRedo_SubscribeData, IUnRedoParams> RedoAction { get; set; }

        public Action<UnRedo_SubscribeData, IUnRedoParams> UndoAction { get; set; }

        public Action<UnRedo_SubscribeData> UpdateAction { get; set; }

        /// <summary>
        /// Starts false, while CopyModuleParamOperation starts it true.
        /// </summary>
        public bool IsDataComplete { get; set; } = false;

        public ExecutePriority ExecutePriority { get; set; }

        /// <summary>
        /// Here the update delegate comes before the data in the argument list, and all four values
        /// are stored as given.
        /// </summary>
        public SubscribeUnRedoAction(Action<UnRedo_SubscribeData, IUnRedoParams> redoAction,
            Action<UnRedo_SubscribeData, IUnRedoParams> undoAction, Action<UnRedo_SubscribeData> updateAction, UnRedo_SubscribeData data)
        {
            RedoAction = redoAction;
            UndoAction = undoAction;
            UpdateAction = updateAction;
            Data = data;
        }

        public void Redo()
        {
            RedoAction(Data, Params);
        }

        public void Undo()
        {
            UndoAction(Data, Params);
        }

        public void Update()
        {
            UpdateAction(Data);
        }

        /// <summary>
        /// After this, Redo, Undo and Update all throw NullReferenceException because their
        /// delegates are null.
        /// </summary>
        public void Dispose()
        {
            RedoAction = null;
            UndoAction = null;
            UpdateAction = null;
            Data = null;
        }
    }
}
