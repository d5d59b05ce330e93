/*
 * Builds the trees and lists that parameter editors offer when a module value is bound to another
 * module's output, a display object, a combined IO, a global variable or an external-communication
 * entry, and resolves such bindings back from text. Most tree builders gather candidate modules
 * (predecessors, a set's children, or the module itself), turn each into a Holder tree through
 * BuildFilterTreePath or BuildCombinationTreePath, sort by DisplayNameA, then append fixed entries
 * with the null entry first. Display objects come from each module's "[Display]" ParamRoot, which
 * GetDisplayList loads from XML and caches. Other helpers flatten tab parameters, decode image
 * values, clone button templates and bind global variables.
 */
using Apps.Data;
using Apps.Localization;
using Apps.Log;
using Dorderix.Xml;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VM.Core;
using VM.PlatformSDKCS;
using VMControls.Interface;
using static VM.PlatformSDKCS.ImvsSdkDefine;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// Holds only two readonly static fields, so no state is shared between calls: every tree or
    /// list below is rebuilt on each call and the Holder objects in it are newly created each time.
    /// </summary>
    public static class VmModuleExtern
    {

        /// <summary>
        /// Tab names searched, in this order, by GetParamsDataEditSources: three captions in
        /// Chinese first, then the "Tab_" forms of the same three tabs. A module's tabs are matched
        /// by exact Name, so only tabs named with one of these six strings contribute parameters.
        /// In single-node lookup mode the first name here that matches an existing tab with
        /// categories is the only tab searched, so the order decides which tab wins.
        /// </summary>
        private static readonly string[] StrParamNames = new string[]
                                                    {
                                                        "基本参数",
                                                        "运行参数",
                                                        "结果显示",
                                                        "Tab_Basic Params",
                                                        "Tab_Run Params",
                                                        "Tab_Result Show"
                                                    };

        /// <summary>
        /// Key under which a module's Params store the dynamic IO list read by
        /// GetDynamicIOParamsByTypeEx, written as "name,type" pairs separated by ';'.
        /// </summary>
        private static readonly string DynamicParamsKey = "DynamicParams";

        /// <summary>
        /// Lazily attaches an AlgorithmTabRoot to the ModuleParam's Data slot so that every later
        /// call returns the same instance; the display page is loaded only on that first creation,
        /// and a failure there is logged without stopping the parameter root from being returned.
        /// </summary>
        public static AlgorithmTabRoot GetParamRoot(this ModuleParam param)
        {
            if (param.Data == null)
            {
                param.Data = new AlgorithmTabRoot(param);
                // The module's display page ("[Display]") is loaded with its parameter page, once.
                try
                {
                    ((param.Data as AlgorithmTabRoot).Owner as VmModule)?.GetDisplayList();
                }
                catch (Exception ex)
                {
                    LogHelper.Info("No display page: " + ex.Message);
                }
            }
            // The `as` cast returns null when Data already holds an object of another type,
            // because the null check above creates a root only when Data is empty.
            return param.Data as AlgorithmTabRoot;
        }

        #region GetFrontOutputItems

        /// <summary>
        /// Collects the modules an IO may bind to. For an IO found in its module's Inputs, the walk
        /// runs backwards through pre-modules and then adds the module's Parent, so the enclosing
        /// parent is offered as well. For any other IO the owning module is treated as a module set
        /// and only its direct children become candidates.
        /// </summary>
        public static void GetFrontOutputItems(this VmIO vmIO, IList allInputDiagramItem)
        {
            if (vmIO.Root.Inputs.Contains(vmIO))
            {
                DeGetFrontOutputItems(vmIO, allInputDiagramItem);
                if (vmIO.Root.Parent != null)
                {
                    allInputDiagramItem.Add(vmIO.Root.Parent);
                }
            }
            else
            {
                foreach (var item in (vmIO.Root as IVmModuleSet).Children)
                {
                    allInputDiagramItem.Add(item);
                }
            }
        }

        /// <summary>
        /// Depth-first backward walk over the pre-modules of the IO's root: each one is added once
        /// and then DeGetFrontOutputItems is called on that module with the same list. The list is
        /// shared by the whole walk and only grows, in discovery order; the tree builders sort
        /// their own output later.
        /// </summary>
        public static void DeGetFrontOutputItems(this VmIO vmIO, IList allInputDiagramItem)
        {
            var moduleInfos = vmIO.Root.GetPreModules();
            foreach (VmModule item in moduleInfos)
            {
                // The Contains check both removes duplicates and stops recursion at a module
                // already visited, so converging paths are expanded only once and the walk stays
                // finite.
                if (!allInputDiagramItem.Contains(item))
                {
                    allInputDiagramItem.Add(item);
                }
                else
                {
                    continue;
                }

                item.DeGetFrontOutputItems(allInputDiagramItem);
            }
        }

        /// <summary>
        /// Returns the candidates in discovery order; every tree builder applies its own predicate
        /// and sorting afterwards.
        /// </summary>
        public static List<VmModule> GetFrontParamItems(this VmIO vmIO)
        {
            List<VmModule> result = new List<VmModule>();
            vmIO.GetFrontOutputItems(result);
            return result;
        }


        /// <summary>
        /// Binding tree for a single IO, matching outputs whose type equals this IO's own TypeName.
        /// Result order: the null entry (when IsNeedNull), then module holders and the
        /// external-communication holder sorted by DisplayNameA, then the global-variable holder,
        /// appended after sorting so it stays last. Example: a "string" input with two matching
        /// predecessors yields null, three sorted holders, then the global holder if module 13000
        /// has a string output.
        /// </summary>
        public static IList GetFrontFilterTree(this VmIO vmIO, Func<VmModule, bool> predicate, string CategoryName,
                        bool IsIncludeSelf = false, bool IsIncludeInside = false, bool IsNeedNull = true, bool IsGlobalVar = true, string SearchFilter = "", bool IsNeedTs = true)
        {
            List<VmModule> moduleInfos = vmIO.GetFrontParamItems().Where(predicate).ToList();
            List<Holder> holders = new List<Holder>();
            // A one-element type array lets this overload use the same Contains checks as the
            // multi-type overload while matching exactly this IO's type.
            string[] ValueType = new string[] { vmIO.TypeName };

            // The external-communication entry is offered only to inputs and only when the IO's
            // type is "string"; its single child is VmSolution.ExternIO. It is added before
            // sorting, so it takes its place among the module holders by name.
            if (!vmIO.IsOutput)
            {
                if (ValueType.Contains("string"))
                {
                    Holder temp = new Holder()
                    {
                        DisplayNameA = "外部通讯",
                    };
                    temp.EnumEntrysA.Add(VmSolution.ExternIO);
                    holders.Add(temp);
                }
            }

            foreach (var item in moduleInfos)
            {
                // Every predecessor is rendered relative to vmIO.Root: a predecessor that is the
                // root's Parent offers its inputs rather than its outputs (see GetOutputTreeNode).
                item.AddOutputTreeNode(vmIO.Root, holders, ValueType, SearchFilter);
            }

            //保持界面稳定
            var sortHolders = holders.OrderBy(P => P.DisplayNameA).ToList();

            // The global entry is appended after sorting so it stays at the end whatever its name.
            // Its HolderTarget is the type array rather than a module, and it appears only for
            // inputs and only when the solution-level module with ID 13000 has an output whose
            // TypeName is wanted.
            if (IsGlobalVar)
            {
                if (!vmIO.IsOutput)
                {
                    //全局变量本质上是获取一个模块
                    var globalModule = (VmSolution.Instance as VmModuleSet).Modules.FirstOrDefault(x => x.ID == 13000);
                    if (globalModule != null && globalModule.Outputs.FirstOrDefault(x => ValueType.Contains(x.TypeName)) != null)
                    {
                        Holder temp = new Holder()
                        {
                            DisplayNameA = "GlobalVariableModule",
                            HolderTarget = ValueType,
                        };
                        sortHolders.Add(temp);
                    }
                }
            }

            if (IsNeedNull)
            {
                // Inserted last at index 0 so that it precedes every other holder; its target is
                // the literal string "null".
                sortHolders.Insert(0, new Holder() { DisplayNameA = Holder.NullName, HolderTarget = "null" });
            }
            return sortHolders;
        }


        /// <summary>
        /// 获取前序模块中指定类型输出的树形结构
        /// </summary>
        /// <param name="vmModule"></param>
        /// <param name="predicate"></param>
        /// <param name="CategoryName">子目录关键信息</param>
        /// <param name="ValueType"></param>
        /// <param name="IsIncludeSelf">是否包含自身</param>
        /// <param name="IsIncludeInside">是否包含内部</param>
        /// <param name="IsNeedNull">是否需要空选项</param>
        /// <param name="IsGlobalVar">是否需要全局变量选项</param>
        /// <param name="SearchFilter">筛选字符</param>
        /// <param name="isNeedTS">是否需要外部通讯选项</param>
        public static IList GetFrontFilterTree(this VmModule vmModule, Func<VmModule, bool> predicate, string CategoryName, string[] ValueType,
                                bool IsIncludeSelf = false, bool IsIncludeInside = false, bool IsNeedNull = true, bool IsGlobalVar = true, string SearchFilter = "", bool isNeedTS = true)
        {
            // Multi-type builder for a module; the predicate filters only the predecessor list,
            // while inner modules and the module itself are appended afterwards without passing
            // through it.
            List<VmModule> moduleInfos = vmModule.GetFrontParamItems().Where(predicate).ToList();
            List<Holder> holders = new List<Holder>();

            // Unlike the VmIO overload, the external-communication entry here depends on isNeedTS
            // instead of the IO direction, and still requires "string" among the wanted types.
            if (isNeedTS)
            {
                if (ValueType.Contains("string"))
                {
                    Holder temp = new Holder()
                    {
                        DisplayNameA = ("外部通讯"),

                    };
                    temp.EnumEntrysA.Add(VmSolution.ExternIO);
                    holders.Add(temp);
                }
            }
            if (IsIncludeInside)
            {
                // Only children that are VmModule are offered; a module that is not an
                // IVmModuleSet adds nothing here.
                if (vmModule is IVmModuleSet set)
                {
                    set.Children
                        .OfType<VmModule>()
                        .ToList()
                        .ForEach(p => moduleInfos.Add(p));
                }
            }
            if (IsIncludeSelf)
            {
                // The module itself is not its own Parent, so when rendered below it offers its
                // outputs, with private ones filtered out as for any other non-local module.
                moduleInfos.Add(vmModule);
            }

            foreach (var item in moduleInfos)
            {
                // Each candidate is rendered relative to vmModule, so a candidate that is
                // vmModule's Parent offers its inputs, and the LoopIndex rule in GetOutputTreeNode
                // applies to it.
                item.AddOutputTreeNode(vmModule, holders, ValueType, SearchFilter);
            }

            //保持界面稳定
            var sortHolders = holders.OrderBy(P => P.DisplayNameA).ToList();


            // Here the global entry does not depend on direction; otherwise it follows the same
            // rule as in the VmIO overload: appended after sorting, and only when module 13000 has
            // an output whose TypeName is in ValueType.
            if (IsGlobalVar)
            {
                VmModule globalModule = (VmSolution.Instance as VmModuleSet).Modules.FirstOrDefault(x => x.ID == 13000);
                if (globalModule != null && globalModule.Outputs.FirstOrDefault(x => ValueType.Contains(x.TypeName)) != null)
                {
                    Holder temp = new Holder()
                    {
                        DisplayNameA = "GlobalVariableModule",
                        HolderTarget = ValueType,
                    };
                    sortHolders.Add(temp);
                }
            }

            if (IsNeedNull)
            {
                sortHolders.Insert(0, new Holder() { DisplayNameA = Holder.NullName, HolderTarget = "null" });
            }
            return sortHolders;
        }

        #endregion GetFrontOutputItems

        public static IList GetChildren(this VMControls.Interface.IVmIO vmIO)
        {
            // The IVmIO must be a concrete VmIO for the cast to succeed; the children are read
            // from its Childs property.
            return (vmIO as VmIO).Childs;
        }

        #region DisplayEditor

        #region VmModule

        /// <summary>
        /// 获取指定module中Display Template中的配置列表
        /// </summary>
        /// <param name="module"></param>
        /// <returns></returns>
        public static IList<object> GetDisplayList(this VMControls.Interface.IVmModule module)
        {
            // The module keeps its display page root, reached as "[Display]"; it is loaded once.
            if ((module as VmModule)?.DisplayRoot is ParamRoot displayRoot)
                return displayRoot.GetDisplayList();
            // Locates the module's folder: each first-level directory under "./Module(sp)\x64" is
            // scanned for a subdirectory named exactly like ModuleTypeName, and the first match
            // wins, so when two first-level folders hold the same type name the order returned by
            // GetDirectories decides.
            string xxfull = null;
            string selectname = module.ModuleTypeName;
            // Path.GetFullPath resolves the relative folder against the process's current
            // directory, so the lookup depends on the working directory at call time.
            DirectoryInfo rootdir = new DirectoryInfo(Path.GetFullPath("./Module(sp)") + @"\x64");
            DirectoryInfo[] lv1DIR = rootdir.GetDirectories();
            foreach (DirectoryInfo xx in lv1DIR)
            {
                string[] xxfile = xx.GetDirectories().Select(p => p.Name).ToArray();
                if (xxfile.Contains(selectname))
                {
                    xxfull = xx.FullName;
                    break;
                }
            }
            // The file name is the type name followed by "Display.xml"; for a type named "Blob"
            // the path ends in "\Blob\BlobDisplay.xml".
            string path = xxfull + $@"\{selectname}\{selectname}Display.xml";

            ParamRoot root = new ParamRoot();
            root.loadXml(path, false);
            root.Owner = module;
            // Only a VmModule can cache the loaded root; any other IVmModule implementation
            // reloads the XML on every call.
            if (module is VmModule vmModule)
                vmModule.DisplayRoot = root;

            // Each display object gets its value stores as the page is loaded (a view's subscription rebuilds them).
            IList<object> displayList = root.GetDisplayList();
            foreach (var item in displayList.OfType<Object>())
                item.InitVmIOs();
            return displayList;
        }

        /// <summary>
        /// 获取树形显示结构列表(内部模块集合)
        /// </summary>
        /// <param name="vmModule">模块</param>
        /// <param name="predicate">模块过滤条件</param>
        /// <param name="CategoryName">子目录关键信息</param>
        /// <param name="typePredicate">类型Object过滤条件</param>
        /// <returns></returns>
        public static IList GetInternalModuleSetObjectTree(this IVmModuleSet vmModule, Func<VmModule, bool> predicate, string CategoryName, Func<Object, bool> typePredicate,
                                bool isIncludeInside = false, bool isNeedNull = true)
        {
            // Only children that are IMVSGroup are considered, then filtered by the predicate;
            // each contributes its display objects, plus its image-source and shape objects (see
            // GetObjectNode with a predicate), selected by typePredicate. No global or external
            // entries are added.
            List<VmModule> moduleInfos = vmModule.Children.OfType<IMVSGroup>().Where(predicate).ToList();
            List<Holder> holders = new List<Holder>();

            foreach (var item in moduleInfos)
            {
                item.AddObjectNode(holders, typePredicate);
            }

            //保持界面稳定
            var sortHolders = holders.OrderBy(P => P.DisplayNameA).ToList();

            if (isNeedNull)
            {
                sortHolders.Insert(0, new Holder() { DisplayNameA = Holder.NullName, HolderTarget = "null" });
            }
            return sortHolders;
        }

        /// <summary>
        /// 获取树形显示结构列表(内部模块集合)
        /// </summary>
        /// <param name="vmModule">模块</param>
        /// <param name="predicate">模块过滤条件</param>
        /// <param name="CategoryName">子目录关键信息</param>
        /// <param name="CategoryStyle">组合类型</param>
        /// <returns></returns>
        public static IList GetInternalCombinationTree(this IVmModuleSet vmModule, Func<VmModule, bool> predicate, string CategoryName, string CategoryStyle,
                                bool isIncludeInside = false, bool isNeedNull = true)
        {
            // The set itself is passed as target, so GetCombinationNode offers a child's inputs
            // only when that child is the set's own Parent; in the usual case each child offers
            // its visible trunk outputs whose TypeName equals CategoryStyle.
            List<VmModule> moduleInfos = vmModule.Children.OfType<VmModule>().Where(predicate).ToList();
            List<Holder> holders = new List<Holder>();

            foreach (var item in moduleInfos)
            {
                item.AddCombinationNode(vmModule as VmModule, holders, CategoryStyle);
            }

            //保持界面稳定
            var sortHolders = holders.OrderBy(P => P.DisplayNameA).ToList();

            if (isNeedNull)
            {
                sortHolders.Insert(0, new Holder() { DisplayNameA = Holder.NullName, HolderTarget = "null" });
            }
            return sortHolders;
        }

        /// <summary>
        /// 获取树形显示结构列表(内部模块集合Display列表)
        /// </summary>
        /// <param name="vmModule">模块</param>
        /// <param name="ValueType">参数字符验证</param>
        /// <returns></returns>
        public static IList GetInsideDisplayTree(this IVmModuleSet vmModule, string[] ValueType)
        {
            // Delegates without the null entry; the cast means the IVmModuleSet must be a concrete
            // VmModuleSet.
            return (vmModule as VmModuleSet).GetInternalObjectTree(ValueType, false);
        }

        /// <summary>
        /// 将树形显示节点转换为树形控件中节点
        /// </summary>
        /// <param name="vmModule"></param>
        /// <param name="predicate">模块过滤条件</param>
        /// <param name="CategoryName">子目录关键信息</param>
        /// <param name="ValueType">参数字符验证</param>
        public static IList GetInsideVmIOTree(this VmModule vmModule, Func<VmModule, bool> predicate, string CategoryName, string[] ValueType,
                                bool IsIncludeSelf = false, bool IsIncludeInside = false, bool IsNeedNull = true, bool IsGlobalVar = true, string SearchFilter = "")
        {
            // Lists the outputs of the module's own children that pass the predicate; the module
            // is read as an IVmModuleSet, so it must implement that interface.
            List<VmModule> moduleInfos = (vmModule as IVmModuleSet).Children.OfType<VmModule>().Where(predicate).ToList();
            List<Holder> holders = new List<Holder>();

            foreach (var item in moduleInfos)
            {
                // AddOutputVmIOTreeNode requires CustomVisibleA on each leaf, whereas the front
                // builders go through AddOutputTreeNode, which requires CanSubscribeA instead.
                item.AddOutputVmIOTreeNode(holders, ValueType, SearchFilter);
            }

            //保持界面稳定
            var sortHolders = holders.OrderBy(P => P.DisplayNameA).ToList();


            if (IsNeedNull)
            {
                sortHolders.Insert(0, new Holder() { DisplayNameA = Holder.NullName, HolderTarget = "null" });
            }
            return sortHolders;
        }

        /// <summary>
        /// 获得前序模块VmIO树
        /// </summary>
        /// <param name="vmModule"></param>
        /// <param name="predicate"></param>
        /// <param name="CategoryName"></param>
        /// <param name="ValueType"></param>
        /// <param name="IsIncludeSelf"></param>
        /// <param name="IsIncludeInside"></param>
        /// <param name="IsNeedNull"></param>
        /// <param name="IsGlobalVar"></param>
        /// <param name="SearchFilter"></param>
        /// <returns></returns>
        public static IList GetFrontVmIOTree(this VmModule vmModule, Func<VmModule, bool> predicate, string CategoryName, string[] ValueType,
                        bool IsIncludeSelf = false, bool IsIncludeInside = false, bool IsNeedNull = true, bool IsGlobalVar = true, string SearchFilter = "")
        {
            //界面VmModule 
            List<VmModule> moduleInfos = vmModule.GetFrontParamItems().Where(predicate).ToList();

            List<Holder> holders = new List<Holder>();

            // A predecessor equal to vmModule.Parent contributes its input leaves; every other one
            // contributes output leaves; both paths filter on ValueType, CustomVisibleA and
            // Visible.
            foreach (var item in moduleInfos)
            {
                //若为图像源 则直接添加输入节点
                if (vmModule.Parent == item)
                {
                    item.AddInputVmIOTreeNode(holders, ValueType, SearchFilter);
                }
                else//一般的模块输出
                {
                    item.AddOutputVmIOTreeNode(holders, ValueType, SearchFilter);
                }
            }

            //保持界面稳定
            var sortHolders = holders.OrderBy(P => P.DisplayNameA).ToList();



            if (IsNeedNull)
            {
                sortHolders.Insert(0, new Holder() { DisplayNameA = Holder.NullName, HolderTarget = "null" });
            }
            return sortHolders;
        }

        #endregion VmModule

        #region ModuleSet

        #region SxObject

        /// <summary>
        /// 将模块集合中的 Display列表中的SxObject 节点转换为树形控件中节点
        /// </summary>
        /// <param name="vmModuleSet"></param>
        /// <param name="styleType"> 指定所有类型</param>
        public static IList GetInternalObjectTree(this VmModuleSet vmModuleSet, string styleType)
        {
            // Wraps the single type in an array and keeps the null entry.
            return vmModuleSet.GetInternalObjectTree(new string[] { styleType }, true);
        }

        /// <summary>
        /// 将模块集合中的 Display列表中的SxObject 节点转换为树形控件中节点
        /// </summary>
        /// <param name="vmModuleSet"></param>
        /// <param name="styleType"> 指定类型</param>
        public static IList GetInternalObjectTree(this VmModuleSet vmModuleSet, string[] styleType, bool isNeedNull = true)
        {
            // Walks every module in the set's Modules without a predicate; each contributes
            // visible display objects of the wanted types that are either "text" or mapped to one
            // of the module's outputs. Example: with styleType ["image"], an image object whose
            // first top mapping IO is one of the module's outputs is kept.
            VmModuleCollection<VmModule> moduleCollection = vmModuleSet.Modules;
            List<Holder> holders = new List<Holder>();

            foreach (VmModule item in moduleCollection)
            {
                item.AddObjectNode(holders, styleType);
            }

            //保持界面稳定
            var sortHolders = holders.OrderBy(P => P.DisplayNameA).ToList();

            if (isNeedNull)
            {
                sortHolders.Insert(0, new Holder() { DisplayNameA = Holder.NullName, HolderTarget = "null" });
            }

            return sortHolders;
        }

        #endregion SxObject

        #region SxCombination

        /// <summary>
        /// 将当前模块节点转化为Holder树形控件模型
        /// </summary>
        /// <param name="vmModule"></param>
        /// <param name="predicate">模块过滤条件</param>
        /// <param name="CategoryStyle">子目录关键信息</param>
        /// <returns></returns>
        public static IList GetSelfCombinationTree(this VmModule vmModule, Func<VmModule, bool> predicate, string CategoryStyle,
                                bool isIncludeInside = false, bool isNeedNull = true)
        {
            // A one-element list keeps the loop shape of the other builders and yields at most one
            // holder; includeInput true lets a module pick among its own inputs and outputs,
            // merged into one collection in GetCombinationNode.
            List<VmModule> moduleInfos = new List<VmModule>() { vmModule };
            List<Holder> holders = new List<Holder>();

            foreach (var item in moduleInfos)
            {
                item.AddCombinationNode(vmModule, holders, CategoryStyle, true);
            }

            //保持界面稳定
            var sortHolders = holders.OrderBy(P => P.DisplayNameA).ToList();

            if (isNeedNull)
            {
                sortHolders.Insert(0, new Holder() { DisplayNameA = Holder.NullName, HolderTarget = "null" });
            }
            return sortHolders;
        }

        /// <summary>
        /// 将当前模块节点转化为Holder树形控件模型
        /// </summary>
        /// <param name="vmModule"></param>
        /// <param name="predicate">模块过滤条件</param>
        /// <param name="CategoryStyle">子目录关键信息</param>
        /// <returns></returns>
        public static IList GetSelfOutputCombinationTree(this VmModule vmModule, Func<VmModule, bool> predicate, string CategoryStyle,
                                bool isIncludeInside = false, bool isNeedNull = true)
        {
            // Same as GetSelfCombinationTree except that includeInput stays false, so only the
            // module's own outputs of the CategoryStyle type are offered.
            List<VmModule> moduleInfos = new List<VmModule>() { vmModule };
            List<Holder> holders = new List<Holder>();

            foreach (var item in moduleInfos)
            {
                item.AddCombinationNode(vmModule, holders, CategoryStyle);
            }

            //保持界面稳定
            var sortHolders = holders.OrderBy(P => P.DisplayNameA).ToList();

            if (isNeedNull)
            {
                sortHolders.Insert(0, new Holder() { DisplayNameA = Holder.NullName, HolderTarget = "null" });
            }
            return sortHolders;
        }

        /// <summary>
        /// 获取类待选择树控件
        /// </summary>
        /// <param name="vmModule"></param>
        /// <param name="predicate"></param>
        /// <param name="CategoryName"></param>
        /// <param name="CategoryStyle"></param>
        /// <param name="isIncludeInside"></param>
        /// <param name="isNeedNull"></param>
        /// <returns></returns>
        public static IList GetFrontCombinationTree(this VmModule vmModule, Func<VmModule, bool> predicate, string CategoryName, string CategoryStyle,
                                bool isIncludeInside = false, bool isNeedNull = true)
        {
            // Predecessors that pass the predicate each offer combined IOs of CategoryStyle
            // relative to vmModule; vmModule's Parent, when among them, offers its inputs through
            // GetCombinationNode's first branch.
            List<VmModule> moduleInfos = vmModule.GetFrontParamItems().Where(predicate).ToList();

            List<Holder> holders = new List<Holder>();

            foreach (var item in moduleInfos)
            {
                item.AddCombinationNode(vmModule, holders, CategoryStyle);
            }

            //保持界面稳定
            var sortHolders = holders.OrderBy(P => P.DisplayNameA).ToList();


            if (isNeedNull)
            {
                sortHolders.Insert(0, new Holder() { DisplayNameA = Holder.NullName, HolderTarget = "null" });
            }
            return sortHolders;
        }

        /// <summary>
        /// 获取内部类待选择树控件
        /// </summary>
        /// <param name="vmModule"></param>
        /// <param name="predicate"></param>
        /// <param name="CategoryName"></param>
        /// <param name="CategoryStyle"></param>
        /// <param name="isIncludeInside"></param>
        /// <param name="isNeedNull"></param>
        /// <returns></returns>
        public static IList GetInternalCombinationTree(this VmModule vmModule, Func<VmModule, bool> predicate, string CategoryName, string CategoryStyle,
                                bool isIncludeInside = false, bool isNeedNull = true)
        {
            // Children of the module viewed as a set; with vmModule as target, each child offers
            // its visible trunk outputs whose TypeName equals CategoryStyle.
            List<VmModule> moduleInfos = (vmModule as VMControls.Interface.IVmModuleSet).Children.OfType<VmModule>()
                                            .Where(predicate).ToList();

            List<Holder> holders = new List<Holder>();

            foreach (var item in moduleInfos)
            {
                item.AddCombinationNode(vmModule, holders, CategoryStyle);
            }

            //保持界面稳定
            var sortHolders = holders.OrderBy(P => P.DisplayNameA).ToList();


            if (isNeedNull)
            {
                sortHolders.Insert(0, new Holder() { DisplayNameA = Holder.NullName, HolderTarget = "null" });
            }
            return sortHolders;
        }

        /// <summary>
        /// 获取内部对象待选择树控件
        /// </summary>
        /// <param name="vmModule"></param>
        /// <param name="predicate"></param>
        /// <param name="CategoryName"></param>
        /// <param name="typePredicate"></param>
        /// <param name="isIncludeInside"></param>
        /// <param name="isNeedNull"></param>
        /// <param name="isIncludeSelf"></param>
        /// <returns></returns>
        public static IList GetInternalObjectTree(this IVmModuleSet vmModule, Func<VmModule, bool> predicate, string CategoryName,
                        Func<Object, bool> typePredicate, bool isIncludeInside = false, bool isNeedNull = true, bool isIncludeSelf = false)
        {
            List<VmModule> moduleInfos = vmModule.Children.OfType<VmModule>()
                                            .Where(predicate).ToList();
            if (isIncludeSelf)
            {
                // The set itself is inserted without passing through the predicate; since the
                // holders are sorted afterwards, inserting at the front has no effect on the
                // result order.
                moduleInfos.Insert(0, vmModule as VmModule);
            }

            List<Holder> holders = new List<Holder>();

            foreach (var item in moduleInfos)
            {
                item.AddObjectNode(holders, typePredicate);
            }

            //保持界面稳定
            var sortHolders = holders.OrderBy(P => P.DisplayNameA).ToList();


            if (isNeedNull)
            {
                sortHolders.Insert(0, new Holder() { DisplayNameA = Holder.NullName, HolderTarget = "null" });
            }
            return sortHolders;
        }

        #endregion SxCombination

        #endregion ModuleSet

        #region Utility

        #region SxObject

        /// <summary>
        /// 添加独立模块对象节点
        /// </summary>
        /// <param name="vmModule"></param>
        /// <param name="holderList"></param>
        /// <param name="styleType"></param>
        public static void AddObjectNode(this VmModule vmModule, List<Holder> holderList, string[] styleType)
        {
            // Nothing is added when GetObjectNode returns null, so modules without a display page
            // or without matching objects leave no empty branch in the tree.
            var item = vmModule.GetObjectNode(styleType);
            if (item != null)
            {
                holderList.Add(item);
            }
        }

        /// <summary>
        /// 添加独立模块对象节点
        /// </summary>
        /// <param name="vmModule"></param>
        /// <param name="holderList"></param>
        /// <param name="typePredicate"></param>
        public static void AddObjectNode(this VmModule vmModule, List<Holder> holderList, Func<Object, bool> typePredicate)
        {
            // Same as the type-array overload, with the object filter supplied as a predicate.
            var item = vmModule.GetObjectNode(typePredicate);
            if (item != null)
            {
                holderList.Add(item);
            }
        }

        /// <summary>
        /// 添加独立模块对象节点
        /// </summary>
        /// <param name="vmModule"></param>
        /// <param name="styleType">指定类型</param>
        /// <returns></returns>
        public static Holder GetObjectNode(this VmModule vmModule, string[] styleType)
        {
            // The display page is reached through the module's "[Display]" indexer; a module
            // without one, or whose value there is not a ParamRoot, yields null.
            var paramRoot = vmModule["[Display]"] as ParamRoot;

            if (paramRoot != null)
            {
                // Keeps visible objects of a wanted type. Apart from "text" objects, an object
                // counts only if its first top mapping IO is among all of the module's output IOs,
                // so objects whose first mapping lies elsewhere are dropped.
                List<Object> DisplayList = paramRoot.GetDisplayList()
                                                    .OfType<Object>()
                                                    .Where(p => p.IsDisplayA
                                                            && styleType.Contains(p.TypeA)
                                                            && (p.TypeA == "text" || vmModule.Outputs.GetAllIO().Contains(p.GetAllTopMappingIO().FirstOrDefault()))) // text不判断
                                                    .ToList();
                List<Holder> holders = new List<Holder>();
                if (DisplayList != null && DisplayList.Count > 0)
                {
                    // The root text wraps "ID Name" in percent signs; module 3 named "Blob"
                    // becomes "%3 Blob%".
                    Holder templateHolder = new Holder()
                    {
                        DisplayNameA = "%" + vmModule.ID + " " + vmModule.Name + "%",
                        HolderTarget = vmModule
                    };

                    Stack stacks = new Stack();

                    foreach (Object displayObj in DisplayList)
                    {
                        Holder precursorHolder = templateHolder;

                        while (stacks.Count > 0)
                        {
                            Holder pathTmp = stacks.Pop() as Holder;
                            if (!precursorHolder.EnumEntrysA.Contains(pathTmp))
                            {
                                precursorHolder.EnumEntrysA.Add(pathTmp);
                            }
                            precursorHolder = pathTmp;
                        }

                        // Each display object becomes a separate leaf whose ParentTree is the
                        // module holder; objects with equal names are not merged and appear as
                        // distinct leaves.
                        Holder nodeHolder = new Holder()
                        {
                            DisplayNameA = displayObj.NameA,
                            HolderTarget = displayObj,
                        };
                        //添加父节点Holder
                        nodeHolder.ParentTree = templateHolder;
                        precursorHolder.EnumEntrysA.Add(nodeHolder);
                    }
                    return templateHolder;
                }
            }
            return null;
        }

        #endregion SxObject

        #region SxCombination

        /// <summary>
        /// 添加独立模块中的组合类节点
        /// </summary>
        /// <param name="vmModule"></param>
        /// <param name="targetModule"></param>
        /// <param name="holderList"></param>
        /// <param name="CategoryStyle">模块过滤条件</param>
        /// <param name="includeInput">包括输入参数节点</param>
        public static void AddCombinationNode(this VmModule vmModule, VmModule targetModule, List<Holder> holderList, string CategoryStyle, bool includeInput = false)
        {
            var item = vmModule.GetCombinationNode(targetModule, CategoryStyle, includeInput);
            if (item != null)
            {
                holderList.Add(item);
            }
        }

        /// <summary>
        /// 获得模块中名字为name的输出对象
        /// </summary>
        /// <param name="vmModule"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static Object GetObject(this VmModule vmModule, string name)
        {
            var paramRoot = vmModule["[Display]"] as ParamRoot;
            // The match compares NameA, not Name. First throws InvalidOperationException when no
            // display object matches, and a module without a "[Display]" ParamRoot fails at the
            // GetDisplayList call.
            return paramRoot.GetDisplayList().OfType<Object>().First(p => p.NameA == name);
        }

        /// <summary>
        /// 添加独立模块对象节点
        /// </summary>
        /// <param name="vmModule">模块</param>
        /// <param name="typePredicate">类型Object过滤条件</param>
        /// <returns></returns>
        public static Holder GetObjectNode(this VmModule vmModule, Func<Object, bool> typePredicate)
        {
            var paramRoot = vmModule["[Display]"] as ParamRoot;

            if (paramRoot != null)
            {
                List<Object> DisplayList = paramRoot.GetDisplayList().OfType<Object>().ToList();

                //把模块组的源文件ImageSource添加到节点 img
                if (vmModule is IMVSGroup)
                {
                    // For module groups, UserData may hold a UTF-8 path to the group's
                    // image-source object; the path is resolved through the solution indexer and
                    // the result is added only if it is a display Object.
                    var imageObjectPath = vmModule.UserData["ImageSourceObjectPath"];
                    if (imageObjectPath != null)
                    {
                        string tmpBase = StringUtil.UTF8GetString(imageObjectPath);//"stbInstance_0.param[stImageSource]";
                        var baseObj = VmSolution.Instance[tmpBase] as Object;
                        if (baseObj != null)
                        {
                            DisplayList.Add(baseObj);
                        }
                    }

                    //把模块组的Roi shape添加到节点
                    imageObjectPath = vmModule.UserData["ShapeObjectPath"];
                    if (imageObjectPath != null)
                    {
                        // "ShapeObjectPath" may hold several paths separated by ';'; each is
                        // resolved the same way, and entries that do not resolve to an Object are
                        // dropped by OfType.
                        string strShape = StringUtil.UTF8GetString(imageObjectPath);
                        var shapes = strShape?.Split(';');
                        //"stbInstance_2.param[ace_shape_core_shape][Var]";
                        var shapeObjs = shapes.Select(p => VmSolution.Instance[p]).OfType<Object>().ToList();
                        foreach (var item in shapeObjs)
                        {
                            DisplayList.Add(item);
                        }
                    }
                }

                // The predicate runs after the group extras are appended, so they are filtered
                // exactly like the module's own display objects.
                DisplayList = DisplayList.Where(typePredicate).ToList();
                List<Holder> holders = new List<Holder>();
                if (DisplayList != null && DisplayList.Count > 0)
                {
                    // Unlike the type-array overload, the root text has no module ID: "%Name%".
                    Holder templateHolder = new Holder()
                    {
                        DisplayNameA = "%" + vmModule.Name + "%",
                        HolderTarget = vmModule
                    };

                    Stack stacks = new Stack();

                    foreach (Object displayObj in DisplayList)
                    {
                        // Objects are attached flat under the module holder, each leaf recording
                        // that holder as its ParentTree.
                        Holder nodeHolder = new Holder()
                        {
                            DisplayNameA = displayObj.NameA,
                            HolderTarget = displayObj,
                        };
                        //添加父节点Holder
                        nodeHolder.ParentTree = templateHolder;
                        templateHolder.EnumEntrysA.Add(nodeHolder);
                    }
                    return templateHolder;
                }
            }
            return null;
        }

        /// <summary>
        /// 将当前模块节点转化为Holder树形控件模型
        /// </summary>
        /// <param name="vmModule">模块</param>
        /// <param name="targetModule">目标Param所处的模块</param>
        /// <param name="CategoryStyle">子目录关键信息</param>
        /// <param name="includeInput">包括输入参数节点</param>
        /// <returns></returns>
        public static Holder GetCombinationNode(this VmModule vmModule, VmModule targetModule, string CategoryStyle, bool includeInput = false)
        {
            VmIOCollection ioOthers = null;
            // Chooses which IOs to offer: when targetModule's Parent is vmModule, the module's
            // inputs are offered regardless of includeInput; otherwise outputs, or inputs followed
            // by outputs when includeInput is set.
            if (targetModule.Parent == vmModule)
            {
                ioOthers = vmModule.Inputs;
            }
            else
            {
                if (includeInput)  //自身的情况下可以输入输入输出
                {
                    ioOthers = new VmIOCollection(vmModule.Inputs.Concat(vmModule.Outputs));
                }
                else //默认情况下只可以输出输出
                {
                    ioOthers = vmModule.Outputs;
                }
            }

            // Only trunk IOs (GetAllTrunkIO) are considered, matched by exact TypeName equality
            // with CategoryStyle and by Visible; no search text or private flag applies here.
            List<VmIO> filterIOAlls = ioOthers.GetAllTrunkIO().Where(p => (p.TypeName == CategoryStyle)
                                                                            && p.Visible).ToList();

            // Serves as a per-call cache of path holders, so that IOs sharing a VmIO parent end up
            // under one Holder instead of duplicates.
            List<Holder> holders = new List<Holder>();


            if (filterIOAlls != null && filterIOAlls.Count > 0)
            {
                Holder templateHolder = new Holder()
                {
                    DisplayNameA = "%" + vmModule.ID + " " + vmModule.Name + "%",
                    HolderTarget = vmModule
                };

                Stack stacks = new Stack();

                foreach (VmIO filter in filterIOAlls)
                {
                    Holder precursorHolder = templateHolder;
                    // The parent chain is pushed innermost first, so popping yields the outermost
                    // ancestor first; each popped holder is attached under the previous one unless
                    // already there. Example: IOs B1 and B2 under A: the first pass attaches A
                    // under the module holder and B1 under A; the second pass finds A already
                    // attached and adds B2 under the same A.
                    BuildCombinationTreePath(filter, holders, stacks);

                    while (stacks.Count > 0)
                    {
                        Holder pathTmp = stacks.Pop() as Holder;
                        if (!precursorHolder.EnumEntrysA.Contains(pathTmp))
                        {
                            precursorHolder.EnumEntrysA.Add(pathTmp);
                        }

                        precursorHolder = pathTmp;
                    }
                    // The VmIO itself, not a Holder wrapping it, becomes the final child, and no
                    // ParentTree links are set in this builder.
                    precursorHolder.EnumEntrysA.Add(filter);
                }
                return templateHolder;
            }
            return null;
        }

        /// <summary>
        /// 建立子节点，给予ioAll所连接的父节点Holder,
        /// </summary>
        /// <param name="combination"></param>
        /// <param name="forShownList"></param>
        /// <param name="stack"></param>
        public static void BuildCombinationTreePath(VmIO combination, List<Holder> forShownList, Stack stack)
        {
            // Climbs Parent links while they are VmIO objects and stops at the first parent that
            // is not. Holders are found in forShownList by HolderTarget before one is created, so
            // within one list each VmIO parent maps to a single Holder. Example: for C under B
            // under A, B is pushed, then A.
            VmIO parentObj = combination.Parent as VmIO;
            if (parentObj != null)
            {
                //先找库中节点有么有
                Holder item = forShownList.Find(p => p.HolderTarget == parentObj);
                if (item == null)
                {
                    item = new Holder()
                    {
                        DisplayNameA = parentObj.Name,
                        HolderTarget = parentObj
                    };

                    forShownList.Add(item);
                }

                stack.Push(item);

                BuildCombinationTreePath(parentObj, forShownList, stack);
            }
        }

        #endregion SxCombination

        #region SxVmIO

        /// <summary>
        /// 添加独立模块输出VmIO
        /// </summary>
        /// <param name="vmModule"></param>
        /// <param name="holderList"></param>
        /// <param name="ValueType">类型约束</param>
        /// <param name="SearchFilter">名字约束</param>
        public static void AddOutputVmIOTreeNode(this VmModule vmModule, List<Holder> holderList, string[] ValueType, string SearchFilter = "")
        {
            // Adds nothing when the module has no outputs or no matching leaves.
            var item = vmModule.GetOutputVmIOTreeNode(ValueType, SearchFilter);
            if (item != null)
            {
                holderList.Add(item);
            }
        }

        /// <summary>
        /// 添加模块输入VmIO
        /// </summary>
        /// <param name="vmModule"></param>
        /// <param name="holderList"></param>
        /// <param name="ValueType">类型约束</param>
        /// <param name="SearchFilter">名字约束</param>
        public static void AddInputVmIOTreeNode(this VmModule vmModule, List<Holder> holderList, string[] ValueType, string SearchFilter = "")
        {
            // Adds nothing when the module has no inputs or no matching leaves.
            var item = vmModule.GetInputVmIOTreeNode(ValueType, SearchFilter);
            if (item != null)
            {
                holderList.Add(item);
            }
        }

        /// <summary>
        /// 添加独立模块输出VmIO
        /// </summary>
        /// <param name="vmModule">源模块</param>
        /// <param name="holderList">列表</param>
        /// <param name="targetModule">目标模块,如果等于源则表示其本模块内连接</param>
        /// <param name="ValueType">类型约束</param>
        /// <param name="SearchFilter">名字约束</param>
        public static void AddOutputTreeNode(this VmModule vmModule, VmModule targetModule, List<Holder> holderList, string[] ValueType, string SearchFilter = "")
        {
            // targetModule decides between the module's inputs and outputs inside
            // GetOutputTreeNode; a null result adds nothing.
            var item = vmModule.GetOutputTreeNode(targetModule, ValueType, SearchFilter);
            if (item != null)
            {
                holderList.Add(item);
            }
        }

        #endregion SxVmIO

        /// <summary>
        /// 从Display显示对象中查找符合参数的子节点Filter（针 的终端类型IO节点）
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="forShownList"></param>
        public static void FindAllSubNode(this VmIO filter, List<VmIO> forShownList, string[] ValueType, string SearchFilter = "")
        {
            // Depth-first: a node of a wanted type whose name contains SearchFilter (ordinal,
            // case-sensitive) is added, and its children are still searched, so matches nested
            // under a match are listed too. An empty SearchFilter matches every name.
            if (ValueType.Contains(filter.TypeName) && filter.Name.Contains(SearchFilter))
            {
                forShownList.Add(filter);
            }
            foreach (VmIO item in filter.Childs)
            {
                FindAllSubNode(item, forShownList, ValueType, SearchFilter);
            }
        }

        public static void FindAllSubNodeA(this VmIO filter, List<DynamicIO> forShownList, string[] ValueType, string SearchFilter = "")
        {
            // Same walk as FindAllSubNode, but the name test compares the localized name,
            // lowercased, against the lowercased filter, names listed in VmModule.fTimeStamp are
            // excluded, and each match is wrapped in a DynamicIO that keeps the VmIO as
            // IoDataSource.
            if (ValueType.Contains(filter.TypeName) && AppLocalizationService.GetLang(filter.Name).ToLower().Contains(SearchFilter.ToLower()) && !VmModule.fTimeStamp.Contains(filter.Name))
            {
                DynamicIO dynamicIO = new DynamicIO() { IoDataSource = filter, DisplayNameA = filter.Name };
                forShownList.Add(dynamicIO);
            }
            foreach (VmIO item in filter.Childs)
            {
                FindAllSubNodeA(item, forShownList, ValueType, SearchFilter);
            }
        }

        /// <summary>
        /// 获取输入节点树
        /// </summary>
        /// <param name="vmModule"></param>
        /// <param name="ValueType"></param>
        /// <param name="SearchFilter"></param>
        /// <returns></returns>
        public static Holder GetInputVmIOTreeNode(this VmModule vmModule, string[] ValueType, string SearchFilter = "")
        {
            if (vmModule.Inputs.Count > 0)
            {
                //检索其它模块Childs里指定类型的参数
                List<VmIO> filterIOAlls = vmModule.Inputs.GetAllLeafIO().Where(p => ValueType.Contains(p.TypeName)
                                                && p.CustomVisibleA && p.Visible).ToList();

                List<Holder> holders = new List<Holder>();

                if (filterIOAlls != null && filterIOAlls.Count > 0)
                {
                    Holder templateHolder = new Holder()
                    {
                        DisplayNameA = "%" + vmModule.Name + "%",
                        HolderTarget = vmModule
                    };
                    Stack stacks = new Stack();
                    foreach (VmIO filter in filterIOAlls)
                    {
                        Holder precursorHolder = templateHolder;

                        filter.BuildFilterTreePath(holders, stacks);

                        while (stacks.Count > 0)
                        {
                            Holder pathTmp = stacks.Pop() as Holder;
                            if (!precursorHolder.EnumEntrysA.Contains(pathTmp))
                            {
                                // ParentTree is set only when a path holder is first attached; a
                                // holder reused by a later leaf keeps that first link.
                                pathTmp.ParentTree = precursorHolder;
                                precursorHolder.EnumEntrysA.Add(pathTmp);
                            }
                            precursorHolder = pathTmp;
                        }

                        Holder ioNodeHolder = new Holder()
                        {
                            DisplayNameA = filter.Name,
                            HolderTarget = filter
                        };
                        ioNodeHolder.ParentTree = templateHolder;
                        precursorHolder.EnumEntrysA.Add(ioNodeHolder);
                    }

                    return templateHolder;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取输出节点树
        /// </summary>
        /// <param name="vmModule"></param>
        /// <param name="ValueType"></param>
        /// <param name="SearchFilter"></param>
        /// <returns></returns>
        public static Holder GetOutputVmIOTreeNode(this VmModule vmModule, string[] ValueType, string SearchFilter = "")
        {
            // Mirrors GetInputVmIOTreeNode over output leaves, with the same type and visibility
            // checks.
            if (vmModule.Outputs.Count > 0)
            {
                //检索其它模块Childs里指定类型的参数
                List<VmIO> filterIOAlls = vmModule.Outputs.GetAllLeafIO().Where(p => ValueType.Contains(p.TypeName)
                                                && p.CustomVisibleA && p.Visible).ToList();

                List<Holder> holders = new List<Holder>();

                if (filterIOAlls != null && filterIOAlls.Count > 0)
                {
                    Holder templateHolder = new Holder()
                    {
                        DisplayNameA = "%" + vmModule.Name + "%",
                        HolderTarget = vmModule
                    };
                    Stack stacks = new Stack();
                    foreach (VmIO filter in filterIOAlls)
                    {
                        Holder precursorHolder = templateHolder;

                        filter.BuildFilterTreePath(holders, stacks);

                        while (stacks.Count > 0)
                        {
                            Holder pathTmp = stacks.Pop() as Holder;
                            if (!precursorHolder.EnumEntrysA.Contains(pathTmp))
                            {
                                // An ACQUIMAGE ancestor that is not yet attached is skipped
                                // without becoming the precursor, so its descendants attach one
                                // level higher and the ACQUIMAGE node never appears. Example: for
                                // Module > X (ACQUIMAGE) > leaf, the leaf lands directly under the
                                // module holder.
                                if (pathTmp.HolderTarget is VmIO vmIO && vmIO.TypeName == "ACQUIMAGE") continue;
                                pathTmp.ParentTree = precursorHolder;
                                precursorHolder.EnumEntrysA.Add(pathTmp);
                            }
                            precursorHolder = pathTmp;
                        }

                        Holder ioNodeHolder = new Holder()
                        {
                            DisplayNameA = filter.Name,
                            HolderTarget = filter
                        };
                        // Here the leaf's ParentTree is its actual container holder.
                        ioNodeHolder.ParentTree = precursorHolder;
                        precursorHolder.EnumEntrysA.Add(ioNodeHolder);
                    }

                    return templateHolder;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取输出节点树
        /// </summary>
        /// <param name="vmModule"></param>
        /// <param name="targetModule"></param>
        /// <param name="ValueType"></param>
        /// <param name="SearchFilter"></param>
        /// <returns></returns>
        public static Holder GetOutputTreeNode(this VmModule vmModule, VmModule targetModule, string[] ValueType, string SearchFilter = "")
        {
            // The gate checks Outputs even when inputs are offered below, so a module that has
            // inputs but no outputs yields null.
            if (vmModule.Outputs.Count > 0)
            {
                // True when the target is directly inside vmModule; then the module's inputs are
                // offered and private IOs stay allowed.
                bool isTargetLocalModule = targetModule.Parent == vmModule;
                VmIOCollection ioOthers = isTargetLocalModule ? vmModule.Inputs : vmModule.Outputs;
                //检索其它模块Childs里指定类型的参数
                List<VmIO> filterIOAlls = ioOthers.GetAllLeafIO().Where(p => ValueType.Contains(p.TypeName) && p.CanSubscribeA && p.Visible &&
                                                !VmModule.fTimeStamp.Contains(p.Name)).ToList();
                //ForCalc(输入)就不考虑适应参数了
                if (!isTargetLocalModule)
                {
                    filterIOAlls = filterIOAlls.Where(p => !p.IsPrivate).ToList();
                }

                //输入输入时，添加LoopIndex
                if (targetModule.Parent == vmModule && vmModule is IMVSGroup group)
                {
                    // For a group seen from inside, its "LoopIndex" output leaf is offered as an
                    // extra int source; it is appended after the filters, so the visibility,
                    // subscription and private checks do not apply to it.
                    var loopIndex = group.Outputs.GetLeafIO("LoopIndex");
                    if (ValueType.Contains("int"))
                    {
                        filterIOAlls.Add(loopIndex);
                    }
                }



                List<Holder> holders = new List<Holder>();

                if (filterIOAlls != null && filterIOAlls.Count > 0)
                {
                    //【Holder】   001 ColorList    
                    Holder templateHolder = new Holder()
                    {
                        DisplayNameA = AppLocalizationService.UnDoTranslate(vmModule.ID + " " + vmModule.Name),
                        HolderTarget = vmModule
                    };
                    // The stack is shared across iterations; each inner loop empties it, so every
                    // pass starts clean.
                    Stack stacks = new Stack();
                    foreach (VmIO filter in filterIOAlls)
                    {
                        Holder precursorHolder = templateHolder;
                        //给父节点都new出Holder.并add
                        filter.BuildFilterTreePath(holders, stacks);

                        while (stacks.Count > 0)
                        {
                            Holder pathTmp = stacks.Pop() as Holder;
                            if (!precursorHolder.EnumEntrysA.Contains(pathTmp))
                            {
                                pathTmp.ParentTree = precursorHolder;
                                precursorHolder.EnumEntrysA.Add(pathTmp);
                            }
                            precursorHolder = pathTmp;
                        }

                        //给最后一个Holder写入 Add（IO）作为子节点与Object树区分开，因为他不是DisplayNameA,
                        precursorHolder.EnumEntrysA.Add(filter);
                    }

                    return templateHolder;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取输出节点树
        /// </summary>
        /// <param name="vmModule"></param>
        /// <param name="dylist"></param>
        /// <param name="ValueType"></param>
        /// <param name="SearchFilter"></param>
        /// <returns></returns>
        public static Holder GetOutputTreeNodeA(this VmModule vmModule, List<DynamicIO> dylist, string[] ValueType, string SearchFilter = "")
        {
            // Fills the caller's dylist rather than a local list, so the caller sees the same
            // DynamicIO entries the tree points at; entries already in dylist before the call are
            // attached to the tree too.
            if (vmModule.Outputs != null && vmModule.Outputs.Count > 0)
            {
                #region 递归

                List<DynamicIO> filterIOAlls = new List<DynamicIO>();

                List<Holder> holders = new List<Holder>();

                foreach (VmIO item in vmModule.Outputs)
                {
                    item.FindAllSubNodeA(dylist, ValueType, SearchFilter);
                }

                #endregion 递归

                // The module holder is created only when dylist is non-empty, including entries
                // supplied by the caller.
                if (dylist.Count > 0)
                {
                    Holder templateHolder = new Holder()
                    {
                        DisplayNameA = vmModule.Name,
                        HolderTarget = vmModule
                    };

                    Stack stacks = new Stack();
                    foreach (DynamicIO filter in dylist)
                    {
                        if (!VmModule.fTimeStamp.Contains(filter.NameA))
                        {
                            Holder precursorHolder = templateHolder;

                            filter.IoDataSource.BuildFilterTreePath(holders, stacks);

                            while (stacks.Count > 0)
                            {
                                Holder pathTmp = stacks.Pop() as Holder;
                                if (!precursorHolder.EnumEntrysA.Contains(pathTmp))
                                {
                                    pathTmp.ParentTree = precursorHolder;
                                    // Path holder names are localized when first attached; each is
                                    // attached only once per call, so GetLang is applied to it
                                    // once.
                                    pathTmp.DisplayNameA = AppLocalizationService.GetLang(pathTmp.DisplayNameA);
                                    precursorHolder.EnumEntrysA.Add(pathTmp);
                                }
                                precursorHolder = pathTmp;
                            }

                            // The DynamicIO entry itself becomes the leaf, with ParentTree
                            // pointing at its container holder.
                            filter.ParentTree = precursorHolder;
                            precursorHolder.EnumEntrysA.Add(filter);
                        }
                    }

                    return templateHolder;
                }
            }
            return null;
        }

        /// <summary>
        /// 建立子节点，给予ioAll所连接的父节点Holder,
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="forShownList"></param>
        /// <param name="stack"></param>
        public static void BuildFilterTreePath(this VmIO filter, List<Holder> forShownList, Stack stack)
        {
            // Same climbing logic as BuildCombinationTreePath, used by the VmIO tree builders:
            // ancestors are pushed innermost first and holders are reused from forShownList by
            // HolderTarget.
            VmIO parentObj = filter.Parent as VmIO;
            if (parentObj != null)
            {
                //先找库中节点有么有
                Holder item = forShownList.Find(p => p.HolderTarget == parentObj);
                if (item == null)
                {
                    item = new Holder()
                    {
                        DisplayNameA = parentObj.Name,
                        HolderTarget = parentObj
                    };

                    forShownList.Add(item);
                }

                stack.Push(item);

                BuildFilterTreePath(parentObj, forShownList, stack);
            }
        }

        #endregion Utility

        #endregion DisplayEditor


        #region SelfDefine

        /// <summary>
        /// 参数反射输入
        /// </summary>
        /// <param name="vmModule"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static object GetInOutputByName(this VmModule vmModule, string name)
        {
            // Only the exact string "Output" selects outputs; any other name, including "Outputs"
            // or null, yields an input container.
            return new DynamicIOContainer<DynamicIO>() { IsOutput = (name == "Output"), DataSource = vmModule };
        }

        public static DynamicVmIO AddIOByNameType(this VmModule vmModule, string intoutName, string ioName, string ioType)
        {
            // Root and Parent are both the module, which makes the new IO top-level in whichever
            // collection receives it.
            DynamicVmIO vmIO = new DynamicVmIO() { Name = ioName, TypeName = ioType, Root = vmModule, Parent = vmModule };
            // Names other than "Input" and "Output" give an IO that is returned but added to
            // neither collection.
            if (intoutName == "Input")
            {
                vmModule.Inputs.Add(vmIO);
            }
            else if (intoutName == "Output")
            {
                vmModule.Outputs.Add(vmIO);
            }
            return vmIO;
        }
        #endregion



        public static IList<VMControls.Interface.IVmIO> GetParamsDataEditSources(
            this VmModule module, string ValueType = "", string findByNodeName = "")
        {
            var DynamicIODecorates = new List<VMControls.Interface.IVmIO>();
            if (module == null) return DynamicIODecorates;
            if (module.Params == null) return DynamicIODecorates;

            // Builds a new AlgorithmTabRoot from module.Params on every call instead of using the
            // one kept by GetParamRoot.
            var root = new AlgorithmTabRoot(module.Params);
            var Tabs = root.Tabs;


            if (Tabs == null) return DynamicIODecorates;

            // Tabs are visited in StrParamNames order, and entries keep the order tab, category,
            // item.
            foreach (var name in StrParamNames)
            {
                var tab = Tabs.OfType<Tab>().FirstOrDefault(p => p.Name == name);
                if (tab == null)
                {
                    continue;
                }
                if (tab.Categorys == null)
                {
                    continue;
                }
                var categoryList = tab.Categorys.OfType<Category>();
                // A tab without categories returns the entries gathered so far and skips the
                // remaining tab names.
                if (categoryList == null || categoryList.Count() == 0)
                {
                    return DynamicIODecorates;
                }

                //查询单个输入
                if (!string.IsNullOrWhiteSpace(findByNodeName))
                {
                    // In lookup mode each category contributes one entry for its first
                    // NameValueItem whose NameA equals findByNodeName. The VmIO's Name is the raw
                    // item Name without the "[Params]." prefix, and TypeName is whatever ValueType
                    // the caller passed, possibly empty.
                    foreach (var category in categoryList)
                    {
                        if (category.Items == null)
                        { continue; }
                        // Items that are not a NameValueItem are skipped by the lookup.
                        var ClueRgb = category.Items.FirstOrDefault(f => f is NameValueItem nvi && nvi.NameA.Equals(findByNodeName)) as NameValueItem;
                        if (ClueRgb == null)
                        {
                            continue;
                        }
                        DynamicIODecorates.Add(new VmIO()
                        {
                            Name = ClueRgb.Name,
                            Root = module,
                            TypeName = ValueType,
                            CustomName = ClueRgb.DisplayName,
                            Tag = ClueRgb
                        });
                    }
                    // Returns after the first tab that exists and has categories, so later tab
                    // names are never searched in lookup mode.
                    return DynamicIODecorates;
                }

                foreach (var category in categoryList)
                {
                    if (category.Items == null)
                    { continue; }
                    foreach (var item in category.Items)
                    {
                        var source = item as NameValueItem;
                        if (source == null) { continue; }
                        // Joins localized tab, category and item names with '_'; an item without
                        // DisplayName uses its raw Name unlocalized. Example: tab "Tab_Run
                        // Params", category C, item "Thresh" without display name gives
                        // GetLang("Tab_Run Params") + "_" + GetLang(C) + "_Thresh".
                        var catgoryDis = AppLocalizationService.GetLang(name) + "_" + AppLocalizationService.GetLang(category.Name) +
                         "_" + (string.IsNullOrEmpty(source.DisplayName) ? source.Name : AppLocalizationService.GetLang(source.DisplayName));

                        // Range items expand into one entry per contained value; the ValueType
                        // filter is applied once, before expanding.
                        if (source is IntegerBettween ||
                            source is FloatBettween)
                        {
                            if (source is IntegerBettween)
                            {
                                if (!string.IsNullOrWhiteSpace(ValueType) && "int" != ValueType)
                                {
                                    continue;
                                }
                                var tmp = source as IntegerBettween;
                                if (tmp.IntegersA == null)
                                {
                                    continue;
                                }
                                // Contained values are sorted by NameA so the order does not
                                // depend on XML order; each entry is named "[Params]." plus the
                                // value's own Name, while Tag points at the whole range item.
                                var integers = tmp.IntegersA.OfType<Integer>().OrderBy(b => b.NameA).ToArray();

                                foreach (var integer in integers)
                                {
                                    VM.Core.VmIO dynamicIODecorate = new VM.Core.VmIO();
                                    dynamicIODecorate.Name = "[Params]." + integer.Name;
                                    dynamicIODecorate.Root = module;
                                    dynamicIODecorate.TypeName = "int";
                                    dynamicIODecorate.CustomName = catgoryDis + "_" + (string.IsNullOrEmpty(integer.DisplayName) ? integer.Name : AppLocalizationService.GetLang(integer.DisplayName));
                                    if (string.IsNullOrWhiteSpace(dynamicIODecorate.Name)
                                         || string.IsNullOrWhiteSpace(dynamicIODecorate.TypeName))
                                    {
                                        continue;
                                    }
                                    dynamicIODecorate.Tag = source;
                                    DynamicIODecorates.Add(dynamicIODecorate);

                                }
                            }
                            else if (source is FloatBettween)
                            {
                                if (!string.IsNullOrWhiteSpace(ValueType) && "float" != ValueType)
                                {
                                    continue;
                                }
                                var tmp = source as FloatBettween;
                                if (tmp.FloatsA == null)
                                {
                                    continue;
                                }
                                // Same expansion as for integer ranges, with entries typed
                                // "float".
                                var Floats = tmp.FloatsA.OfType<Float>().OrderBy(b => b.NameA).ToArray();


                                foreach (var Float in Floats)
                                {

                                    VM.Core.VmIO dynamicIODecorate = new VM.Core.VmIO();
                                    dynamicIODecorate.Name = "[Params]." + Float.Name;
                                    dynamicIODecorate.Root = module;
                                    dynamicIODecorate.TypeName = "float";
                                    dynamicIODecorate.CustomName = catgoryDis + "_" + (string.IsNullOrEmpty(Float.DisplayName) ? Float.Name : AppLocalizationService.GetLang(Float.DisplayName));
                                    if (string.IsNullOrWhiteSpace(dynamicIODecorate.Name)
                                         || string.IsNullOrWhiteSpace(dynamicIODecorate.TypeName))
                                    {
                                        continue;
                                    }
                                    dynamicIODecorate.Tag = source;
                                    DynamicIODecorates.Add(dynamicIODecorate);
                                }
                            }
                        }
                        else
                        {
                            // Scalar items give one VmIO each: Integer as "int", Float as "float",
                            // Boolean as "bool", String as "string"; any other item kind leaves
                            // Name empty and is dropped by the whitespace check below.
                            VM.Core.VmIO dynamicIODecorate = new VM.Core.VmIO();


                            if (source is Integer)
                            {
                                dynamicIODecorate.Name = "[Params]." + source.Name;
                                dynamicIODecorate.Root = module;
                                dynamicIODecorate.TypeName = "int";
                                dynamicIODecorate.CustomName = catgoryDis;
                            }
                            else if (source is IntegerBettween)
                            {
                                var tmp = source as IntegerBettween;
                                if (tmp.IntegersA == null)
                                {
                                    continue;
                                }
                                var integers = tmp.IntegersA.OfType<Integer>().ToArray();

                                foreach (var integer in integers)
                                {
                                    var intIntegers = new Integer[integers.Length];
                                    Array.Copy(integers, intIntegers, integers.Length);
                                    intIntegers[intIntegers.Length - 1] = integer;
                                    dynamicIODecorate.Name = "[Params]." + source.Name;
                                    dynamicIODecorate.Root = module;
                                    dynamicIODecorate.TypeName = "int";
                                    dynamicIODecorate.CustomName = catgoryDis + "_" + (string.IsNullOrEmpty(integer.DisplayName) ? integer.Name : AppLocalizationService.GetLang(integer.DisplayName));
                                }
                            }
                            else if (source is Float)
                            {
                                dynamicIODecorate.Name = "[Params]." + source.Name;
                                dynamicIODecorate.Root = module;
                                dynamicIODecorate.TypeName = "float";
                                dynamicIODecorate.CustomName = catgoryDis;
                            }
                            else if (source is FloatBettween)
                            {
                                var tmp = source as FloatBettween;
                                if (tmp.FloatsA == null)
                                {
                                    continue;
                                }
                                var Floats = tmp.FloatsA.OfType<Float>().ToArray();

                                foreach (var floatItem in Floats)
                                {
                                    var intFloats = new Float[Floats.Length];
                                    Array.Copy(Floats, intFloats, Floats.Length);
                                    intFloats[intFloats.Length - 1] = floatItem;
                                    dynamicIODecorate.Name = "[Params]." + source.Name;
                                    dynamicIODecorate.Root = module;
                                    dynamicIODecorate.TypeName = "float";
                                    dynamicIODecorate.CustomName = catgoryDis + "_" + (string.IsNullOrEmpty(floatItem.DisplayName) ? floatItem.Name : AppLocalizationService.GetLang(floatItem.DisplayName));
                                }
                            }
                            else if (source is Boolean)
                            {
                                // A Boolean named "Assist0" is excluded by name.
                                if (source.Name == "Assist0")
                                {
                                    continue;
                                }
                                dynamicIODecorate.Name = "[Params]." + source.Name;
                                dynamicIODecorate.Root = module;
                                dynamicIODecorate.TypeName = "bool";
                                dynamicIODecorate.CustomName = catgoryDis;
                            }
                            else if (source is String)
                            {
                                // A String named "FontFilterInfo" is excluded by name.
                                if (source.Name == "FontFilterInfo")
                                {
                                    continue;
                                }
                                dynamicIODecorate.Name = "[Params]." + source.Name;
                                dynamicIODecorate.Root = module;
                                dynamicIODecorate.TypeName = "string";
                                dynamicIODecorate.CustomName = catgoryDis;
                            }
                            if (string.IsNullOrWhiteSpace(dynamicIODecorate.Name)
                                || string.IsNullOrWhiteSpace(dynamicIODecorate.TypeName))
                            {
                                continue;
                            }
                            // Applied once the type is known; an empty ValueType keeps every type.
                            if (!string.IsNullOrWhiteSpace(ValueType) && dynamicIODecorate.TypeName != ValueType)
                            {
                                continue;
                            }
                            dynamicIODecorate.Tag = source;
                            DynamicIODecorates.Add(dynamicIODecorate);
                        }
                    }
                }
            }
            return DynamicIODecorates;
        }
        /// <summary>
        /// 获取显示模板,节点VmIO （包含一切类型的模块）
        /// </summary>
        /// <param name="module"></param>
        /// <param name="ValueType"></param>
        /// <returns></returns>
        public static IEnumerable<VM.Core.VmIO> GetDisplaySources(this VmModule module, string ValueType = "")
        {
            var moduleType = module.ModuleTypeName;

            // Reaches the display page through the solution indexer with the module's FullPath
            // plus ".[Display]", not through DisplayRoot.
            var paramRoot = VmSolution.Instance[module.FullPath + ".[Display]"] as ParamRoot;

            // Keeps objects whose TypeA is ValueType (or "image" when it is empty) and every
            // "pixelinfoimage" object, minus three input-image names.
            var result = paramRoot.GetDisplayList().OfType<Object>().Where(p => (p.TypeA == (string.IsNullOrWhiteSpace(ValueType) ? ObjectTypeEnum.image.ToString() : ValueType) || p.TypeA == "pixelinfoimage") && (p.NameA != "Display Input Image"
            && p.NameA != "InputImage" && p.NameA != "InImage")).Select(s =>
            {
                // Every result is typed "image" whatever its source type. The Select is deferred,
                // so each enumeration of the returned sequence builds new VmIO objects; callers
                // comparing instances need to materialize it once.
                return new VM.Core.VmIO()
                {
                    Name = "[Display]." + s.NameA,
                    Root = module,
                    TypeName = ObjectTypeEnum.image.ToString(),
                    CustomName = AppLocalizationService.GetLang(s.NameA),
                };
            });
            return result;
        }

        /// <summary>
        /// 获取模块指定类型的输入或输出参数列表
        /// </summary>
        /// <param name="iVmModule"></param>
        /// <param name="intoutName"></param>
        /// <param name="ioTypes"></param>
        /// <returns></returns>
        public static IList GetVmIOByType(this VMControls.Interface.IVmModule iVmModule, string intoutName, params string[] ioTypes)
        {
            // The result is a List<VmIO> behind IList, which GetRelatedImageSourceModule relies on
            // when it casts with `as List<VmIO>`.
            var source = new List<VM.Core.VmIO>();
            if (iVmModule is VmModule module)
            {
                // intoutName is passed to the module's indexer, as with "Inputs" below; a name
                // that does not yield a VmIOCollection gives an empty list.
                if (module[intoutName] is VmIOCollection outputsCollection)
                {
                    foreach (var item in outputsCollection)
                    {
                        // Matching is two levels deep: a top-level IO of a wanted type is taken
                        // whole and its children are not examined; otherwise only its direct
                        // children are checked. Example: asking for "IMAGE" finds a direct IMAGE
                        // child of a non-IMAGE input but not a grandchild.
                        if (ioTypes.Contains(item.TypeName))
                        {
                            source.Add(item);
                        }
                        else
                        {
                            if (item.GetChildren() is VmIOCollection childList)
                            {
                                foreach (var child in childList)
                                {
                                    if (ioTypes.Contains(child.TypeName))
                                    {
                                        source.Add(child);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return source;


        }

        /// <summary>
        /// 获取组合类型的输出
        /// </summary>
        /// <param name="iVmIO"></param>
        /// <param name="excuteCount"></param>
        /// <returns></returns>
        public static object GetCombinationValueByType(this VMControls.Interface.IVmIO iVmIO, UInt32 excuteCount)
        {
            if (iVmIO is VmIO io)
            {
                // Only "IMAGE" combinations are decoded; any other type name, or an IVmIO that is
                // not a VmIO, returns null. excuteCount selects which execution's values GetValue
                // reads.
                switch (io.TypeName)
                {
                    case "IMAGE":
                        return GetImageValue(io, excuteCount);
                }
            }
            return null;
        }

        private static object GetImageValue(VmIO io, uint excuteCount)
        {

            byte[] memoryOfBuffer = null;
            string memoryAddress = null;
            int height = 0;
            int width = 0;
            int pixelFormat = 0;

            if (io.Childs != null)
            {
                // Pixel data comes from the first child typed "image": its chunk value either
                // refers to memory, kept as MemoryAddress, or supplies a byte buffer through
                // GetData.
                var value = io.Childs.FirstOrDefault(p => p.TypeName == "image")?.GetValue(excuteCount);
                if (value is IMVS_MODULE_CHUNK_VALUE_EX_Data dataValue)
                {
                    if (dataValue.IsMemory)
                    {    //值绑定
                        memoryAddress = dataValue.MemoryAddress;
                    }
                    else
                    { //模块绑定
                        memoryOfBuffer = dataValue.GetData();
                    }
                }
                // Size and format come from the first child whose lowercased name contains
                // "height", "width" or "format"; a missing child counts as 0.
                height = (int)(io.Childs.FirstOrDefault(p => p.Name.ToLower().Contains("height"))?.GetValue(excuteCount) ?? 0);
                width = (int)(io.Childs.FirstOrDefault(p => p.Name.ToLower().Contains("width"))?.GetValue(excuteCount) ?? 0);
                pixelFormat = (int)(io.Childs.FirstOrDefault(p => p.Name.ToLower().Contains("format"))?.GetValue(excuteCount) ?? 0);

                //宽高为0或没有图像数据时放弃
                if (((height == 0) || (width == 0)) || (memoryOfBuffer == null && memoryAddress == null))
                {
                    return null;
                }
                // At most one of ImageBuffer and MemoryAddress is set; the protocol format number
                // is translated with GetPixelFormatByProtocol.
                return new ImageData()
                {
                    ImageBuffer = memoryOfBuffer,
                    MemoryAddress = memoryAddress,
                    Width = width,
                    Height = height,
                    PixelFormat = ImageData.GetPixelFormatByProtocol((uint)pixelFormat)
                };
            }
            return null;
        }

        public static void FindSubNodeList(this VmIO filter, List<DynamicIO> forShownList, string[] ValueType, string[] exceptValuetype, string SearchFilter = "")
        {
            // Like FindAllSubNode, with timestamp names and any type in exceptValuetype excluded
            // from the matches.
            if (ValueType.Contains(filter.TypeName) && (filter.Name.Contains(SearchFilter) && !VmModule.fTimeStamp.Contains(filter.Name)) && !exceptValuetype.Contains(filter.TypeName))
            {
                DynamicIO dynamicIO = new DynamicIO() { IoDataSource = filter, DisplayNameA = filter.Name };
                forShownList.Add(dynamicIO);
            }
            // An excluded type also prunes its whole subtree. Example: with ValueType ["int"] and
            // exceptValuetype ["IMAGE"], an int width child of an IMAGE node is not listed.
            if (!exceptValuetype.Contains(filter.TypeName))
            {
                foreach (VmIO item in filter.Childs)
                {
                    FindSubNodeList(item, forShownList, ValueType, exceptValuetype, SearchFilter);
                }
            }
        }


        /// <summary>
        /// Returns a flat, unsorted list with one Holder per matching DynamicIO; null when the
        /// module has no inputs, an empty list when inputs exist but none match.
        /// </summary>
        public static IList GetInputTreeNode(this VmModule vmModule, string[] ValueType, string[] exceptValuetype, string SearchFilter = "")
        {
            if (vmModule.Inputs != null && vmModule.Inputs.Count > 0)
            {
                #region 递归

                List<DynamicIO> filterIOAlls = new List<DynamicIO>();

                List<Holder> holders = new List<Holder>();

                foreach (VmIO item in vmModule.Inputs)
                {
                    item.FindSubNodeList(filterIOAlls, ValueType, exceptValuetype, SearchFilter);
                }

                #endregion 递归
                foreach (DynamicIO filter in filterIOAlls)
                {
                    holders.Add(new Holder()
                    {
                        DisplayNameA = filter.NameA,
                        HolderTarget = filter
                    });
                }
                return holders;
            }
            return null;
        }

        #region SubscriptionSetter

        public static ButtonSelecter GetButtonSelecter(this VM.Core.VmIO vmIO, object owner, bool isInput)
        {
            ButtonSelecter buttonSelecter = null;
            BaseNode buttonSelecterBaseNode = null;
            // Leaf IOs use "SubscriptionFilterGroup" in both directions; non-leaf IOs use
            // "SubscriptionCombinationGroup" for inputs and "SubscriptionCombinationGroupOfOut"
            // for outputs.
            if (isInput)
            {
                if (vmIO.IsLeafNode)
                {
                    buttonSelecterBaseNode = GroupsRoot.GetInstance()["SubscriptionFilterGroup"];
                }
                else
                {
                    buttonSelecterBaseNode = GroupsRoot.GetInstance()["SubscriptionCombinationGroup"];
                }
            }
            else
            {
                if (vmIO.IsLeafNode)
                {
                    buttonSelecterBaseNode = GroupsRoot.GetInstance()["SubscriptionFilterGroup"];
                }
                else
                {
                    buttonSelecterBaseNode = GroupsRoot.GetInstance()["SubscriptionCombinationGroupOfOut"];
                }
            }

            if (buttonSelecterBaseNode is GroupInfoItem group)
            {
                // The parameters below are written to the object returned by Clone, not to the
                // group held by GroupsRoot.
                GroupInfoItem cloneNode = group.Clone<GroupInfoItem>();

                if (cloneNode != null && cloneNode.Items != null)
                {
                    // Only the first item is examined; if it is not a ButtonSelecter the result
                    // stays null and the method returns null.
                    foreach (BaseNode item in cloneNode.Items)
                    {
                        buttonSelecter = item as ButtonSelecter;
                        break;
                    }
                }
            }

            if (buttonSelecter != null)
            {
                buttonSelecter.SetParentNode(owner);
                // For combinations the drop-down receives the IO's type name; for leaves the IO
                // name overwrites it.
                buttonSelecter.DropOpenSetter.OperationParams = vmIO.TypeName;
                if (vmIO.IsLeafNode)
                    buttonSelecter.DropOpenSetter.OperationParams = vmIO.Name;
                // First() throws when the template lacks them, so the template needs at least one
                // Trigger with a Setter and at least one Setter among its initers.
                buttonSelecter.Triggers.OfType<Trigger>().First().Setters.OfType<Setter>().First().OperationParams = vmIO.Name;
                buttonSelecter.Initers.OfType<Setter>().First().OperationParams = vmIO.Name;
                // Runs after every OperationParams value is set, so initialization sees the IO's
                // name and type.
                buttonSelecter.InniterBusiness();
                return buttonSelecter;
            }

            return null;
        }

        public static ButtonSelecter GetButtonSelecterFromGroup(this Object displayObj, object owner)
        {
            ButtonSelecter buttonSelecter = null;
            // Display objects always use the "ObjectSubscriptionCombinationGroup" template;
            // DropOpenSetter gets TypeA, while the trigger and initer setters get Name rather than
            // NameA.
            BaseNode buttonSelecterBaseNode = GroupsRoot.GetInstance()["ObjectSubscriptionCombinationGroup"];
            if (buttonSelecterBaseNode is GroupInfoItem group)
            {
                GroupInfoItem cloneNode = group.Clone<GroupInfoItem>();

                if (cloneNode != null && cloneNode.Items != null)
                {
                    foreach (BaseNode item in cloneNode.Items)
                    {
                        buttonSelecter = item as ButtonSelecter;
                        break;
                    }
                }
            }

            string typeName = displayObj.TypeA;

            if (buttonSelecter != null)
            {
                buttonSelecter.SetParentNode(owner);
                buttonSelecter.DropOpenSetter.OperationParams = typeName;
                buttonSelecter.Triggers.OfType<Trigger>().First().Setters.OfType<Setter>().First().OperationParams = displayObj.Name;
                buttonSelecter.Initers.OfType<Setter>().First().OperationParams = displayObj.Name;
                buttonSelecter.InniterBusiness();
                return buttonSelecter;
            }

            return null;
        }
        public static string RealName(this VmIO vmIO)
        {
            try
            {
                // A null IO gives "", while an IO with an empty name gives null.
                if (vmIO == null)
                {
                    return "";
                }
                if (string.IsNullOrEmpty(vmIO.Name)) return null;
                string str = vmIO.Name;
                // Strips one pair of enclosing percent signs: "%Blob%" becomes "Blob", a lone "%"
                // is returned unchanged because its length is 1, and "%%" gives "".
                if (str.First() == '%' && str.Last() == '%' && str.Length > 1)
                {
                    return str.Substring(1, str.Length - 2);
                }
                else
                {
                    return str;
                }
            }
            catch
            {
                return "";
            }
        }
        public static void BindingGlobalVariable(this IVmIO io, string strGlobalVariableName)
        {
            LogHelper.objLog.Info("输出参数" + io.FullName + " try Binding GlobalVariable " + strGlobalVariableName);
            // nNum is 0 when no solution-level module with ID 13000 exists or the IO has no owner;
            // that case throws with a localized message.
            IMVS_BIND_GLOBALVAR_PARAM_INFO_LIST bindRelationStruct = ConvertToBindRelationStruct(io, strGlobalVariableName);

            if (bindRelationStruct.nNum != 0)
            {
                try
                {
                    // Tag is set and the change notified only after the SDK call returns, so a
                    // bind that throws leaves Tag unchanged.
                    ServerSDKManager.serverSDKManager.mGlobalModuleManager.BindGlobalVarParam(bindRelationStruct);
                    io.Tag = strGlobalVariableName;
                    (io as ModelBase).OnPropertyChanged("Tag");

                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
            {

                throw new Exception(AppLocalizationService.GetLang("Lang_GlobalVariableGetModuleListERR"));
            }
        }

        private static IMVS_BIND_GLOBALVAR_PARAM_INFO_LIST ConvertToBindRelationStruct(IVmIO io, string GlobalVarName)
        {
            IMVS_BIND_GLOBALVAR_PARAM_INFO_LIST bindRelationStruct = new IMVS_BIND_GLOBALVAR_PARAM_INFO_LIST();
            // Requires both the solution-level module with ID 13000 and an owning module for the
            // IO.
            if ((VmSolution.Instance as VmModuleSet).Modules.FirstOrDefault(x => x.ID == 13000) is VmModule module && io.Owner != null)
            {
                int num = (int)module.ID;
                bindRelationStruct.nNum = 1;
                // A 128-entry array is allocated, but only entry 0 is filled, matching nNum of 1.
                bindRelationStruct.astBindGlobalVarList = new IMVS_BIND_GLOBALVAR_PARAM_INFO[128];

                bindRelationStruct.astBindGlobalVarList[0].nModuleId = (uint)num;
                // The variable name is written as a fixed 128-byte UTF-8 buffer, as is the IO name
                // below; the index constant is a separate 256-byte buffer.
                bindRelationStruct.astBindGlobalVarList[0].strParamName = StringUtil.UTF8GetFixLenBytes(GlobalVarName, 128);

                // The binding's source is the IO's owner module and the IO name, subscribed as a
                // module variable with a constant index.
                bindRelationStruct.astBindGlobalVarList[0].stBindValue = new IMVS_SUBSCRIBE_MODU_PARAM_INFO()
                {
                    eVarType = IMVS_ENUM_SUBSCRIBE_VAR_TYPE.IMVS_SUBSCRIBE_VAR_TYPE_MODULE,
                    stVariableValue = new IMVS_VARIABLE_VALUE_INFO()
                    {
                        eIndexType = IMVS_ENUM_SUBSCRIBE_INDEX_TYPE.IMVS_SUBSCRIBE_INDEX_CONSTANT,
                        strIndexConstant = new byte[256],
                        stModuleParam = new IMVS_SUBSCRIBE_MODULE_PARAM_INFO()
                        {
                            nModuleId = (int)io.Owner.ID,
                            byParamName = StringUtil.UTF8GetFixLenBytes(io.Name, 128),
                        }
                    }
                };

                // BitConverter.GetBytes(0) yields four bytes, copied into the start of the index
                // buffer to encode the integer 0 as the constant index.
                var preDefined = BitConverter.GetBytes(0);
                for (int i = 0; i < preDefined.Length; i++)
                {
                    bindRelationStruct.astBindGlobalVarList[0].stBindValue.stVariableValue.strIndexConstant[i] = preDefined[i];
                }
                // Only "int", "float" and "string" set eGlobalVarType; any other type leaves the
                // field at its default value.
                switch (io.TypeName)
                {
                    case "int":
                        {
                            bindRelationStruct.astBindGlobalVarList[0].eGlobalVarType = IMVS_ENUM_MODULE_RESULT_TYPE.IMVS_MODULE_RESULT_TYPE_INT;
                            break;
                        }
                    case "float":
                        {
                            bindRelationStruct.astBindGlobalVarList[0].eGlobalVarType = IMVS_ENUM_MODULE_RESULT_TYPE.IMVS_MODULE_RESULT_TYPE_FLOAT;
                            break;
                        }
                    case "string":
                        {
                            bindRelationStruct.astBindGlobalVarList[0].eGlobalVarType = IMVS_ENUM_MODULE_RESULT_TYPE.IMVS_MODULE_RESULT_TYPE_STRING;
                            break;
                        }
                }
            }
            else
            {
                bindRelationStruct.nNum = 0;

            }
            return bindRelationStruct;
        }
        #endregion

        #region Controller Utils

        public static DynamicVmIO AddIO(this VmModule module, object obj, object parent, IList parentList)
        {
            // Recursively mirrors a Combination/Filter tree as DynamicVmIO: a Combination becomes
            // a node typed by its Style, with its Filters built into its Childs; a Filter becomes
            // a leaf typed by ValueTypeA. Only Combinations return the created node; Filters
            // return null, and any other object adds nothing.
            if (obj is Combination)
            {
                DynamicVmIO combination = new DynamicVmIO() { Root = module, Parent = parent, Name = (obj as Combination).Name, TypeName = (obj as Combination).Style };
                parentList.Add(combination);
                foreach (var item in (obj as Combination).Filters)
                {
                    AddIO(module, item, combination, combination.Childs);
                }
                return combination;
            }
            else if (obj is Filter)
            {
                AddLeafIO(module, (obj as Filter).ValueTypeA, parent, parentList, (obj as Filter).Name);
            }
            return null;
        }

        public static DynamicVmIO AddLeafIO(VmModule module, string typeName, object parent, IList parentList, string ioName)
        {
            // Appends the leaf to parentList; its Parent is set but it is not added to that
            // parent's Childs by this method.
            DynamicVmIO dynamicVm = new DynamicVmIO() { Root = module, Parent = parent, Name = ioName, TypeName = typeName };
            parentList.Add(dynamicVm);
            return dynamicVm;
        }



        /// <summary>
        /// 根据全名获取前序module
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="fullName"></param>
        /// <returns></returns>
        public static VmModule GetFrontModuleByFullName(this VmModule owner, string fullName)
        {
            //获取前序模块
            var modules = owner.GetFrontParamItems();
            // Exact match on FullName among the predecessors; the first match, or null when none.
            var node = modules.FirstOrDefault(p => p.FullName == fullName);
            return node;

        }


        /// <summary>
        /// 根据显示文字获取module
        /// </summary>
        /// <param name="set"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        public static VmModule GetModuleByPath(this VmModuleSet set, string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return null;
            }

            //{0} {1}.{2}
            int site = str.IndexOf(' ', 0);
            if (site < 0)
            {
                return null;
            }
            // Only the text before the first space is parsed as an ID: "12 Blob Find.Count" gives
            // 12, while "Blob Find.Count" returns null.
            string str1 = str.Substring(0, site);
            //模块ID
            int id = -1;
            if (!int.TryParse(str1, out id))
            {
                return null;
            }

            List<VmModule> outModules = new List<VmModule>();
            // Collects modules with GetAllModule and returns the first whose ID matches, or null.
            set.GetAllModule(outModules);

            var node = outModules.FirstOrDefault(p => p.ID == id);
            return node;

        }

        public static VmIO GetIoByPath(this VmModuleSet set, string str)
        {
            #region 防止无参数
            if (string.IsNullOrEmpty(str))
            {
                return null;
            }
            if (!str.Contains('.'))
            {
                return null;
            }
            #endregion 防止无参数
            var module = GetModuleByPath(set, str);
            if (module == null)
            {
                return null;
            }
            // The IO key is the text after the last '.', looked up through the module's indexer.
            // Example: "12 Blob.Count" looks up "Count" on module 12; a name that itself contains
            // dots is reduced to its last segment.
            string[] strs = str.Split('.');
            string lastStr = strs.Last();

            var io = module[lastStr] as VmIO;
            return io;
        }

        /// <summary>
        /// 找到当前节点    id  或者上级  ，（节点）
        /// </summary>
        /// <param name="node"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static VmModule GetAroundModuleById(this VmModule node, int id)
        {
            // Search order: the node itself, the solution-level module when id is 13000, siblings
            // in the parent set, the parent itself, then the node's own direct modules; nothing
            // deeper is searched, and null results when all fail.
            if (node.ID == id)
            {
                return node;
            }
            else if (id == 13000)
            {
                return (VmSolution.Instance as VmModuleSet).Modules.FirstOrDefault(p => p.ID == id);
            }
            else
            {
                //找父节点
                var parent = node.Parent as VmModuleSet;
                if (parent != null)
                {
                    var parentTmp = parent.Modules.FirstOrDefault(p => p.ID == id);
                    if (parentTmp == null)
                    {
                        if (parent.ID == id)
                        {
                            return parent;
                        }
                    }
                    else
                    {
                        return parentTmp;
                    }
                }

                //找子节点
                var thisSet = node as VmModuleSet;
                if (thisSet != null)
                {
                    var sonTmp = thisSet.Modules.FirstOrDefault(p => p.ID == id);
                    if (sonTmp != null)
                    {
                        return sonTmp;
                    }
                }

                return null;
            }
        }
        public static VmModule GetModuleByPathFromAround(this VmModule node, string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return null;
            }

            //{0} {1}.{2}
            int site = str.IndexOf(' ', 0);
            if (site < 0)
            {
                return null;
            }
            // Same ID parsing as GetModuleByPath, but the ID is resolved near the node through
            // GetAroundModuleById instead of over all modules.
            string str1 = str.Substring(0, site);
            //模块ID
            int id = -1;
            if (!int.TryParse(str1, out id))
            {
                return null;
            }

            var node1 = node.GetAroundModuleById(id);
            return node1;

        }

        public static VmIO GetIoByPathFromAround(this VmModule node, string str)
        {
            #region 防止无参数
            if (string.IsNullOrEmpty(str))
            {
                return null;
            }
            if (!str.Contains('.'))
            {
                return null;
            }
            #endregion 防止无参数
            var module = GetModuleByPathFromAround(node, str);
            if (module == null)
            {
                return null;
            }
            string[] strs = str.Split('.');
            // Visible outputs at every level (GetAllIO) are searched before inputs, matching raw
            // or localized names; when an output and an input share the name, the output wins.
            string paramName = strs.Last();

            //输出
            var io = module.Outputs.GetAllIO().Where(m => m.Visible).FirstOrDefault(p => p.Name == paramName || AppLocalizationService.GetLang(p.Name) == paramName);

            //输入
            if (io == null)
            {
                io = module.Inputs.GetAllIO().Where(m => m.Visible).FirstOrDefault(p => p.Name == paramName || AppLocalizationService.GetLang(p.Name) == paramName);
            }

            return io;
        }

        /// <summary>
        /// 模块的获取ID加name
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        public static string GetIdName(this VmModule m)
        {
            // Module 5 named "Blob" gives "5 Blob"; GetModuleByPath and GetModuleByPathFromAround
            // parse the leading ID back out of this form.
            return m.ID + " " + m.Name;
        }



        /// <summary>
        /// 获取指定module中当前自定义参数类型为valueType的参数名列表
        /// </summary>
        /// <param name="module"></param>
        /// <param name="ValueType"></param>
        /// <returns></returns>
        public static List<string> GetDynamicIOParamsByTypeEx(this VmModule module, string ValueType = "",
                    string findByNodeName = "")
        {
            var DynamicIOParams = new List<string>();
            if (module == null) return DynamicIOParams;
            if (module.Params == null) return DynamicIOParams;
            try
            {
                var str = module.Params[DynamicParamsKey];
                if (!string.IsNullOrWhiteSpace(str))
                {
                    // Trimming ';' removes separators at both ends, so no empty entries appear
                    // there; "a,int;b,float;" with ValueType "int" gives ["a"], and with an empty
                    // ValueType gives ["a", "b"].
                    var things = str.Trim(';').Split(';');
                    foreach (var thing in things)
                    {
                        var bits = thing.Split(',');
                        // Entries with fewer than two comma parts, such as an empty entry between
                        // two separators, are skipped.
                        if (bits.Count() < 2)
                        {
                            continue;
                        }
                        if (!string.IsNullOrWhiteSpace(ValueType) && bits[1] != ValueType)
                        {
                            continue;
                        }
                        DynamicIOParams.Add(bits[0]);


                    }
                }
                return DynamicIOParams;
            }
            catch
            {
                // Any exception returns the names gathered before it.
                return DynamicIOParams;
            }
        }

        /// <summary>
        /// 获取该模块关联的图像源
        /// </summary>
        /// <param name="module"></param>
        /// <returns></returns>
		public static VMControls.Interface.IVmModule GetRelatedImageSourceModule(this VMControls.Interface.IVmModule module)
        {
            // Follows the image chain upstream: takes the first matching IMAGE input, moves to the
            // module owning its RelateIO, and repeats until that module is an IImageSourceNode. It
            // returns null on a missing link or once the chain reaches a module set.
            var outputs = module?.GetVmIOByType("Inputs", "IMAGE") as List<VmIO>;
            VmIO input = outputs?.FirstOrDefault();
            VmModule parent = input?.RelateIO?.Root;
            while (!(parent is IImageSourceNode))
            {
                if (parent == null || parent is IVmModuleSet)
                {
                    return null;
                }

                outputs = parent?.GetVmIOByType("Inputs", "IMAGE") as List<VmIO>;
                input = outputs?.FirstOrDefault();
                parent = input?.RelateIO?.Root;
            }

            return parent;
        }


        /// <summary>
        ///  获取外部通信节点
        /// </summary>
        /// <param name="solution"></param>
        /// <returns></returns>
        public static ExternModule GetCustomModule(this VmSolution solution)
        {
            // Replaces whatever CustomModule holds, including null, when it is not an
            // ExternModule; once one is stored, repeated calls return that same instance.
            if (!(solution.CustomModule is ExternModule))
            {
                solution.CustomModule = new ExternModule();
            }
            return solution.CustomModule as ExternModule;
        }

        #endregion Controller Utils
    }
}
