/*
 * Fills a drop-down with the modules that a save-image module may link. Operate climbs from its
 * Setter to the NameValueItem and the top node, then takes that node's owner module and its front
 * parameter items. It filters them and stores one Holder per kept module in the target's property
 * named TargetName plus "A".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Apps.Log;
using Apps.XmlParser;
using Dorderix.Xml;
using VM.Core;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// 获取前置模块操作
    /// </summary>
    public class GetFrontDisplayModuleOperation : IOperation
    {
        #region 成员变量

        public bool Working
        {
            get
            {
                return _Working;
            }
        }

        //操作的执行器
        public Setter Executor { get; set; }

        public string TargetName = "";

        private bool _Working = false;

        #endregion

        #region 构造

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="TName">操作所对应的目标</param>
        public GetFrontDisplayModuleOperation(string TName)
        {
            TargetName = TName;
        }

        #endregion

        #region 公共方法
        /// <summary>
        /// 执行操作
        /// </summary>
        /// <param name="Params">预留参数</param>
        public void Operate(object[] Params, string[] ExtraParams)
        {
            // Executor must be set before Operate runs. Without a NameValueItem ancestor, or
            // without an owner on the top node, nothing is written.
            NameValueItem target = Executor.GetParentNode<NameValueItem>();
            if (target != null)
            {
                BaseNode topNode = target.GetTopBaseNode() as BaseNode;
                if (topNode != null && (topNode as Apps.Interface.IOwner).Owner != null)
                {
                    var module = (topNode as Apps.Interface.IOwner).Owner as VmModule;
                    // Ids the save module already links; used below to hide fully linked modules.
                    var ids = SaveImageCs.SaveImageHelper.GetRelateModuleId(module);
                    List<VmModule> moudleList = module.GetFrontParamItems();
                    List<Holder> result = new List<Holder>();
                    foreach (VmModule node in moudleList)
                    {
                        // Procedures are never offered.
                        if (node is VmProcedure)
                            continue;
                        // 排除图像源、图像缓存、图像采集模块和保存图像处理模块
                        if (node.StrModuleName == "ImageSourceModule" ||
                            node.StrModuleName == "SaveImage" ||
                            node.StrModuleName == "ImageBufferModule" ||
                            node.StrModuleName == "ImageAcquisitionModule")
                            continue;
                        // 排除父节点
                        if (node == module.Parent)
                            continue;
                        // 保存图像处理模块所调用的模块，如果为完整订阅模块则排除
                        if (ids.Contains(node.ID) == true)
                        {
                            // A linked module is hidden only when all of its "%id_..." inputs are
                            // linked, which also holds when it has none. A partly linked module
                            // stays in the list.
                            var tmp_ios = module.Inputs.Where(p => p.Name.StartsWith("%" + node.ID + "_")).ToList();
                            if (tmp_ios.All(p => p.RelateIO != null))
                                continue;
                        }
                        // ButtonSelecter_DisplayObject reads HolderTarget when this entry is
                        // clicked; the name shows the id-name between percent signs.
                        Holder holder = new Holder()
                        {
                            DisplayNameA = "%" + node.GetIdName() + "%",
                            HolderTarget = node
                        };
                        result.Add(holder);
                    }
                    try
                    {
                        target.SetPropertyValueByNameNotrigger(TargetName + "A", result);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Adds each module reachable through FrontModules to list, depth first, adding each one
        /// only once.
        /// </summary>
        private void GetFrontModule(VmModule node, List<VmModule> list)
        {
            foreach (var m in node.FrontModules)
            {
                if (!list.Contains(m))
                {
                    list.Add(m);
                }
                GetFrontModule(m, list);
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
