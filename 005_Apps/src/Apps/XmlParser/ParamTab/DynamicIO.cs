/*
 * Wraps a VmIO as a bindable UI node for a dynamic parameter, and declares SubscribeParam, a plain
 * holder of type, current value and parameter name. Renaming through NameA and retyping through
 * ValueTypeA update the underlying VmIO. Retyping also adds or removes the linked image display
 * object in the module's "[Display]" root, and both changes release the global variable binding,
 * which a rename then reattaches. OutputEnabled and CustomName register or delete a custom output
 * subscription through the server SDK. Static fields shared by every instance cap the number of
 * enabled outputs and supply the list used to reject duplicate custom names. Property changes are
 * raised on the node and forwarded up the ParentTree chain.
 */
using Apps.UIHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using Apps.Interface;
using VMControls.Interface;
using Mvvm.Commands;
using System.Windows.Input;
using Apps.Localization;
using Dorderix.Xml;
using VM.Controls;
using System.ComponentModel.DataAnnotations;
using VM.Core;
using VM.PlatformSDKCS;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Apps.XmlParser.ParamTab
{
    //系统变量类型
    public class SubscribeParam : ISubParam
    {
        public string Type { get; set; }
        public string CurValue { get; set; }
        public string ParamName { get; set; }
    }

    /// <summary>
    /// IoDataSource must be set before nearly any A-suffixed property is read or written, since
    /// those getters and setters dereference it without a null check.
    /// </summary>
    public class DynamicIO : BaseNode, INotifyPropertyChanged, IOutputTree, IPropertyChanged
    {
        /// <summary>
        /// Upper bound on outputNumber: once 600 outputs are enabled, the next enable attempt is
        /// refused.
        /// </summary>
        private const int MAX_OUTPUT_COUNT = 600;
        private const int MAX_NAME_LEN = 32; //name count <= 32
        private string index;
        private ButtonSelecter _FilterSelecter;
        /// <summary>
        /// Shared by every DynamicIO. It goes up when an output is enabled and down when one is
        /// disabled, so it counts enabled outputs across instances only as long as every change
        /// goes through OutputEnabled.
        /// </summary>
        public static int outputNumber = 0;
        public bool outputEnabled = false;
        /// <summary>
        /// Set when the cap is hit. While it is true, every enable attempt is refused with a
        /// warning, until some output is disabled, which clears it.
        /// </summary>
        public static bool overRun = false;
        /// <summary>
        /// When true, CustomName edits are validated and pushed to the server, and enabling an
        /// output generates a name through RulerName. When false, CustomName is stored as given and
        /// enabling keeps the current name.
        /// </summary>
        public static bool getName = true;        
        /// <summary>
        /// Instances searched for an enabled output with the same custom name. When it is null, the
        /// duplicate checks in JudgeCustomName and RulerName find nothing.
        /// </summary>
        public static List<DynamicIO> Filters = null;
        public event PropertyChangedEventHandler PropertyChanged;
        private IOutputTree _parentTree = null;
        public virtual void OnPropertyChanged(string proName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(proName));
            }
        }
        #region 绑定VM属性
        public VmIO IoDataSource { get; set; }

        public virtual List<String> IoSelectValueTypes
        {
            get
            {
                // A new list is built on each read.
                return new List<string>() { "int", "float", "string", "IMAGE", "byte" };
            }
        }
        /// <summary>
        /// Value types listed here get a combination-style FilterSelecter instead of the
        /// filter-style one. The check is made only when the selector is first built.
        /// </summary>
        protected string[] CombineType = new string[] { "IMAGE", "POINT", "LINE", "ROIBOX", "FIXTURE", "CIRCLE", "ANNULUS", "ROIANNULUS" };
        private bool canDelete = false;
        private DelegateCommand deeteIOCommand = null;
        private DelegateCommand<string> _TextChangedCommand = null;
        private bool IsAdded = true;
        public virtual int LengthA
        {
            get { return MAX_NAME_LEN; }
        }

        public virtual string NameA
        {
            set
            {
                // An empty entry is rejected. Raising NameA makes bound views reread the unchanged
                // name.
                if (String.IsNullOrEmpty(value))
                {
                    OnPropertyChanged("NameA");
                    return;
                }
                // The entered text may be localized, so it is mapped back to the stored key before
                // it is compared with the IO name.
                string tmpValue = AppLocalizationService.UnDoTranslate(value);
                if (tmpValue != IoDataSource.Name)
                {
                    if (!String.IsNullOrEmpty(tmpValue))
                    {
                        // A name already used by any input or output of the owning module is
                        // refused without a message. The notifications below then put the old name
                        // back in the view.
                        if (!IoDataSource.Root.Inputs.GetAllIO().Exists(p => p.Name == tmpValue) && !IoDataSource.Root.Outputs.GetAllIO().Exists(p => p.Name == tmpValue))
                        {
                            try
                            { 
                                // The global variable binding follows the old name, so it is
                                // detached first and the returned identifier is rebound after the
                                // rename. An empty result means nothing was bound, and nothing is
                                // rebound.
                                string str = IoDataSource.UnBindingGlobalVariable();
                                IoDataSource.Name = tmpValue;
                                IoDataSource.OnPropertyChanged("Name");
                                SetParamUnit();
                                if (!string.IsNullOrEmpty(str))
                                {
                                    VmModuleExtern.BindingGlobalVariable(IoDataSource, str);
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.LogHelper.Error("更新全局变量绑定关系失败：" + ex.Message);
                            }
                        }
                    }
                    // Raised whether or not the rename was accepted. FilterSelecter is refreshed
                    // so its operations pick up the current name.
                    OnPropertyChanged("NameA");
                    OnPropertyChanged("FilterSelecter");

                }
            }
            get { return IoDataSource.Name; }
        }
        public string RealNameA
        {
            get { return VmModuleExtern.RealName(IoDataSource); }
        }
        public string IndexA
        {
            get { return index; }
            set
            {
                if (value != index)
                {
                    index = value;
                    OnPropertyChanged("IndexA");
                }
            }
        }
        public bool CustomVisibleA
        {
            get
            {
                return IoDataSource.CustomVisibleA;
            }

            set
            {
                if (IoDataSource.CustomVisibleA != value)
                {
                    IoDataSource.CustomVisibleA = value;
                    OnPropertyChanged("CustomVisibleA");
                }
            }
        }
        public virtual string ValueTypeA
        {
            get { return IoDataSource.TypeName; }
            set
            {
                if (value != IoDataSource.TypeName)
                {
                    // The removal must come before TypeName changes, because RemoveImageObject
                    // acts only while the IO still reports IMAGE. So it removes a display object
                    // only when switching away from IMAGE.
                    if (!value.Equals("IMAGE"))
                    {
                        RemoveImageObject(IoDataSource);
                    }
                    IoDataSource.TypeName = value;
                    if (value.Equals("IMAGE"))
                    {
                        // AddImageObject checks TypeName, so it must follow the assignment above.
                        AddImageObject();
                    }
                    else
                    {
                        // Non-image types drop any child IOs by getting an empty collection.
                        IoDataSource.Childs = new VmIOCollection();
                    }

                    try
                    {
                        // A type change always releases the global variable binding; failures are
                        // only logged.
                        IoDataSource.UnBindingGlobalVariable();
                    }
                    catch (Exception ex)
                    {
                        Log.LogHelper.Error("解除全局变量绑定关系失败：" + ex.Message);
                    }
                    SetParamUnit();
                    OnPropertyChanged("ValueTypeA");
                    OnPropertyChanged("FilterSelecter");
                }
            }
        }

        /// <summary>
        /// Creates an image display object linked to this IO and maps its Image, Width, Height and
        /// PixelFormat features to the IO's leaf children. It then initializes each feature's IOs.
        /// It does nothing unless the type is IMAGE.
        /// </summary>
        public void AddImageObject()
        {
            if (IoDataSource.TypeName == "IMAGE")
            {
                var dynamicObj = AddDynamicObject(IoDataSource.Root, ObjectTypeEnum.image);
                dynamicObj.RelateIO = IoDataSource;
                SetImageObjectMapByIO(dynamicObj, IoDataSource);
                foreach (var item in dynamicObj.FeaturesB)
                {
                    item.InitVmIOs();
                }
            }
        }

        /// <summary>
        /// Finds the display object in the module's "[Display]" root whose RelateIO is the given IO
        /// and removes it. IOs of other types are ignored, and the whole body sits inside a catch,
        /// so the call does not throw.
        /// </summary>
        public void RemoveImageObject(VmIO vmIO)
        {
            try
            {
                if (vmIO is null) return;
                if (vmIO.TypeName.Equals("IMAGE"))
                {
                    var pRoot = vmIO.Root["[Display]"] as ParamRoot;
                    var dynamicObj = pRoot.GetDisplayList().OfType<DynamicObject>().FirstOrDefault(p => p.RelateIO == vmIO);
                    if (dynamicObj != null)
                    {
                        dynamicObj.RemoveSelf();
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Builds a display object under the first category of the module's display root, with a
        /// unique name based on the localized display name of the enum value. Styling is copied
        /// from the DisplayRoot template of the same type, and each of its features is cloned and
        /// reparented to the new object. Only when such a template exists is the object added to
        /// the display list; otherwise it is returned without being added.
        /// </summary>
        private DynamicObject AddDynamicObject(VmModule vmModule, ObjectTypeEnum type)
        {
            var pRoot = vmModule["[Display]"] as ParamRoot;
            DynamicObject dynamicObject = new DynamicObject();
            // First throws if the display root has no categories.
            dynamicObject.SetParentNode(pRoot.CategorysA.First());
            dynamicObject.Name = GetUniqueName(vmModule, AppLocalizationService.GetLang(GetDefaultObjectName(type)));
            dynamicObject.TypeA = type.ToString();
            dynamicObject.IsDisplayA = true;
            var tmpObject = DisplayRoot.GetInstance().Items.OfType<Object>().FirstOrDefault(p => p.TypeA == dynamicObject.TypeA);
            if (tmpObject != null)
            {
                dynamicObject.Features = new System.Collections.ObjectModel.ObservableCollection<FeatureBase>();
                dynamicObject.okcolorA = tmpObject.okcolor;
                dynamicObject.ngcolorA = tmpObject.ngcolor;
                dynamicObject.hotcolor = tmpObject.hotcolor;
                dynamicObject.opacityA = tmpObject.opacity;
                dynamicObject.linetype = tmpObject.linetype;
                dynamicObject.linewidth = tmpObject.linewidth;
                foreach (var item in tmpObject.FeaturesB)
                {
                    dynamicObject.Features.Add((FeatureBase)item.Clone<Feature>());
                    dynamicObject.Features.Last().SetParentNode(dynamicObject);
                }
                pRoot.GetDisplayList().Add(dynamicObject);
            }
            return dynamicObject;
        }

        /// <summary>
        /// Display object names are stored wrapped in percent signs, so each candidate is wrapped
        /// before comparing. It tries startName first, then appends 0, 1, 2 and so on: with "Image"
        /// and "Image0" taken, it returns "Image1".
        /// </summary>
        private string GetUniqueName(VmModule vmModule, string startName)
        {
            var pRoot = vmModule["[Display]"] as ParamRoot;
            // A lazy query, so each Contains call rescans the current display list.
            var nameList = pRoot.GetDisplayList().OfType<Object>().Select(p => p.NameA);
            string name = startName;
            if (!nameList.Contains("%" + name + "%"))
            {
                return name;
            }
            int index = 0;
            while (true)
            {
                name = startName + index;
                if (!nameList.Contains("%" + name + "%"))
                {
                    return name;
                }
                index++;
            }
        }

        /// <summary>
        /// Reads the Name of a DisplayAttribute on the enum member and falls back to the member's
        /// identifier when there is no attribute or no name.
        /// </summary>
        public static string GetDefaultObjectName(Enum type)
        {
            Type enumType = type.GetType();
            var field = enumType.GetField(type.ToString());
            var att = field.GetCustomAttribute(typeof(DisplayAttribute)) as DisplayAttribute;
            return att?.Name ?? type.ToString();
        }
     
        /// <summary>
        /// Single throws unless exactly one feature and exactly one leaf match each filter. The
        /// image leaf is told apart from ImageWidth and the others by requiring TypeName "image",
        /// since those names also contain "Image".
        /// </summary>
        private void SetImageObjectMapByIO(Object displayObj, VmIO io)
        {
            var childs = io.GetAllLeafIO();
            displayObj.FeaturesB.Single(p => p.Name == "Image").MappingA = childs.Single(p => p.Name.Contains("Image") && p.TypeName == "image").Name;
            displayObj.FeaturesB.Single(p => p.Name == "Width").MappingA = childs.Single(p => p.Name.Contains("ImageWidth")).Name;
            displayObj.FeaturesB.Single(p => p.Name == "Height").MappingA = childs.Single(p => p.Name.Contains("ImageHeight")).Name;
            displayObj.FeaturesB.Single(p => p.Name == "PixelFormat").MappingA = childs.Single(p => p.Name.Contains("ImagePixelFormat")).Name;
        }


        /// <summary>
        /// Virtual so derived nodes can filter by something other than the value type.
        /// FilterSelecter compares it against the type it saw on its previous read.
        /// </summary>
        public virtual string FilterTypeA
        {
            get
            {
                return ValueTypeA;
            }
        }
        /// <summary>
        /// Built once, lazily. Combination types use combination operations and all others use
        /// filter operations. In both cases a trigger on CurValue pushes the selection and an
        /// initer reads back the current one, both keyed by NameA.
        /// </summary>
        public ButtonSelecter FilterSelecter
        {
            get
            {
                if (_FilterSelecter == null)
                {
                    _FilterSelecter = new ButtonSelecter();
                    if (CombineType.Contains(ValueTypeA))
                    {
                        _FilterSelecter.DropOpenSetter = new Setter { TargetName = "EnumEntrys", OperationName = "GetFrontCombinationTreeOperation" };
                        _FilterSelecter.DropOpenSetter.SetParentNode(_FilterSelecter);
                        _FilterSelecter.SetParentNode(this);
                        _FilterSelecter.Triggers = new System.Collections.ObjectModel.ObservableCollection<object>();
                        Trigger tmptg = new Trigger() { Property = "CurValue" };
                        Setter setter = new Setter { OperationName = "SetCombinationSourceOperation", OperationParams = NameA };
                        setter.CreatOperateInstance();
                        tmptg.Setters = new System.Collections.ObjectModel.ObservableCollection<object>();
                        tmptg.Setters.Add(setter);
                        setter.SetParentNode(tmptg);
                        _FilterSelecter.Triggers.Add(tmptg);
                        tmptg.SetParentNode(_FilterSelecter);

                        _FilterSelecter.Initers = new System.Collections.ObjectModel.ObservableCollection<object>();
                        Setter inittgr = new Setter { TargetName = "CurValue", OperationName = "GetSelectedCombinationOperation", OperationParams = NameA };
                        inittgr.CreatOperateInstance();
                        _FilterSelecter.Initers.Add(inittgr);
                        inittgr.SetParentNode(_FilterSelecter);
                    }
                    else
                    {
                        _FilterSelecter.DropOpenSetter = new Setter { TargetName = "EnumEntrys", OperationName = "GetFrontFilterTreeOperation" };
                        _FilterSelecter.DropOpenSetter.SetParentNode(_FilterSelecter);
                        _FilterSelecter.SetParentNode(this);
                        _FilterSelecter.Triggers = new System.Collections.ObjectModel.ObservableCollection<object>();
                        Trigger tmptg = new Trigger() { Property = "CurValue" };
                        Setter setter = new Setter { OperationName = "SetFilterSourceOperation", OperationParams = NameA };
                        setter.CreatOperateInstance();
                        tmptg.Setters = new System.Collections.ObjectModel.ObservableCollection<object>();
                        tmptg.Setters.Add(setter);
                        setter.SetParentNode(tmptg);
                        _FilterSelecter.Triggers.Add(tmptg);
                        tmptg.SetParentNode(_FilterSelecter);

                        _FilterSelecter.Initers = new System.Collections.ObjectModel.ObservableCollection<object>();
                        Setter inittgr = new Setter { TargetName = "CurValue", OperationName = "GetSelectedFilterOperation", OperationParams = NameA };
                        inittgr.CreatOperateInstance();
                        _FilterSelecter.Initers.Add(inittgr);
                        inittgr.SetParentNode(_FilterSelecter);
                    }
                }
                // DropOpenSetter.OperationParams holds the filter type seen on the previous read
                // and is null on the first read. If the type has changed since then, the old
                // selection is cleared, so this comparison must come before the assignment at the
                // end of the getter.
                if (_FilterSelecter.DropOpenSetter.OperationParams != null && _FilterSelecter.DropOpenSetter.OperationParams != FilterTypeA)
                {
                    _FilterSelecter.CurValueA = "";
                }
                // The name may have changed since these setters were created, so both get the
                // current NameA before the initer runs.
                _FilterSelecter.Triggers.OfType<Trigger>().First()
                    .Setters.OfType<Setter>().First().OperationParams = NameA;
                _FilterSelecter.Initers.OfType<Setter>().First().OperationParams = NameA;
                _FilterSelecter.InniterBusiness();
                _FilterSelecter.DropOpenSetter.OperationParams = FilterTypeA;

               
                return _FilterSelecter;
            }
        }

        public bool CanDeleteA
        {
            get { return this.canDelete; }
            set
            {
                if (this.canDelete != value)
                {
                    this.canDelete = value;
                    this.OnPropertyChanged("CanDeleteA");
                }
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                if (deeteIOCommand == null)
                    deeteIOCommand = new DelegateCommand(DeleteIOCommandExecute);
                return deeteIOCommand;
            }
        }

        /// <summary>
        /// Deletion is left to the parent node; nothing happens if the parent is not an IDynamic.
        /// </summary>
        private void DeleteIOCommandExecute()
        {
            (GetParentNode() as IDynamic)?.RemoveIO(this);
        }
        public ICommand TextChangedCommand
        {
            get
            {
                if (_TextChangedCommand == null)
                    _TextChangedCommand = new DelegateCommand<string>(TextChangedExecute);
                return _TextChangedCommand;
            }

        }

        /// <summary>
        /// Virtual so derived nodes can change how edited text is applied. The base sends it
        /// through NameA's checks.
        /// </summary>
        public virtual void TextChangedExecute(string newName)
        {
            this.NameA = newName;
        }



        public string FullNameA
        {
            get
            {
                //沿用原有逻辑，仅支持一层
                string[] arr = IoDataSource.FullName.Split('.');
                // Every segment but the last is kept as is, each with its trailing dot. The last
                // segment loses its surrounding parentheses and is localized. For "Mod.(Result)"
                // this gives "Mod." plus the translation of "Result", and a name without dots
                // yields only the translated name.
                string fullName = "";
                for (int i = 0; i < arr.Length - 1; i++)
                {
                    fullName += arr[i];
                    fullName += ".";
                }

                string moduleName = arr[arr.Length - 1];
                // Stripping needs both brackets; an empty last segment skips it.
                if (!string.IsNullOrEmpty(moduleName) && moduleName.First() == '(' && moduleName.Last() == ')')
                {
                    moduleName = moduleName.Substring(1, moduleName.Length - 2);
                }
                fullName += AppLocalizationService.GetLang(moduleName);

                return fullName;
            }
        }


        /// <summary>
        /// Toggling enforces the shared cap. With 600 enabled, enabling another sets overRun and
        /// warns without enabling. Later attempts hit the overRun check and warn again, until one
        /// output is disabled, which lowers the count to 599 and clears overRun.
        /// </summary>
        public bool OutputEnabled
        {
            get { return outputEnabled; }
            set
            {
                if (value != outputEnabled)
                {
                    if (!value)
                    {
                        outputNumber--;
                        overRun = false;
                    }

                    if (overRun)
                    {
                        DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_SetCnfg"), AppLocalizationService.GetLang("超限"), MessageIcons.Warning);
                        return;
                    }

                    if (value)
                    {
                        if (outputNumber < MAX_OUTPUT_COUNT)
                        {
                            outputNumber++;
                        }
                        else
                        {
                            overRun = true;
                            DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_SetCnfg"), AppLocalizationService.GetLang("超限"), MessageIcons.Warning);
                            return;
                        }
                        // The name is written straight to the IO, skipping the CustomName setter's
                        // checks and server calls. RulerName runs before outputEnabled changes, so
                        // this instance is not counted as a duplicate of itself.
                        IoDataSource.CustomName = getName ? RulerName() : this.CustomName;
                    }
                    outputEnabled = value;
                    // Registers the subscription when enabling and deletes it when disabling,
                    // using the custom name stored above.
                    ServerSetOutput(CustomName, OutputEnabled);
                    OnPropertyChanged("OutputEnabled");
                    OnPropertyChangedParentTree("OutputEnabled");
                    OnPropertyChanged("CustomName");
                }
            }
        }
        /// <summary>
        /// The getter localizes. The setter stores the raw value with no duplicate check and raises
        /// only DisplayNameA, unlike NameA.
        /// </summary>
        public string DisplayNameA
        {
            get
            {
                return AppLocalizationService.GetLang(IoDataSource.Name);
            }
            set
            {
                if (IoDataSource.Name != value)
                {
                    IoDataSource.Name = value;
                    OnPropertyChanged("DisplayNameA");
                }
            }
        }

        /// <summary>
        /// Plain flag with no change notification.
        /// </summary>
        public bool IsAddedA
        {
            get
            {
                return IsAdded;

            }
            set
            {
                if (this.IsAdded == value) return;
                this.IsAdded = value;
            }
        }


        public string CustomName
        {
            get
            {
                return IoDataSource.CustomName;
            }
            set
            {
                // The subscription under the old name is deleted before renaming. A new one is
                // registered under the new name only if the output is enabled.
                if (getName == true)
                {
                    if (value != IoDataSource.CustomName)
                    {
                        if (!JudgeCustomName(value, true))
                        {
                            return;
                        }
                        ServerSetOutput(CustomName, false);
                        IoDataSource.CustomName = value;
                        OnPropertyChanged("CustomName");
                        if (OutputEnabled)
                        {
                            ServerSetOutput(value, OutputEnabled);
                        }
                    }
                }
                else
                {
                    // With getName off, the value is stored as given, with no checks, notification
                    // or server call.
                    IoDataSource.CustomName = value;
                }
            }
        }

        /// <summary>
        /// Sends one custom output subscription record for this IO. It carries the custom name as
        /// input name and the IO name as output name, each as 256 fixed UTF-8 bytes, plus the type
        /// code, the process ID and the publishing module ID. Nothing is sent when the module has
        /// no parent process.
        /// </summary>
        private void ServerSetOutput(string customName, bool outputEnabled)
        {
            var vmProc = IoDataSource.Root.Root;
            if (vmProc == null) return;
            ImvsSdkDefine.IMVS_CUSTOM_SUBSCRIBE_INFO imvsCusSubInfo = new ImvsSdkDefine.IMVS_CUSTOM_SUBSCRIBE_INFO();
            imvsCusSubInfo.strInputParamName = StringUtil.UTF8GetFixLenBytes(customName, 256);
            imvsCusSubInfo.strOutputParamName = StringUtil.UTF8GetFixLenBytes(NameA, 256);
            // The disable branch below sends this field twice with different values.
            imvsCusSubInfo.nIfDelete = outputEnabled ? 0 : 1;
            imvsCusSubInfo.nOutputType = ValueTypeIndex;
            imvsCusSubInfo.nSubProcessID = (int)vmProc.ID;
            imvsCusSubInfo.nPubModuleID = (int)IoDataSource.Root.ID;

            if (!outputEnabled)
            {
                imvsCusSubInfo.nIfDelete = 0;//先重新设置一次，避免不删除时仍然生效
                ServerSDKManager.serverSDKManager.mVmInterfaceManager.SetCustomOutputSubscribeInfo(imvsCusSubInfo);
                imvsCusSubInfo.nIfDelete = outputEnabled ? 0 : 1;
                ServerSDKManager.serverSDKManager.mVmInterfaceManager.SetCustomOutputSubscribeInfo(imvsCusSubInfo);
            }
            else
            {
                ServerSDKManager.serverSDKManager.mVmInterfaceManager.SetCustomOutputSubscribeInfo(imvsCusSubInfo);
            }
        }

        /// <summary>
        /// Maps the type name to the numeric output type sent to the server. Some types accept both
        /// spellings, so "IMAGE" and "image" both give 4, while unlisted types such as "ROIBOX"
        /// fall to 0.
        /// </summary>
        public int ValueTypeIndex
        {
            get
            {
                switch (ValueTypeA)
                {
                    case "int":
                    case "pixelformat":
                        return 1;
                    case "float":
                        return 2;
                    case "string":
                        return 3;
                    case "image":
                    case "IMAGE":
                        return 4;
                    case "pointset":
                    case "chunk":
                        return 5;
                    case "bytes":
                    case "byte":
                        return 6;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Checks run in order: length over MAX_NAME_LEN, then empty or already used by an enabled
        /// output in Filters, then any forbidden character. Each failure returns false. Length and
        /// symbol failures always warn, but empty or duplicate names warn only when isModify is
        /// true, so RulerName's probes stay silent only for duplicates.
        /// </summary>
        private bool JudgeCustomName(string value, bool isModify)
        {
            if (value.Length > MAX_NAME_LEN)
            {
                DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_LengthLimit32"), MessageIcons.Warning);
                return false;
            }

            if (String.IsNullOrEmpty(value) || Filters?.Find(p => p.OutputEnabled && p.CustomName == value) != null)
            {
                if (isModify)
                {
                    DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_NullOrRepeat"), MessageIcons.Warning);
                }
                return false;
            }

            // Both the ASCII and the full-width comma and exclamation mark are rejected.
            string symbol = "~!@$%^&*(){}[]\\|/?<>,，！";
            foreach (var item in symbol)
            {
                if (value.Contains(item))
                {
                    DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_ContainsIllegal"), MessageIcons.Warning);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Appends a counter to the IO name while an enabled output already has that name. For
        /// example, if "Out0" is taken by an enabled output, it tries "Out1", then "Out2".
        /// </summary>
        public string RulerName(int i = 0)
        {
            // Recursion continues only when the candidate fails validation and an enabled output
            // also has it. A candidate that fails only on length or symbols is returned as is.
            // Each step starts again from the IO name, so suffixes replace rather than pile up:
            // "Out1", not "Out01".
            string customName = IoDataSource.Name;

            customName += i.ToString();
            if (!JudgeCustomName(customName, false) && Filters?.Find(p => p.OutputEnabled && p.CustomName == customName) != null)
            {
                customName = RulerName(++i);
            }
            return customName;
        }

        public IOutputTree ParentTree
        {
            get
            {
                return this._parentTree;
            }
            set
            {
                this._parentTree = value;
            }
        }

        /// <summary>
        /// Three-state flag that starts as null.
        /// </summary>
        private bool? checkEnabled = null;
        public bool? CheckEnabled
        {
            get
            {
                return this.checkEnabled;
            }
            set
            {
                if (this.checkEnabled != value)
                {
                    this.checkEnabled = value;
                    this.OnPropertyChanged("CheckEnabled");
                    this.OnPropertyChangedParentTree("CheckEnabled");
                }
            }
        }
        /// <summary>
        /// Notifies the parent, which forwards the change to its own parent, so it climbs the tree
        /// until a node has no parent.
        /// </summary>
        public void OnPropertyChangedParentTree(string name)
        {
            if (ParentTree != null)
            {
                ParentTree.OnPropertyChanged(name);
                ParentTree.OnPropertyChangedParentTree(name);
            }
        }
        #endregion

        public readonly String[] allType = new String[] { "int", "float", "string", "image", "pointset" };

        /// <summary>
        /// Hook called after a rename or a type change. The base does nothing and returns 0.
        /// </summary>
        public virtual int SetParamUnit()
        {
            return 0;
        }
    }
}
