// Stand-in for the vision platform's server (the host program behind VM.PlatformSDKCS). It is not
// rebuilt: this in-memory host keeps what the front end gives it (processes, modules, parameters,
// inputs, IO lists, user data, bindings, subscriptions, global variables in module 13000, results
// and their history) and answers from that. Running a process turns the inputs each module holds
// into its result.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using static VM.PlatformSDKCS.ImvsSdkDefine;

namespace VM.PlatformSDKCS
{
    /// <summary>A value held by a module input or produced as a result parameter.</summary>
    internal class HostValue
    {
        public IMVS_MODULE_BASE_DATA_TYPE Type;
        public int[] Ints = new int[0];
        public float[] Floats = new float[0];
        public string[] Strings = new string[0];
        public byte[] Bytes = new byte[0];
    }

    /// <summary>An IO descriptor with the descriptors of its fields.</summary>
    internal class IoNode
    {
        public IMVS_MODULE_IO_INFO Info;
        public IoNode[] Fields = new IoNode[0];
    }

    internal class HostModule
    {
        public uint Id;
        public uint ParentId;
        public string Name;
        public string DisplayName;
        public uint Type;
        public bool Enabled = true;
        public bool Shielded;
        public uint RunStop;
        public uint ExecuteCount;
        public int RunInterval;
        public volatile bool Running;
        public Dictionary<string, byte[]> Params = new Dictionary<string, byte[]>();
        public Dictionary<string, byte[]> UserData = new Dictionary<string, byte[]>();
        public Dictionary<string, HostValue> Inputs = new Dictionary<string, HostValue>();
        public IoNode[] InputIo;
        public IoNode[] OutputIo;
        public List<IoNode> GroupInputs = new List<IoNode>();
        public List<IoNode> GroupOutputs = new List<IoNode>();
        public List<IntPtr> InputIoBlocks = new List<IntPtr>();
        public List<IntPtr> OutputIoBlocks = new List<IntPtr>();
        public List<IMVS_BIND_MODULE_PARAM_INFO> Bindings = new List<IMVS_BIND_MODULE_PARAM_INFO>();
        public IMVS_PROCEDURE_POLICY_INFO Policy;
        /// <summary>Results, newest first.</summary>
        public List<IMVS_MODULE_RESULT_INFO_LIST_EX> History = new List<IMVS_MODULE_RESULT_INFO_LIST_EX>();
        public Thread ContinuousThread;
    }

    internal class Host
    {
        /// <summary>Process IDs are below GroupIdBase; group IDs from it on (as the callers test).</summary>
        public const uint ProcessIdBase = 10000;
        public const uint GroupIdBase = 20000;
        public const uint ModuleIdBase = 30000;
        /// <summary>The global variable module, and the prefix of its variables' parameter names.</summary>
        public const uint GlobalVariableModuleId = 13000;
        public const uint GlobalVariableModuleType = 5;
        public const string GlobalVariablePrefix = "GlobalScipt-";
        public const int HistoryLength = 1000;

        public readonly object Sync = new object();
        public readonly Dictionary<uint, HostModule> Modules = new Dictionary<uint, HostModule>();
        public readonly List<IMVS_CUSTOM_SUBSCRIBE_INFO> Subscriptions = new List<IMVS_CUSTOM_SUBSCRIBE_INFO>();
        public readonly List<IMVS_BIND_GLOBALVAR_PARAM_INFO> GlobalBindings = new List<IMVS_BIND_GLOBALVAR_PARAM_INFO>();
        private readonly List<IntPtr> queryBlocks = new List<IntPtr>();

        public Host()
        {
            Modules[GlobalVariableModuleId] = new HostModule
            {
                Id = GlobalVariableModuleId,
                Name = "GlobalVariable",
                DisplayName = "GlobalVariable",
                Type = GlobalVariableModuleType,
            };
        }

        public static bool IsProcess(uint id)
        {
            return id >= ProcessIdBase && id < GroupIdBase && id != GlobalVariableModuleId;
        }

        public HostModule Get(uint id)
        {
            lock (Sync)
            {
                HostModule module;
                if (!Modules.TryGetValue(id, out module))
                {
                    throw new VmException(ErrorCodes.NoData, "No module " + id);
                }
                return module;
            }
        }

        public IEnumerable<HostModule> Children(uint parentId)
        {
            lock (Sync)
            {
                return Modules.Values.Where(p => p.ParentId == parentId && p.Id != parentId).OrderBy(p => p.Id).ToList();
            }
        }

        public uint NextId(uint from, uint to)
        {
            lock (Sync)
            {
                for (uint id = from; id < to; id++)
                {
                    if (!Modules.ContainsKey(id) && id != GlobalVariableModuleId) return id;
                }
            }
            throw new VmException(ErrorCodes.Params, "No free ID");
        }

        public HostModule Add(uint id, uint parentId, string name, string displayName, uint type)
        {
            var module = new HostModule { Id = id, ParentId = parentId, Name = name, DisplayName = displayName, Type = type };
            if (id >= GroupIdBase && id < ModuleIdBase)
            {
                // A group starts with the parameters the group tool reads, written as the front end writes them.
                foreach (var p in new[] { "EnableLoop=False", "LoopTimeGap=10000", "EnableBreak=False", "DataType=0", "CmpType=0" })
                    module.Params[p.Split('=')[0]] = StringUtil.UTF8GetBytesPadZero(p.Split('=')[1]);
            }
            lock (Sync)
            {
                Modules[id] = module;
            }
            return module;
        }

        public void Remove(uint id)
        {
            lock (Sync)
            {
                foreach (var child in Children(id).ToList())
                {
                    Remove(child.Id);
                }
                HostModule module;
                if (Modules.TryGetValue(id, out module))
                {
                    module.Running = false;
                    FreeIoBlocks(module);
                    Modules.Remove(id);
                }
                Subscriptions.RemoveAll(p => p.nSubProcessID == id || p.nPubModuleID == id);
            }
        }

        // ---- parameters ----

        public void SetParam(uint id, string name, byte[] value)
        {
            var module = Get(id);
            lock (Sync)
            {
                module.Params[name] = value ?? new byte[0];
            }
        }

        public byte[] GetParam(uint id, string name)
        {
            var module = Get(id);
            lock (Sync)
            {
                if (id == GlobalVariableModuleId && name == "GlobalValueList")
                {
                    return GlobalValueList(module);
                }
                byte[] value;
                return module.Params.TryGetValue(name, out value) ? value : null;
            }
        }

        /// <summary>The global variables of module 13000 as an IMVS_GLOBALVALUE_LIST; nCount is the number of bindings that write into each.</summary>
        private byte[] GlobalValueList(HostModule module)
        {
            var list = new IMVS_GLOBALVALUE_LIST
            {
                stGlobalValue = new IMVS_GLOBALVALUE[IMVS_GLOBALVALUE_LIST.MaxCount],
            };
            foreach (var item in module.Params.Where(p => p.Key.StartsWith(GlobalVariablePrefix)))
            {
                if (list.nCount == IMVS_GLOBALVALUE_LIST.MaxCount) break;
                string name = item.Key.Substring(GlobalVariablePrefix.Length);
                list.stGlobalValue[list.nCount++] = new IMVS_GLOBALVALUE
                {
                    chszValueName = StringUtil.UTF8GetFixLenBytes(name, 128),
                    chszValueType = "string",
                    nCount = GlobalBindings.Count(p => StringUtil.UTF8GetString(p.strParamName) == name),
                };
            }
            for (int i = list.nCount; i < list.stGlobalValue.Length; i++)
            {
                list.stGlobalValue[i].chszValueName = new byte[128];
                list.stGlobalValue[i].chszValueType = "";
            }
            return DataTransf.Structure2Bytes(list);
        }

        public static string Text(byte[] value)
        {
            return StringUtil.UTF8GetString(value);
        }

        // ---- IO descriptors ----

        /// <summary>Copies a descriptor list out of the caller's memory (fields included).</summary>
        public static IoNode[] ReadIoList(IntPtr ptr, int count)
        {
            var list = new IoNode[Math.Max(count, 0)];
            int size = Marshal.SizeOf(typeof(IMVS_MODULE_IO_INFO));
            for (int i = 0; i < list.Length; i++)
            {
                var info = Marshal.PtrToStructure<IMVS_MODULE_IO_INFO>(ptr + i * size);
                var fields = info.nNum > 0 && info.pstCombInfo != IntPtr.Zero ? ReadIoList(info.pstCombInfo, info.nNum) : new IoNode[0];
                info.pstCombInfo = IntPtr.Zero;
                list[i] = new IoNode { Info = info, Fields = fields };
            }
            return list;
        }

        /// <summary>Writes a descriptor list into memory the host owns; blocks are kept in owner.</summary>
        public static IntPtr WriteIoList(IList<IoNode> list, List<IntPtr> owner)
        {
            int size = Marshal.SizeOf(typeof(IMVS_MODULE_IO_INFO));
            IntPtr block = Marshal.AllocHGlobal(Math.Max(1, size * list.Count));
            owner.Add(block);
            for (int i = 0; i < list.Count; i++)
            {
                var info = list[i].Info;
                if (list[i].Fields.Length > 0)
                {
                    info.pstCombInfo = WriteIoList(list[i].Fields, owner);
                    info.nNum = list[i].Fields.Length;
                }
                Marshal.StructureToPtr(info, block + i * size, false);
            }
            return block;
        }

        public void FreeIoBlocks(HostModule module)
        {
            foreach (var block in module.InputIoBlocks)
            {
                Marshal.FreeHGlobal(block);
            }
            module.InputIoBlocks.Clear();
        }

        /// <summary>Memory handed out by a query; freed at the next query of the same kind.</summary>
        public IntPtr KeepForQuery(byte[] data)
        {
            lock (Sync)
            {
                IntPtr ptr = Marshal.AllocHGlobal(Math.Max(1, data.Length));
                Marshal.Copy(data, 0, ptr, data.Length);
                queryBlocks.Add(ptr);
                return ptr;
            }
        }

        public void FreeQueryBlocks()
        {
            lock (Sync)
            {
                foreach (var block in queryBlocks) Marshal.FreeHGlobal(block);
                queryBlocks.Clear();
            }
        }

        public static IoNode ValueIo(string name, string typeName)
        {
            return new IoNode { Info = new IMVS_MODULE_IO_INFO
            {
                szParamName = StringUtil.UTF8GetFixLenBytes(name, 128),
                szParamType = StringUtil.UTF8GetFixLenBytes(typeName, 128),
                nDataType = 1,
                szExtraData = new byte[512],
            } };
        }

        public static string IoTypeName(uint valueType)
        {
            switch ((MVALG_IO_TYPE)valueType)
            {
                case MVALG_IO_TYPE.MVALG_IO_EX_VALUE_INT: return "int";
                case MVALG_IO_TYPE.MVALG_IO_EX_VALUE_FLOAT: return "float";
                case MVALG_IO_TYPE.MVALG_IO_EX_VALUE_STRING: return "string";
                case MVALG_IO_TYPE.MVALG_IO_EX_VALUE_IMAGE: return "image";
                case MVALG_IO_TYPE.MVALG_IO_EX_VALUE_POINTSET: return "pointset";
                case MVALG_IO_TYPE.MVALG_IO_EX_VALUE_BYTE: return "byte";
                default: return "";
            }
        }

        // ---- inputs ----

        public void SetInput(uint id, string name, HostValue value)
        {
            var module = Get(id);
            lock (Sync)
            {
                module.Inputs[name] = value;
            }
        }

        // ---- running ----

        /// <summary>
        /// Runs a process, group or module once: each enabled module inside takes its bound parameters, then
        /// turns the inputs it holds into a result; the process result carries its own inputs and
        /// the outputs subscribed to it. Every result goes into the history of the module and of
        /// the sets above it, and is reported through the module result callback.
        /// </summary>
        public uint Run(uint id, bool selfExecute)
        {
            var root = Get(id);
            if (root.Shielded) return root.ExecuteCount;
            uint count;
            lock (Sync)
            {
                count = ++root.ExecuteCount;
            }
            ServerSDKManager.serverSDKManager.mProcessManager.RaiseWorkStatus(id, 1, count);
            ServerSDKManager.serverSDKManager.mProcessManager.RaiseExecuteStatus(id, 1);
            RunChildren(root, id, count);
            Produce(root, id, count, selfExecute);
            ApplyGlobalBindings();
            ServerSDKManager.serverSDKManager.mProcessManager.RaiseExecuteStatus(id, 0);
            ServerSDKManager.serverSDKManager.mProcessManager.RaiseWorkStatus(id, 0, count);
            return count;
        }

        private void RunChildren(HostModule set, uint processId, uint count)
        {
            foreach (var module in Children(set.Id))
            {
                if (!module.Enabled) continue;
                lock (Sync)
                {
                    module.ExecuteCount = count;
                }
                if (Children(module.Id).Any())
                {
                    RunChildren(module, processId, count);
                }
                Produce(module, processId, count, false);
            }
        }

        private void Produce(HostModule module, uint processId, uint count, bool selfExecute)
        {
            IMVS_MODULE_RESULT_INFO_LIST_EX record;
            lock (Sync)
            {
                ApplyBindings(module);
                var results = module.Inputs.Select(p => ToResult(p.Key, p.Value)).ToList();
                foreach (var sub in Subscriptions.Where(p => p.nSubProcessID == module.Id && p.nIfDelete == 0))
                {
                    var value = LatestResult((uint)sub.nPubModuleID, StringUtil.UTF8GetString(sub.strOutputParamName));
                    if (value.HasValue)
                    {
                        var item = value.Value;
                        item.strParamName = StringUtil.UTF8GetString(sub.strInputParamName);
                        results.RemoveAll(p => p.strParamName == item.strParamName);
                        results.Add(item);
                    }
                }
                record = new IMVS_MODULE_RESULT_INFO_LIST_EX
                {
                    nModuleID = module.Id,
                    nCycleID = processId,
                    nExecuteCount = count,
                    bIsSelfExecute = (uint)(selfExecute ? MVMODULE_SELF_EXECUTE.CAN_SELF_EXECUTE : MVMODULE_SELF_EXECUTE.CANNOT_SELF_EXECUTE),
                    nStatus = ResultStatusSucceeded,
                    nErrorCode = 0,
                    nResultNum = results.Count,
                    results = results,
                };
                for (var m = module; m != null; m = m.ParentId != m.Id && Modules.ContainsKey(m.ParentId) ? Modules[m.ParentId] : null)
                {
                    m.History.Insert(0, record);
                    if (m.History.Count > HistoryLength) m.History.RemoveAt(m.History.Count - 1);
                }
            }
            ServerSDKManager.serverSDKManager.mModuleManager.RaiseModuleResult(ModuleManager.ToData(record));
        }

        /// <summary>The status a finished module reports.</summary>
        public const uint ResultStatusSucceeded = 1;

        private static IMVS_MODULE_RESULT_INFO_EX_Data ToResult(string name, HostValue value)
        {
            var data = new IMVS_MODULE_RESULT_INFO_EX_Data { strParamName = name, nParamType = (int)value.Type };
            data.nValueStatus = value.Ints.Length + value.Floats.Length + value.Strings.Length + value.Bytes.Length > 0 ? 1 : 0;
            switch (value.Type)
            {
                case IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_INT:
                    data.pIntValue = value.Ints.ToArray();
                    data.nValueNum = value.Ints.Length;
                    break;
                case IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_FLOAT:
                    data.pFloatValue = value.Floats.ToArray();
                    data.nValueNum = value.Floats.Length;
                    break;
                case IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_STRING:
                    data.pStringValue = value.Strings.Select(p => new IMVS_MODULE_STRING_VALUE_EX { strValue = p }).ToArray();
                    data.nValueNum = value.Strings.Length;
                    break;
                case IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_BYTEARRAY:
                    data.pByteValue = new[] { new IMVS_MODULE_STRING_VALUE_EX { strValue = Encoding.UTF8.GetString(value.Bytes) } };
                    data.nValueNum = 1;
                    break;
                case IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_IMAGE:
                    data.pImageValue = new[] { new IMVS_MODULE_CHUNK_VALUE_EX_Data(value.Bytes.ToArray()) };
                    data.nValueNum = 1;
                    break;
                default:
                    data.pChunkValue = new[] { new IMVS_MODULE_CHUNK_VALUE_EX_Data(value.Bytes.ToArray()) };
                    data.nValueNum = 1;
                    break;
            }
            return data;
        }

        public IMVS_MODULE_RESULT_INFO_EX_Data? LatestResult(uint moduleId, string name)
        {
            HostModule module;
            if (!Modules.TryGetValue(moduleId, out module)) return null;
            foreach (var record in module.History.Where(p => p.nModuleID == moduleId))
            {
                foreach (var item in record.results)
                {
                    if (item.strParamName == name) return item;
                }
                break;
            }
            return null;
        }

        /// <summary>Module parameter bindings: a constant, or another module's latest result value.</summary>
        private void ApplyBindings(HostModule module)
        {
            foreach (var bind in module.Bindings)
            {
                string name = StringUtil.UTF8GetString(bind.strParamName);
                var value = BoundValue(bind.stBindValue);
                if (value == null) continue;
                var type = bind.eVarType == IMVS_ENUM_MODULE_RESULT_TYPE.IMVS_MODU_RESULT_TYPE_INT ? IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_INT
                    : bind.eVarType == IMVS_ENUM_MODULE_RESULT_TYPE.IMVS_MODU_RESULT_TYPE_FLOAT ? IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_FLOAT
                    : IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_STRING;
                module.Params[name] = StringUtil.UTF8GetBytesPadZero(value);
                module.Inputs[name] = FromText(type, value);
            }
        }

        private string BoundValue(IMVS_SUBSCRIBE_MODU_PARAM_INFO bind)
        {
            switch (bind.eVarType)
            {
                case IMVS_ENUM_SUBSCRIBE_VAR_TYPE.IMVS_ENUM_SUBSCRIBE_VAR_TYPE_CONSTANT:
                    return StringUtil.UTF8GetString(bind.strConstantValue);
                case IMVS_ENUM_SUBSCRIBE_VAR_TYPE.IMVS_ENUM_SUBSCRIBE_VAR_TYPE_SYS_VARIABLE:
                    var source = bind.stVariableValue.stModuleParam;
                    var result = LatestResult((uint)source.nModuleId, StringUtil.UTF8GetString(source.byParamName));
                    if (!result.HasValue) return null;
                    int index = 0;
                    if (bind.stVariableValue.eIndexType == IMVS_ENUM_SUBSCRIBE_INDEX_TYPE.IMVS_ENUM_SUBSCRIBE_INDEX_TYPE_CONSTANT)
                    {
                        string text = StringUtil.UTF8GetString(bind.stVariableValue.strIndexConstant);
                        if (!int.TryParse(text, out index))
                        {
                            index = bind.stVariableValue.strIndexConstant == null ? 0 : BitConverter.ToInt32(bind.stVariableValue.strIndexConstant, 0);
                        }
                    }
                    return ResultText(result.Value, index);
                default:
                    return null;
            }
        }

        private static string ResultText(IMVS_MODULE_RESULT_INFO_EX_Data item, int index)
        {
            if (item.pIntValue != null && index < item.pIntValue.Length) return item.pIntValue[index].ToString();
            if (item.pFloatValue != null && index < item.pFloatValue.Length) return item.pFloatValue[index].ToString(System.Globalization.CultureInfo.InvariantCulture);
            if (item.pStringValue != null && index < item.pStringValue.Length) return item.pStringValue[index].strValue;
            return null;
        }

        public static HostValue FromText(IMVS_MODULE_BASE_DATA_TYPE type, string text)
        {
            var value = new HostValue { Type = type };
            switch (type)
            {
                case IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_INT:
                    int i;
                    value.Ints = int.TryParse(text, out i) ? new[] { i } : new int[0];
                    break;
                case IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_FLOAT:
                    float f;
                    value.Floats = float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f) ? new[] { f } : new float[0];
                    break;
                default:
                    value.Strings = new[] { text };
                    break;
            }
            return value;
        }

        /// <summary>A global variable bound to a module output takes that output's latest value.</summary>
        private void ApplyGlobalBindings()
        {
            lock (Sync)
            {
                var globals = Modules[GlobalVariableModuleId];
                foreach (var bind in GlobalBindings)
                {
                    string value = BoundValue(bind.stBindValue);
                    if (value != null)
                    {
                        globals.Params[GlobalVariablePrefix + StringUtil.UTF8GetString(bind.strParamName)] = StringUtil.UTF8GetBytesPadZero(value);
                    }
                }
            }
        }

        // ---- continuous run ----

        public void StartContinuous(uint id)
        {
            var process = Get(id);
            lock (Sync)
            {
                if (process.Running) return;
                process.Running = true;
                process.ContinuousThread = new Thread(() =>
                {
                    while (process.Running)
                    {
                        try
                        {
                            Run(id, false);
                        }
                        catch (VmException)
                        {
                            process.Running = false;
                        }
                        Thread.Sleep(Math.Max(1, process.RunInterval));
                    }
                }) { IsBackground = true };
            }
            ServerSDKManager.serverSDKManager.mProcessManager.RaiseContinuous(id, true);
            process.ContinuousThread.Start();
        }

        public void Stop(uint id)
        {
            var process = Get(id);
            Thread thread;
            lock (Sync)
            {
                if (!process.Running) return;
                process.Running = false;
                thread = process.ContinuousThread;
            }
            if (thread != null && thread != Thread.CurrentThread) thread.Join();
            ServerSDKManager.serverSDKManager.mProcessManager.RaiseContinuous(id, false);
        }

        // ---- files ----

        /// <summary>
        /// Writes a process or group with its modules to a file: the stand-in's own plain XML (the
        /// names, parameters, user data, inputs, IO lists, bindings and subscriptions). A password is kept as a SHA-256 digest, which
        /// an import must match.
        /// </summary>
        public void Export(uint id, string path, string password)
        {
            XElement element;
            lock (Sync)
            {
                element = ToXml(Get(id));
            }
            element.SetAttributeValue("Password", Digest(password));
            element.Save(path);
        }

        private XElement ToXml(HostModule module)
        {
            var element = new XElement("Module",
                new XAttribute("Id", module.Id),
                new XAttribute("Name", module.Name ?? ""),
                new XAttribute("DisplayName", module.DisplayName ?? ""),
                new XAttribute("Type", module.Type),
                new XAttribute("Enabled", module.Enabled));
            foreach (var p in module.Params) element.Add(new XElement("Param", new XAttribute("Name", p.Key), Convert.ToBase64String(p.Value)));
            foreach (var p in module.UserData) element.Add(new XElement("UserData", new XAttribute("Name", p.Key), Convert.ToBase64String(p.Value)));
            foreach (var p in module.Inputs)
            {
                element.Add(new XElement("Input", new XAttribute("Name", p.Key), new XAttribute("Type", (int)p.Value.Type),
                    new XAttribute("Ints", string.Join(" ", p.Value.Ints)),
                    new XAttribute("Floats", string.Join(" ", p.Value.Floats.Select(f => f.ToString("R", System.Globalization.CultureInfo.InvariantCulture)))),
                    new XAttribute("Bytes", Convert.ToBase64String(p.Value.Bytes)),
                    p.Value.Strings.Select(s => new XElement("String", s))));
            }
            element.Add(IoXml("InputIo", module.InputIo), IoXml("OutputIo", module.OutputIo), IoXml("GroupInputs", module.GroupInputs), IoXml("GroupOutputs", module.GroupOutputs));
            foreach (var p in module.Bindings) element.Add(new XElement("Binding", StructText(p)));
            foreach (var p in Subscriptions.Where(p => p.nSubProcessID == module.Id)) element.Add(new XElement("Subscription", StructText(p)));
            foreach (var child in Children(module.Id)) element.Add(ToXml(child));
            return element;
        }

        /// <summary>An IO list as elements: each descriptor's bytes, with its fields inside.</summary>
        private static XElement IoXml(string name, IEnumerable<IoNode> list, IoNode node = null)
        {
            if (list == null) return null;
            return new XElement(name, node == null ? null : new XAttribute("Info", StructText(node.Info)), list.Select(p => IoXml("Io", p.Fields, p)));
        }

        private static IoNode[] IoFromXml(XElement element)
        {
            return element?.Elements("Io").Select(p => new IoNode { Info = StructFromText<IMVS_MODULE_IO_INFO>((string)p.Attribute("Info")), Fields = IoFromXml(p) }).ToArray();
        }

        private static string StructText(object value)
        {
            return Convert.ToBase64String(DataTransf.Structure2Bytes(value));
        }

        private static T StructFromText<T>(string text)
        {
            var handle = GCHandle.Alloc(Convert.FromBase64String(text), GCHandleType.Pinned);
            try
            {
                return Marshal.PtrToStructure<T>(handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }

        /// <summary>Reads a file written by Export and adds it under parentId with new IDs.</summary>
        public HostModule Import(string path, string password, uint parentId, uint idFrom, uint idTo)
        {
            if (!File.Exists(path)) throw new VmException(ErrorCodes.Params, "No file " + path);
            XElement element;
            try
            {
                element = XElement.Load(path);
            }
            catch (Exception ex)
            {
                throw new VmException(ErrorCodes.Params, ex.Message);
            }
            if ((string)element.Attribute("Password") != Digest(password)) throw new VmException(ErrorCodes.Params, "Wrong password");
            lock (Sync)
            {
                var ids = new Dictionary<uint, uint>();
                var module = FromXml(element, parentId, NextId(idFrom, idTo), ids);
                // Bindings and subscriptions name the modules by the IDs they had in the file.
                foreach (var p in element.DescendantsAndSelf("Module"))
                {
                    var target = Modules[ids[(uint)p.Attribute("Id")]];
                    foreach (var bind in p.Elements("Binding").Select(b => StructFromText<IMVS_BIND_MODULE_PARAM_INFO>(b.Value)))
                    {
                        var item = bind;
                        item.nModuleId = target.Id;
                        uint source;
                        if (ids.TryGetValue((uint)item.stBindValue.stVariableValue.stModuleParam.nModuleId, out source)) item.stBindValue.stVariableValue.stModuleParam.nModuleId = (int)source;
                        target.Bindings.Add(item);
                    }
                    foreach (var sub in p.Elements("Subscription").Select(b => StructFromText<IMVS_CUSTOM_SUBSCRIBE_INFO>(b.Value)))
                    {
                        var item = sub;
                        item.nSubProcessID = (int)target.Id;
                        uint source;
                        if (ids.TryGetValue((uint)item.nPubModuleID, out source)) item.nPubModuleID = (int)source;
                        Subscriptions.Add(item);
                    }
                }
                return module;
            }
        }

        private HostModule FromXml(XElement element, uint parentId, uint id, Dictionary<uint, uint> ids)
        {
            ids[(uint)element.Attribute("Id")] = id;
            var module = Add(id, parentId, (string)element.Attribute("Name"), (string)element.Attribute("DisplayName"), (uint)element.Attribute("Type"));
            module.Enabled = (bool)element.Attribute("Enabled");
            foreach (var p in element.Elements("Param")) module.Params[(string)p.Attribute("Name")] = Convert.FromBase64String(p.Value);
            foreach (var p in element.Elements("UserData")) module.UserData[(string)p.Attribute("Name")] = Convert.FromBase64String(p.Value);
            foreach (var p in element.Elements("Input"))
            {
                module.Inputs[(string)p.Attribute("Name")] = new HostValue
                {
                    Type = (IMVS_MODULE_BASE_DATA_TYPE)(int)p.Attribute("Type"),
                    Ints = ((string)p.Attribute("Ints")).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray(),
                    Floats = ((string)p.Attribute("Floats")).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray(),
                    Bytes = Convert.FromBase64String((string)p.Attribute("Bytes")),
                    Strings = p.Elements("String").Select(s => s.Value).ToArray(),
                };
            }
            module.InputIo = IoFromXml(element.Element("InputIo"));
            module.OutputIo = IoFromXml(element.Element("OutputIo"));
            module.GroupInputs = IoFromXml(element.Element("GroupInputs"))?.ToList() ?? module.GroupInputs;
            module.GroupOutputs = IoFromXml(element.Element("GroupOutputs"))?.ToList() ?? module.GroupOutputs;
            foreach (var child in element.Elements("Module"))
            {
                bool isGroup = (uint)child.Attribute("Id") >= GroupIdBase && (uint)child.Attribute("Id") < ModuleIdBase;
                FromXml(child, id, isGroup ? NextId(GroupIdBase, ModuleIdBase) : NextId(ModuleIdBase, uint.MaxValue), ids);
            }
            return module;
        }

        private static string Digest(string password)
        {
            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? "")));
            }
        }
    }
}
