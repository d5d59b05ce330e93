/*
 * Wraps one group module on the vision server as a .NET object. The constructors attach a
 * GroupParam bound to the module ID, and Init registers default integer, float and string inputs
 * plus two integer outputs. Most other members pass that ID to
 * ServerSDKManager.serverSDKManager.mModuleManager to run, enable, disable, export or delete the
 * module. ModuResult queries the server again on every read and copies the answer into a new
 * GroupResult. GetInputParamList and GetOutputParamList walk the Inputs and Outputs trees, keep
 * only names wrapped in percent signs (tested by JudgeSpecifyChar), and map each type-name string
 * to a DataType.
 */
using System;
using System.Collections.Generic;
using System.Text;

using VM.Core;
using VM.PlatformSDKCS;



namespace IMVSGroupCs
{
	// Main control Tool class 
	public class IMVSGroupTool : VM.Core.IMVSGroup
	{
        /// <summary>
        /// Assigned a new GroupResult on every read of ModuResult. It is private, and nothing else
        /// in this class reads it, so it only holds the result fetched most recently. It is typed
        /// as the base result class because SetModuleResult takes it by ref in that form, and the
        /// getter casts it back to GroupResult before returning it.
        /// </summary>
        private CModuleResultBase _result;//模块结果类                                        

        /// <summary>
        /// Builds the parameter object from whatever ID the base reports before any ID has been
        /// assigned. Unlike the constructor that takes a parameter, this one does not call Init, so
        /// no default inputs or outputs are registered here. When ID is set later, the override
        /// below replaces ModuParams with an object bound to the new value, so the GroupParam made
        /// here does not outlive that assignment.
        /// </summary>
        public IMVSGroupTool() 
        {
            // ModuParams is an auto-property with no initializer, so each constructor must assign
            // it. Without this line, anything that reads ModuParams on a tool made this way would
            // get null until ID is assigned.
            ModuParams = new GroupParam(ID, this);
        }

        /// <summary>
        /// A tool made without the server's record has no ID yet; its parameters follow the ID
        /// once it is set.
        /// </summary>
        public override uint ID
        {
            get { return base.ID; }
            // The order matters. base.ID is stored first, so the GroupParam built next receives
            // value and a tool whose ID already matches it. Every assignment replaces ModuParams
            // with a new object, even when the same number is assigned again. Code that kept a
            // reference to the old ModuParams still holds the object built for the previous ID and
            // should read the property again after ID changes.
            set { base.ID = value; ModuParams = new GroupParam(value, this); }
        }

        /// <summary>
        /// Main path for a tool tied to a server record. The base constructor runs first with
        /// param, then ModuParams is built from the resulting ID, and only then does Init add the
        /// default IO through the collections the base exposes. Because Init comes after
        /// ModuParams, the parameter object already exists if anything reached during IO
        /// registration reads it.
        /// </summary>
        public IMVSGroupTool(Object param) 
            : base(param) 
        {            
            // Rebuilt from ID as it stands after base(param) returns, so the parameter object
            // matches the module the base constructor attached this tool to, whatever ID the tool
            // had before.
            ModuParams = new GroupParam(ID, this);
            // Init only adds IO whose names are missing from the collections. A module that
            // already carries entries with these names keeps them unchanged, with their own types
            // and flags, and no duplicates are created.
            Init();
        }


        /// <summary>
        /// 模块结果数据集
        /// </summary>
        public GroupResult ModuResult
        {
            // Each read is a full round trip to the server. A new GroupResult is built,
            // QueryModuleOneResult is asked for this module's result, and any answer is
            // pre-processed and copied into that object. Two reads can return different objects
            // holding different values. Callers that need one consistent snapshot, for example to
            // read several fields from the same run, should read the property once and keep the
            // returned object.
            get 
            {
                //实例化模块结果类
               _result = new GroupResult(ID, this); 
                //从算法平台获取结果数据
                ImvsSdkDefine.IMVS_MODULE_RESULT_INFO_LIST_EX? pRetNodeInfoTemp = ServerSDKManager.serverSDKManager.mModuleManager.QueryModuleOneResult(this.ID, true);
                // A null answer means there is nothing to copy. The empty GroupResult built above
                // is still returned, so this property never returns null, but its fields stay at
                // whatever GroupResult sets by default.
                if (pRetNodeInfoTemp != null)
                {
                    // PreProData turns the raw list from the query into the data form that
                    // SetModuleResult takes by ref. That call then fills _result in place from the
                    // processed data.
                    ImvsSdkDefine.IMVS_MODULE_RESULT_INFO_LIST_EX_Data strRetNodeInfoVec = ServerSDKManager.serverSDKManager.mModuleManager.PreProData(pRetNodeInfoTemp.Value);
                    //利用结果信息设置到结果类中                 
                    ServerSDKManager.serverSDKManager.mModuleResultManager.SetModuleResult(ref strRetNodeInfoVec, ref _result, false);
                }              
                //返回结果数据集                
                return (GroupResult)_result;
            }
        }

        /// <summary>
        /// 模块参数集
        /// </summary>
        public GroupParam ModuParams { get; set; }

        /// <summary>
        /// 手动触发单步执行
        /// </summary>
        public void Run()
        {
            // Asks the module manager to execute only this module, addressed by its ID. Nothing is
            // returned here, so read ModuResult afterwards to see what the run produced.
            ServerSDKManager.serverSDKManager.mModuleManager.SyncSelfRun(ID);

        }


        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            //输入
            string[] inputStrsInt = { "StartIndex",
                                    "EndIndex",
                                    "CmpSrcInt",
                                    "CmpDstInt"};
            // Registers four integer inputs, all hidden and not private, under exactly these
            // names. None of the names carries percent markers, so GetInputParamList never lists
            // these inputs even though they exist on the module.
            foreach (var inStr in inputStrsInt)
            {
                AddDefaultIOByType(GetIntputs(), "int", inStr, false, false);                
            }
            // The two float inputs use the same hidden, non-private settings. "float" is the type
            // string that GetInputParamList maps to DataType.FLOAT, so the spelling must stay
            // lower case to be recognized there.
            string[] inputStrsDouble = { "CmpSrcFloat",
                                    "CmpDstFloat"};
            // Each name goes through AddDefaultIOByType separately. A name already present on the
            // module is skipped without affecting the other names in the array.
            foreach (var inStr in inputStrsDouble)
            {
                AddDefaultIOByType(GetIntputs(), "float", inStr, false, false);
            }
            // The string comparison inputs use the type name "string", the third plain scalar type
            // registered here. Like the other inputs they are hidden and not private.
            string[] inputStrs = { "CmpSrcStr",
                                    "CmpDstStr"};
            foreach (var inStr in inputStrs)
            {
                // The collection is fetched again through GetIntputs on each call instead of being
                // cached, so every call looks at the current collection the base returns.
                AddDefaultIOByType(GetIntputs(), "string",inStr, false, false);
            }

            //输出
            string OutModuStatus = "ModuStatus";
            // ModuStatus is an output that is visible and not private. Because visibleInResultTree
            // is left at its default of true, it also appears in the result tree.
            AddDefaultIOByType(GetOutputs(), "int", OutModuStatus, true, false);
            // LoopIndex is registered in the same output collection as ModuStatus, after it.
            string OutIndex = "LoopIndex";
            // LoopIndex is visible but private. It is the only IO registered by Init that is kept
            // out of the result tree, through the explicit false passed for visibleInResultTree.
            AddDefaultIOByType(GetOutputs(), "int", OutIndex, true, true,false);
        }

        /// <summary>
        /// 添加默认指定类型输入输出
        /// </summary>
        /// <param name="vmCollection"></param>
        /// <param name="type"></param>
        /// <param name="name"></param>
        /// <param name="isVisiable"></param>
        /// <param name="isPrivate"></param>
        private void AddDefaultIOByType(VmIOCollection vmCollection
                                        , string type
                                        , string name
                                        , bool isVisiable = false
                                        , bool isPrivate = false
                                        , bool visibleInResultTree = true)
        {
            // Guard clause. A null collection, or a type or name that is null, empty or whitespace
            // only, makes the call a silent no-op: no exception is thrown and nothing is added.
            if (vmCollection == null || string.IsNullOrWhiteSpace(type) || string.IsNullOrWhiteSpace(name)) return;
            // The lookup by name makes the method idempotent. An IO already present under that
            // name is left exactly as it is, even if its type or flags differ from the ones
            // requested here, so calling Init on a module that already has these entries neither
            // duplicates nor overwrites them.
            if (vmCollection.GetIO(name) == null)
            {
                // Root and Parent are both set to this tool, so the new entry sits directly under
                // the group and not under another IO. CustomVisibleA is always false whatever the
                // caller passes, while Visible, IsPrivate and VisibleInResultTree come from the
                // arguments.
                VmIO vmIO = new VmIO
                                {
                                    Name = name,
                                    Root = this,
                                    Parent = this,
                                    TypeName = type,
                                    CustomVisibleA = false,
                                    Visible = isVisiable,
                                    IsPrivate = isPrivate,
                                    VisibleInResultTree = visibleInResultTree
                                };
                // The IO is added only after all its properties are set, so this method never
                // places a partly set entry in the collection.
                vmCollection.Add(vmIO);
            }
        }

        /// <summary>
        /// 获取组合算子里的所有模块名
        /// </summary>
        /// <returns></returns>
        public GroupModuInfoList GetAllModuleList()
        {
            // Any exception from the query or the copy loop is caught below and replaced by
            // whatever VmSolution.GetVmException builds from it. Callers therefore see that
            // exception, not the raw one.
            try
            {
                // The returned list is built fresh on each call, so changing it does not affect
                // the server or later calls.
                GroupModuInfoList pModuleTreeInfo = new GroupModuInfoList();
                // The array always has 1024 slots. nNum, not the array length, tells the caller
                // how many leading slots hold real data, and the slots after nNum keep their
                // default values.
                pModuleTreeInfo.astModuleInfo = new GroupModuInfo[1024];
                //获取当前组合算子下的所有模块信息
                ImvsSdkDefine.IMVS_NODE_TREE_INFO? ret = ServerSDKManager.serverSDKManager.mModuleManager.GetFirstLayerModuleTree(ID, 20u);
                // The default struct made here is replaced at once by ret.Value. If the query
                // returned null, reading Value throws InvalidOperationException, and the catch
                // below converts that like any other failure.
                ImvsSdkDefine.IMVS_NODE_TREE_INFO tNodeTreeInfo = new ImvsSdkDefine.IMVS_NODE_TREE_INFO();
                tNodeTreeInfo = ret.Value;

                //将模块信息转成GroupModuInfoList
                pModuleTreeInfo.nNum = (uint)tNodeTreeInfo.nChildNodeNum;
                // Copies only the first nChildNodeNum child entries, in the order the server
                // listed them. For each one, the node ID is copied as is, and the display name and
                // module name are decoded from their byte buffers into strings.
                for (int i = 0; i < tNodeTreeInfo.nChildNodeNum; i++)
                {
                    pModuleTreeInfo.astModuleInfo[i].nModuleID = tNodeTreeInfo.astChildNodeInfo[i].nNodeID;
                    // The name fields are fixed-size byte buffers. UTF-8 decoding keeps the zero
                    // padding as '\0' characters, and TrimEnd removes them from the end only, so a
                    // buffer holding the bytes of "Blob" followed by zeros becomes exactly "Blob".
                    // A zero byte in the middle of a name would remain in the string.
                    pModuleTreeInfo.astModuleInfo[i].strDisplayName = System.Text.Encoding.UTF8.GetString(tNodeTreeInfo.astChildNodeInfo[i].strDisplayName).TrimEnd('\0');
                    // Module names use the same decode-and-trim step as display names, so both can
                    // be compared with ordinary string equality and carry no trailing padding.
                    pModuleTreeInfo.astModuleInfo[i].strModuleName = System.Text.Encoding.UTF8.GetString(tNodeTreeInfo.astChildNodeInfo[i].strModuleName).TrimEnd('\0');
                }

                // The list is returned only when the whole loop finished. A failure part way
                // through goes to the catch and returns nothing partial.
                return pModuleTreeInfo;
            }
            catch (Exception ex)
            {
                throw VmSolution.GetVmException(ex);
            }

        }

        /// <summary>
        /// 禁用模块
        /// </summary>
        public void DisableGroup()
        {
            // Disabling is EnableModule called with 0u for this module's ID. The module stays on
            // the server, and EnableGroup can switch it back on under the same ID.
            ServerSDKManager.serverSDKManager.mModuleManager.EnableModule(ID, 0u);
        }

        /// <summary>
        /// 使能模块
        /// </summary>
        public void EnableGroup()
        {
            // Passes 1u to the same EnableModule call that DisableGroup uses, addressed by the
            // same ID, so the two methods toggle one setting.
            ServerSDKManager.serverSDKManager.mModuleManager.EnableModule(ID, 1u);
        }

        /// <summary>
        /// (已弃用)导入组合算子文件，引用方式为：IMVSGroupTool group = IMVSGroupTool.LoadGroup("组合算子路径(sgl文件)");
        /// 使用此方式进行引用有两种情况：情况1：在方案里保存了此组合算子，重启后，会自动加载组合算子；情况2：没有将此组合算子保存到方案中，重启后，会导入当初被导出的组合算子(需要指定路径)。
        /// 并且引用成功后，可以将此组合算子保存到方案中，每次启动，都会重新导入此算子，而不是被保存时的算子。
        /// 此方法并非运行指定算子，而是整体导入一个算子，默认情况下，此算子不会显示在模块树和流图里，该方法返回了此算子的引用，可以通过该引用直接使用全部的方法和参数。
        ///！！！注意：四代的组合算子不支持跨平台（二代和四代除外），二代组合算子支持跨平台
        /// </summary>
        /// <param name="strPath">组合算子路径</param>
        /// <param name="strPassword">算子密码(如果设置了)</param>
        /// <returns></returns>
        [Obsolete("CH: 弃用,推荐(LoadIndependentGroup(string strPath, string strPassword = \"\")) | EN: Obsolete,recommend(LoadIndependentGroup(string strPath, string strPassword = \"\"))", false)]
        public static IMVSGroupTool LoadGroup(string strPath, string strPassword = "")
        {
            // Loads through VmSolution.LoadIndependentGroup, the same call LoadIndependentGroup
            // makes. The as cast returns null, without throwing, if the loaded object is not an
            // IMVSGroupTool. Because the Obsolete flag is false, callers get a compiler warning,
            // not an error.
            return VmSolution.LoadIndependentGroup(strPath,strPassword) as IMVSGroupTool;
        }


        /// <summary>
        /// (已弃方)导出为组合算子，保存方式为：IMVSGroupTool group = new IMVSGroupTool("模块名"); group.ExportGroup("保存路径");
        /// 此方法保存的是指定的模块，不含其他，所以在保存前，必须保证你想保存的模块的内部(第一层模块)没有此模块之前的数据来源(类似于断线)，否则保存的算子将起不到效果。
        /// !!!注意：和"导入组合算子文件"不同的是这是一个实操方法，最好是在指定的地方或者特定的时机才使用，比如通过代码将组合算子导出">流图>Group>"文件夹、或者保存成模板等等。
        /// </summary>
        /// <param name="strGroPath">保存的路径</param>
        /// <param name="strPassword">设置密码(可以为空)</param>
        [Obsolete("CH: 弃用,推荐(SaveAs(string path, string password = null)) | EN: Obsolete,recommend(SaveAs(string path, string password = null))", false)]
        public void ExportGroup(string strGroPath, string strPassword = null)
        {
            // Sends this module's ID, the target path and the password to SyncExportGroupModule. A
            // null password, which is the default, is passed along unchanged, and the second
            // argument is always 0 from this method.
            ServerSDKManager.serverSDKManager.mModuleManager.SyncExportGroupModule(ID, 0, strGroPath, strPassword);
        }


        /// <summary>
        /// 导入组合算子文件，引用方式为：IMVSGroupTool group = IMVSGroupTool.LoadIndependentGroup("组合算子路径(sgl文件)");
        /// 使用此方式进行引用有两种情况：情况1：在方案里保存了此组合算子，重启后，会自动加载组合算子；情况2：没有将此组合算子保存到方案中，重启后，会导入当初被导出的组合算子(需要指定路径)。
        /// 并且引用成功后，可以将此组合算子保存到方案中，每次启动，都会重新导入此算子，而不是被保存时的算子。
        /// 此方法并非运行指定算子，而是整体导入一个算子，默认情况下，此算子不会显示在模块树和流图里，该方法返回了此算子的引用，可以通过该引用直接使用全部的方法和参数。
        ///！！！注意：四代的组合算子不支持跨平台（二代和四代除外），二代组合算子支持跨平台
        /// </summary>
        /// <param name="strPath">组合算子路径</param>
        /// <param name="strPassword">算子密码(如果设置了)</param>
        /// <returns></returns>
        public static IMVSGroupTool LoadIndependentGroup(string strPath, string strPassword = "")
        {
            // Uses the same loader as LoadGroup, without the Obsolete warning. Check the result
            // for null, because the as cast gives null whenever the solution returns anything
            // other than a group tool.
            return VmSolution.LoadIndependentGroup(strPath, strPassword) as IMVSGroupTool;
        }

        /// <summary>
        /// Asks the server to delete the group module with this ID. This object is not cleared
        /// here: its ID, ModuParams and the IO collections keep their values after the call.
        /// </summary>
        public void DestroyGroup()
        {
            ServerSDKManager.serverSDKManager.mModuleManager.DeleteGroupModule(ID);
        }

        /// <summary>
        /// 获取算法输入参数
        /// </summary>
        /// <returns></returns>
        public List<AllInOutParamList> GetInputParamList()
        {
            // Builds one AllInOutParamList for each top-level input whose name is wrapped in
            // percent signs. Inputs without both markers are skipped along with all their
            // children. For the compound types handled below, marked children and some
            // grandchildren are flattened into listAllParam.
            try
            {
               
                // The result list starts empty. If Inputs holds no marked names, an empty list is
                // returned, not null.
                List<AllInOutParamList> GroupModuleOutList = new List<AllInOutParamList>();
                // The instance created here is discarded on the first loop pass. Each input gets
                // its own new AllInOutParamList, so entries already added to the result are never
                // changed by later passes.
                AllInOutParamList ModuleOutInfoList = new AllInOutParamList();
                // strChangeAfter is shared scratch space. Every JudgeSpecifyChar call overwrites
                // it, including the calls for children and grandchildren, so each value must be
                // used straight after its check, as the assignments below do.
                string strChangeAfter = "";
                // Inputs is walked in its own order, so the returned list keeps that order, minus
                // unmarked entries. The inputs registered by Init have plain names such as
                // StartIndex and never pass the filter.
                foreach (VM.Core.VmIO item in Inputs)
                {
                    ModuleOutInfoList = new AllInOutParamList();
                    //判断满足前后%%筛选条件
                    if (JudgeSpecifyChar(item.Name, "%", ref strChangeAfter))
                    {

                        // The stripped name is stored before any child loop runs. The child checks
                        // below overwrite strChangeAfter, so moving this line after them would
                        // give the parent the name of its last marked child.
                        ModuleOutInfoList.strParamName = strChangeAfter;
                        // Plain type names (int, float, string, byte, pointset, image) map
                        // straight to a DataType, and their children are not examined. Matching is
                        // case-sensitive, so "image" and "IMAGE" take different branches.
                        if (item.TypeName == "int")
                        {
                            ModuleOutInfoList.eDataType = DataType.INT;
                        }
                        else if (item.TypeName == "float")
                        {
                            ModuleOutInfoList.eDataType = DataType.FLOAT;
                        }
                        else if (item.TypeName == "string")
                        {
                            ModuleOutInfoList.eDataType = DataType.STRING;
                        }
                        else if (item.TypeName == "byte")
                        {
                            ModuleOutInfoList.eDataType = DataType.BYTE;
                        }
                        else if (item.TypeName == "pointset")
                        {
                            ModuleOutInfoList.eDataType = DataType.POINTSET;
                        }
                        else if (item.TypeName == "image")
                        {
                            ModuleOutInfoList.eDataType = DataType.IMAGE;
                        }
                        else if (item.TypeName == "IMAGE")
                        {
                            // Upper-case IMAGE is treated as a compound. The item itself becomes
                            // IMAGEINFO, and each marked direct child becomes an InOutParamInfo
                            // typed int, float or image. Grandchildren are never visited in this
                            // branch.
                            ModuleOutInfoList.eDataType = DataType.IMAGEINFO;
                            //判断满足前后%%筛选条件
                            foreach (VM.Core.VmIO Son in item.Children)
                            {
                                // Children use the same percent rule as the parent. A marked child
                                // of any other type is still added but keeps the default eDataType
                                // of a new InOutParamInfo.
                                if (JudgeSpecifyChar(Son.Name, "%", ref strChangeAfter))
                                {
                                    InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                    m_paarmInfo.strParamName = strChangeAfter;
                                    if (Son.TypeName == "int")
                                    {
                                        m_paarmInfo.eDataType = DataType.INT;
                                    }
                                    else if (Son.TypeName == "float")
                                    {
                                        m_paarmInfo.eDataType = DataType.FLOAT;
                                    }
                                    else if (Son.TypeName == "image")
                                    {
                                        m_paarmInfo.eDataType = DataType.IMAGE;
                                    }
                                    ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                }
                            }

                        }
                        else if (item.TypeName == "PIXELIMAGE")
                        {
                            //判断满足前后%%筛选条件
                            ModuleOutInfoList.eDataType = DataType.PIXELIMAGE;
                            // PIXELIMAGE children are read at two depths. A marked child with no
                            // children of its own is added directly. A marked child that has
                            // children is expanded only when its type is CLASSINFO, and then its
                            // marked grandchildren are added instead of the child itself.
                            foreach (VM.Core.VmIO Son in item.Children)
                            {
                                if (JudgeSpecifyChar(Son.Name, "%", ref strChangeAfter))
                                {
                                    // Leaf test: a child with no children is treated as one value.
                                    // For example, a marked int child named "%Width%" becomes an
                                    // entry named Width with type INT.
                                    if (Son.Children.Count == 0)
                                    {
                                        InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                        m_paarmInfo.strParamName = strChangeAfter;
                                        if (Son.TypeName == "int")
                                        {
                                            m_paarmInfo.eDataType = DataType.INT;
                                        }
                                        else if (Son.TypeName == "float")
                                        {
                                            m_paarmInfo.eDataType = DataType.FLOAT;
                                        }
                                        else if (Son.TypeName == "string")
                                        {
                                            m_paarmInfo.eDataType = DataType.STRING;
                                        }
                                        else if (Son.TypeName == "image")
                                        {
                                            m_paarmInfo.eDataType = DataType.IMAGE;
                                        }
                                        ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                    }
                                    else if (Son.TypeName == "CLASSINFO")
                                    {
                                        // For a CLASSINFO child, only its marked grandchildren are
                                        // added, typed int, float or string. A marked child that
                                        // has children and any other type adds nothing.
                                        foreach (VM.Core.VmIO newSon in Son.Children)
                                        {
                                            if (JudgeSpecifyChar(newSon.Name, "%", ref strChangeAfter))
                                            {
                                                InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                                m_paarmInfo.strParamName = strChangeAfter;
                                                if (newSon.TypeName == "int")
                                                {
                                                    m_paarmInfo.eDataType = DataType.INT;
                                                }
                                                else if (newSon.TypeName == "float")
                                                {
                                                    m_paarmInfo.eDataType = DataType.FLOAT;
                                                }
                                                else if (newSon.TypeName == "string")
                                                {
                                                    m_paarmInfo.eDataType = DataType.STRING;
                                                }
                                                ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                            }
                                        }
                                    }
                                }
                            }

                        }
                        else if (item.TypeName == "ROIBOX")
                        {
                            //判断满足前后%%筛选条件
                            ModuleOutInfoList.eDataType = DataType.ROIBOX;
                            // ROIBOX, and later LINE, CIRCLE, FIXTURE, ROIANNULUS and Rect, share
                            // one shape. Marked leaf children become int or float entries, and a
                            // marked POINT child is replaced by its own marked int or float
                            // sub-fields.
                            foreach (VM.Core.VmIO Son in item.Children)
                            {
                                if (JudgeSpecifyChar(Son.Name, "%", ref strChangeAfter))
                                {
                                    // Only leaf children reach this branch. A marked child that
                                    // has children of its own goes to the POINT check instead and
                                    // is dropped if its type is not POINT.
                                    if (Son.Children.Count == 0)
                                    {
                                        InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                        m_paarmInfo.strParamName = strChangeAfter;
                                        if (Son.TypeName == "int")
                                        {
                                            m_paarmInfo.eDataType = DataType.INT;
                                        }
                                        else if (Son.TypeName == "float")
                                        {
                                            m_paarmInfo.eDataType = DataType.FLOAT;
                                        }
                                        ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                    }
                                    else if (Son.TypeName == "POINT")
                                    {
                                        // A POINT child's sub-fields are added flat into the same
                                        // listAllParam as the leaf siblings. They sit side by side
                                        // with the scalar fields, with no link back to the POINT
                                        // they came from.
                                        foreach (VM.Core.VmIO newSon in Son.Children)
                                        {
                                            if (JudgeSpecifyChar(newSon.Name, "%", ref strChangeAfter))
                                            {
                                                InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                                m_paarmInfo.strParamName = strChangeAfter;
                                                if (newSon.TypeName == "int")
                                                {
                                                    m_paarmInfo.eDataType = DataType.INT;
                                                }
                                                else if (newSon.TypeName == "float")
                                                {
                                                    m_paarmInfo.eDataType = DataType.FLOAT;
                                                }
                                                ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (item.TypeName == "POINT")
                        {
                            //判断满足前后%%筛选条件
                            ModuleOutInfoList.eDataType = DataType.POINT2D;
                            // A top-level POINT maps to POINT2D. Unlike the POINT children above,
                            // every marked child is added here whether or not it has children of
                            // its own, typed int or float.
                            foreach (VM.Core.VmIO Son in item.Children)
                            {
                                if (JudgeSpecifyChar(Son.Name, "%", ref strChangeAfter))
                                {
                                    InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                    m_paarmInfo.strParamName = strChangeAfter;
                                    if (Son.TypeName == "int")
                                    {
                                        m_paarmInfo.eDataType = DataType.INT;
                                    }
                                    else if (Son.TypeName == "float")
                                    {
                                        m_paarmInfo.eDataType = DataType.FLOAT;
                                    }
                                    ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                }
                            }
                        }
                        else if (item.TypeName == "LINE")
                        {
                            //判断满足前后%%筛选条件
                            ModuleOutInfoList.eDataType = DataType.LINE;
                            // LINE uses the leaf-or-POINT rule described for ROIBOX, so the marked
                            // fields of any POINT children are merged into one flat list with the
                            // scalar fields.
                            foreach (VM.Core.VmIO Son in item.Children)
                            {
                                if (JudgeSpecifyChar(Son.Name, "%", ref strChangeAfter))
                                {
                                    if (Son.Children.Count == 0)
                                    {
                                        InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                        m_paarmInfo.strParamName = strChangeAfter;
                                        if (Son.TypeName == "int")
                                        {
                                            m_paarmInfo.eDataType = DataType.INT;
                                        }
                                        else if (Son.TypeName == "float")
                                        {
                                            m_paarmInfo.eDataType = DataType.FLOAT;
                                        }
                                        ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                    }
                                    else if (Son.TypeName == "POINT")
                                    {
                                        foreach (VM.Core.VmIO newSon in Son.Children)
                                        {
                                            if (JudgeSpecifyChar(newSon.Name, "%", ref strChangeAfter))
                                            {
                                                InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                                m_paarmInfo.strParamName = strChangeAfter;
                                                if (newSon.TypeName == "int")
                                                {
                                                    m_paarmInfo.eDataType = DataType.INT;
                                                }
                                                else if (newSon.TypeName == "float")
                                                {
                                                    m_paarmInfo.eDataType = DataType.FLOAT;
                                                }
                                                ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                            }
                                        }
                                    }

                                }
                            }
                        }
                        else if (item.TypeName == "CIRCLE")
                        {
                            //判断满足前后%%筛选条件
                            ModuleOutInfoList.eDataType = DataType.CIRCLE;
                            // CIRCLE follows the same rule. A marked child that has children and
                            // is not of type POINT is skipped without producing an entry.
                            foreach (VM.Core.VmIO Son in item.Children)
                            {
                                if (JudgeSpecifyChar(Son.Name, "%", ref strChangeAfter))
                                {
                                    if (Son.Children.Count == 0)
                                    {
                                        InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                        m_paarmInfo.strParamName = strChangeAfter;
                                        if (Son.TypeName == "int")
                                        {
                                            m_paarmInfo.eDataType = DataType.INT;
                                        }
                                        else if (Son.TypeName == "float")
                                        {
                                            m_paarmInfo.eDataType = DataType.FLOAT;
                                        }
                                        ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                    }
                                    else if (Son.TypeName == "POINT")
                                    {
                                        foreach (VM.Core.VmIO newSon in Son.Children)
                                        {
                                            if (JudgeSpecifyChar(newSon.Name, "%", ref strChangeAfter))
                                            {
                                                InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                                m_paarmInfo.strParamName = strChangeAfter;
                                                if (newSon.TypeName == "int")
                                                {
                                                    m_paarmInfo.eDataType = DataType.INT;
                                                }
                                                else if (newSon.TypeName == "float")
                                                {
                                                    m_paarmInfo.eDataType = DataType.FLOAT;
                                                }
                                                ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (item.TypeName == "FIXTURE")
                        {
                            //判断满足前后%%筛选条件
                            ModuleOutInfoList.eDataType = DataType.FIXTURE;
                            // FIXTURE repeats the leaf-or-POINT rule. Leaf children of types other
                            // than int and float are still added, with the default DataType.
                            foreach (VM.Core.VmIO Son in item.Children)
                            {
                                if (JudgeSpecifyChar(Son.Name, "%", ref strChangeAfter))
                                {
                                    if (Son.Children.Count == 0)
                                    {
                                        InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                        m_paarmInfo.strParamName = strChangeAfter;
                                        if (Son.TypeName == "int")
                                        {
                                            m_paarmInfo.eDataType = DataType.INT;
                                        }
                                        else if (Son.TypeName == "float")
                                        {
                                            m_paarmInfo.eDataType = DataType.FLOAT;
                                        }
                                        ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                    }
                                    else if (Son.TypeName == "POINT")
                                    {
                                        foreach (VM.Core.VmIO newSon in Son.Children)
                                        {
                                            if (JudgeSpecifyChar(newSon.Name, "%", ref strChangeAfter))
                                            {
                                                InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                                m_paarmInfo.strParamName = strChangeAfter;
                                                if (newSon.TypeName == "int")
                                                {
                                                    m_paarmInfo.eDataType = DataType.INT;
                                                }
                                                else if (newSon.TypeName == "float")
                                                {
                                                    m_paarmInfo.eDataType = DataType.FLOAT;
                                                }
                                                ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (item.TypeName == "ANNULUS")
                        {
                            //判断满足前后%%筛选条件
                            ModuleOutInfoList.eDataType = DataType.ANNULUS;
                            // ANNULUS, like top-level POINT, applies no leaf test. Each marked
                            // child becomes exactly one entry, typed int or float.
                            foreach (VM.Core.VmIO Son in item.Children)
                            {
                                if (JudgeSpecifyChar(Son.Name, "%", ref strChangeAfter))
                                {
                                    InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                    m_paarmInfo.strParamName = strChangeAfter;
                                    if (Son.TypeName == "int")
                                    {
                                        m_paarmInfo.eDataType = DataType.INT;
                                    }
                                    else if (Son.TypeName == "float")
                                    {
                                        m_paarmInfo.eDataType = DataType.FLOAT;
                                    }
                                    ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                }
                            }
                        }
                        else if (item.TypeName == "ROIANNULUS")
                        {
                            //判断满足前后%%筛选条件
                            ModuleOutInfoList.eDataType = DataType.ROIANNULUS;
                            // ROIANNULUS, unlike ANNULUS, applies the leaf test and expands POINT
                            // children into their marked sub-fields.
                            foreach (VM.Core.VmIO Son in item.Children)
                            {
                                if (JudgeSpecifyChar(Son.Name, "%", ref strChangeAfter))
                                {
                                    if (Son.Children.Count == 0)
                                    {
                                        InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                        m_paarmInfo.strParamName = strChangeAfter;
                                        if (Son.TypeName == "int")
                                        {
                                            m_paarmInfo.eDataType = DataType.INT;
                                        }
                                        else if (Son.TypeName == "float")
                                        {
                                            m_paarmInfo.eDataType = DataType.FLOAT;
                                        }
                                        ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                    }
                                    else if (Son.TypeName == "POINT")
                                    {
                                        foreach (VM.Core.VmIO newSon in Son.Children)
                                        {
                                            if (JudgeSpecifyChar(newSon.Name, "%", ref strChangeAfter))
                                            {
                                                InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                                m_paarmInfo.strParamName = strChangeAfter;
                                                if (newSon.TypeName == "int")
                                                {
                                                    m_paarmInfo.eDataType = DataType.INT;
                                                }
                                                else if (newSon.TypeName == "float")
                                                {
                                                    m_paarmInfo.eDataType = DataType.FLOAT;
                                                }
                                                ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (item.TypeName == "CONTOURPOINTS")
                        {
                            //判断满足前后%%筛选条件
                            ModuleOutInfoList.eDataType = DataType.CONTOURPOINTS;
                            // CONTOURPOINTS children may also be pointset, which maps to POINTSET.
                            // There is no leaf test, so a child with children of its own still
                            // becomes a single entry.
                            foreach (VM.Core.VmIO Son in item.Children)
                            {
                                if (JudgeSpecifyChar(Son.Name, "%", ref strChangeAfter))
                                {
                                    InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                    m_paarmInfo.strParamName = strChangeAfter;
                                    if (Son.TypeName == "int")
                                    {
                                        m_paarmInfo.eDataType = DataType.INT;
                                    }
                                    else if (Son.TypeName == "float")
                                    {
                                        m_paarmInfo.eDataType = DataType.FLOAT;
                                    }
                                    else if (Son.TypeName == "pointset")
                                    {
                                        m_paarmInfo.eDataType = DataType.POINTSET;
                                    }
                                    ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                }
                            }
                        }
                        else if (item.TypeName == "Rect")
                        {
                            //判断满足前后%%筛选条件
                            ModuleOutInfoList.eDataType = DataType.RECT;
                            // This type name is matched in mixed case as "Rect", unlike the
                            // upper-case compound names, and maps to RECT using the leaf-or-POINT
                            // rule.
                            foreach (VM.Core.VmIO Son in item.Children)
                            {
                                if (JudgeSpecifyChar(Son.Name, "%", ref strChangeAfter))
                                {
                                    if (Son.Children.Count == 0)
                                    {
                                        InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                        m_paarmInfo.strParamName = strChangeAfter;
                                        if (Son.TypeName == "int")
                                        {
                                            m_paarmInfo.eDataType = DataType.INT;
                                        }
                                        else if (Son.TypeName == "float")
                                        {
                                            m_paarmInfo.eDataType = DataType.FLOAT;
                                        }
                                        ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                    }
                                    else if (Son.TypeName == "POINT")
                                    {
                                        foreach (VM.Core.VmIO newSon in Son.Children)
                                        {
                                            if (JudgeSpecifyChar(newSon.Name, "%", ref strChangeAfter))
                                            {
                                                InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                                m_paarmInfo.strParamName = strChangeAfter;
                                                if (newSon.TypeName == "int")
                                                {
                                                    m_paarmInfo.eDataType = DataType.INT;
                                                }
                                                else if (newSon.TypeName == "float")
                                                {
                                                    m_paarmInfo.eDataType = DataType.FLOAT;
                                                }
                                                ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (item.TypeName == "CLASSINFO")
                        {
                            //判断满足前后%%筛选条件
                            ModuleOutInfoList.eDataType = DataType.CLASSINFO;
                            // A top-level CLASSINFO maps each marked child to int, float or string
                            // with no leaf test. This is the same child typing used for a
                            // CLASSINFO found under PIXELIMAGE.
                            foreach (VM.Core.VmIO Son in item.Children)
                            {
                                if (JudgeSpecifyChar(Son.Name, "%", ref strChangeAfter))
                                {
                                    InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                    m_paarmInfo.strParamName = strChangeAfter;
                                    if (Son.TypeName == "int")
                                    {
                                        m_paarmInfo.eDataType = DataType.INT;
                                    }
                                    else if (Son.TypeName == "float")
                                    {
                                        m_paarmInfo.eDataType = DataType.FLOAT;
                                    }
                                    else if (Son.TypeName == "string")
                                    {
                                        m_paarmInfo.eDataType = DataType.STRING;
                                    }
                                    ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                }
                            }
                        }
                        else if (item.TypeName == "DEBUG")
                        {
                            //判断满足前后%%筛选条件
                            ModuleOutInfoList.eDataType = DataType.DEBUGDATA;
                            // DEBUG maps to DEBUGDATA and types its children the same way as
                            // CLASSINFO. A marked child of any other type is added with the
                            // default DataType.
                            foreach (VM.Core.VmIO Son in item.Children)
                            {
                                if (JudgeSpecifyChar(Son.Name, "%", ref strChangeAfter))
                                {
                                    InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                    m_paarmInfo.strParamName = strChangeAfter;
                                    if (Son.TypeName == "int")
                                    {
                                        m_paarmInfo.eDataType = DataType.INT;
                                    }
                                    else if (Son.TypeName == "float")
                                    {
                                        m_paarmInfo.eDataType = DataType.FLOAT;
                                    }
                                    else if (Son.TypeName == "string")
                                    {
                                        m_paarmInfo.eDataType = DataType.STRING;
                                    }
                                    ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                }
                            }
                        }
                        // Runs for every marked input. An input whose TypeName matches no branch
                        // is still listed, with its stripped name, the default eDataType of a new
                        // AllInOutParamList and an empty listAllParam.
                        GroupModuleOutList.Add(ModuleOutInfoList);
                    }
                }
                // Each entry in the returned list is an independent object that describes the IO
                // tree. Changing it does not change the module's inputs.
                return GroupModuleOutList;
            }
            catch (Exception ex)
            {
                // Exceptions raised anywhere in the walk, such as a null Name reaching
                // JudgeSpecifyChar, are converted by VmSolution.GetVmException before they leave
                // the method.
                throw VmSolution.GetVmException(ex); ;
            }
        }
        /// <summary>
        /// 获取算法输出参数
        /// </summary>
        /// <returns></returns>
        public List<AllInOutParamList> GetOutputParamList()
        {
            // Same walk as GetInputParamList, but over Outputs. The branches match, with one extra
            // ROIPOLYGON case at the end. An output of that type therefore gets its own DataType
            // and children here, while an input of that type falls through with the default type.
            try
            {
              
                // The list is built fresh on each call. If no output name is marked, it is
                // returned empty, not null.
                List<AllInOutParamList> GroupModuleOutList = new List<AllInOutParamList>();
                // Replaced on the first pass of the loop. Each marked output gets its own new
                // object before anything is written to it.
                AllInOutParamList ModuleOutInfoList = new AllInOutParamList();
                // Shared across all levels of the walk and overwritten by every JudgeSpecifyChar
                // call, so each stripped name is copied out straight after its check.
                string strChangeAfter = "";
                // The outputs Init registers, ModuStatus and LoopIndex, have no percent markers
                // and so never appear here. Only outputs named like "%Name%" are listed, in
                // collection order.
                foreach (VM.Core.VmIO item in Outputs)
                {
                    ModuleOutInfoList = new AllInOutParamList();
                    //判断满足前后%%筛选条件
                    if (JudgeSpecifyChar(item.Name, "%", ref strChangeAfter))
                    {
                 
                        // Stored before any child check can overwrite strChangeAfter. Otherwise
                        // the parent would take the name of its last marked child.
                        ModuleOutInfoList.strParamName = strChangeAfter;
                        // Case-sensitive checks in a fixed order. The first six lower-case names
                        // are plain types whose children are ignored, and the upper-case names
                        // below are compounds whose children are read.
                        if (item.TypeName == "int")
                        {
                            ModuleOutInfoList.eDataType = DataType.INT;
                        }
                        else if (item.TypeName == "float")
                        {
                            ModuleOutInfoList.eDataType = DataType.FLOAT;
                        }
                        else if (item.TypeName == "string")
                        {
                            ModuleOutInfoList.eDataType = DataType.STRING;
                        }
                        else if (item.TypeName == "byte")
                        {
                            ModuleOutInfoList.eDataType = DataType.BYTE;
                        }
                        else if (item.TypeName == "pointset")
                        {
                            ModuleOutInfoList.eDataType = DataType.POINTSET;
                        }
                        else if (item.TypeName == "image")
                        {
                            ModuleOutInfoList.eDataType = DataType.IMAGE;
                        }
                        else if (item.TypeName == "IMAGE")
                        {
                            // An IMAGE output becomes IMAGEINFO. Each marked direct child is added
                            // typed int, float or image, and grandchildren are not visited.
                            ModuleOutInfoList.eDataType = DataType.IMAGEINFO;
                            //判断满足前后%%筛选条件
                            foreach (VM.Core.VmIO Son in item.Children)
                            {
                                if (JudgeSpecifyChar(Son.Name, "%", ref strChangeAfter))
                                {
                                    InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                    m_paarmInfo.strParamName = strChangeAfter;
                                    if(Son.TypeName == "int")
                                    {
                                        m_paarmInfo.eDataType = DataType.INT;
                                    }
                                    else if(Son.TypeName == "float")
                                    {
                                        m_paarmInfo.eDataType = DataType.FLOAT;
                                    }
                                    else if (Son.TypeName == "image")
                                    {
                                        m_paarmInfo.eDataType = DataType.IMAGE;
                                    }
                                    ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                }
                            }
                        }
                        else if (item.TypeName == "PIXELIMAGE")
                        {
                            //判断满足前后%%筛选条件
                            ModuleOutInfoList.eDataType = DataType.PIXELIMAGE;
                            // PIXELIMAGE outputs use the two-depth rule. Marked leaf children are
                            // added typed int, float, string or image, and a marked CLASSINFO
                            // child contributes its marked grandchildren instead of itself.
                            foreach (VM.Core.VmIO Son in item.Children)
                            {
                                if (JudgeSpecifyChar(Son.Name, "%", ref strChangeAfter))
                                {
                                    // Leaf test. For example, a marked float child "%Scale%" with
                                    // no children becomes an entry Scale of type FLOAT.
                                    if(Son.Children.Count == 0)
                                    {
                                        InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                        m_paarmInfo.strParamName = strChangeAfter;
                                        if (Son.TypeName == "int")
                                        {
                                            m_paarmInfo.eDataType = DataType.INT;
                                        }
                                        else if (Son.TypeName == "float")
                                        {
                                            m_paarmInfo.eDataType = DataType.FLOAT;
                                        }
                                        else if (Son.TypeName == "string")
                                        {
                                            m_paarmInfo.eDataType = DataType.STRING;
                                        }
                                        else if(Son.TypeName == "image")
                                        {
                                            m_paarmInfo.eDataType = DataType.IMAGE;
                                        }
                                        ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                    }
                                    else if(Son.TypeName == "CLASSINFO")
                                    {
                                        // Grandchildren under a CLASSINFO child are typed int,
                                        // float or string. A marked child that has children but a
                                        // different type is left out completely.
                                        foreach (VM.Core.VmIO newSon in Son.Children)
                                        {
                                            if (JudgeSpecifyChar(newSon.Name, "%", ref strChangeAfter))
                                            {
                                                InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                                m_paarmInfo.strParamName = strChangeAfter;
                                                if (newSon.TypeName == "int")
                                                {
                                                    m_paarmInfo.eDataType = DataType.INT;
                                                }
                                                else if (newSon.TypeName == "float")
                                                {
                                                    m_paarmInfo.eDataType = DataType.FLOAT;
                                                }
                                                else if (newSon.TypeName == "string")
                                                {
                                                    m_paarmInfo.eDataType = DataType.STRING;
                                                }
                                                ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                            }                                           
                                        }
                                    }
                                }
                            }
                        }
                        else if (item.TypeName == "ROIBOX")
                        {
                            //判断满足前后%%筛选条件
                            ModuleOutInfoList.eDataType = DataType.ROIBOX;
                            // ROIBOX outputs: marked leaf children become int or float entries,
                            // and a marked POINT child is flattened into its marked sub-fields in
                            // the same list.
                            foreach (VM.Core.VmIO Son in item.Children)
                            {
                                if (JudgeSpecifyChar(Son.Name, "%", ref strChangeAfter))
                                {
                                    if (Son.Children.Count == 0)
                                    {
                                        InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                        m_paarmInfo.strParamName = strChangeAfter;
                                        if (Son.TypeName == "int")
                                        {
                                            m_paarmInfo.eDataType = DataType.INT;
                                        }
                                        else if (Son.TypeName == "float")
                                        {
                                            m_paarmInfo.eDataType = DataType.FLOAT;
                                        }
                                        ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                    }
                                    else if (Son.TypeName == "POINT")
                                    {
                                        // The POINT sub-fields are appended after any leaf
                                        // siblings already added, in the order the children
                                        // appear, so entry order follows the IO tree.
                                        foreach (VM.Core.VmIO newSon in Son.Children)
                                        {
                                            if (JudgeSpecifyChar(newSon.Name, "%", ref strChangeAfter))
                                            {
                                                InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                                m_paarmInfo.strParamName = strChangeAfter;
                                                if (newSon.TypeName == "int")
                                                {
                                                    m_paarmInfo.eDataType = DataType.INT;
                                                }
                                                else if (newSon.TypeName == "float")
                                                {
                                                    m_paarmInfo.eDataType = DataType.FLOAT;
                                                }
                                                ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (item.TypeName == "POINT")
                        {
                            //判断满足前后%%筛选条件
                            ModuleOutInfoList.eDataType = DataType.POINT2D;
                            // A top-level POINT output maps to POINT2D. All marked children are
                            // added with no leaf test, typed int or float.
                            foreach (VM.Core.VmIO Son in item.Children)
                            {
                                if (JudgeSpecifyChar(Son.Name, "%", ref strChangeAfter))
                                {
                                    InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                    m_paarmInfo.strParamName = strChangeAfter;
                                    if (Son.TypeName == "int")
                                    {
                                        m_paarmInfo.eDataType = DataType.INT;
                                    }
                                    else if (Son.TypeName == "float")
                                    {
                                        m_paarmInfo.eDataType = DataType.FLOAT;
                                    }
                                    ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                }
                            }
                        }
                        else if (item.TypeName == "LINE")
                        {
                            //判断满足前后%%筛选条件
                            ModuleOutInfoList.eDataType = DataType.LINE;
                            // LINE outputs use the leaf-or-POINT rule, so marked POINT sub-fields
                            // and scalar fields end up together in one flat list.
                            foreach (VM.Core.VmIO Son in item.Children)
                            {
                                if (JudgeSpecifyChar(Son.Name, "%", ref strChangeAfter))
                                {
                                    if (Son.Children.Count == 0)
                                    {
                                        InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                        m_paarmInfo.strParamName = strChangeAfter;
                                        if (Son.TypeName == "int")
                                        {
                                            m_paarmInfo.eDataType = DataType.INT;
                                        }
                                        else if (Son.TypeName == "float")
                                        {
                                            m_paarmInfo.eDataType = DataType.FLOAT;
                                        }
                                        ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                    }
                                     else if (Son.TypeName == "POINT")
                                    {
                                        foreach (VM.Core.VmIO newSon in Son.Children)
                                        {
                                            if (JudgeSpecifyChar(newSon.Name, "%", ref strChangeAfter))
                                            {
                                                InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                                m_paarmInfo.strParamName = strChangeAfter;
                                                if (newSon.TypeName == "int")
                                                {
                                                    m_paarmInfo.eDataType = DataType.INT;
                                                }
                                                else if (newSon.TypeName == "float")
                                                {
                                                    m_paarmInfo.eDataType = DataType.FLOAT;
                                                }
                                                ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (item.TypeName == "CIRCLE")
                        {
                            //判断满足前后%%筛选条件
                            ModuleOutInfoList.eDataType = DataType.CIRCLE;
                            // CIRCLE outputs follow the same rule. A marked child that has
                            // children and is not of type POINT produces no entry.
                            foreach (VM.Core.VmIO Son in item.Children)
                            {
                                if (JudgeSpecifyChar(Son.Name, "%", ref strChangeAfter))
                                {
                                    if (Son.Children.Count == 0)
                                    {
                                        InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                        m_paarmInfo.strParamName = strChangeAfter;
                                        if (Son.TypeName == "int")
                                        {
                                            m_paarmInfo.eDataType = DataType.INT;
                                        }
                                        else if (Son.TypeName == "float")
                                        {
                                            m_paarmInfo.eDataType = DataType.FLOAT;
                                        }
                                        ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                    }
                                    else if (Son.TypeName == "POINT")
                                    {
                                        foreach (VM.Core.VmIO newSon in Son.Children)
                                        {
                                            if (JudgeSpecifyChar(newSon.Name, "%", ref strChangeAfter))
                                            {
                                                InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                                m_paarmInfo.strParamName = strChangeAfter;
                                                if (newSon.TypeName == "int")
                                                {
                                                    m_paarmInfo.eDataType = DataType.INT;
                                                }
                                                else if (newSon.TypeName == "float")
                                                {
                                                    m_paarmInfo.eDataType = DataType.FLOAT;
                                                }
                                                ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (item.TypeName == "FIXTURE")
                        {
                            //判断满足前后%%筛选条件
                            ModuleOutInfoList.eDataType = DataType.FIXTURE;
                            // FIXTURE outputs repeat the leaf-or-POINT rule. Leaf types other than
                            // int and float keep the default DataType.
                            foreach (VM.Core.VmIO Son in item.Children)
                            {
                                if (JudgeSpecifyChar(Son.Name, "%", ref strChangeAfter))
                                {
                                    if (Son.Children.Count == 0)
                                    {
                                        InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                        m_paarmInfo.strParamName = strChangeAfter;
                                        if (Son.TypeName == "int")
                                        {
                                            m_paarmInfo.eDataType = DataType.INT;
                                        }
                                        else if (Son.TypeName == "float")
                                        {
                                            m_paarmInfo.eDataType = DataType.FLOAT;
                                        }
                                        ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                    }
                                    else if (Son.TypeName == "POINT")
                                    {
                                        foreach (VM.Core.VmIO newSon in Son.Children)
                                        {
                                            if (JudgeSpecifyChar(newSon.Name, "%", ref strChangeAfter))
                                            {
                                                InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                                m_paarmInfo.strParamName = strChangeAfter;
                                                if (newSon.TypeName == "int")
                                                {
                                                    m_paarmInfo.eDataType = DataType.INT;
                                                }
                                                else if (newSon.TypeName == "float")
                                                {
                                                    m_paarmInfo.eDataType = DataType.FLOAT;
                                                }
                                                ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (item.TypeName == "ANNULUS")
                        {
                            //判断满足前后%%筛选条件
                            ModuleOutInfoList.eDataType = DataType.ANNULUS;
                            // ANNULUS outputs skip the leaf test. Every marked child becomes one
                            // int or float entry.
                            foreach (VM.Core.VmIO Son in item.Children)
                            {
                                if (JudgeSpecifyChar(Son.Name, "%", ref strChangeAfter))
                                {
                                    InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                    m_paarmInfo.strParamName = strChangeAfter;
                                    if (Son.TypeName == "int")
                                    {
                                        m_paarmInfo.eDataType = DataType.INT;
                                    }
                                    else if (Son.TypeName == "float")
                                    {
                                        m_paarmInfo.eDataType = DataType.FLOAT;
                                    }
                                    ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                }
                            }
                        }
                        else if (item.TypeName == "ROIANNULUS")
                        {
                            //判断满足前后%%筛选条件
                            ModuleOutInfoList.eDataType = DataType.ROIANNULUS;
                            // ROIANNULUS outputs, unlike ANNULUS, apply the leaf test and expand
                            // marked POINT children.
                            foreach (VM.Core.VmIO Son in item.Children)
                            {
                                if (JudgeSpecifyChar(Son.Name, "%", ref strChangeAfter))
                                {
                                    if (Son.Children.Count == 0)
                                    {
                                        InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                        m_paarmInfo.strParamName = strChangeAfter;
                                        if (Son.TypeName == "int")
                                        {
                                            m_paarmInfo.eDataType = DataType.INT;
                                        }
                                        else if (Son.TypeName == "float")
                                        {
                                            m_paarmInfo.eDataType = DataType.FLOAT;
                                        }
                                        ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                    }
                                    else if (Son.TypeName == "POINT")
                                    {
                                        foreach (VM.Core.VmIO newSon in Son.Children)
                                        {
                                            if (JudgeSpecifyChar(newSon.Name, "%", ref strChangeAfter))
                                            {
                                                InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                                m_paarmInfo.strParamName = strChangeAfter;
                                                if (newSon.TypeName == "int")
                                                {
                                                    m_paarmInfo.eDataType = DataType.INT;
                                                }
                                                else if (newSon.TypeName == "float")
                                                {
                                                    m_paarmInfo.eDataType = DataType.FLOAT;
                                                }
                                                ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (item.TypeName == "CONTOURPOINTS")
                        {
                            //判断满足前后%%筛选条件
                            ModuleOutInfoList.eDataType = DataType.CONTOURPOINTS;
                            // CONTOURPOINTS output children may be int, float or pointset, with no
                            // leaf test applied.
                            foreach (VM.Core.VmIO Son in item.Children)
                            {
                                if (JudgeSpecifyChar(Son.Name, "%", ref strChangeAfter))
                                {
                                    InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                    m_paarmInfo.strParamName = strChangeAfter;
                                    if (Son.TypeName == "int")
                                    {
                                        m_paarmInfo.eDataType = DataType.INT;
                                    }
                                    else if (Son.TypeName == "float")
                                    {
                                        m_paarmInfo.eDataType = DataType.FLOAT;
                                    }
                                    else if (Son.TypeName == "pointset")
                                    {
                                        m_paarmInfo.eDataType = DataType.POINTSET;
                                    }
                                    ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                }
                            }
                        }
                        else if (item.TypeName == "Rect")
                        {
                            //判断满足前后%%筛选条件
                            ModuleOutInfoList.eDataType = DataType.RECT;
                            // Matched in mixed case as "Rect", not "RECT", and mapped to RECT with
                            // the leaf-or-POINT rule.
                            foreach (VM.Core.VmIO Son in item.Children)
                            {
                                if (JudgeSpecifyChar(Son.Name, "%", ref strChangeAfter))
                                {
                                    if (Son.Children.Count == 0)
                                    {
                                        InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                        m_paarmInfo.strParamName = strChangeAfter;
                                        if (Son.TypeName == "int")
                                        {
                                            m_paarmInfo.eDataType = DataType.INT;
                                        }
                                        else if (Son.TypeName == "float")
                                        {
                                            m_paarmInfo.eDataType = DataType.FLOAT;
                                        }
                                        ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                    }
                                    else if (Son.TypeName == "POINT")
                                    {
                                        foreach (VM.Core.VmIO newSon in Son.Children)
                                        {
                                            if (JudgeSpecifyChar(newSon.Name, "%", ref strChangeAfter))
                                            {
                                                InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                                m_paarmInfo.strParamName = strChangeAfter;
                                                if (newSon.TypeName == "int")
                                                {
                                                    m_paarmInfo.eDataType = DataType.INT;
                                                }
                                                else if (newSon.TypeName == "float")
                                                {
                                                    m_paarmInfo.eDataType = DataType.FLOAT;
                                                }
                                                ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (item.TypeName == "CLASSINFO")
                        {
                            //判断满足前后%%筛选条件
                            ModuleOutInfoList.eDataType = DataType.CLASSINFO;
                            // A CLASSINFO output types each marked child as int, float or string,
                            // with no leaf test.
                            foreach (VM.Core.VmIO Son in item.Children)
                            {
                                if (JudgeSpecifyChar(Son.Name, "%", ref strChangeAfter))
                                {
                                    InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                    m_paarmInfo.strParamName = strChangeAfter;
                                    if (Son.TypeName == "int")
                                    {
                                        m_paarmInfo.eDataType = DataType.INT;
                                    }
                                    else if (Son.TypeName == "float")
                                    {
                                        m_paarmInfo.eDataType = DataType.FLOAT;
                                    }
                                    else if (Son.TypeName == "string")
                                    {
                                        m_paarmInfo.eDataType = DataType.STRING;
                                    }
                                    ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                }
                            }
                        }
                        else if (item.TypeName == "DEBUG")
                        {
                            //判断满足前后%%筛选条件
                            ModuleOutInfoList.eDataType = DataType.DEBUGDATA;
                            // DEBUG outputs map to DEBUGDATA, and their children are typed like
                            // CLASSINFO children.
                            foreach (VM.Core.VmIO Son in item.Children)
                            {
                                if (JudgeSpecifyChar(Son.Name, "%", ref strChangeAfter))
                                {
                                    InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                    m_paarmInfo.strParamName = strChangeAfter;
                                    if (Son.TypeName == "int")
                                    {
                                        m_paarmInfo.eDataType = DataType.INT;
                                    }
                                    else if (Son.TypeName == "float")
                                    {
                                        m_paarmInfo.eDataType = DataType.FLOAT;
                                    }
                                    else if (Son.TypeName == "string")
                                    {
                                        m_paarmInfo.eDataType = DataType.STRING;
                                    }
                                    ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                }
                            }
                        }
                        else if (item.TypeName == "ROIPOLYGON")
                        {
                            // This case exists only for outputs. ROIPOLYGON then follows the
                            // leaf-or-POINT rule, like ROIBOX.
                            ModuleOutInfoList.eDataType = DataType.ROIPOLYGON;
                            foreach (VM.Core.VmIO Son in item.Children)
                            {
                                if (JudgeSpecifyChar(Son.Name, "%", ref strChangeAfter))
                                {
                                    // Marked leaf children of a polygon become int or float
                                    // entries. Marked POINT children are expanded below into their
                                    // own marked sub-fields.
                                    if (Son.Children.Count == 0)
                                    {
                                        InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                        m_paarmInfo.strParamName = strChangeAfter;
                                        if (Son.TypeName == "int")
                                        {
                                            m_paarmInfo.eDataType = DataType.INT;
                                        }
                                        else if (Son.TypeName == "float")
                                        {
                                            m_paarmInfo.eDataType = DataType.FLOAT;
                                        }
                                        ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                    }
                                    else if (Son.TypeName == "POINT")
                                    {
                                        // Each marked POINT child's marked sub-fields are appended
                                        // flat. A polygon with several POINT children therefore
                                        // yields several entries that can share the same stripped
                                        // name.
                                        foreach (VM.Core.VmIO newSon in Son.Children)
                                        {
                                            if (JudgeSpecifyChar(newSon.Name, "%", ref strChangeAfter))
                                            {
                                                InOutParamInfo m_paarmInfo = new InOutParamInfo();
                                                m_paarmInfo.strParamName = strChangeAfter;
                                                if (newSon.TypeName == "int")
                                                {
                                                    m_paarmInfo.eDataType = DataType.INT;
                                                }
                                                else if (newSon.TypeName == "float")
                                                {
                                                    m_paarmInfo.eDataType = DataType.FLOAT;
                                                }
                                                ModuleOutInfoList.listAllParam.Add(m_paarmInfo);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Every marked output is added here, including one whose type matched no
                        // branch, which keeps the default eDataType and an empty listAllParam.
                        GroupModuleOutList.Add(ModuleOutInfoList);
                    }
                }
                // The returned entries are new objects that describe the output tree. Changing
                // them does not change the module.
                return GroupModuleOutList;
            }
            catch (Exception ex)
            {
                // Any failure during the walk is passed through VmSolution.GetVmException, so
                // callers see that exception, not the raw one.
                throw VmSolution.GetVmException(ex); ;
            }
        }

        /// <summary>
        /// 判断strInput是否满足strFlag前后限制
        /// </summary>
        /// <param name="strInput">输入字符串</param>
        /// <param name="strFlag">限制标志</param>
        /// <param name="strRet">去除限制标志后的字符，字符串前后带的限定标志</param>
        /// <returns>满足时返回true,不满足时返回false</returns>
        private bool JudgeSpecifyChar(string strInput, string strFlag, ref string strRet)
        {
            // strResult starts as the whole input so that strRet is always assigned, even when no
            // marker is found. For "Width" the method returns false and strRet becomes "Width".
            string strResult = strInput;
            bool bHaveHead = false;
            bool bHaveTail = false;
            // A null strInput throws NullReferenceException here. An empty string skips both
            // checks, returns false and sets strRet to "".
            if (strInput.Length > 0)
            {
                // Only a one-character flag can ever match, because it is compared with a
                // one-character substring. The "%" that every caller in this class passes meets
                // that condition.
                String strHead = strInput.Substring(0, 1);
                if (strFlag == strHead)
                {
                    // The head marker is removed before the tail is looked at, so a single
                    // character cannot count as both head and tail.
                    strResult = strInput.Substring(1, strInput.Length - 1);
                    bHaveHead = true;
                }
                // Covers an input made only of the flag. "%" becomes "" once the head is cut, the
                // tail check is skipped, and the method returns false with strRet "".
                if (strResult.Length > 0)
                {
                    // Worked case: "%Width%" becomes "Width%" after the head is cut, its last
                    // character matches the flag, and "Width" is left with a true result. "%%"
                    // gives true with strRet "".
                    String strTail = strResult.Substring(strResult.Length - 1, 1);
                    if (strFlag == strTail)
                    {
                        strResult = strResult.Remove(strResult.Length - 1, 1);
                        bHaveTail = true;
                    }
                }
            }

            strRet = strResult;
            // Both markers are needed. "%Width" returns false with strRet "Width", and "Width%"
            // returns false with strRet "Width", so callers skip these names even though strRet
            // was stripped.
            return (bHaveHead & bHaveTail);
        }
        /// <summary>
        /// Always returns true. No field or call in this class affects the value.
        /// </summary>
        public override bool IsDynamicModu//属性
        {
            get
            {
                 return  true;
            }
        }
    }
}
