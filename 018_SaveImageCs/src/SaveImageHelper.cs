/*
 * Links a save-image module (`node`) to the displayable shapes of another module (`target`) by
 * sending the node text commands through named user-byte parameters ("SetSaveStatus",
 * "DisplayInfo", "InputListInfo") and by creating node inputs bound to the target's mapped
 * outputs. `Add` drives the sequence: for each qualifying shape it sends save status, then display
 * info; after that it builds the input list once and registers an object listener when the node
 * implements `ISaveImage`. The `Remove` overloads and `UpdateModuleInputList` undo or rebuild that
 * input list by matching an input-name prefix built from the target ID. `AddDisplayInfo`
 * temporarily writes a shape's style onto a shared default template from `DisplayRoot`, so that
 * template holds altered field values until the call returns.
 */
using Apps.Localization;
using Apps.Log;
using Apps.XmlParser;
using Apps.XmlParser.ParamTab;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using VM.Core;
using VM.PlatformSDKCS;
using VMControls.Interface;

namespace SaveImageCs
{
    public class SaveImageHelper
    {
        /// <summary>
        /// Semicolon-separated shape types accepted by `CheckObject`. The match is an exact,
        /// case-sensitive string comparison, so an entry such as "LineAngle" only matches that
        /// exact casing.
        /// </summary>
        public const string DisplayElements = "circle;point;line;rect;text;outlinepoint;micropoint;coordinate;group;polygon;annularsector;LineAngle";
        /// <summary>
        /// Module name that `GetRelateModuleId` compares against `StrModuleName`.
        /// </summary>
        public const string SAVE_IMAGE = "SaveImage";

        /// <summary>
        /// Returns false when no shape in the target's display list qualifies; in that case the
        /// input list and listener are left untouched. Exceptions reach the caller unchanged,
        /// because the catch only rethrows.
        /// </summary>
        public static bool Add(VmModule node, VmModule target)
        {
            try
            {
                bool addFlag = false;
                // Display parameters are looked up by the target's full path plus ".[Display]";
                // the `as` cast yields null if the entry is of another type.
                ParamRoot paramRoot = VmSolution.Instance[target.FullPath + ".[Display]"] as ParamRoot;
                foreach (Apps.XmlParser.Object item in paramRoot.GetDisplayList())
                {
                    if (!CheckObject(item))
                    {
                        continue;
                    }
                    // For each shape, the visible status is sent before that shape's display
                    // command.
                    SetSaveStatus(item, node, target, true);
                    AddDisplayInfo(item, target, node);
                    if (!addFlag)
                    {
                        addFlag = true;
                    }
                }
                if (!addFlag)
                {
                    return false;
                }
                // Runs once after the loop, and it scans the display list again without the
                // visibility check. As a result, hidden shapes of accepted types also contribute
                // inputs.
                SetModuleInputList(node, target, true, paramRoot, target.ID);
                // The listener is only registered on nodes that implement `ISaveImage`.
                if (node is ISaveImage saveImage)
                {
                    saveImage.AddObjectListener(target);
                }
                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sends a display removal carrying only the target ID, which covers every shape of that
        /// target. It then removes the target's inputs from the node and unregisters the listener.
        /// </summary>
        public static void Remove(VmModule node, VmModule target)
        {
            ParamRoot paramRoot = VmSolution.Instance[target.FullPath + ".[Display]"] as ParamRoot;
            RemoveDisplayInfo(null, target.ID, node);
            SetModuleInputList(node, target, false, paramRoot, target.ID);
            if (node is ISaveImage saveImage)
            {
                saveImage.RemoveObjectListener(target);
            }
        }

        /// <summary>
        /// Does the same removal by ID alone. No listener is removed, because no target module is
        /// passed.
        /// </summary>
        public static void Remove(VmModule node, uint moduleId)
        {
            RemoveDisplayInfo(null, moduleId, node);
            SetModuleInputList(node, null, false, null, moduleId);
        }
        
        /// <summary>
        /// Rebuilds the node's inputs for this target: every input with the target's prefix is
        /// removed, then the current mappings are re-added. Two "InputListInfo" commands are sent,
        /// the Remove one first and then the Add one.
        /// </summary>
        public static void UpdateModuleInputList(VmModule source,VmModule target)
        {
            ParamRoot paramRoot = VmSolution.Instance[target.FullPath + ".[Display]"] as ParamRoot;
            SetModuleInputList(source, target,false, paramRoot, target.ID);
            SetModuleInputList(source, target,true, paramRoot, target.ID);
        }

        /// <summary>
        /// Builds a command that starts with "Add;" or "Remove;" followed by one "name:name,type;"
        /// entry per input. For example, adding a single input named P whose `TypeName` is T yields
        /// "Add;P:P,T;".
        /// </summary>
        public static void SetModuleInputList(VmModule node, VmModule target,bool isAdd, ParamRoot paramRoot = null, uint targetId = 0)
        {
            StringBuilder sb = new StringBuilder(isAdd?"Add;": "Remove;");
            if (isAdd)
            {
                // An add without display parameters returns before any command is sent.
                if (paramRoot == null)
                {
                    return;
                }
                List<VmIO> ios = new List<VmIO>();
                foreach (Apps.XmlParser.Object item in paramRoot.GetDisplayList())
                {
                    // Passing false skips the `IsDisplayA` test, so only the shape type is checked
                    // here.
                    if(!CheckObject(item, false))
                    {
                        continue;
                    }
                    foreach (var feature in item.Features)
                    {
                        // `MappingA` is preferred unless it is empty or the literal "NULL";
                        // otherwise `MapValueA` is used. When neither is set, the mapping list
                        // stays empty and the feature contributes nothing.
                        string[] mappings = new string[] { };
                        if (!string.IsNullOrEmpty(feature.MappingA) && feature.MappingA != "NULL")
                        {
                            mappings = feature.MappingA.Split(',');
                        }
                        else if (!string.IsNullOrEmpty(feature.MapValueA))
                        {
                            mappings = feature.MapValueA.Split(',');
                        }
                        foreach (var mapping in mappings)
                        {
                            string paramName = "";
                            // A mapping is first resolved as an IO of the target itself, keyed as
                            // "<targetID>_<mapping>". Otherwise it is resolved in the node's
                            // procedure, and the key then embeds the owning module's ID, its
                            // module name and the IO name.
                            VmIO io = target[mapping] as VmIO;
                            if (io != null)
                            {
                                paramName = AppLocalizationService.UnDoTranslate(target.ID + "_" + mapping);
                            }
                            else
                            {
                                io = GetMapIo(node.Root, mapping);
                                if (io != null)
                                {
                                    paramName = AppLocalizationService.UnDoTranslate(target.ID + "_" + io.Root.ID + io.Root.StrModuleName + io.Name);
                                }
                            }
                            // A mapping that resolves to no IO, or whose translation comes back
                            // empty, is skipped. Because of this, `io` is always non-null below.
                            if (string.IsNullOrEmpty(paramName))
                            {
                                continue;
                            }
                            // Repeated names within one call are skipped, so each input appears
                            // only once in the command.
                            if (ios.Select(p => p.Name).Contains(paramName))
                            {
                                continue;
                            }
                            // An existing node input with the same name is reused as it is, and
                            // its `RelateIO` is not reassigned.
                            VmIO input = node.Inputs.FirstOrDefault(p => p.Name == paramName);//Whether there are duplicate.
                            if (input != null)
                            {
                             
                                ios.Add(input);
                            }
                            else
                            { 
                                // A new input takes the source IO's type name and is linked back
                                // to that IO through `RelateIO`.
                                input = VmModuleExtern.AddIOByNameType(node,"Input", paramName, io.TypeName);
                                input.RelateIO = io;
                                ios.Add(input);
                            }
                            // An entry is appended for both reused and newly created inputs.
                            sb.Append(paramName).Append(":").Append(paramName).Append(",").Append(input.TypeName).Append(";");
                        }
                    }
                }
            }
            else
            {
                // Matches inputs by the prefix "%<targetId>_". With targetId 5 the prefix is
                // "%5_", and the trailing underscore keeps "%51_x" from matching. `ToList` takes a
                // snapshot so that removing inputs does not alter the sequence being iterated.
                List<VmIO> ios = node.Inputs.Where(p => p.Name.StartsWith("%"+ targetId + "_")).ToList();
                foreach (var io in ios)
                {
                    // A failed removal is logged and the loop continues. The entry is still
                    // appended to the command.
                    try
                    {
                        node.RemoveIo("Input", io);
                    }
                    catch (Exception e)
                    {
                        LogHelper.objLog.Error(io.Name + ":" + e.Message);
                    }
                    sb.Append(io.Name).Append(":").Append(io.Name).Append(",").Append(io.TypeName).Append(";");
                }
            }
            // A failure to send the command is logged rather than thrown.
            try
            {
                ((IUserBytesData)node.Params)["InputListInfo"] = StringUtil.UTF8GetBytesPadZero(sb.ToString());
                LogHelper.objLog.Info("InputListInfo:" + sb);
            }
            catch (Exception e)
            {
                LogHelper.objLog.Error("InputListInfo:" + e.Message);
            }
        }

        /// <summary>
        /// Accepts a shape whose `TypeA` is in `DisplayElements` and, when `bCheckDisplay` is true,
        /// whose `IsDisplayA` is set. The type list is split again on every call.
        /// </summary>
        public static bool CheckObject(Apps.XmlParser.Object obj, bool bCheckDisplay = true)
        {

            string[] array = DisplayElements.Split(';');
            if(!array.Contains(obj.TypeA))
            {
                return false;
            }
            if (bCheckDisplay && !obj.IsDisplayA)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends "&lt;targetID&gt;-&lt;shapeName&gt;:1" for visible or ":0" otherwise; target 7
        /// with shape "Circle0" made visible gives "7-Circle0:1". This method has no try block, so
        /// any failure propagates.
        /// </summary>
        public static void SetSaveStatus(Apps.XmlParser.Object item, VmModule node, VmModule target, bool isVis)
        {
            StringBuilder sb = new StringBuilder("");
            sb.Append(target.ID).Append("-").Append(item.Name).Append(":").Append(isVis ? 1 : 0);
            ((IUserBytesData)node.Params)["SetSaveStatus"] = StringUtil.UTF8GetBytesPadZero(sb.ToString());
            LogHelper.objLog.Info("SetSaveStatus:" + sb);
        }

        /// <summary>
        /// Returns 0 when the command is sent and -1 when sending throws; the exception itself is
        /// discarded. A null `obj` gives "Remove;7;" for target 7, and a given shape gives
        /// "Remove;7-&lt;name&gt;:&lt;Type&gt;;".
        /// </summary>
        public static int RemoveDisplayInfo(Apps.XmlParser.Object obj, uint targetId, VmModule node)
        {
            int r = -1;
            StringBuilder sb = new StringBuilder("Remove;");
            sb.Append(targetId);
            if (obj != null)
            { 
                sb.Append("-").Append(obj.Name).Append(":").Append(obj.Type);
            }
            sb.Append(";");
            try
            {
                LogHelper.objLog.Info("DisplayInfo:" + sb);
                ((IUserBytesData)node.Params)["DisplayInfo"] = StringUtil.UTF8GetBytesPadZero(sb.ToString());
                r = 0;
            }
            catch (Exception)
            {
            }
            return r;
        }

        /// <summary>
        /// Unboxes both values to the type named by `tc` and compares them with ==. Decimal and
        /// every type code not listed (Object, Char, SByte and others) are reported equal, so
        /// `CheckAndReplace` never replaces fields of those types.
        /// </summary>
        public static bool CompareObject(object obj1, object obj2, TypeCode tc)
        {
            switch (tc)
            {
                case TypeCode.String:
                    return (string)obj1 == (string)obj2;
                case TypeCode.DateTime:
                    return (DateTime)obj1 == (DateTime)obj2;
                case TypeCode.Int32:
                    return (Int32)obj1 == (Int32)obj2;
                case TypeCode.Single:
                    return (Single)obj1 == (Single)obj2;
                case TypeCode.Boolean:
                    return (bool)obj1 == (bool)obj2;
                case TypeCode.Byte:
                    return (Byte)obj1 == (Byte)obj2;
                case TypeCode.Int16:
                    return (Int16)obj1 == (Int16)obj2;
                case TypeCode.UInt16:
                    return (UInt16)obj1 == (UInt16)obj2;
                case TypeCode.UInt32:
                    return (UInt32)obj1 == (UInt32)obj2;
                case TypeCode.Int64:
                    return (Int64)obj1 == (Int64)obj2;
                case TypeCode.UInt64:
                    return (UInt64)obj1 == (UInt64)obj2;
                case TypeCode.Double:
                    return (Double)obj1 == (Double)obj2;
                case TypeCode.Decimal:
                    return true;
            }
            return true;
        }

        /// <summary>
        /// 用obj中指定字段的值替换newObj中不同的值，返回被替换的字段及其值
        /// </summary>
        internal static List<string> CheckAndReplace(object newObj, object obj, List<string> includeString)
        {
            // Only public instance fields are examined, not properties, and fields whose type is
            // assignable to `IList` are excluded. A listed field that differs is overwritten on
            // `newObj` with `obj`'s value and recorded as "name,value". For example, an okcolor of
            // "red" on `obj` against "green" on `newObj` sets it to "red" and records
            // "okcolor,red".
            List<string> r = new List<string>();
            // 获得对象中所有公共字段
            FieldInfo[] fields = newObj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
            // 过滤不需要复制的类型
            var selectNoList = from p in fields
                               where !typeof(IList).IsAssignableFrom(p.FieldType)
                               select p;

            // 遍历字段并赋值
            foreach (var item in selectNoList)
            {
                if(!includeString.Contains(item.Name))
                {
                    continue;
                }
                // Any field type other than string, `DateTime` or the listed numeric and bool
                // types maps to a type code that `CompareObject` treats as equal.
                TypeCode typeCode = Type.GetTypeCode(item.FieldType);
                var newValue =item.GetValue(newObj);
                var s = item.GetValue(obj);
                if (!CompareObject(s, newValue, typeCode))
                {
                    item.SetValue(newObj, s);
                    r.Add(item.Name + "," + s);
                }
            }
            
            return r;
        }

        /// <summary>
        /// `source` is the module that owns the shape and `target` is the module that receives the
        /// command; `Add` passes its target as `source` and its node as `target`. Returns 0 when
        /// the command is sent. It returns -1 when the shape fails `CheckObject`, when no template
        /// exists for its type, or when sending fails.
        /// </summary>
        public static int AddDisplayInfo(Apps.XmlParser.Object obj, VmModule source, VmModule target)
        {
            int r = -1;
            List<Action> restore = new List<Action>();
            try
            {
                // Text handling keys on `Type`, whereas `CheckObject` filters on `TypeA`.
                bool bTextFlag = (obj.Type == "text");
                if(!CheckObject(obj))
                {
                    return r;
                }
                // The default template for this shape type receives the source object's style and is
                // restored afterwards. The command carries only the fields that differ from that template.
                var selectObj = DisplayRoot.GetInstance().Items.OfType<Apps.XmlParser.Object>().FirstOrDefault(p => p.Type == obj.Type);
                // Without a template for this type, nothing is sent and -1 is returned.
                if (selectObj != null)
                {
                    List<string> includeString = new List<string>() {
                        "okcolor","ngcolor","linewidth","StrokeThickness","IsFill","Mapping","Value",
                        "IsMultiMappingFlag",
                    };
                    // Snapshots the listed fields of the template and each of its features before
                    // they are overwritten. The snapshot covers exactly the fields
                    // `CheckAndReplace` can write, and the restore runs in the finally block even
                    // on early return or exception.
                    restore.AddRange(SaveFields(selectObj, includeString));
                    foreach (var feature in selectObj.Features)
                    {
                        restore.AddRange(SaveFields(feature, includeString));
                    }
                    StringBuilder sb = new StringBuilder("Add;");
                    // Header of the command, e.g. "Add;7-Circle0:circle;" for shape Circle0 of
                    // module 7.
                    sb.Append(source.ID).Append("-").Append(obj.Name).Append(":").Append(obj.Type).Append(";");

                    List<string> r1 = CheckAndReplace(selectObj, obj, includeString);
                    foreach (var r2 in r1)
                    {
                        // Object-level differences are appended with a leading comma, as
                        // ",okcolor,red;".
                        sb.Append(',').Append(r2).Append(";");
                    }
                    foreach (var feature in selectObj.Features)
                    {
                        // The "Tips" feature is never sent.
                        if(feature.Name == "Tips")
                        {
                            continue;
                        }
                        // Features are paired by name. A template feature with no counterpart on
                        // the shape is skipped.
                        var ft = obj.Features?.FirstOrDefault(p => p.Name == feature.Name);
                        if (ft != null)
                        {
                            var list = CheckAndReplace(feature, ft, includeString);
                            foreach (var item in list)
                            {
                                // Type 0 writes the generic "Feature,field,value;". For text
                                // shapes only: a Content Value uses 1, a PositionX or PositionY
                                // Value uses 2, and a Mapping on any of these three uses 3.
                                int type = 0;
                                if (bTextFlag)
                                {
                                    switch(feature.Name)
                                    {
                                        case "Content":
                                            if(item.StartsWith("Value,"))
                                            {
                                                type = 1;
                                            }
                                            if (item.StartsWith("Mapping,"))
                                                type = 3;
                                            break;
                                        case "PositionX":
                                        case "PositionY":
                                            if (item.StartsWith("Value,"))
                                            {
                                                type = 2;
                                            }
                                            else
                                            {
                                                if (item.StartsWith("Mapping,")) type = 3;
                                            }
                                            break;
                                    }
                                }
                                switch (type)
                                {
                                    case 0:
                                        sb.Append(feature.Name).Append(',').Append(item).Append(";");
                                        break;
                                    case 1:
                                        // Reads from the template feature, which `CheckAndReplace`
                                        // has just updated; `MapValueA` is used and falls back to
                                        // `Value` when null.
                                        sb.Append(feature.Name).Append(',').Append("Value,").Append(feature.MapValueA??feature.Value).Append(";");
                                        break;
                                    case 2:
                                        // Resolves `MappingA` in the receiving module's procedure
                                        // and writes one of three values. If it resolves to
                                        // nothing, `ValueA` is written; an IO of the source module
                                        // is written by its bare name; any other IO is written as
                                        // module ID + module name + IO name.
                                        VmIO io = GetMapIo(target.Root, feature.MappingA);
                                        sb.Append(feature.Name).Append(',').Append("Value,").Append(io==null?feature.ValueA: io.Root== source? io.Name: io.Root.ID + io.Root.StrModuleName + io.Name).Append(";");
                                        break;
                                    case 3:
                                        // Rewrites each comma-separated mapping into the qualified
                                        // "ID+module+IO" form and keeps unresolved entries as they
                                        // are. For example, two mappings produce
                                        // "Content,Mapping,<m1>,<m2>;".
                                        string[] valueArray = feature.MappingA.Split(',');
                                        List<string> newV = new List<string>();
                                        foreach (string item4 in valueArray)
                                        {
                                            VmIO io1 = GetMapIo(target.Root, item4);
                                            string value = io1 == null ? item4 : io1.Root.ID + io1.Root.StrModuleName + io1.Name;
                                            newV.Add(value);
                                        }
                                        sb.Append(feature.Name).Append(',').Append("Mapping,").Append(string.Join(",", newV)).Append(";");
                                        break;
                                }
                            }
                        }
                    }
                    // For line shapes, `IsThroughLine` is appended from the shape itself
                    // (`ValueA`, else `Value`) whether or not it differs from the template.
                    if (obj.Type == "line")
                    {
                        var f = obj.Features?.FirstOrDefault(p => p.Name == ("IsThroughLine"));
                        if (f != null)
                        {
                            sb.Append(f.Name).Append(",Value,").Append(f.ValueA !=null? f.ValueA: f.Value).Append(";");
                        }
                    }
                    // The builder always starts with "Add;", so this condition holds and the
                    // command is always sent.
                    if (sb.Length > 0)
                    {
                        try
                        {
                            ((IUserBytesData)target.Params)["DisplayInfo"] = StringUtil.UTF8GetBytesPadZero(sb.ToString());
                            LogHelper.objLog.Info("DisplayInfo:" + sb);
                            r = 0;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.objLog.Error(e.Message);
            }
            finally
            {
                // Writes the template's original field values back, leaving the shared
                // `DisplayRoot` entry as it was before the call.
                restore.ForEach(a => a());
            }
            return r;

        }

        /// <summary>
        /// Each returned action captures one field and its current value and writes that value back
        /// when invoked. For reference types only the field's reference is restored, not the
        /// referenced object's contents.
        /// </summary>
        private static List<Action> SaveFields(object o, List<string> names)
        {
            List<Action> actions = new List<Action>();
            foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!names.Contains(f.Name))
                {
                    continue;
                }
                object v = f.GetValue(o);
                actions.Add(() => f.SetValue(o, v));
            }
            return actions;
        }

        /// <summary>
        /// Tries the procedure's indexer first, then falls back to a path lookup through
        /// `VmModuleExtern`.
        /// </summary>
        public static VmIO GetMapIo(VmProcedure pro,string map)
        {
            VmIO io = pro[map] as VmIO;
            if (io == null)
            {
                io = VmModuleExtern.GetIoByPath(pro, map);
            }
            return io;
        }

        /// <summary>
        /// 获取图像节点触发源列表
        /// </summary>
        public static List<uint> GetRelateModuleId(VmModule module)
        {
            List<uint> ids = new List<uint>();

            try
            {
                // Modules not named "SaveImage" yield an empty list.
                if(module.StrModuleName != SAVE_IMAGE)
                {
                    return ids;
                }
                // "InfoConfig" is split on single spaces, and tokens that are not unsigned
                // integers (including empty tokens from doubled spaces) are skipped; "3 12 x"
                // gives [3, 12]. Any error is logged, and the IDs parsed so far are returned.
                string infoConfig = module.Params["InfoConfig"];
                string[] sourceIds = infoConfig.Split(' ');
                foreach (string item in sourceIds)
                {
                    if (!uint.TryParse(item,out uint id))
                    {
                        continue;
                    }
                    ids.Add(id);
                }
            }
            catch (Exception e)
            {
                LogHelper.objLog.Error(e.Message);
            }
            return ids;
        }


        /// <summary>
        /// Reads the user data "[ParamRoot]_&lt;name&gt;IsDisplay". When it is absent the result is
        /// true; stored text is parsed with `Convert.ToBoolean`. Text that is not a boolean value,
        /// or any read failure, yields false.
        /// </summary>
        public static bool CheckObjectIsDisplay(VmModule module , string objectName) 
        {
            try
            {
                byte[] bytes = module.UserData["[ParamRoot]_" + objectName + "IsDisplay"];
                if (bytes != null)
                {
                    string str = Encoding.UTF8.GetString(bytes);
                    return Convert.ToBoolean(str);
                }
                else
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }

        }
    }
}
