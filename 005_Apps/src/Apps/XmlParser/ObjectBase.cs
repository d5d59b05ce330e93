/*
 * Holds one display object of a parameter tree: its drawing settings (colors, opacity, stroke
 * width, fill, visibility, type) and a collection of features that supply values for each
 * execution. Setting a drawing setting through its A-suffixed property updates the field and calls
 * OnPropertyChanged. It then stores the value as UTF-8 bytes in the owning VmModule's UserData
 * under "[ParamRoot]_" + name + setting name, and raises ValueChanged (for the colors only when
 * the new value is not null). UpdateResultShowParam and UpdateSignleBase read those entries back
 * into the fields. GetValue turns feature values into result objects: an ImageData for image
 * types, or else a list of shape objects from the Apps.Data assembly, filled field by field
 * through reflection. The owning module and the owner are found from the top node of the tree and
 * cached on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Dorderix.Xml;
using Dorderix.Util;
using Apps.Interface;
using VM.PlatformSDKCS;
using StringUtil = Dorderix.Util.StringUtil;
using System.Collections.ObjectModel;
using System.Reflection;
using Apps.Data.ShapeDefine;
using VM.Core;

namespace Apps.XmlParser
{
    public class ObjectBase : BaseParamNode,
        IGetResultValue, IDisplayObject, IIsVisible, IGetDataPath, VMControls.Interface.IVmDisplayObject,
        IGetProcessID, VMControls.Interface.IUpdateBridgeBase
    {
        #region Field

        [XmlMark(true)]
        public string imagefilter;

        /// <summary>
        /// Selects what GetValue builds. "image", "sampleimage" and "pixelinfoimage" build an
        /// image; any other value is looked up as Apps.Data.ShapeDefine.&lt;Type&gt;, ignoring
        /// case. It is also saved under the "Type" suffix and, for a DynamicObject, used to find a
        /// default object.
        /// </summary>
        [XmlMark(true)]
        public string Type;

        /// <summary>
        /// HTML color string, turned into an ARGB integer by XmlColorToInt and cached in
        /// _okColor_int; assign it through okcolorA so the cache follows the string.
        /// </summary>
        [XmlMark(true)]
        public string okcolor;

        /// <summary>
        /// Same format and caching as okcolor, through _ngColor_int; SetBaseProperty gives this
        /// color to non-outline shapes whose Status feature is 0.
        /// </summary>
        [XmlMark(true)]
        public string ngcolor;

        [XmlMark(true)]
        public int highLightRowNum = 1;

        [XmlMark(true)]
        public bool highLightEnable = true;

        [XmlMark(true)]
        public string hotcolor;

        /// <summary>
        /// Copied into every built shape through opacityA unless customConfig supplies "opacityA".
        /// </summary>
        [XmlMark(true)]
        public float opacity;

        [XmlMark(true)]
        public int linetype;

        /// <summary>
        /// Float storage behind LineWidth, which truncates it to an int.
        /// </summary>
        [XmlMark(true)]
        public float linewidth;

        /// <summary>
        /// Backs both IsDisplayA and the read-only IsVisible.
        /// </summary>
        [XmlMark(true)]
        public bool IsDisplay;

        [XmlMark(true)]
        public double arrowSize;

        [XmlMark(true)]
        public bool needLabel;

        [XmlMark(true)]
        public bool ROIDisable;

        [XmlMark(true)]
        public bool needContentTip = false;


        /// <summary>
        /// When true, SetBaseProperty overwrites a non-outline shape's FillColor with its status
        /// color.
        /// </summary>
        [XmlMark(true)]
        public bool IsFill = false;

        /// <summary>
        /// Default stroke width of 1 until a saved value or StrokeThicknessA replaces it.
        /// </summary>
        [XmlMark(true)]
        public float StrokeThickness = 1;
        [XmlMark(true)]
        public bool IsLowQuality = false;

        /// <summary>
        /// Lazy ARGB caches of okcolor and ngcolor; null means the string has not been converted
        /// yet.
        /// </summary>
        private int? _okColor_int;
        private int? _ngColor_int;

        /// <summary>
        /// Cached Owner lookup; while it is null the lookup runs again on each read.
        /// </summary>
        private object _Owner;

        /// <summary>
        /// Feature nodes that supply the values; every lookup in this class goes through FeaturesB
        /// and matches on NameA.
        /// </summary>
        public ObservableCollection<FeatureBase> Features;

        #endregion

        /// <summary>
        /// Filled by GetVmModule; every Save method reaches UserData through it.
        /// </summary>
        private VmModule OwnerModule = null;

        /// <summary>
        /// Maps a field name to the name of its field type for BuildFunDecator, so the reflection
        /// lookup runs once per name.
        /// </summary>
        private Dictionary<string, string> typeDicts = new Dictionary<string, string>();

        #region 构造函数

        /// <summary>
        /// With typeof(double) no branch of ConvertValue matches, so the call falls through to
        /// GetDefaultValue, returns null and the result is discarded.
        /// </summary>
        static ObjectBase()
        {
            ConvertValue(null, typeof(double));
        }

        public ObjectBase()
        {
            // No handler can be attached yet inside the constructor, so this returns true and its
            // result is discarded.
            IsValueChangedNull();
        }

        /// <summary>
        /// Resolves the module once: the top node must be a ParamRoot whose Owner is a VmModule. If
        /// the top node is not a ParamRoot it returns null. If the owner is not a VmModule, null is
        /// cached, so later calls search again.
        /// </summary>
        public VmModule GetVmModule()
        {
            if (OwnerModule == null)
            {
                var root = GetTopBaseNode() as ParamRoot;
                if (root == null)
                    return null;
                OwnerModule = root.Owner as VmModule;
                return OwnerModule;
            }
            return OwnerModule;
        }
        #endregion

        #region 赋值

        /// <summary>
        /// 赋值
        /// </summary>
        /// <param name="args"></param>
        public void UpdateValue(EventArgs args)
        {
            OnValueChanged(args);//数据更新，这样对象树UserControl控件的内容才会发生变化
        }

        #endregion

        #region 触发变化

        /// <summary>
        /// 当属性变化时触发
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// 数据更新引起，触发变化
        /// </summary>
        /// <param name="args"></param>
        internal void OnValueChanged(EventArgs args)
        {
            // Raises ValueChanged synchronously with this object as sender; with no subscriber
            // nothing happens.
            if (ValueChanged != null)
            {
                ValueChanged(this, args);
            }
        }

        /// <summary>
        /// 判断ValueChanged是否为null
        /// 处理时区分
        /// </summary>
        /// <returns></returns>
        protected bool IsValueChangedNull()
        {
            return ValueChanged == null;
        }

        #endregion

        #region 方法


        /// <summary>
        /// 转换颜色
        /// 0X FF FF(R) FF(G) FF(B)
        /// </summary>
        public int OkColor_int
        {
            // Converts okcolor only on the first read after the cache was cleared or never set.
            // For "#FF0000" the result is -65536 (0xFFFF0000).
            get
            {
                if (!_okColor_int.HasValue)
                {
                    _okColor_int = XmlColorToInt(okcolor);
                }
                return _okColor_int.Value;
            }
            // Replaces the cached integer without touching okcolor, so the two can differ until
            // okcolorA or UpdateResultShowParam converts the string again.
            set
            {
                _okColor_int = value;
            }
        }

        public int NgColor_int
        {
            get
            {
                if (!_ngColor_int.HasValue)
                {
                    _ngColor_int = XmlColorToInt(ngcolor);
                }
                return _ngColor_int.Value;
            }
            set
            {
                _ngColor_int = value;
            }
        }

        /// <summary>
        /// Updates the cache before the field, then notifies, saves under the current NameA and
        /// raises ValueChanged. Assigning the same string does nothing. Assigning null still clears
        /// the saved entry but raises no ValueChanged.
        /// </summary>
        public virtual string okcolorA
        {
            get { return okcolor; }
            set
            {
                if (okcolor != value)
                {
                    _okColor_int = XmlColorToInt(value);
                    okcolor = value;
                    OnPropertyChanged("okcolorA");
                    SaveOkcolor(okcolor, NameA);
                    if (value != null)
                    {
                        OnValueChanged(new EventArgs());
                    }
                }
            }
        }
        /// <summary>
        /// Writes the color as bytes under "[ParamRoot]_" + name + "okcolor", for example
        /// "[ParamRoot]_Circle1okcolor", or null to clear it. Any exception, including the one
        /// thrown when GetVmModule returns null, is swallowed, so the save silently does nothing.
        /// </summary>
        internal void SaveOkcolor(string data, string name)
        {
            try
            {
                GetVmModule().UserData["[ParamRoot]_" + name + "okcolor"] = (data == null) ? null : StringUtil.UTF8GetBytesPadZero(data);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same sequence as okcolorA, for the NG color and its "ngcolor" key.
        /// </summary>
        public virtual string ngcolorA
        {
            get { return ngcolor; }
            set
            {
                if (ngcolor != value)
                {
                    _ngColor_int = XmlColorToInt(value);
                    ngcolor = value;
                    OnPropertyChanged("ngcolorA");
                    SaveNgcolor(ngcolor, NameA);
                    if (value != null)
                    {
                        OnValueChanged(new EventArgs());
                    }
                }
            }
        }
        internal void SaveNgcolor(string data, string name)
        {
            try
            {
                GetVmModule().UserData["[ParamRoot]_" + name + "ngcolor"] = (data == null) ? null : StringUtil.UTF8GetBytesPadZero(data);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 透明度
        /// </summary>
        public virtual float opacityA
        {
            // A float cannot be null, so unlike the color setters every real change raises
            // ValueChanged.
            get { return opacity; }
            set
            {
                if (opacity != value)
                {
                    opacity = value;
                    OnPropertyChanged("opacityA");
                    SaveOpacity(opacity, NameA);
                    OnValueChanged(new EventArgs());
                }
            }
        }
        /// <summary>
        /// float.ToString uses the current culture, and UpdateResultShowParam and BuildFunDecator
        /// parse the text back with Convert.ToSingle, which also uses the current culture.
        /// </summary>
        internal void SaveOpacity(float? opa, string name)
        {
            try
            {
                GetVmModule().UserData["[ParamRoot]_" + name + "opacity"] = (opa == null) ? null : StringUtil.UTF8GetBytesPadZero(opa.ToString());
            }
            catch
            {
            }
        }
        /// <summary>
        /// 线条粗细
        /// </summary>
        public virtual float StrokeThicknessA
        {
            // Same save-and-notify sequence as opacityA, under the "StrokeThickness" key.
            get { return StrokeThickness; }
            set
            {
                if (StrokeThickness != value)
                {
                    StrokeThickness = value;
                    OnPropertyChanged("StrokeThicknessA");

                    SaveStrokeThickness(StrokeThickness, NameA);

                    OnValueChanged(new EventArgs());
                }
            }
        }

        protected void SaveStrokeThickness(float? data, string name)
        {
            try
            {
                GetVmModule().UserData["[ParamRoot]_" + name + "StrokeThickness"] = (data == null) ? null : StringUtil.UTF8GetBytesPadZero(data.ToString());
            }
            catch
            {
            }
        }

        /// <summary>
        /// 填充
        /// </summary>
        public virtual bool IsFillA
        {
            get { return IsFill; }
            set
            {
                // Notifies, saves and raises ValueChanged only on an actual change.
                if (IsFill != value)
                {
                    IsFill = value;
                    OnPropertyChanged("IsFillA");
                    SaveIsFill(IsFill, NameA);

                    OnValueChanged(new EventArgs());
                }
            }
        }
        /// <summary>
        /// bool.ToString stores "True" or "False", which Convert.ToBoolean parses back on load.
        /// </summary>
        protected void SaveIsFill(bool? data, string name)
        {
            try
            {
                GetVmModule().UserData["[ParamRoot]_" + name + "IsFill"] = (data == null) ? null : StringUtil.UTF8GetBytesPadZero(data.ToString());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same sequence as IsFillA, under the "IsDisplay" key.
        /// </summary>
        public virtual bool IsDisplayA
        {
            get { return IsDisplay; }
            set
            {
                if (IsDisplay != value)
                {
                    IsDisplay = value;
                    OnPropertyChanged("IsDisplayA");
                    SaveIsDisplay(IsDisplay, NameA);

                    OnValueChanged(new EventArgs());
                }
            }
        }

        protected void SaveIsDisplay(bool? data, string name)
        {
            try
            {
                GetVmModule().UserData["[ParamRoot]_" + name + "IsDisplay"] = (data == null) ? null : StringUtil.UTF8GetBytesPadZero(data.ToString());
            }
            catch
            {
            }

        }

        /// <summary>
        /// Reflects the IsDisplay field directly, so values loaded by UpdateResultShowParam show
        /// here without any notification.
        /// </summary>
        public bool IsVisible { get { return IsDisplay; } }

        /// <summary>
        /// Found from the top node of the tree only when that node implements IOwner; once found it
        /// is kept.
        /// </summary>
        public object Owner
        {
            get
            {
                if (_Owner == null)
                {
                    var root = GetTopBaseNode() as IOwner;
                    if (root != null)
                        _Owner = root.Owner;
                }
                return _Owner;
            }
        }

        /// <summary>
        /// Parses HTML color notation through ColorTranslator.FromHtml, such as "#00FF00" or a
        /// named color, and returns the packed ARGB value. The empty string returns 0 without
        /// parsing.
        /// </summary>
        public static int XmlColorToInt(string xmlString)
        {
            if (xmlString != "")
                return System.Drawing.ColorTranslator.FromHtml(xmlString).ToArgb();
            else
                return 0;
        }

        /// <summary>
        /// 数据树已经发生更改
        /// </summary>
        /// <param name="oldName"></param>
        protected virtual void OnNameChanged(string oldName)
        {
            // Moves every saved setting from oldName to NameA by nulling the old key first and
            // then writing the new one. Because of that order, if oldName equals NameA the value
            // ends up stored rather than cleared.
            SaveIsDisplay(null, oldName);
            SaveIsDisplay(IsDisplay, NameA);
            SaveIsFill(null, oldName);
            SaveIsFill(IsFill, NameA);
            SaveStrokeThickness(null, oldName);
            SaveStrokeThickness(StrokeThickness, NameA);
            SaveOkcolor(null, oldName);
            SaveOkcolor(okcolor, NameA);
            SaveNgcolor(null, oldName);
            SaveNgcolor(ngcolor, NameA);
            SaveOpacity(null, oldName);
            SaveOpacity(opacity, NameA);
            SaveType(null, oldName);
            SaveType(Type, NameA);
        }
        #endregion

        #region 接口

        /// <summary>
        /// Restores the saved settings and feature values from the parameter list the SDK returns.
        /// It assigns fields directly, so nothing is re-saved and no notification is raised. Any
        /// exception ends the restore silently and keeps what was already applied.
        /// </summary>
        public void UpdateResultShowParam(List<ImvsSdkDefine.IMVS_UI_OBJECT_PARAM_INFO> infos)
        {
            try
            {
                // Each lookup decodes every parameter name and takes the first match; if infos is
                // null every lookup yields null and no setting changes.
                var isDisplay = infos?.FirstOrDefault(p => StringUtil.UTF8GetString(p.strParamName) == "[ParamRoot]_"
                + NameA + "IsDisplay")?.pData;
                var okcolor = infos?.FirstOrDefault(p => StringUtil.UTF8GetString(p.strParamName) == "[ParamRoot]_"
                + NameA + "okcolor")?.pData;
                var ngcolor = infos?.FirstOrDefault(p => StringUtil.UTF8GetString(p.strParamName) == "[ParamRoot]_"
                + NameA + "ngcolor")?.pData;
                var opacity = infos?.FirstOrDefault(p => StringUtil.UTF8GetString(p.strParamName) == "[ParamRoot]_"
                + NameA + "opacity")?.pData;
                var type = infos?.FirstOrDefault(p => StringUtil.UTF8GetString(p.strParamName) == "[ParamRoot]_"
                + NameA + "Type")?.pData;
                var isfill = infos?.FirstOrDefault(p => StringUtil.UTF8GetString(p.strParamName) == "[ParamRoot]_"
                + NameA + "IsFill")?.pData;
                var strokethickness = infos?.FirstOrDefault(p => StringUtil.UTF8GetString(p.strParamName) == "[ParamRoot]_"
                + NameA + "StrokeThickness")?.pData;
                // The texts are parsed with Convert.ToBoolean and Convert.ToSingle, so a malformed
                // entry throws and stops the rest of the restore.
                if (isDisplay != null)
                {
                    IsDisplay = Convert.ToBoolean(StringUtil.UTF8GetString(isDisplay));
                }
                if (okcolor != null)
                {
                    this.okcolor = StringUtil.UTF8GetString(okcolor);
                    _okColor_int = XmlColorToInt(this.okcolor);
                }
                if (ngcolor != null)
                {
                    this.ngcolor = StringUtil.UTF8GetString(ngcolor);
                    _ngColor_int = XmlColorToInt(this.ngcolor);
                }
                if (opacity != null)
                {
                    this.opacity = Convert.ToSingle(StringUtil.UTF8GetString(opacity));
                }
                if (type != null)
                {
                    this.Type = StringUtil.UTF8GetString(type);
                }
                if (isfill != null)
                {
                    IsFill = Convert.ToBoolean(StringUtil.UTF8GetString(isfill));
                }
                if (strokethickness != null)
                {
                    StrokeThickness = Convert.ToSingle(StringUtil.UTF8GetString(strokethickness));
                }

                // For a DynamicObject the defaults come from the first Object in DisplayRoot whose
                // Type equals this one's; for other objects defaultObj stays null.
                Object defaultObj = null;
                if (this is DynamicObject)
                {
                    defaultObj = DisplayRoot.GetInstance().Items.OfType<Object>().FirstOrDefault(p => p.Type == Type);
                }
                // For each feature a saved Value wins, and the default feature's Value is used
                // otherwise. Mapping is taken only from saved data. Type is always copied from the
                // default feature when there is one.
                foreach (var feature in FeaturesB)
                {
                    FeatureBase defaultFeature = null;
                    if (defaultObj != null)
                    {
                        defaultFeature = defaultObj.FeaturesB.FirstOrDefault(p => p.Name == feature.Name);
                    }
                    // The key uses the parent object's NameA, a dot, the feature's NameA and
                    // ".Value", for example "[ParamRoot]_Circle1.CenterX.Value".
                    var value2 = infos?.FirstOrDefault(p => StringUtil.UTF8GetString(p.strParamName) == "[ParamRoot]_" + (feature.GetParentNode() as Object).NameA + "." + feature.NameA + "." + "Value")?.pData;
                    if (value2 != null)
                    {
                        feature.Value = StringUtil.UTF8GetString(value2);
                    }
                    else if(defaultFeature != null)
                    {
                        feature.Value = defaultFeature.Value;
                    }
                    value2 = infos?.FirstOrDefault(p => StringUtil.UTF8GetString(p.strParamName) == "[ParamRoot]_" + (feature.GetParentNode() as Object).NameA + "." + feature.NameA + "." + "Mapping")?.pData;
                    if (value2 != null)
                    {
                        feature.Mapping = StringUtil.UTF8GetString(value2);
                    }
                    if (defaultFeature != null)
                    {
                        feature.Type = defaultFeature.Type;
                    }
                    // Runs for every feature, even when nothing was restored for it.
                    feature.Initializer();
                }
            }
            catch
            {

            }
        }

        #endregion

        #region IGetResult接口

        public int LastValueCount { get; set; }

        /// <summary>
        /// The three image type names return a single ImageData or null; every other type returns a
        /// List&lt;object&gt; of shapes. The index argument is not passed on.
        /// </summary>
        public object GetValue(uint excuteCount, int index = -1, Dictionary<string, string> customConfig = null)
        {
            switch (TypeA)
            {
                case "image":
                case "sampleimage":
                case "pixelinfoimage":
                    {
                        return GetImageValue(excuteCount);
                    }
                default:
                    {
                        return GetValueList(TypeA, excuteCount, customConfig);
                    }
            }
        }


        //变量注册接口
        public virtual void SetOutputFilter()
        {
            // Adds one subscription to the owning module's count; RemoveOutputFilter must undo
            // each call.
            VMControls.Interface.IVmModule module = Owner as VMControls.Interface.IVmModule;
            if (module != null)
            {
                module.SubscribeCount++;
            }
        }


        //变量反注册接口	 
        public virtual void RemoveOutputFilter()
        {
            VMControls.Interface.IVmModule module = Owner as VMControls.Interface.IVmModule;
            // Never takes the count below zero, so an extra remove is ignored.
            if (module != null && module.SubscribeCount > 0)
            {
                module.SubscribeCount--;
            }
        }

        /// <summary>
        /// Builds one shape per value of a chosen count feature and returns them as a list; with no
        /// values the list is empty.
        /// </summary>
        private object GetValueList(string typeName, uint excuteCount, Dictionary<string, string> customConfig = null)
        {
            List<object> result = new List<object>();
            // Takes the first loaded assembly whose full name starts with "Apps.Data"; without one
            // the method throws.
            var appAssembly = ActivatorWrap.AssemblyTable.Values.OfType<Assembly>().FirstOrDefault(p => p.FullName.StartsWith("Apps.Data"));
            if (appAssembly != null)
            {
                // The lookup ignores case, so Type "circle" finds a class named Circle, and throws
                // if no such type exists.
                Type shapeType = appAssembly.GetType("Apps.Data.ShapeDefine." + typeName, true, true);
                if (shapeType != null)
                {
                    // The first non-fixed feature sets the count. Without one, the first public
                    // field of the shape type does; for "text" it is always Content. For example,
                    // if that feature holds 3 values, shapes are built for indexes 0, 1 and 2.
                    string countFeatureName = FeaturesB?.FirstOrDefault(p => !p.isFixedValue)?.Name;
                    if (string.IsNullOrEmpty(countFeatureName))
                    {
                        countFeatureName = shapeType.GetFields()[0].Name;
                    }
                    if (typeName == "text")
                    {
                        countFeatureName = "Content";
                    }
                    int valueCount = GetValueCount(countFeatureName);
                    for (int i = 0; i < valueCount; i++)
                    {
                        result.Add(GetShapeValue(shapeType, i, excuteCount, customConfig));
                    }
                }
                else
                {
                    throw new Exception(typeName + "Not Exist!");
                }
            }
            else
            {
                throw new Exception("Apps.DataNot Exist!");
            }
            return result;
        }

        /// <summary>
        /// Creates the shape, sets its base Shape members, then fills each of its own fields from
        /// the feature with the same name at the given index.
        /// </summary>
        private object GetShapeValue(Type shapeType, int index, uint excuteCount, Dictionary<string, string> customConfig = null)
        {
            object shape = ActivatorWrap.CreateInstance(shapeType);
            SetBaseProperty(index, excuteCount, shape as Shape, customConfig);
            // DeclaredOnly skips fields inherited from the base class, so those are set only by
            // SetBaseProperty.
            FieldInfo[] fields = shape?.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
            foreach (var item in fields)
            {
                var name = item.Name;
                var type = item.FieldType;
                item.SetValue(shape, GetValueByType(item.Name, index, excuteCount, item.FieldType));
            }
            return shape;
        }

        /// <summary>
        /// Fills the members every shape shares. Tips, center, highlight and fill come from
        /// features at this index. Opacity, stroke width and colors come from this object's
        /// properties or their customConfig overrides.
        /// </summary>
        private void SetBaseProperty(int index, uint excuteCount, Shape shape, Dictionary<string, string> customConfig = null)
        {
            shape.Tips = (string)GetValueByType("Tips", index, excuteCount, typeof(string));
            shape.CenterX = (float)GetValueByType("CenterX", index, excuteCount, typeof(float));
            shape.CenterY = (float)GetValueByType("CenterY", index, excuteCount, typeof(float));
            shape.HighLightIndex = GetStringFromStruct(GetValueByType("HighLightIndex", index, excuteCount, typeof(string)));
            // Reads the opacityA property by name, not the opacity feature, so every shape of this
            // object gets the same opacity.
            shape.Opacity = (float)SetCustomPropertyValueByName(customConfig, "opacityA");
            shape.FillColor = (string)GetValueByType("FillColor", index, excuteCount, typeof(string));
            shape.StrokeThickness = (float)SetCustomPropertyValueByName(customConfig, "StrokeThicknessA");

            Outlinepoint outlinepoint;
            // Outline points take both colors as they are. Other shapes take one color chosen by
            // their Status feature.
            if ((outlinepoint = shape as Outlinepoint) != null)
            {
                shape.Color = SetCustomPropertyValueByName(customConfig, "okcolorA") as string;
                outlinepoint.NgColorA = SetCustomPropertyValueByName(customConfig, "ngcolorA") as string;
            }
            else
            {
                // Status 0 selects the NG color and any other value, including a missing feature
                // (0 by default), follows the same rule: so a missing Status means ngcolorA, and
                // Status 1 means okcolorA.
                shape.Color = (int)GetValueByType("Status", index, excuteCount, typeof(int)) == 0 ?
                    SetCustomPropertyValueByName(customConfig, "ngcolorA") as string :
                    SetCustomPropertyValueByName(customConfig, "okcolorA") as string;
                // Runs after FillColor was read from its feature, so with IsFill the status color
                // replaces that value.
                if (IsFill)
                {
                    shape.FillColor = shape.Color;
                }
            }
        }

        /// <summary>
        /// Returns a string as it is. For an array it joins the strValue of each
        /// IMVS_MODULE_STRING_VALUE_EX element and skips all other elements. For null or anything
        /// else it returns "".
        /// </summary>
        protected string GetStringFromStruct(object stringStructArray)
        {
            string result = "";
            if (stringStructArray is string)
            {
                return (string)stringStructArray;
            }
            var array = (stringStructArray as Array);
            if (array != null && array.Length > 0)
            {
                for (int i = 0; i < array.Length; i++)
                {
                    var obj = array?.GetValue(i);
                    if (obj != null)
                    {
                        if (obj is ImvsSdkDefine.IMVS_MODULE_STRING_VALUE_EX data)
                        {
                            result += data.strValue;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Finds a public property of the runtime type by exact name. A matching customConfig entry
        /// is converted from invariant-culture text, for example "0.5" for opacityA becomes 0.5f;
        /// otherwise it returns the property's current value. An unknown name throws
        /// ArgumentException.
        /// </summary>
        private object SetCustomPropertyValueByName(Dictionary<string, string> customConfig, string propertyName)
        {
            var property = GetType().GetProperties().FirstOrDefault(p => p.Name == propertyName);
            if (property != null)
            {
                if (customConfig != null)
                {
                    if (customConfig.Keys.Contains(propertyName))
                    {
                        // If the property type's converter cannot read strings, the override is
                        // ignored and the current value is returned.
                        var converter = TypeDescriptor.GetConverter(property.PropertyType);
                        if (converter.CanConvertFrom(typeof(string)))
                        {
                            var value = converter.ConvertFromInvariantString(customConfig[propertyName]);
                            return value;
                        }
                    }

                }
                return property.GetValue(this);
            }
            throw new ArgumentException("SetCustomPropertyValueByName");
        }

        /// <summary>
        /// Builds an ImageData from the Image feature's first value plus the Height, Width and
        /// PixelFormat features. It returns null when there are no features, no Image feature, an
        /// unknown value kind, zero size or no image source.
        /// </summary>
        private object GetImageValue(uint excuteCount)
        {
            byte[] imageBuffer = null;
            string memoryAddress = null;
            int height = 0;
            int width = 0;
            int pixelFormat = 0;
            if (FeaturesB != null)
            {
                var imageFeature = FeaturesB.OfType<FeatureBase>().FirstOrDefault(p => p.NameA == "Image");
                if (imageFeature != null)
                {
                    // An image source is either native memory, kept as an address, or a byte copy
                    // from GetData; an ImageData already built is returned as it is without
                    // reading the size features.
                    var imageProperty = imageFeature.GetValue(excuteCount, 0);
                    if (imageProperty is ImvsSdkDefine.IMVS_MODULE_CHUNK_VALUE_EX_Data)
                    {
                        ImvsSdkDefine.IMVS_MODULE_CHUNK_VALUE_EX_Data image = (ImvsSdkDefine.IMVS_MODULE_CHUNK_VALUE_EX_Data)imageProperty;
                        if (image.IsMemory)
                        {
                            memoryAddress = image.MemoryAddress;
                        }
                        else
                        {
                            imageBuffer = image.GetData();
                        }
                    }
                    else if (imageProperty is Apps.Data.ImageData data)
                    {
                        return data;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }

                // Missing size features default to 0, which the check below turns into a null
                // result.
                height = (int)GetValueByType("Height", 0, excuteCount, typeof(int));
                width = (int)GetValueByType("Width", 0, excuteCount, typeof(int));
                pixelFormat = (int)GetValueByType("PixelFormat", 0, excuteCount, typeof(int));

                if (height == 0 || width == 0 || (imageBuffer == null && memoryAddress == null))
                {
                    return null;
                }
                Apps.Data.ImageData imageData = new Apps.Data.ImageData();
                try
                {
                    // Only the value 1 turns on color conversion.
                    imageData.NeedConvertColor = (int)GetValueByType("NeedConvertColor", 0, excuteCount, typeof(int)) == 1 ? true : false;
                    imageData.PixelInfoLabel = (string)GetValueByType("PixelInfoLabel", 0, excuteCount, typeof(string));
                    // Adds one entry per PixelInfoValue, keyed by that value with the PixelInfo at
                    // the same index. An exception keeps the entries added so far, and the image
                    // is still returned.
                    for (int i = 0; i < GetValueCount("PixelInfoValue"); i++)
                    {
                        imageData.PixelExtraInfo.Add((string)GetValueByType("PixelInfoValue", i, excuteCount, typeof(string)), (string)GetValueByType("PixelInfo", i, excuteCount, typeof(string)));
                    }
                }
                catch
                {
                }
                imageData.ImageBuffer = imageBuffer;
                imageData.MemoryAddress = memoryAddress;
                imageData.Width = width;
                imageData.Height = height;
                // Maps the protocol's numeric pixel format to the ImageData format.
                imageData.PixelFormat = Apps.Data.ImageData.GetPixelFormatByProtocol((uint)pixelFormat);
                return imageData;
            }
            return null;
        }

        /// <summary>
        /// Returns the named feature's value at index, converted to the requested type. A missing
        /// feature or a null value gives GetDefaultValue, so the casts in SetBaseProperty receive
        /// 0, "", 0f or false rather than null.
        /// </summary>
        private object GetValueByType(string featureName, int index, uint excuteCount, Type type)
        {
            var feature = FeaturesB.OfType<FeatureBase>().FirstOrDefault(p => p.NameA == featureName);
            if (feature != null)
            {
                var value = feature.GetValue(excuteCount, index);
                if (value != null)
                {
                    if (value.GetType() != type)
                    {
                        // Array features skip conversion, so the caller can receive an array
                        // whatever type it asked for, which GetStringFromStruct relies on for
                        // HighLightIndex.
                        if (feature.Type == "Array")
                        {
                            return value;
                        }
                        // For example, a string "12.7" asked for as int fails int.TryParse, parses
                        // as double and truncates to 12.
                        return ConvertValue(value, type);
                    }
                    else
                    {
                        return value;
                    }
                }
            }
            return GetDefaultValue(type);
        }

        /// <summary>
        /// Only int, string, float and bool have defaults; any other type, such as double, gives
        /// null.
        /// </summary>
        protected static object GetDefaultValue(Type type)
        {
            switch (System.Type.GetTypeCode(type))
            {
                case TypeCode.Int32:
                    {
                        return 0;
                    }
                case TypeCode.String:
                    {
                        return "";
                    }
                case TypeCode.Single:
                    {
                        return 0f;
                    }
                case TypeCode.Boolean:
                    {
                        return false;
                    }
            }
            return null;
        }

        /// <summary>
        /// Converts through the value's text for int, string and float, and through
        /// Convert.ToBoolean for bool. A null obj or failed parse is caught and gives the type's
        /// default, and so does a type with no branch.
        /// </summary>
        protected static object ConvertValue(object obj, Type type)
        {
            try
            {
                if (type == typeof(int))
                {
                    int outResult;
                    if (int.TryParse(obj.ToString(), out outResult))
                    {
                        return outResult;
                    }
                    else
                    {
                        double result= Convert.ToDouble(obj.ToString());
                        return (int)result;
                    }
                }
                else if (type == typeof(string))
                {
                    return obj.ToString();
                }
                else if (type == typeof(float))
                {
                    return Convert.ToSingle(obj.ToString());
                }
                else if (type == typeof(bool))
                {
                    // Converts the object itself, so numbers work (0 is false, any other value
                    // true) as well as the strings "True" and "False".
                    return Convert.ToBoolean(obj);
                }
            }
            catch { }
            return GetDefaultValue(type);
        }

        /// <summary>
        /// Returns 0 when no feature has this name, which makes GetValueList return an empty list.
        /// </summary>
        private int GetValueCount(string featureName)
        {
            var feature = FeaturesB.OfType<FeatureBase>().FirstOrDefault(p => p.NameA == featureName);
            if (feature != null)
            {
                return feature.GetValueCount();
            }
            else
            {
                return 0;
            }
        }
        #endregion

        /// <summary>
        /// The field target keeps the event's delegate storage out of serialization.
        /// </summary>
        [field: NonSerialized]
        public virtual event EventHandler DisplayChanged;

        #region old

        /// <summary>
        /// Notifies only on a real change, but does not save to UserData.
        /// </summary>
        public int LineType { get { return linetype; } set { if (linetype != value) { linetype = value; OnPropertyChanged("LineType"); } } }
        /// <summary>
        /// Returns the float truncated, so 2.7 reads as 2; the setter compares the stored float
        /// with the new int.
        /// </summary>
        public int LineWidth { get { return (int)linewidth; } set { if (linewidth != value) { linewidth = value; OnPropertyChanged("LineWidth"); } } }
        /// <summary>
        /// NeedLabel and ArrowSize are separate from the needLabel and arrowSize fields and do not
        /// read or write them.
        /// </summary>
        public bool NeedLabel { get; set; }
        public int ArrowSize { get; set; }
        /// <summary>
        /// Builds a new list on every read, so changes to it do not reach Features.
        /// </summary>
        public List<Apps.Interface.IFeature> FeaturesA { get { return Features.OfType<Apps.Interface.IFeature>().ToList(); } }
        public ObservableCollection<FeatureBase> FeaturesB { get { return Features; } }
        /// <summary>
        /// Unlike the other setters it saves and notifies on every assignment, even when the value
        /// is the same.
        /// </summary>
        public string TypeA { get { return Type; } set { Type = value; SaveType(Type, NameA); OnPropertyChanged("TypeA"); } }

        #endregion

        #region IGetProcessID
        /// <summary>
        /// The process ID is the ID of the owner module's Root when both are IVmModule; otherwise
        /// it is 0.
        /// </summary>
        int IGetProcessID.ProcessID
        {
            get
            {
                var root = (Owner as VMControls.Interface.IVmModule)?.Root as VMControls.Interface.IVmModule;
                return root == null ? 0 : (int)root.ID;
            }
        }

        /// <summary>
        /// The ID of the owner module, or 0 when the owner is not an IVmModule.
        /// </summary>
        int IGetProcessID.ModuleID
        {
            get
            {
                var module = Owner as VMControls.Interface.IVmModule;
                return module == null ? 0 : (int)module.ID;
            }
        }
        #endregion

        /// <summary>
        /// Same storage scheme and silent failure as the other Save methods, under the "Type"
        /// suffix.
        /// </summary>
        internal void SaveType(string data, string name)
        {
            try
            {
                GetVmModule().UserData["[ParamRoot]_" + name + "Type"] = (data == null) ? null : StringUtil.UTF8GetBytesPadZero(data.ToString());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns null unless this instance also implements IVmFullPath.
        /// </summary>
        public string GetDataPath()
        {
            return (this as VMControls.Interface.IVmFullPath)?.FullPath;
        }

        public void UpdateAllUserData()
        {

        }

        /// <summary>
        /// Removes "[ParamRoot]_" + Name from the key to get a field name, for example
        /// "[ParamRoot]_Circle1opacity" gives "opacity". It then decodes that module entry and
        /// assigns it to the field; a null entry is ignored. It uses Name, while the Save methods
        /// build keys with NameA.
        /// </summary>
        public void UpdateSignleBase(string key, VMControls.Interface.IRefreshBridgeObject brigeBase)
        {
            //去除全路径中的
            string path = key.Replace(string.Format("{0}{1}", "[ParamRoot]_", this.Name), "");
            byte[] data = this.GetVmModule().UserData[key];
            if (data == null) return;

            SetFiledValueByName(path, BuildFunDecator(data, path));
        }

        /// <summary>
        /// Turns stored bytes into a value for the named public field according to the field's
        /// type. Single and Boolean are parsed from text and String is decoded. Any other field
        /// type, such as int for linetype, gives null.
        /// </summary>
        private object BuildFunDecator(byte[] data, string name)
        {
            string typeName = null;
            // The field type is found by reflection only the first time a name is seen and read
            // from typeDicts afterwards.
            if (!typeDicts.ContainsKey(name))
            {
                typeName = this.GetType().GetField(name).FieldType.Name;
                typeDicts.Add(name, typeName);
            }

            switch (typeDicts[name])
            {
                case ("Single"):
                    return Convert.ToSingle(StringUtil.UTF8GetString(data));
                case ("String"):
                    return StringUtil.UTF8GetString(data);
                case ("Boolean"):
                    return Convert.ToBoolean(StringUtil.UTF8GetString(data));
                default:
                    return null;
            }
        }

    }
}
