/*
 * Keeps the server SDK's copy of a module's dynamic input or output IO list in step with edits to
 * a single IO. Changes to Visible, Name or TypeName, and adding the IO to or removing it from a
 * collection, all end in UpdateDynamciIOInfo. That method decides whether the collection belongs
 * to the module's inputs or outputs, may register undo/redo snapshots, and sends the list.
 * GetDynamicIoCollection and GetDynamicIOInfo turn the list into native IMVS_MODULE_IO_INFO
 * structs in unmanaged memory, and FreeIOInfoList releases that memory after each send. Renaming a
 * leaf clears its relations first and OnNameChanged binds them again; while IsLoading is true no
 * relinking or sending happens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VM.PlatformSDKCS;
using VM.Core;
using System.Runtime.InteropServices;
using Apps.Localization;
using System.Linq.Expressions;

namespace VM.Core
{
    /// <summary>
    /// An IO whose edits are sent straight to the owning module's IO description on the server
    /// side.
    /// </summary>
    public class DynamicVmIO : VmIO
    {
        /// <summary>
        /// 是否可见
        /// </summary>
        public override bool Visible
        {
            get => visible;
            // Only a real change raises PropertyChanged and resends the IO list, so setting the
            // same value costs nothing.
            set
            {
                if (visible != value)
                {
                    visible = value;
                    OnPropertyChanged(nameof(Visible));
                    OnVisibleChanged();
                }
            }
        }
        public override string Name
        {
            get
            {
                // The getter may rewrite the field. Any name not wrapped in '%' at both ends is
                // passed through UnDoTranslate and stored back, while "%Tag%" style names are kept
                // as they are.
                if (!string.IsNullOrEmpty(name))
                {
                    if (name.First() != '%' || name.Last() != '%')
                    {
                        name = Apps.Localization.AppLocalizationService.UnDoTranslate(name);
                    }
                }

                return name;
            }
            set
            {
                // Null or empty names are ignored without any error.
                if (string.IsNullOrEmpty(value))
                    return;

                //保存时如果-Tag包含%，可能语言切换没翻译完，为了防止保存进去，限制掉
                if (value.First() != '%' || value.Last() != '%')
                {
                    value = Apps.Localization.AppLocalizationService.UnDoTranslate(value);
                }

                // Names with a reserved character are dropped silently, and the old name stays.
                if (!Check(value))
                    return;

                // The comparison goes through the Name getter, so the stored name is normalised
                // before it is compared.
                if (Name != value)
                {
                    VmIO oldRelateIO = null;
                    VmIO oldRelateIndex = null;
                    List<Tuple<int, VmIO, VmIO>> nextSubIO = null;
                    // The current relations are captured before the rename. For a leaf,
                    // ClearRelation also returns the dependents as (mode, io, child) entries so
                    // that OnNameChanged can point them at this IO again under its new name.
                    if (CollectionParent != null)
                    {
                        oldRelateIO = RelateIO;
                        oldRelateIndex = RelateIndex;
                        if (IsLeafNode)
                        {
                            nextSubIO = ClearRelation();
                        }
                    }

                    // The old name must be read before the field is overwritten, because it is
                    // passed to OnNameChanged and to the root's rename notification.
                    var oldName = Name;
                    name = value;
                    OnPropertyChanged(nameof (Name));
                    OnNameChanged(oldName, oldRelateIO, oldRelateIndex, nextSubIO);
                    Root?.InvokeOnModuleIONameChanged(oldName, name);
                }
            }
        }

        /// <summary>
        /// Rejects any name that contains . ` { } [ ] ( ) &lt; or &gt;. For example "Out.X" and
        /// "Pt[0]" fail, while "Out_X" passes.
        /// </summary>
        private bool Check(string value)
        {
            if (value.Contains(".") || value.Contains("`") || value.Contains("{") || value.Contains("}") || value.Contains("[") ||
                value.Contains("]") || value.Contains("(") || value.Contains(")") || value.Contains("<") || value.Contains(">"))
            {
                return false;
            }
            return true;
        }
        public override string TypeName
        {
            get => typeName;
            set
            {
                if (value != typeName)
                {
                    // A leaf inside a collection loses its relations when its type changes. The
                    // returned dependents are not kept here, so unlike a rename nothing is bound
                    // again afterwards.
                    if (CollectionParent != null)
                    {
                        if (IsLeafNode)
                        {
                            ClearRelation();
                        }
                    }

                    typeName = value;
                    OnPropertyChanged(nameof (TypeName));
                    OnTypeNameChanged();
                }
            }
        }

        /// <summary>
        /// Type names in this list are sent as simple values (nDataType 1). Any other type name is
        /// sent as a structured entry with child IOs (nDataType 2). The match is exact and
        /// case-sensitive.
        /// </summary>
        private static readonly string[] ioValueTypeStrings = { "int", "float", "string", "image", "pointset", "byte" };

        /// <summary>
        /// While true, OnNameChanged and UpdateDynamciIOInfo return at once, so bulk loading does
        /// not relink IOs or send any IO lists.
        /// </summary>
        internal bool IsLoading { get; set; } = false;

        public DynamicVmIO()
        {

        }

        public void SetIsForce(bool value)
        {
            IsForce = value;
        }

        private void OnVisibleChanged()
        {
            var ioList = CollectionParent;
            UpdateDynamciIOInfo(ioList);
        }

        private void OnTypeNameChanged()
        {
            var ioList = CollectionParent;
            UpdateDynamciIOInfo(ioList);
        }

        /// <summary>
        /// Restores what the Name setter cleared. The old RelateIO and RelateIndex go back on this
        /// IO, and each saved dependent is rebound by mode: 0 sets its RelateIO to this and its
        /// RelateIndex to the saved child, 1 sets only its RelateIndex to this, and 2 sets both to
        /// this. The IO list is then sent again.
        /// </summary>
        private void OnNameChanged(string oldName, VmIO oldRelateIO, VmIO oldRelateIndex, List<Tuple<int, VmIO, VmIO>> nextSubIO)
        {
            if (IsLoading)
                return;

            var ioList = CollectionParent;
            if (ioList != null)
            {
                VmModule module = null;
                bool? isInput = null;
                if (ioList.Parent is VmModule moduleTmp)
                {
                    module = moduleTmp;
                    isInput = ioList == module.Inputs;

                    // In the direct module case the old relations are put back even when they are
                    // null, and dependents are rebound only for leaves.
                    if (IsLeafNode)
                    {
                        RelateIO = oldRelateIO;
                        RelateIndex = oldRelateIndex;
                        if (nextSubIO != null)
                        {
                            foreach (var item in nextSubIO)
                            {
                                var mode = item.Item1;
                                var io = item.Item2;
                                var childIO = item.Item3;
                                switch (mode)
                                {
                                    case 0:
                                    io.RelateIO = this;
                                    io.RelateIndex = childIO;
                                    break;

                                    case 1:
                                    io.RelateIndex = this;
                                    break;

                                    case 2:
                                    io.RelateIO = this;
                                    io.RelateIndex = this;
                                    break;
                                }
                            }
                        }
                    }
                }
                else if (ioList.Parent is VmIO ioTmp)
                {
                    // For an IO nested under another IO, each relation is first set to null and
                    // then given its old value, and only when that old value was not null.
                    if (IsLeafNode)
                    {
                        if (oldRelateIO != null) //处理Name属性关联引用对象
                        {
                            RelateIO = null;
                            RelateIO = oldRelateIO;
                        }
                        if (oldRelateIndex != null)
                        {
                            RelateIndex = null;
                            RelateIndex = oldRelateIndex;
                        }
                    }
                    // Here dependents are rebound whether or not this IO is a leaf.
                    if (nextSubIO != null) //设置下级关联对象
                    {
                        foreach (var item in nextSubIO)
                        {
                            var mode = item.Item1;
                            var io = item.Item2;
                            var childIO = item.Item3;
                            switch (mode)
                            {
                                case 0:
                                io.RelateIO = this;
                                io.RelateIndex = childIO;
                                break;

                                case 1:
                                io.RelateIndex = this;
                                break;

                                case 2:
                                io.RelateIO = this;
                                io.RelateIndex = this;
                                break;
                            }
                        }
                    }
                }

                UpdateDynamciIOInfo(ioList);
            }
        }

        /// <summary>
        /// The base call runs first so that this IO is attached before its collection is sent.
        /// </summary>
        internal override void OnAddCollection(VmIOCollection vmIOCollection)
        {
            base.OnAddCollection(vmIOCollection);
            UpdateDynamciIOInfo(vmIOCollection);
        }

        /// <summary>
        /// Works out which module and which side (input or output) the collection belongs to, then
        /// sends that side's complete IO list. When the parent is neither a module nor an IO,
        /// isInput stays null and nothing is sent.
        /// </summary>
        private void UpdateDynamciIOInfo(VmIOCollection vmIOCollection)
        {
            if (IsLoading)
                return;

            if (vmIOCollection == null)
                return;

            VmModule module = null;
            bool? isInput = null;
            if (vmIOCollection.Parent is VmModule moduleTmp)
            {
                module = moduleTmp;
                isInput = vmIOCollection == module.Inputs;
            }
            else if (vmIOCollection.Parent is VmIO ioTmp)
            {
                module = ioTmp.Root;
                var ioAllTrunks = module.Inputs.GetAllTrunkIO();
                isInput = ioAllTrunks.Contains(ioTmp);
            }
            if (module != null && isInput != null)
            {
                if (isInput == true)
                {
                    // Undo snapshots are registered only when an undo service is present and
                    // accepts "ModifyConfig". A missing service counts as false.
                    if (VMControls.Interface.Ioc.Get<VMControls.Interface.IUnRedoService>()?.ValiteType("ModifyConfig")??false)
                    {
                        module.RegisterInputIOToIoc();
                        RegisterSubscribeToIoc(module);
                    }
                    // Inputs are sent with nIoClass 1 and outputs with nIoClass 2. The send is
                    // skipped while this IO's Root is disposing, but the unmanaged buffer is freed
                    // in either case.
                    var moduleInfoList = GetDynamicIoCollection(module.Inputs);
                    moduleInfoList.nIoClass = 1;
                    if(!Root.IsOnDispose)
                        ServerSDKManager.serverSDKManager.mModuleManager.SetModuInputIOInfo(module.ID, moduleInfoList);
                    FreeIOInfoList(moduleInfoList);
                }
                else
                {
                    if (VMControls.Interface.Ioc.Get<VMControls.Interface.IUnRedoService>()?.ValiteType("ModifyConfig")??false)
                    {
                        module.RegisterOutputIOToIoc();
                        RegisterSubscribeToIoc(module);
                    }
                    // Outputs are wrapped in a new VmIOCollection before conversion, while inputs
                    // are converted from module.Inputs directly.
                    var moduleInfoList = GetDynamicIoCollection(new VmIOCollection(module.Outputs));
                    moduleInfoList.nIoClass = 2;
                    if (!Root.IsOnDispose)
                        ServerSDKManager.serverSDKManager.mModuleManager.SetModuOutputIOInfo(module.ID, moduleInfoList);
                    FreeIOInfoList(moduleInfoList);
                }
            }

        }

        /// <summary>
        /// Registers one undo/redo action for the module's subscriptions. The old subscription list
        /// is stored as an expression over module.GetModuleAllSubscribe rather than a value
        /// computed here. The label joins the localized "修改", the module's full name and the
        /// localized "订阅".
        /// </summary>
        private void RegisterSubscribeToIoc(VmModule module)
        {
            Expression<Func<object>> exp = () => module.GetModuleAllSubscribe();
            string su = $"{AppLocalizationService.GetLang("修改")}{module.FullName}{AppLocalizationService.GetLang("订阅")}";
            if (VMControls.Interface.Ioc.Get<VMControls.Interface.IUnRedoService>() is VMControls.Interface.IUnRedoService IOC)
            {
                IOC.Register(new SubscribeUnRedoAction(Subscribe_Redo, Subscribe_Undo, Subscribe_Update, new UnRedo_SubscribeData { ModuleFullName = module.FullName, OldSubList = exp, NewSubList = null }), su, (builder, operation) => CanRegisterSubscribe(builder, operation));
            }
        }

        /// <summary>
        /// Builds the native list for a collection. If one IO fails to convert, the error is logged
        /// and that IO is skipped, so nNum can be smaller than Count. For example, 3 IOs with one
        /// failure give nNum 2 and a buffer of 2 struct sizes. An empty collection leaves the
        /// pointer zero and nNum 0. The caller must release the result with FreeIOInfoList.
        /// </summary>
        private ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST GetDynamicIoCollection(VmIOCollection vmIOCollection)
        {
            var moduleInfoList = new ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST() { nReserved = new uint[4] };
            try
            {
                if (vmIOCollection.Count > 0)
                {
                    var moduleInfos = new List<ImvsSdkDefine.IMVS_MODULE_IO_INFO>();
                    for (int i = 0; i < vmIOCollection.Count; i++)
                    {
                        try
                        {
                            moduleInfos.Add(GetDynamicIOInfo(vmIOCollection[i]));
                        }
                        catch (Exception ex)
                        {
                            Apps.Log.LogHelper.Error($"Get IMVS_MODULE_IO_INFO from GetDynamicIOInfo fail: {ex.Message}");
                        }
                    }
                    // The structs are serialised to bytes and copied into one contiguous unmanaged
                    // block of count × struct size.
                    var moduleInfoIntPtr = Marshal.AllocHGlobal(moduleInfos.Count * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)));
                    var array = DaltaNor.Common.ExternalCallHelper.StructsToBytes(moduleInfos);
                    Marshal.Copy(array, 0, moduleInfoIntPtr, array.Length);
                    moduleInfoList.pstModuIoInfo = moduleInfoIntPtr;
                    moduleInfoList.nNum = moduleInfos.Count;
                }
            }
            catch (Exception ex)
            {
                Apps.Log.LogHelper.Error($"Get IMVS_MODULE_IO_INFO_LIST from vmIOCollection fail:{ex.Message}.");
            }

            return moduleInfoList;
        }

        /// <summary>
        /// Reads each struct back from the buffer at offset i × struct size and frees its nested
        /// child buffers first. Only then is the top block freed, because the nested pointers are
        /// stored inside it. A zero pointer means nothing was allocated.
        /// </summary>
        private static void FreeIOInfoList(ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST ioInfoList)
        {
            if (ioInfoList.pstModuIoInfo == IntPtr.Zero)
                return;
            int size = Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
            for (int i = 0; i < ioInfoList.nNum; i++)
                FrreIOInfo((ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(ioInfoList.pstModuIoInfo + i * size, typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)));
            Marshal.FreeHGlobal(ioInfoList.pstModuIoInfo);
        }

        /// <summary>
        /// Frees a structured entry's child array depth-first, using nNum as the child count. Value
        /// entries have a zero pstCombInfo and return at once.
        /// </summary>
        private static void FrreIOInfo(ImvsSdkDefine.IMVS_MODULE_IO_INFO ioInfo)
        {
            if (ioInfo.pstCombInfo == IntPtr.Zero)
                return;
            int size = Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
            for (int i = 0; i < ioInfo.nNum; i++)
                FrreIOInfo((ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(ioInfo.pstCombInfo + i * size, typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)));
            Marshal.FreeHGlobal(ioInfo.pstCombInfo);
        }
        /// <summary>
        /// Converts one IO, recursing into its children. A null IO throws, and
        /// GetDynamicIoCollection catches and logs that. Name and type are written as fixed
        /// 128-byte UTF-8 fields.
        /// </summary>
        internal ImvsSdkDefine.IMVS_MODULE_IO_INFO GetDynamicIOInfo(VmIO vmIO)
        {
            if (vmIO == null)
            {
                throw new Exception("VmIO not found");
            }

            var ioInfo = new ImvsSdkDefine.IMVS_MODULE_IO_INFO
            {
                szParamName = StringUtil.UTF8GetFixLenBytes(vmIO.Name, 128),
                szParamType = StringUtil.UTF8GetFixLenBytes(vmIO.TypeName, 128),
            };

            if (ioValueTypeStrings.Contains(vmIO.TypeName))
            {
                ioInfo.nDataType = 1;
                // The flags are written as space-separated key=value pairs using bool text, such
                // as "CustomVisible=True IsForce=False …", into a fixed 512-byte field.
                string extraDataStr = $"CustomVisible={vmIO.CustomVisibleA} IsForce={vmIO.IsForce} CanSubscribe={vmIO.CanSubscribeA}"
                    + $" IsPrefer={vmIO.IsPrefer} Visible={vmIO.Visible} VisibleInResultTree={vmIO.VisibleInResultTree}"
                    + $" IsPrivate={vmIO.IsPrivate} IsReturnRelateValue={vmIO.IsReturnRelateValue} AllowAutoSubscribe={vmIO.AutoSubscribe} AutoSubscribeByOther={vmIO.AutoSubscribeByOther}"
                    + $" IsResultShow={vmIO.IsResultShow}";
                ioInfo.szExtraData = StringUtil.UTF8GetFixLenBytes(extraDataStr, 512);

                return ioInfo;
            }
            else
            {
                // Structured entries carry fewer flags. nNum holds the child count, and the
                // converted children are placed in a new unmanaged block referenced by
                // pstCombInfo, which FrreIOInfo later frees.
                ioInfo.nDataType = 2;
                string extraDataStr = $"CanSubscribe={vmIO.CanSubscribeA} IsPrefer={vmIO.IsPrefer} Visible={vmIO.Visible} VisibleInResultTree={vmIO.VisibleInResultTree}"; //结构体类型
                ioInfo.szExtraData = StringUtil.UTF8GetFixLenBytes(extraDataStr, 512);
                int num = vmIO.Children.Count;
                ioInfo.nNum = num;
                if (num > 0)
                {
                    var infos = new ImvsSdkDefine.IMVS_MODULE_IO_INFO[num];
                    IntPtr ioInfosPtr = Marshal.AllocHGlobal(num * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)));
                    byte[] dyBuf = new byte[Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)) * num];

                    for (int i = 0; i < num; ++i)
                        infos[i] = GetDynamicIOInfo(vmIO.Children[i]);

                    byte[] array = DaltaNor.Common.ExternalCallHelper.StructsToBytes(infos);
                    Marshal.Copy(array, 0, ioInfosPtr, array.Length);
                    ioInfo.pstCombInfo = ioInfosPtr;
                }

                return ioInfo;
            }
        }

        /// <summary>
        /// The collection is captured before the base call, so the list it leaves can still be sent
        /// after this IO is removed.
        /// </summary>
        internal override void OnRemoveCollection()
        {
            var ioList = CollectionParent;
            base.OnRemoveCollection();
            ClearIOInfo(ioList);
        }

        private void ClearIOInfo(VmIOCollection ioList)
        {
            UpdateDynamciIOInfo(ioList);
        }
    }
}
