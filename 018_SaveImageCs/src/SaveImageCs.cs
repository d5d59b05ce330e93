/*
 * Wraps an image-saving module for the platform: the module object reads its result from the
 * server SDK, exposes typed parameters, and keeps a set of related upstream modules whose display
 * objects feed the saved render. GetModel and ImportModel move three byte blocks (input, display,
 * shield) between the module parameters and an XML model held in IMVSSaveImageModelData.
 * ImportProcess parses the "UpdateConfig" string, rebuilds the related-module inputs and then
 * calls Init, which subscribes to display-object events of the modules listed in "InfoConfig";
 * Dispose unsubscribes using that same list. The event handlers forward display changes to
 * SaveImageHelper. SaveImageParam binds each property to a named ParamItem, and SaveImageResult
 * carries the output fields filled by the result manager.
 */
using System;
using System.Collections.Generic;
using System.Text;
using VM.Core;
using VM.PlatformSDKCS;
using VMControls.Interface;
using Dorderix.Util;
using Dorderix.Xml;
using VMControls.BaseInterface;
using Apps.XmlParser;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;


namespace SaveImageCs
{
    /// <summary>
    /// Module object for image saving; the platform does the work identified by ID, and this class
    /// adds model export and import plus change tracking of related modules' display objects.
    /// </summary>
    public class SaveImageTool : VmModule, ISaveImage
    {
        /// <summary>
        /// The parameter wrapper is built from ID, so it is bound to this module instance.
        /// </summary>
        public SaveImageTool() : base()
        {
            ModuParams = new SaveImageParam(ID);//实现参数
        }

        /// <summary>
        /// Passes the module type name "SaveImage" to the base, alongside the caller's object.
        /// </summary>
        public SaveImageTool(object param) : base(param, "SaveImage")
        {
            ModuParams = new SaveImageParam(ID);//实现参数
        }

        /// <summary>
        /// 算法结果
        /// </summary>
        public SaveImageResult ModuResult
        {
            get
            {
                // Each read builds a new result and overwrites _result, so the returned object is
                // a snapshot; if no result is available, the defaults from the SaveImageResult
                // constructor come back (ModuStatus 0, empty strings).
                _result = new SaveImageResult();
                // The returned value is nullable and is unwrapped with .Value only after the null
                // check.
                var results = ServerSDKManager.serverSDKManager.mModuleManager.QueryModuleOneResult(ID, true);
                if (results != null)
                {
                    ImvsSdkDefine.IMVS_MODULE_RESULT_INFO_LIST_EX_Data datas = ServerSDKManager.serverSDKManager.mModuleManager.PreProData(results.Value);
                    // The result manager fills the fresh result object through the ref argument.
                    ServerSDKManager.serverSDKManager.mModuleResultManager.SetModuleResult(ref datas, ref _result, false);
                }
                return (SaveImageResult)_result;
            }

        }  
             
        /// <summary>
        /// 算法参数
        /// </summary> 
        public new SaveImageParam ModuParams { get; set; }

        /// <summary>
        /// 算法执行
        /// </summary>
        public void Run()
        {
            // Runs this module alone and synchronously, through the module manager.
            ServerSDKManager.serverSDKManager.mModuleManager.SyncSelfRun(ID);
        }


        /// <summary>
        /// After the base copy, the related-module links still point at the source modules; each
        /// one is moved to its pasted copy when the paste map holds one. moduMap is cast to
        /// Dictionary&lt;object, object&gt;, keyed by old modules with the new modules as values.
        /// </summary>
        protected override void Paste(VmModule oldMode, object moduMap)
        {
            base.Paste(oldMode, moduMap);
            var map = moduMap as Dictionary<object, object>;
            var relateModuleIds = SaveImageHelper.GetRelateModuleId(this);           
            foreach (var relateModuleId in relateModuleIds)
            {
                // The related module is looked up in the source module's root; IDs no longer
                // present there are skipped.
                var module = ((VmModuleSet)oldMode.Root)?.GetModuleByID(relateModuleId);
                if (module == null)
                {
                    continue;
                }
                // A module absent from the map yields the default pair with a null Value, so its
                // link is left on the original module.
                var newModule = map.FirstOrDefault(p => p.Key == module).Value as VmModule;
                if (newModule != null)
                {
                    // The link to the source module is removed before the link to its copy is
                    // added, so the pasted module ends up pointing at the copy.
                    SaveImageHelper.Remove((VmModule)this, module);
                    SaveImageHelper.Add(this, newModule);
                }
            }
        }

        //动态算法
        public override bool IsDynamicModu
        {
            // These three overrides report true unconditionally, marking the module as dynamic, as
            // carrying a model, and as taking part in the import process.
            get { return true; }
        }

        public override bool IsContainsModel
        {
            get
            {
                return true;
            }
        }

        public override bool IsImportProcess
        {
            get { return true; }
        }

        /// <summary>
        /// Reads the input, display and shield blocks from the parameters and returns them as the
        /// bytes of an XML string. It returns null when the input or display block is null, or when
        /// any step throws.
        /// </summary>
        public override byte[] GetModel()
        {
            byte[] modelBytes = null;
            IMVSSaveImageModelData xmlData = new IMVSSaveImageModelData();
            try
            {
                // Blocks are fetched through IUserBytesData string keys; the "Get…" keys are
                // counterparts of the "Set…" keys written in ImportModel.
                xmlData.InputData = ((IUserBytesData)Params)["GetInputData"];
                if (xmlData.InputData == null) return null;
                xmlData.DisplayData = ((IUserBytesData)Params)["GetDisplayData"]; 
                if (xmlData.DisplayData == null) return null;
                try
                {
                    // The shield block is optional: if reading it throws, ShieldData keeps its
                    // initializer, the bytes of "empty", and export still goes on.
                    xmlData.ShieldData = ((IUserBytesData)Params)["GetShieldData"];
                }
                catch
                {
                }
                string strXml = xmlData.ToXmlStringWithHead(false);
                                            
                // modelBytes stays null until this point, so any earlier exception ends in a null
                // return.
                modelBytes = ByteUtil.GetBytes(strXml);
            }
            catch
            {

            }

            return modelBytes;
        }

        /// <summary>
        /// A null model clears the module's model data; otherwise the XML bytes are parsed and the
        /// three blocks are written back. Exceptions are swallowed, so a malformed model leaves
        /// whatever was written before the failure.
        /// </summary>
        public override void ImportModel(object model)
        {
            try
            {
                if (model == null)
                {
                    ((IUserStringData)Params)["ClearModelData"] = "";
                }
                else
                {
                    IMVSSaveImageModelData xmlData = new IMVSSaveImageModelData();
                    xmlData.loadXml((Byte[])model, false);
                    // The timeout is raised to int.MaxValue for the three block writes, so they
                    // are not cut off by the normal limit, and then set to 3000.
                    Params.TimeOut = int.MaxValue;
                    ((IUserBytesData)Params)["SetInputData"] = xmlData.InputData;
                    ((IUserBytesData)Params)["SetDisplayData"] = xmlData.DisplayData;
                    ((IUserBytesData)Params)["SetShieldData"] = xmlData.ShieldData;
                    Params.TimeOut = 3000;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Applies an "UpdateConfig" string such as "Map;12:1,2;15". This clears the model data,
        /// removes every input whose name starts with "%", links modules 12 and 15, and writes save
        /// statuses "12-1:0" and "12-2:0". Any other string still ends in Init.
        /// </summary>
        public override void ImportProcess()
        {
            try
            {
                string str = Params["UpdateConfig"];
                // Length > 1 requires at least one ';', so a bare "Map" with no entries changes
                // nothing.
                string[] result = str.Split(';');
                if (result.Length > 1)
                {
                    if (result[0].Equals("Map"))
                    {
                        ((IUserStringData)Params)["ClearModelData"] = "";
                        // ToList copies the matching inputs first, so RemoveIo does not change the
                        // collection being looped over; a failed removal is ignored and the next
                        // input is tried.
                        var inputs = Inputs.Where(p => p.Name.StartsWith("%")).ToList();

                        foreach (VmIO input in inputs)
                        {
                            try
                            {                                
                                RemoveIo("Input", input );
                            }
                            catch
                            {
                            }
                        }

                        // Index 0 holds the "Map" tag, so entries start at 1; each entry is
                        // "moduleId" or "moduleId:out1,out2".
                        for (int i = 1; i < result.Length; i++)
                        {                          
                            string[] relateId = result[i].Split(':');
                            if (relateId.Length == 0)
                            {
                                continue;
                            }

                            uint id = 0;
                            // Entries whose ID part is not a uint, such as an empty entry after a
                            // trailing ';', are skipped.
                            if (!uint.TryParse(relateId[0], out id))
                            {
                                continue;
                            }

                            // The ID is looked up in Parent; an ID not found there adds nothing.
                            var module = (Parent as VmModuleSet)?.GetModuleByID(id);
                            if (module != null)
                            {
                                SaveImageHelper.Add(this, module);

                                if (relateId.Length > 1)
                                {
                                    var outputIds = relateId[1].Split(',');

                                    foreach (string outputId in outputIds)
                                    {
                                        // For module 12 and output "1" this builds "12-1:0"; the
                                        // string is sent as UTF-8 bytes with zero padding, one
                                        // write per output.
                                        string status = module.ID.ToString() + "-" + outputId + ":0";
                                        ((IUserBytesData)Params)["SetSaveStatus"] = VM.PlatformSDKCS.StringUtil.UTF8GetBytesPadZero(status);
                                    }
                                }
                            }
                        }
                    }
                }
                // Init runs after the parse whether or not the string started with "Map".
                Init();
            }
            catch
            {
            }
        }



        /// <summary>
        /// 所有显示对象的类型
        /// </summary>
        private static readonly string[] ContentStrings = { "PositionX", "PositionY", "Content", "FontSize" };
        /// <summary>
        /// TypeA values whose property changes also refresh the module input list in
        /// Obj_ValueChanged; other display types only get their display info refreshed.
        /// </summary>
        private static readonly string[] TypeSet = { "text", "rect", "line", "point", "circle", "outlinepoint", "micropoint" , "coordinate", "polygon", "annularsector" };

        /// <summary>
        /// Subscribes once per instance, guarded by isInited, to every module named in
        /// "InfoConfig", which holds space-separated IDs. For example "3 7" attaches listeners to
        /// modules 3 and 7; tokens that are not integers are skipped, and modules that are not
        /// found arrive as null and are ignored by AddObjectListener.
        /// </summary>
        private void Init()
        {
            if (isInited) return;
            isInited = true;
            string strInfoConfig = ((IUserStringData)Params)["InfoConfig"];
            string[] result = strInfoConfig.Split(' ');
            foreach (var id in result)
            {
                int moduleID = -1;
                if (!int.TryParse(id, out moduleID))
                {
                    continue;
                }
                var module = ((VmModuleSet)Root)?.GetModuleByID((uint)moduleID);
                AddObjectListener(module);
            }
        }



        /// <summary>
        /// Finds the target's display parameter root by appending ".[Display]" to its full path. It
        /// subscribes Obj_ValueChanged on each non-image display object and OnPreModulesChanged on
        /// the display list, so this call must be paired with RemoveObjectListener on the same
        /// target.
        /// </summary>
        public void AddObjectListener(IVmModule target)
        {
            if (target != null)
            {
                ParamRoot paramRoot = (VmSolution.Instance[(target as IVmFullPath).FullPath + ".[Display]"]) as ParamRoot;
                IList<object> displayList = paramRoot.GetDisplayList();
                if (displayList != null)
                {
                    foreach (Apps.XmlParser.Object displayParam in displayList)
                    {
                        // "image" and "pixelinfoimage" objects are not watched; only graphics and
                        // text changes are forwarded.
                        if (displayParam.Type != "image" && displayParam.Type != "pixelinfoimage")
                        {
                            displayParam.ValueChanged += new EventHandler(Obj_ValueChanged);
                        }

                    }
                }
                //监听模块增删
                (paramRoot.GetDisplayList() as INotifyCollectionChanged).CollectionChanged += OnPreModulesChanged;
            }
        }

        /// <summary>
        /// Reacts to changes in a watched display list. Only the first item of OldItems or NewItems
        /// is handled, and actions other than Add and Remove are ignored.
        /// </summary>
        private void OnPreModulesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                    {
                        // When an object is removed, its owning module's link is dropped and added
                        // again, which rebuilds that module's entry from what remains.
                        Apps.XmlParser.Object param = e.OldItems[0] as Apps.XmlParser.Object;
                        VmModule moduToUpdate = param.GetVmModule();

                        if (moduToUpdate != null)
                        {
                            SaveImageHelper.Remove((VmModule)this, moduToUpdate);
                            SaveImageHelper.Add(this, moduToUpdate);
                        }
                        break;
                    }

                case NotifyCollectionChangedAction.Add:
                    {
                        // A newly added object gets its display info registered and a ValueChanged
                        // subscription, so later edits reach Obj_ValueChanged like those of
                        // objects found in AddObjectListener.
                        Apps.XmlParser.Object param = e.NewItems[0] as Apps.XmlParser.Object;
                        VmModule moduToUpdate = param.GetVmModule();

                        if (moduToUpdate != null)
                        {
                            SaveImageHelper.AddDisplayInfo(param, moduToUpdate, this);
                            param.ValueChanged += new EventHandler(Obj_ValueChanged);
                        }
                        break;
                    }               
             
            }
        }

        /// <summary>
        /// Mirror of AddObjectListener over the same display root and filter. Removing with a new
        /// EventHandler works because delegates with the same target and method compare equal.
        /// </summary>
        public void RemoveObjectListener(IVmModule target)
        {
            if(target != null)
            {
                ParamRoot paramRoot = (VmSolution.Instance[(target as IVmFullPath).FullPath + ".[Display]"]) as ParamRoot;
                IList<object> displayList = paramRoot.GetDisplayList();
                if (displayList != null)
                {
                    foreach (Apps.XmlParser.Object displayParam in displayList)
                    {
                        if (displayParam.Type != "image" && displayParam.Type != "pixelinfoimage")
                        {
                            displayParam.ValueChanged -= new EventHandler(Obj_ValueChanged);
                        }

                    }
                } 
                //监听模块增删
                (paramRoot.GetDisplayList() as INotifyCollectionChanged).CollectionChanged -= OnPreModulesChanged;
            } 
        }

        /// <summary>
        /// Refreshes the saved display info for the object that changed. Property events refresh
        /// only objects whose TypeA is in TypeSet, and they also update the module input list. A
        /// plain EventArgs (exact type, not a subclass) refreshes the info without touching inputs;
        /// null args and other EventArgs subclasses are ignored.
        /// </summary>
        private void Obj_ValueChanged(object sender, EventArgs e)
        {
            if (e == null) return;
            Apps.XmlParser.Object param = sender as Apps.XmlParser.Object;
            if (e is PropertyEventArgs)
            {
                if (TypeSet.Contains(param.TypeA))
                {
                    // The old entry for this object is removed by owner ID before it is added
                    // again, so the stored info matches the object's current values.
                    SaveImageHelper.RemoveDisplayInfo(param, ((VmModule)param.Owner).ID, this);
                    SaveImageHelper.AddDisplayInfo(param, (VmModule)param.Owner, this);
                    SaveImageHelper.UpdateModuleInputList(this, (VmModule)param.Owner);
                }
            }
            else if (e.GetType() == typeof(EventArgs))
            {
                // Same remove-then-add refresh as above, but without UpdateModuleInputList.
                SaveImageHelper.RemoveDisplayInfo(param, ((VmModule)param.Owner).ID, this);
                SaveImageHelper.AddDisplayInfo(param, (VmModule)param.Owner, this);
            }
        }

        /// <summary>
        /// Unsubscribes from the modules listed in "InfoConfig" while Params is still available,
        /// then disposes the base. It runs even if Init never ran, in which case the removals match
        /// no handler and change nothing.
        /// </summary>
        public override void Dispose()
        {         
            string strInfoConfig = ((IUserStringData)Params)["InfoConfig"];
            string[] result = strInfoConfig.Split(' ');
            foreach (var id in result)
            {
                int moduleID = -1;
                if (!int.TryParse(id, out moduleID))
                {
                    continue;
                }
                var module = ((VmModuleSet)Root)?.GetModuleByID((uint)moduleID);
                RemoveObjectListener(module);
            }
            base.Dispose();
        }

        #region
        /// <summary>
        /// Holds the last result built by the ModuResult getter.
        /// </summary>
        private CModuleResultBase _result;
        /// <summary>
        /// Set on the first Init call so later calls do not subscribe the same handlers twice.
        /// </summary>
        private bool isInited;
        #endregion
    }
    #region 模组模型
    /// <summary>
    /// Container for the three byte blocks that GetModel writes out as XML and ImportModel reads
    /// back through loadXml.
    /// </summary>
    public class IMVSSaveImageModelData : BaseNode
    {
        /// <summary>
        /// Left null until GetModel reads it; a null input block makes GetModel return null.
        /// </summary>
        public byte[] InputData = null;
        public byte[] DisplayData = null;
        /// <summary>
        /// Defaults to the bytes of "empty", so the model still holds a shield value when reading
        /// it fails.
        /// </summary>
        public byte[] ShieldData = ByteUtil.GetBytes("empty");
    }
    #endregion
    #region
    /// <summary>
    /// Typed view of the module parameters. Each private ParamItem is bound to a parameter by its
    /// name string, and each property converts through the matching typed getter and setter, with
    /// enums passed as their int values.
    /// </summary>
    public class SaveImageParam : CModuleParamBase
    {
        private InputItem inputImage;
        private ParamItem saveImageEnable;
        private ParamItem imageSaveTrigger;
        private ParamItem imageSaveCondition;
        private ParamItem debugInfoSave;
        private ParamItem generateDir;
        private ParamItem synchronousStorage;
        private ParamItem renderImgEnable;
        private ParamItem renderImgPath;
        private ParamItem renderOKPath;
        private ParamItem renderNGPath;
        private ParamItem renderImgCache;
        private ParamItem originImgEnable;
        private ParamItem originImgPath;
        private ParamItem originOKPath;
        private ParamItem originNGPath;
        private ParamItem originImgCache;
        private ParamItem imageSaveType;
        private ParamItem diskFreespace;
        private ParamItem diskUnit;
        private ParamItem imageMemoryDay;
        private ParamItem imageType;
        private ParamItem imageCompressionRation;
        private ParamItem fTPEnable;
        private ParamItem connectEnable;
        private ParamItem serverIP;
        private ParamItem serverPort;
        private ParamItem userName;
        private ParamItem password;
        private ParamItem codingFormat;
        private ParamItem fTPPath;
        private ParamItem outputEnable;
        private ParamItem pixelFormat;
        private ParamItem graphRateType;
        private ParamItem lineWidthRate;
        private ParamItem fontSizeRate;
        /// <summary>
        /// Write-only: setting it binds an image to the module's image input.
        /// </summary>
        public ImageBaseData InputImage { set { inputImage.SetInputValue(value); } }
        public bool SaveImageEnable { get { return saveImageEnable.GetBoolValue(); } set { saveImageEnable.SetBoolValue(value); } }
        public bool ImageSaveTrigger { get { return imageSaveTrigger.GetBoolValue(); } set { imageSaveTrigger.SetBoolValue(value); } }
        public ImageSaveConditionEnum ImageSaveCondition { get { return (ImageSaveConditionEnum)imageSaveCondition.GetEnumValue(); } set { imageSaveCondition.SetEnumValue((int)value); } }
        public bool DebugInfoSave { get { return debugInfoSave.GetBoolValue(); } set { debugInfoSave.SetBoolValue(value); } }
        public bool GenerateDir { get { return generateDir.GetBoolValue(); } set { generateDir.SetBoolValue(value); } }
        public bool SynchronousStorage { get { return synchronousStorage.GetBoolValue(); } set { synchronousStorage.SetBoolValue(value); } }
        public bool RenderImgEnable { get { return renderImgEnable.GetBoolValue(); } set { renderImgEnable.SetBoolValue(value); } }
        public string RenderImgPath { get { return renderImgPath.GetStringValue(); } set { renderImgPath.SetStringValue(value); } }
        public string RenderOKPath { get { return renderOKPath.GetStringValue(); } set { renderOKPath.SetStringValue(value); } }
        public string RenderNGPath { get { return renderNGPath.GetStringValue(); } set { renderNGPath.SetStringValue(value); } }
        public int RenderImgCache { get { return renderImgCache.GetIntValue(); } set { renderImgCache.SetIntValue(value); } }
        public bool OriginImgEnable { get { return originImgEnable.GetBoolValue(); } set { originImgEnable.SetBoolValue(value); } }
        public string OriginImgPath { get { return originImgPath.GetStringValue(); } set { originImgPath.SetStringValue(value); } }
        public string OriginOKPath { get { return originOKPath.GetStringValue(); } set { originOKPath.SetStringValue(value); } }
        public string OriginNGPath { get { return originNGPath.GetStringValue(); } set { originNGPath.SetStringValue(value); } }
        public int OriginImgCache { get { return originImgCache.GetIntValue(); } set { originImgCache.SetIntValue(value); } }
        public ImageSaveTypeEnum ImageSaveType { get { return (ImageSaveTypeEnum)imageSaveType.GetEnumValue(); } set { imageSaveType.SetEnumValue((int)value); } }
        public   int DiskFreespace { get { return diskFreespace.GetIntValue(); } set { diskFreespace.SetIntValue(value); } }
        public DiskUnitEnum DiskUnit { get { return (DiskUnitEnum)diskUnit.GetEnumValue(); } set { diskUnit.SetEnumValue((int)value); } }
        public   int ImageMemoryDay { get { return imageMemoryDay.GetIntValue(); } set { imageMemoryDay.SetIntValue(value); } }
        public ImageTypeEnum ImageType { get { return (ImageTypeEnum)imageType.GetEnumValue(); } set { imageType.SetEnumValue((int)value); } }
        public   int ImageCompressionRation { get { return imageCompressionRation.GetIntValue(); } set { imageCompressionRation.SetIntValue(value); } }
        public bool FTPEnable { get { return fTPEnable.GetBoolValue(); } set { fTPEnable.SetBoolValue(value); } }
        public bool ConnectEnable { get { return connectEnable.GetBoolValue(); } set { connectEnable.SetBoolValue(value); } }


        private bool IsIpFormatRight(string ip)
        {
            if (System.Text.RegularExpressions.Regex.IsMatch(ip, @"[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}"))
            {
                string[] slice = ip.Split(new char[] { '.' });
                if (slice.Length == 4)
                {
                    if ((int.Parse(slice[0]) < 224 && int.Parse(slice[1]) < 256 && int.Parse(slice[2]) < 256 && int.Parse(slice[3]) < 256))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public string ServerIP { get { return serverIP.GetStringValue(); }
            // Null or badly formed addresses throw a VmException before anything is stored, so the
            // stored address keeps its earlier value.
            set { if (value == null || !IsIpFormatRight(value))
            {
                throw new VmException(unchecked((int)0xE0000001));
            }

            serverIP.SetStringValue(value); } }
        public int ServerPort { get { return serverPort.GetIntValue(); } set { serverPort.SetIntValue(value); } }
        public string UserName { get { return userName.GetStringValue(); } set { userName.SetStringValue(value); } }
        public string Password { get { return password.GetStringValue(); } set { password.SetStringValue(value); } }
        public CodingFormatEnum CodingFormat { get { return (CodingFormatEnum)codingFormat.GetEnumValue(); } set { codingFormat.SetEnumValue((int)value); } }
        public string FTPPath { get { return fTPPath.GetStringValue(); } set { fTPPath.SetStringValue(value); } }
        public bool OutputEnable { get { return outputEnable.GetBoolValue(); } set { outputEnable.SetBoolValue(value); } }
        public PixelFormatEnum PixelFormat { get { return (PixelFormatEnum)pixelFormat.GetEnumValue(); } set { pixelFormat.SetEnumValue((int)value); } }
        public GraphRateTypeEnum GraphRateType { get { return (GraphRateTypeEnum)graphRateType.GetEnumValue(); } set { graphRateType.SetEnumValue((int)value); } }
        public   int LineWidthRate { get { return lineWidthRate.GetIntValue(); } set { lineWidthRate.SetIntValue(value); } }
        public   int FontSizeRate { get { return fontSizeRate.GetIntValue(); } set { fontSizeRate.SetIntValue(value); } }
        /// <summary>
        /// Enum values are stored as their int codes through SetEnumValue and read back by cast, so
        /// changing a member's number changes which stored value it maps to.
        /// </summary>
        public enum CodingFormatEnum : int 
        { 
            UTF8 = 0,
            UNICODE = 1,
        }
        public enum DiskUnitEnum : int 
        { 
            MByte = 0,
            GByte = 1,
        }
        public enum GraphRateTypeEnum : int 
        { 
            MatchImage = 0,
            MatchView = 1,
            CustomRate = 2,
        }
        public enum ImageSaveConditionEnum : int 
        { 
            ALL = 0,
            OK = 1,
            NG = 2,
            NONE = 3,
        }
        public enum ImageSaveTypeEnum : int 
        { 
            OverWrite = 0,
            NoSave = 1,
        }
        public enum ImageTypeEnum : int 
        { 
            BMP = 0,
            JPEG = 1,
        }
        public enum PixelFormatEnum : int 
        { 
            RGB24 = 0,
            MONO8 = 1,
        }
        /// <summary>
        /// Creates the ParamItems with their parameter names; every int-typed item gets a nonzero
        /// first number and 1 as the second argument, and all others get 0, 0.
        /// </summary>
        public SaveImageParam(uint moduleID) : base(moduleID)
        {
            // The image input is tied to four names, covering the image data, width, height and
            // pixel format.
            inputImage = new InputItem(this, InputItem.InputType.Img, new string[] { "InImage", "InImageWidth", "InImageHeight", "InImagePixelFormat" });
            saveImageEnable = new ParamItem(this, "SaveImageEnable", 0, 0);
            imageSaveTrigger = new ParamItem(this, "ImageSaveTrigger", 0, 0);
            imageSaveCondition = new ParamItem(this, "ImageSaveCondition", 0, 0);
            debugInfoSave = new ParamItem(this, "DebugInfoSave", 0, 0);
            generateDir = new ParamItem(this, "GenerateDir", 0, 0);
            synchronousStorage = new ParamItem(this, "SynchronousStorage", 0, 0);
            renderImgEnable = new ParamItem(this, "RenderImgEnable", 0, 0);
            renderImgPath = new ParamItem(this, "RenderImgPath", 0, 0);
            renderOKPath = new ParamItem(this, "RenderOKPath", 0, 0);
            renderNGPath = new ParamItem(this, "RenderNGPath", 0, 0);
            renderImgCache = new ParamItem(this, "RenderImgCache", 10, 1);
            originImgEnable = new ParamItem(this, "OriginImgEnable", 0, 0);
            originImgPath = new ParamItem(this, "OriginImgPath", 0, 0);
            originOKPath = new ParamItem(this, "OriginOKPath", 0, 0);
            originNGPath = new ParamItem(this, "OriginNGPath", 0, 0);
            originImgCache = new ParamItem(this, "OriginImgCache", 10, 1);
            imageSaveType = new ParamItem(this, "ImageSaveType", 0, 0);
            diskFreespace = new ParamItem(this, "DiskFreespace", 1024, 1);
            diskUnit = new ParamItem(this, "DiskUnit", 0, 0);
            imageMemoryDay = new ParamItem(this, "ImageMemoryDay", 500, 1);
            imageType = new ParamItem(this, "ImageType", 0, 0);
            imageCompressionRation = new ParamItem(this, "ImageCompressionRation", 100, 1);
            fTPEnable = new ParamItem(this, "FTPEnable", 0, 0);
            connectEnable = new ParamItem(this, "ConnectEnable", 0, 0);
            serverIP = new ParamItem(this, "ServerIP", 0, 0);
            serverPort = new ParamItem(this, "ServerPort", 65535, 1);
            userName = new ParamItem(this, "UserName", 0, 0);
            password = new ParamItem(this, "Password", 0, 0);
            codingFormat = new ParamItem(this, "CodingFormat", 0, 0);
            fTPPath = new ParamItem(this, "FTPPath", 0, 0);
            outputEnable = new ParamItem(this, "OutputEnable", 0, 0);
            pixelFormat = new ParamItem(this, "PixelFormat", 0, 0);
            graphRateType = new ParamItem(this, "GraphRateType", 0, 0);
            lineWidthRate = new ParamItem(this, "LineWidthRate", 16, 1);
            fontSizeRate = new ParamItem(this, "FontSizeRate", 16, 1);
        }

    }
    #endregion
    #region
    /// <summary>
    /// Output of one run, filled through SetModuleResult in ModuResult; the internal setters keep
    /// callers outside this assembly from writing the fields.
    /// </summary>
    public class SaveImageResult : CModuleResultBase
    {
        /// <summary>
        /// Defaults are what ModuResult returns when no result could be queried: status 0, empty
        /// paths and names, and an empty image.
        /// </summary>
        public SaveImageResult()
        {
            ModuStatus = 0;
            OriginImageSavePath = "";
            OriginImageName = "";
            RenderImageSavePath = "";
            RenderImageName = "";
            OutputImage = new ImageBaseData();
        }

        public int ModuStatus { get; internal set; }

        public string OriginImageSavePath { get; internal set; }

        public string OriginImageName { get; internal set; }

        public string RenderImageSavePath { get; internal set; }

        public string RenderImageName { get; internal set; }

        public ImageBaseData OutputImage { get; internal set; }
    }
    #endregion
}
