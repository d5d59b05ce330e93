/*
 * Lists the display items of the module picked in a row's module selector. Operate finds the
 * owning module through the top AlgorithmTabRoot, reads the first ButtonSelecter_DisplayObject in
 * the SubData above its target and resolves that selector's path. It then gets the picked module's
 * show flags from the owning module's parameters. It stores one FrontDisplayItem for each display
 * object that passes SaveImageHelper's checks, in the target's property named TargetName plus "A".
 */
using Apps.Log;
using Apps.XmlParser;
using Dorderix.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using VM.Core;
using VMControls.Interface;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// 获取所选模块的显示项列表操作
    /// </summary>
    public class GetModuleDisplayList_FrontDisplayOperation : IOperation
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
        public GetModuleDisplayList_FrontDisplayOperation(string TName)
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
            // At least one extra parameter is required, though none is read.
            if (ExtraParams == null || ExtraParams.Length < 1)
                return;
            NameValueItem target = Executor.GetParentNode<NameValueItem>();
            if (target != null)
            {
                AlgorithmTabRoot topNode = target.GetTopBaseNode() as AlgorithmTabRoot;
                if (topNode != null && topNode.Owner != null)
                {
                    var module = topNode.Owner as VmModule;
                    if (module != null)
                    {
                        var node = target.GetParentNode() as SubData;
                        if (node != null && node.EnumEntrys != null)
                        {
                            var item = node.EnumEntrys.OfType<ButtonSelecter_DisplayObject>().First();
                            if (item != null)
                            {
                                var tmp = (module.Root as VmModuleSet).GetModuleByPath(item.CurValueA);
                                if (tmp != null)
                                {
                                    string tmpStatus = "";
                                    try
                                    {
                                        // ModuleId is written before ModuleDisplayStatus is read,
                                        // so the status returned is the picked module's. If either
                                        // step throws, the error is logged and the status stays
                                        // empty.
                                        module.Params["ModuleId"] = tmp.ID.ToString();
                                        LogHelper.objLog.Info("ModuleId:" + tmp.ID);
                                        tmpStatus = module.Params["ModuleDisplayStatus"];
                                        LogHelper.objLog.Info("ModuleDisplayStatus:" + tmpStatus);
                                    }
                                    catch (Exception ex)
                                    {
                                        LogHelper.objLog.Error(ex.Message);
                                    }
                                    // The status is a ';'-separated list of name:flag pairs; for
                                    // example, "A:1;B:0" gives A→1 and B→0. Parts without exactly
                                    // one ':' are skipped, and a name given twice makes Add throw.
                                    string[] displayItems = tmpStatus.Split(';');
                                    Dictionary<string, string> displayDictionary = new Dictionary<string, string>();
                                    foreach (var itm in displayItems)
                                    {
                                        var tmp2 = itm.Split(':');
                                        if (tmp2.Length != 2)
                                            continue;
                                        displayDictionary.Add(tmp2[0], tmp2[1]);
                                    }
                                    // Display objects are read from the picked module's full path
                                    // with ".[Display]" appended.
                                    ParamRoot dynamicRoot = VmSolution.Instance[(tmp as IVmFullPath).FullPath + ".[Display]"] as ParamRoot;
                                    List<FrontDisplayItem> result = new List<FrontDisplayItem>();
                                    foreach (Apps.XmlParser.Object itm in dynamicRoot.GetDisplayList())
                                    {
                                        // Objects that fail either SaveImageHelper check are left
                                        // out.
                                        if (!SaveImageCs.SaveImageHelper.CheckObject(itm, true))
                                            continue;
                                        if (!SaveImageCs.SaveImageHelper.CheckObjectIsDisplay(tmp, itm.NameA))
                                            continue;
                                        // 默认全显示
                                        bool displayType = true;
                                        // Only a flag of exactly "0" hides an item. Any other
                                        // value or a missing name leaves it shown, which covers
                                        // every item when the status was empty.
                                        if (displayDictionary.Keys.Contains(itm.Name))
                                        {
                                            // 非全显示标识
                                            if (displayDictionary[itm.Name] == "0")
                                            {
                                                displayType = false;
                                            }
                                        }
                                        // IsDisplay is set as a field, so building the list does
                                        // not call SetSaveStatus. Owner is the picked module and
                                        // Requester the owning module.
                                        FrontDisplayItem fdModule = new FrontDisplayItem() { Source = itm, Owner = tmp, Requester = module, IsDisplay = displayType };
                                        result.Add(fdModule);
                                    }
                                    target.SetPropertyValueByNameNotrigger(TargetName + "A", result);
                                }
                            }
                        }
                    }
                }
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
