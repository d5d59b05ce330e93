using System;
using System.Linq;
using System.Windows.Controls;
using Apps.Interface;
using Dorderix.Xml;
using SaveImageCs;
using VM.Core;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// 在显示列表里面操作参数项相关的显示操作
    /// </summary>
    public class SetFrontDisplayOperation : IOperation
    {
        #region 成员变量

        //操作的执行器
        public Setter Executor { get; set; }

        public bool Working
        {
            get
            {
                return _Working;
            }
        }

        public string TargetName = "";

        private bool _Working = false;
        #endregion

        #region 构造

        public SetFrontDisplayOperation(string TName)
        {
            TargetName = TName;
        }


        #endregion

        #region 公共方法

        public void Operate(object[] Params, string[] ExtraParams)
        {
            // Params holds the selector first and its new value second. With fewer than two
            // entries nothing happens.
            if (Params == null || Params.Count() < 2)
                return;
            var ButtonSelecter = Params[0] as ButtonSelecter_DisplayObject;
            string curValue = Params[1] as string;
            // Returns without acting when the tab root has no owner.
            BaseNode module_node = ButtonSelecter.GetTopBaseNode() as BaseNode;
            if (module_node == null || (module_node as IOwner).Owner == null)
                return;
            var module = (module_node as IOwner).Owner as VmModule;
            var moduleSet = module?.Root as VmModuleSet;
            if (moduleSet == null)
                return;
            // The ids the save module links already: a module that the selector itself has just
            // unlinked or linked is not handled a second time.
            var ids = SaveImageHelper.GetRelateModuleId(module);
            if (!string.IsNullOrEmpty(ButtonSelecter.OldCurValue))
            {
                // The module chosen before is unlinked, so its display items are no longer saved.
                var oldModule = moduleSet.GetModuleByPath(ButtonSelecter.OldCurValue);
                if (oldModule != null && ids.Contains(oldModule.ID))
                    SaveImageHelper.Remove(module, oldModule);
            }
            if (!string.IsNullOrEmpty(ButtonSelecter.CurValueA))
            {
                // The module now chosen is linked, so its shown display items are saved with the
                // image.
                var newModule = moduleSet.GetModuleByPath(ButtonSelecter.CurValueA);
                if (newModule != null && !ids.Contains(newModule.ID))
                    SaveImageHelper.Add(module, newModule);
            }
        }
        /// <summary>
        /// 重新操作
        /// </summary>
        public void ReOperate()
        {
        }

        /// <summary>
        /// 获得初始信息
        /// </summary>
        public void GetOriginalValue()
        {
        }
        #endregion
    }
}
