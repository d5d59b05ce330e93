/*
 * Records a change to a module's dynamic input/output collection so it can be undone and redone.
 * The constructor picks ExecutePriority from the data's IsAllIO flag. Before each Undo or Redo,
 * the operation checks its position among the dynamic IO operations in ParentNode.Actions and sets
 * Data.IsReloadEnd from it, so the delegate can tell which call of a batch should finish the
 * reload. ParentNode must therefore be assigned before Undo or Redo runs.
 */
using System;
using System.Linq;
using VMControls.Interface;

namespace VM.Core
{
    /// <summary>
    /// 动态输入输出集合增加，删除，修改后的撤销还原管理
    /// </summary>
    public class DynamicIOUnRedoOperation : DisplayNotify, IUnRedoActionOperation, IUnRedoDataDone<UnRedo_DynamicIOData>
    {
        //数据源
        public UnRedo_DynamicIOData Data { get; set; }
        //设置的其他参数列表
        public IUnRedoParams Params { get; set; }
        //封装的节点类型,为了获取步骤的操作管理器
        public IBuilder ParentNode { get; set; }

        //数据是否全部更新完成，用完之后销毁，其实就是一次undo/reo,这样判断是为了防止过多的撤销操作
        public bool IsPart { get; set; } = true;
        //重载撤销重做
        //redo还原操作
        public Action<UnRedo_DynamicIOData, IUnRedoParams> RedoAction { get; set; }
        //undo撤销操作
        public Action<UnRedo_DynamicIOData, IUnRedoParams> UndoAction { get; set; }
        //通知更新显示状态
        public Action<UnRedo_DynamicIOData> UpdateAction { get; set; }
        //是否数据修改全部完成（这里面是恢复每一步要起的作用）
        public bool IsDataComplete { get; set; } = false;
        //执行的优先级
        public ExecutePriority ExecutePriority { get; set; }

        #region 构造
        public DynamicIOUnRedoOperation(Action<UnRedo_DynamicIOData, IUnRedoParams> redoAction,
            Action<UnRedo_DynamicIOData, IUnRedoParams> undoAction, UnRedo_DynamicIOData data, Action<UnRedo_DynamicIOData> updateAction = null)
        {
            RedoAction = redoAction;
            UndoAction = undoAction;
            Data = data;                  
            // Data must be non-null here. IsAllIO true gives ExecutePriority.存储所有数据, and false
            // gives ExecutePriority.存储一部分数据.
            ExecutePriority = Data.IsAllIO ? ExecutePriority.存储所有数据 : ExecutePriority.存储一部分数据;
            UpdateAction = updateAction;
        }
        #endregion
        #region 实现撤销redo/undo接口方法
        public void Undo()
        {
            // True only when this object is the last entry in Actions holding
            // UnRedo_DynamicIOData. With three such entries A, B and C, only C sets IsReloadEnd on
            // Undo.
            bool isLastOne = ParentNode.Actions.Last(p => p is IUnRedoDataDone<UnRedo_DynamicIOData>) == this;
            Data.IsReloadEnd = isLastOne;
            UndoAction(Data, Params);
        }

        public void Redo()
        {
            // Mirrors Undo: on Redo only the first matching entry, A in the same example, sets
            // IsReloadEnd to true.
            bool isFirstOne = ParentNode.Actions.First(p => p is IUnRedoDataDone<UnRedo_DynamicIOData>) == this;
            Data.IsReloadEnd = isFirstOne;
            RedoAction(Data, Params);
        }

        public void Update()
        {
            // The constructor's updateAction defaults to null, so Update throws unless an update
            // delegate was passed or assigned later.
            UpdateAction(Data);
        }

        public void Dispose()
        {
            RedoAction = null;
            UndoAction = null;
            UpdateAction = null;
            Data = null;
        }
        #endregion
    }

    public class UnRedo_DynamicIOData
    {
        //模块ID
        public uint ModuleID;
        //是否加载所有参数
        public bool IsAllIO;
        //之前最新值，用来撤销
        public object OldValue;
        //最新值，用来还原
        public object NewValue;
        //是否是输入输出，用来界面刷新，和UndoAction/RedoAction对应
        public bool IsInput;
        //完整命名空间
        public string FullName;
        //是否一次多个数据还原的结束，用来优化界面控件粒度，对外接口参数尽量不变
        public bool IsReloadEnd;
    }
}
