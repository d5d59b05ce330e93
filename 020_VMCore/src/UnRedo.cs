/*
 * Undo/redo operation types for the undo service. RootOperation is an empty operation whose IsPart
 * is false. Each other class holds one data object together with redo, undo and update delegates.
 * Redo and Undo pass Data and Params to the matching delegate, and Update either does nothing or
 * calls UpdateAction with Data. Dispose drops the delegates and Data. The process and module
 * operations also delete a temporary file whose path contains "TempFiles". UserDataUnRedoOperation
 * and ParamUnRedoOperation choose their ExecutePriority in the constructor, and
 * UserDataUnRedoOperation also flags the end of a run of "[ParamRoot]" operations.
 */
using System;
using System.Linq;
using System.IO;
using VM.PlatformSDKCS;
using System.Windows;
using VMControls.Interface;
using VM.Core;

namespace VM.Core
{
    /// <summary>
    /// An operation whose Redo, Undo and Dispose all do nothing.
    /// </summary>
    public class RootOperation : DisplayNotify, IUnRedoOperation, IDisposable
    {
        /// <summary>
        /// This defaults to false, while every other operation in this file defaults IsPart to
        /// true.
        /// </summary>
        public bool IsPart { get; set; } = false;

        public void Redo()
        {
        }

        public void Undo()
        {
        }

        public void Dispose()
        {
        }
    }

    public class UnRedo_ProcessData
    {
        /// <summary>
        /// On Dispose this path is deleted if it contains "TempFiles" and the file exists.
        /// </summary>
        public string Path;
        public string FullName;
        public object Point;
        public object Calib;
    }

    /// <summary>
    /// 过程活动 操作
    /// </summary>
    public class ProcessUnRedoOperation : DisplayNotify, IUnRedoActionOperation, IUnRedoDataDone<UnRedo_ProcessData>
    {
        public UnRedo_ProcessData Data { get; set; }
        /// <summary>
        /// No constructor sets Params. It has to be assigned before Redo or Undo, and it is passed
        /// to the delegate as its second argument.
        /// </summary>
        public IUnRedoParams Params { get; set; }
        public IBuilder ParentNode { get; set; }
        public Action<UnRedo_ProcessData, IUnRedoParams> RedoAction { get; set; }
        public Action<UnRedo_ProcessData, IUnRedoParams> UndoAction { get; set; }
        public Action<UnRedo_ProcessData> UpdateAction { get; set; }
        public ExecutePriority ExecutePriority { get; set; }
        public bool IsPart { get; set; } = true;
        public bool IsDataComplete { get; set; } = true;
        public ProcessUnRedoOperation(Action<UnRedo_ProcessData, IUnRedoParams> redoAction, Action<UnRedo_ProcessData, IUnRedoParams> undoAction, UnRedo_ProcessData data)
        {
            RedoAction = redoAction;
            UndoAction = undoAction;
            Data = data;
        }

        public void Redo() => RedoAction.Invoke(Data, Params);

        public void Undo() => UndoAction.Invoke(Data, Params);

        /// <summary>
        /// The update step is a no-op here, so UpdateAction is never called by this class.
        /// </summary>
        public void Update()
        {

        }

        /// <summary>
        /// Deletes the temporary file only when all three conditions hold. For example, a path
        /// under a "TempFiles" folder that still exists is removed, while any other path is left
        /// untouched.
        /// </summary>
        public void Dispose()
        {
            RedoAction = null;
            UndoAction = null;
            UpdateAction = null;
            if (Data.Path != null && Data.Path.Contains("TempFiles") && File.Exists(Data.Path))
                File.Delete(Data.Path);
            Data = null;
        }
    }
    /// <summary>
    /// 连线 操作
    /// </summary>
    public class ConnectionUnRedoAction : DisplayNotify, IUnRedoActionOperation, IUnRedoDataDone<UnRedo_ConnectionData>
    {
        public UnRedo_ConnectionData Data { get; set; }
        public IUnRedoParams Params { get; set; }
        public IBuilder ParentNode { get; set; }
        public Action<UnRedo_ConnectionData, IUnRedoParams> RedoAction { get; set; }
        public Action<UnRedo_ConnectionData, IUnRedoParams> UndoAction { get; set; }
        public Action<UnRedo_ConnectionData> UpdateAction { get; set; }
        public ExecutePriority ExecutePriority { get; set; }
        public bool IsPart { get; set; } = true;
        public bool IsDataComplete { get; set; } = true;
        public ConnectionUnRedoAction(Action<UnRedo_ConnectionData, IUnRedoParams> redoAction, Action<UnRedo_ConnectionData, IUnRedoParams> undoAction, UnRedo_ConnectionData data)
        {
            RedoAction = redoAction;
            UndoAction = undoAction;
            Data = data;
        }

        public void Redo() => RedoAction.Invoke(Data, Params);

        public void Undo() => UndoAction.Invoke(Data, Params);

        public void Update()
        {

        }

        /// <summary>
        /// Connection operations own no file, so Dispose only releases the delegates and the data.
        /// </summary>
        public void Dispose()
        {
            RedoAction = null;
            UndoAction = null;
            UpdateAction = null;
            Data = null;
        }

    }

    /// <summary>
    /// 回显 操作
    /// </summary>
    public class SubParamUnRedoOperation : DisplayNotify, IUnRedoActionOperation, IUnRedoDataDone<SubscribeParamData>
    {
        public SubscribeParamData Data { get; set; }
        public IUnRedoParams Params { get; set; }
        public IBuilder ParentNode { get; set; }
        public Action<SubscribeParamData, IUnRedoParams> RedoAction { get; set; }
        public Action<SubscribeParamData, IUnRedoParams> UndoAction { get; set; }
        public Action<SubscribeParamData> UpdateAction { get; set; }
        public ExecutePriority ExecutePriority { get; set; }
        public bool IsPart { get; set; } = true;
        public bool IsDataComplete { get; set; } = true;
        public SubParamUnRedoOperation(Action<SubscribeParamData, IUnRedoParams> redoAction, Action<SubscribeParamData, IUnRedoParams> undoAction, SubscribeParamData data)
        {
            RedoAction = redoAction;
            UndoAction = undoAction;
            Data = data;
        }

        public void Redo() => RedoAction.Invoke(Data, Params);

        public void Undo() => UndoAction.Invoke(Data, Params);

        public void Update()
        {

        }

        /// <summary>
        /// Only releases the delegates and the subscription data, and deletes no file.
        /// </summary>
        public void Dispose()
        {
            RedoAction = null;
            UndoAction = null;
            UpdateAction = null;
            Data = null;
        }

    }


    /// <summary>
    /// 用户数据 模块操作
    /// </summary>
    public class ModuleUnRedoOperation : DisplayNotify, IUnRedoActionOperation, IUnRedoDataDone<VmModuleDataInfo>
    {
        public VmModuleDataInfo Data { get; set; }

        public IUnRedoParams Params { get; set; }

        public IBuilder ParentNode { get; set; }
        public ExecutePriority ExecutePriority { get; set; }

        public Action<VmModuleDataInfo, IUnRedoParams> RedoAction { get; set; }
        public Action<VmModuleDataInfo, IUnRedoParams> UndoAction { get; set; }
        public Action<VmModuleDataInfo> UpdateAction { get; set; }
        public bool IsPart { get; set; } = true;
        public bool IsDataComplete { get; set; } = true;
        public ModuleUnRedoOperation(Action<VmModuleDataInfo, IUnRedoParams> redoAction, Action<VmModuleDataInfo, IUnRedoParams> undoAction, VmModuleDataInfo data)
        {
            RedoAction = redoAction;
            UndoAction = undoAction;
            Data = data;
        }

        public void Redo() => RedoAction.Invoke(Data, Params);

        public void Undo() => UndoAction.Invoke(Data, Params);

        public void Update()
        {

        }

        /// <summary>
        /// Same rule as the process operation, applied to Data.strPath.
        /// </summary>
        public void Dispose()
        {
            RedoAction = null;
            UndoAction = null;
            UpdateAction = null;
            if (Data.strPath != null && Data.strPath.Contains("TempFiles") && File.Exists(Data.strPath))
                File.Delete(Data.strPath);
            Data = null;
        }
    }

    /// <summary>
    /// 用户数据 流程操作
    /// </summary>
    public class UserDataUnRedoOperation : DisplayNotify, IUnRedoActionOperation, IUnRedoDataDone<UnRedo_UserData>
    {
        public UnRedo_UserData Data { get; set; }

        public IUnRedoParams Params { get; set; }

        public IBuilder ParentNode { get; set; }

        public Action<UnRedo_UserData, IUnRedoParams> RedoAction { get; set; }

        public Action<UnRedo_UserData, IUnRedoParams> UndoAction { get; set; }

        public Action<UnRedo_UserData> UpdateAction { get; set; }

        public bool IsPart { get; set; } = true;
        public bool IsDataComplete { get; set; } = true;

        /// <summary>
        /// Defaults to 通常 and is raised in the constructor for readiness-check keys.
        /// </summary>
        public ExecutePriority ExecutePriority { get; set; } = ExecutePriority.通常;

        public UserDataUnRedoOperation(Action<UnRedo_UserData, IUnRedoParams> redoAction, Action<UnRedo_UserData, IUnRedoParams> undoAction, UnRedo_UserData data, Action<UnRedo_UserData> updateAction = null)
        {
            RedoAction = redoAction;
            UndoAction = undoAction;
            Data = data;
            // Any property key containing "CheckItemParamReady" is given 较高 priority.
            if (Data.PropertyKey.Contains("CheckItemParamReady"))
            {
                ExecutePriority = ExecutePriority.较高;
            }
            // IsDataComplete is the inverse of IsAllUserData: a snapshot of all user data marks
            // the operation as not complete, and any other snapshot marks it as complete.
            IsDataComplete = !Data.IsAllUserData;

            // The update delegate is optional. Update calls it without a null check.
            UpdateAction = updateAction;
        }

        public void Redo()
        {
            // For "[ParamRoot]" keys, IsEnd is true only when this is the last "[ParamRoot]"
            // user-data operation in ParentNode.Actions. For example, with A, B and C in that
            // order, Redo marks only C. ParentNode must be set.
            if (Data.PropertyKey.Contains("[ParamRoot]"))
            {
                Data.IsEnd = ParentNode.Actions.Last(p => p is IUnRedoDataDone<UnRedo_UserData> && (p as IUnRedoDataDone<UnRedo_UserData>).Data.PropertyKey.Contains("[ParamRoot]")) == this;
            }
            RedoAction.Invoke(Data, Params);
        }

        public void Undo()
        {
            // This mirrors Redo but picks the first match, so in the same A, B, C example Undo
            // marks only A.
            if (Data.PropertyKey.Contains("[ParamRoot]"))
            {
                Data.IsEnd = ParentNode.Actions.First(p => p is IUnRedoDataDone<UnRedo_UserData> && (p as IUnRedoDataDone<UnRedo_UserData>).Data.PropertyKey.Contains("[ParamRoot]")) == this;
            }
            UndoAction.Invoke(Data, Params);
        }

        public void Update() => UpdateAction.Invoke(Data);

        public void Dispose()
        {
            RedoAction = null;
            UndoAction = null;
            UpdateAction = null;
            Data = null;
        }
    }

    /// <summary>
    /// 流程Param 操作
    /// </summary>
    public class ParamUnRedoOperation : DisplayNotify, IUnRedoActionOperation, IUnRedoDataDone<UnRedo_ParamsData>
    {
        public IUnRedoParams Params { get; set; }

        public IBuilder ParentNode { get; set; }

        public ExecutePriority ExecutePriority { get; set; }

        public UnRedo_ParamsData Data { get; set; }

        public Action<UnRedo_ParamsData, IUnRedoParams> RedoAction { get; set; }

        public Action<UnRedo_ParamsData, IUnRedoParams> UndoAction { get; set; }

        public Action<UnRedo_ParamsData> UpdateAction { get; set; }
        /// <summary>
        /// Param and model operations default IsDataComplete to false, while the others default it
        /// to true.
        /// </summary>
        public bool IsDataComplete { get; set; } = false;
        public bool IsPart { get; set; } = true;
        public ParamUnRedoOperation(Action<UnRedo_ParamsData, IUnRedoParams> redoAction, Action<UnRedo_ParamsData, IUnRedoParams> undoAction, Action<UnRedo_ParamsData> updateAction, UnRedo_ParamsData data, bool isLower = false)
        {
            RedoAction = redoAction;
            UndoAction = undoAction;
            UpdateAction = updateAction;
            Data = data;
            // isLower set to true gives 优先, and false gives 通常.
            ExecutePriority = isLower ? ExecutePriority.优先 : ExecutePriority.通常;
        }
        public void Redo() => RedoAction.Invoke(Data, Params);

        public void Undo() => UndoAction.Invoke(Data, Params);

        public void Update() => UpdateAction.Invoke(Data);

        public void Dispose()
        {
            RedoAction = null;
            UndoAction = null;
            UpdateAction = null;
            Data = null;
        }
    }

    /// <summary>
    /// 流程Model 操作
    /// </summary>
    public class ModelUnRedoOperation : DisplayNotify, IUnRedoActionOperation, IUnRedoDataDone<UnRedo_ModelData>
    {
        public IUnRedoParams Params { get; set; }

        public IBuilder ParentNode { get; set; }

        public ExecutePriority ExecutePriority { get; set; }

        public UnRedo_ModelData Data { get; set; }

        public Action<UnRedo_ModelData, IUnRedoParams> RedoAction { get; set; }

        public Action<UnRedo_ModelData, IUnRedoParams> UndoAction { get; set; }

        public Action<UnRedo_ModelData> UpdateAction { get; set; }
        public bool IsDataComplete { get; set; } = false;
        public bool IsPart { get; set; } = true;
        /// <summary>
        /// Unlike the param operation, this constructor leaves ExecutePriority at its default
        /// value.
        /// </summary>
        public ModelUnRedoOperation(Action<UnRedo_ModelData, IUnRedoParams> redoAction, Action<UnRedo_ModelData, IUnRedoParams> undoAction, Action<UnRedo_ModelData> updateAction, UnRedo_ModelData data)
        {
            RedoAction = redoAction;
            UndoAction = undoAction;
            UpdateAction = updateAction;
            Data = data;
        }
        public void Redo() => RedoAction.Invoke(Data, Params);

        public void Undo() => UndoAction.Invoke(Data, Params);

        public void Update() => UpdateAction.Invoke(Data);

        public void Dispose()
        {
            RedoAction = null;
            UndoAction = null;
            UpdateAction = null;
            Data = null;
        }
    }

}
