/*
 * Wraps a copy of module parameters, from one module ID to another, as an undoable step. The
 * caller supplies the redo and undo delegates and the ID pair, and Redo and Undo simply pass Data
 * and Params to them. Update has an empty body, so UpdateAction is never invoked here.
 */
using System;
using VMControls.Interface;

namespace VM.Core
{
    public class CopyModuleParamOperation : DisplayNotify, IUnRedoActionOperation, IUnRedoDataDone<AllModuleParamData>
    {
        public AllModuleParamData Data { get; set; }

        public IUnRedoParams Params { get; set; }

        public IBuilder ParentNode { get; set; }

        public Action<AllModuleParamData, IUnRedoParams> RedoAction { get; set; }

        public Action<AllModuleParamData, IUnRedoParams> UndoAction { get; set; }

        public Action<AllModuleParamData> UpdateAction { get; set; }

        /// <summary>
        /// Both flags start true here, while the dynamic IO and subscription operations start
        /// IsDataComplete at false.
        /// </summary>
        public bool IsPart { get; set; } = true;

        public bool IsDataComplete { get; set; } = true;

        public ExecutePriority ExecutePriority { get; set; }

        public CopyModuleParamOperation(Action<AllModuleParamData, IUnRedoParams> redoAction, Action<AllModuleParamData, IUnRedoParams> undoAction, AllModuleParamData data)
        {
            RedoAction = redoAction;
            UndoAction = undoAction;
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
        }

        /// <summary>
        /// Nulls every delegate and Data, so a Redo or Undo called after Dispose throws
        /// NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            RedoAction = null;
            UndoAction = null;
            UpdateAction = null;
            Data = null;
        }
    }

    public class AllModuleParamData
    {
        public uint SourceModuleID { get; set; }
        public uint TargetMoudleID { get; set; }
    }
}
