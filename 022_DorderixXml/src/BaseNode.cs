/*
 * Maps objects to and from XML by reflection over their public fields, and uses the same
 * field-by-field logic to deep-clone them. Loading starts at loadXml or loadXmlByString, which
 * pass the root element to Init. Init sends every attribute and child element to ParseXmlNode,
 * which finds the public field of the same name and lets SetValueByTypeCode convert the text;
 * nested nodes, collections and WPF value types go on to SetObjectValue and LoadNodeListE. Cloning
 * runs through the same two methods with a null XmlNode and the source object, so each branch
 * checks IsClone to read either XML text or the old field's value. Saving goes the other way,
 * through ToXmlStringWithHead, ToXmlString, GetArributesText, GetXmlText and AddOneField, which
 * all append to one StringBuilder. The static defaultNameSpace, blank and syncObj and the
 * ActivatorWrap.IgnoreUnknown flag are shared by every instance, so load and save calls on
 * different objects affect each other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using Dorderix.Util;
using Dorderix.Util.Security;

namespace Dorderix.Xml
{
    /// <summary>
    /// The persisted data of a node is its public instance fields. Properties such as Tag, Count
    /// and SyncRoot are never written or cloned, because the save and clone paths read fields only.
    /// </summary>
    public class BaseNode : IParentNode, ICloneable
    {
        #region const
        /// <summary>
        /// Shared by every BaseNode type. The first Init that gets a non-null node while this is
        /// empty sets it to that object's namespace. LoadNodeListE puts it in front of element
        /// names that contain no dot.
        /// </summary>
        public static string defaultNameSpace = "";
        #endregion const


        /// <summary>
        /// xml 总路径
        /// </summary>
        public static readonly string xmlPath = System.Windows.Forms.Application.StartupPath + "\\config\\";


        /// <summary>
        /// 节点名字
        /// </summary>
        protected string nodeName;

        /// <summary>
        /// 默认的文件名
        /// </summary>
        protected string defaultFileName;

        /// <summary>
        /// 默认产生的空白符
        /// </summary>
        private static string blank;

        /// <summary>
        /// 父节点
        /// </summary>
        protected object parentNode = null;

        /// <summary>
        /// 增加定长属性数组
        /// </summary>
        public NameList PraPropertys = new NameList();

        /// <summary>
        /// 标签
        /// </summary>
        protected object tag = null;

        /// <summary>
        /// Xml加密
        /// </summary>
        protected IXmlEncrypt xmlEncrypt = AesCryptHelper.GetInstance();

        /// <summary>
        /// 构造函数，初始化 Attribute 列表
        /// </summary>
        protected BaseNode()
        {
            // Until Init renames it from an element, this full type name is the tag written by
            // ToXmlString(int, bool, StringBuilder). ApplyCloneValues copies public fields only,
            // so a clone keeps this value rather than the source's element name; LoadNodeListE
            // accepts such dotted names unchanged when they are read back.
            nodeName = GetType().FullName;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public virtual BaseNode Init(XmlNode node)
        {
            // A null node loads nothing. ApplyCloneValues still calls Init(null) after copying, so
            // an override receives that call as well.
            if (node == null) return this;
            //从XmlNode中加载属性
            nodeName = node.Name;

            if (string.IsNullOrEmpty(defaultNameSpace))
            {
                defaultNameSpace = GetType().Namespace;
            }

            // Attributes are parsed before child elements, and both use the same field lookup. An
            // attribute and a child element with the same name therefore set the same field, and
            // the element, which comes later, wins.
            if (node.Attributes != null)
            {
                foreach (XmlAttribute xn in node.Attributes)
                {
                    ParseXmlNode(xn.Name, xn);
                }
            }

            // ChildNodes also holds text, whitespace and comment nodes; ParseXmlNode drops them.
            foreach (XmlNode xn in node.ChildNodes)
            {
                ParseXmlNode(xn.Name, xn);
            }

            // Returning this lets LoadNodeListE add the result of Init straight into a list.
            return this;
        }

        /// <summary>
        /// 数组中添加后调用的方法
        /// </summary>
        /// <param name="list"></param>
        public virtual void AfterAddedToArray(IList list)
        {
        }

        /// <summary>
        /// 所有节点load的入口方法
        /// </summary>
        /// <param name="name"></param>
        /// <param name="xn"></param>
        protected void ParseXmlNode(string name, XmlNode xn)
        {
            // Only elements and attributes map to fields. Text, comments and CDATA children are
            // ignored here.
            if (!(xn is XmlElement) && !(xn is XmlAttribute)) return;

            FieldInfo field = null;

            //字段直接进行转换
            field = GetType().GetField(name);
            // GetField(name) matches a public field by its exact, case-sensitive name. When none
            // matches, field is null and SetValueByTypeCode returns without effect, so unknown
            // elements and attributes are skipped silently.
            SetValueByTypeCode(field, xn);
        }

        /// <summary>
        /// 克隆对象
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        public static object DeepCloneObject(BaseNode instance)
        {
            BaseNode obj = null;
            try
            {
                string objtypeName = instance.GetType().FullName;
                // The copy is created from the runtime type's full name, so a subclass is cloned
                // as that subclass and then filled field by field from the source.
                obj = ActivatorWrap.CreateInstance(objtypeName) as BaseNode;
                obj.ApplyCloneValues(instance);
            }
            catch (Exception ex)
            {
                // Any failure, including a type that ActivatorWrap cannot create, comes out as a
                // plain Exception that carries only the instance's ToString() and the inner
                // message.
                throw new Exception("克隆对象出错:" + instance + ":" + ex.Message);
            }
            return obj;
        }



        /// <summary>
        /// 克隆之后添加值
        /// </summary>
        /// <param name="oldObj"></param>
        /// <returns></returns>
        private BaseNode ApplyCloneValues(BaseNode oldObj)
        {
            string value_str = string.Empty;

            // Only public instance fields are copied. Unlike saving, fields marked XmlLoadOnly or
            // XmlMark are copied too, while protected state such as nodeName, parentNode and tag
            // is not carried over.
            IEnumerable<FieldInfo> fiList = oldObj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)
                    .Where(
                            p => !p.IsStatic &&
                                    !p.IsNotSerialized &&
                                    !p.IsLiteral
                    );

            foreach (FieldInfo field in fiList)
            {
                // A null XmlNode puts SetValueByTypeCode into clone mode, where it reads the value
                // from oldObj's field instead of from XML text.
                SetValueByTypeCode(field, null, oldObj);
            }
            //初始化
            Init(null);
            return this;
        }

        /// <summary>
        /// 克隆值为类
        /// </summary>
        /// <param name="fi"></param>
        /// <param name="xn"></param>
        /// <param name="oldObj"></param>
        /// <param name="value_Str"></param>
        private void SetObjectValue(System.Reflection.FieldInfo @field, System.Xml.XmlNode xn, BaseNode oldObj = null, string value_Str = null)
        {
            // Clone mode is signalled by a null node. When loading, the text comes from the node;
            // when cloning, value_Str is the old field's ToString(), passed in by
            // SetValueByTypeCode.
            bool IsClone = xn == null;

            if (!IsClone)
            {
                value_Str = xn.InnerText;
            }

            Object obj;
            // When loading, byte[] text is read as Base64, the form ToXmlStringE writes for byte
            // arrays.
            if (field.FieldType == typeof(byte[]))
            {
                // A clone copies the old array; value_Str would only be its type name.
                obj = IsClone ? (field.GetValue(oldObj) as byte[])?.Clone() : Convert.FromBase64String(value_Str);
                field.SetValue(this, obj);
            }
            else if (field.FieldType.IsGenericType
                && field.FieldType.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
            {
                // Empty text becomes null. Otherwise Convert.ChangeType converts the text to the
                // underlying type in the current culture; for example, "12" for an int? field
                // gives 12.
                if (value_Str == null || value_Str.Length == 0)
                {
                    field.SetValue(this, null);
                }
                else
                {
                    System.ComponentModel.NullableConverter nullableConverter
                            = new System.ComponentModel.NullableConverter(field.FieldType);
                    obj = Convert.ChangeType(value_Str, nullableConverter.UnderlyingType);
                    field.SetValue(this, obj);
                }
            }
            else
            {
                try
                {
                    // An instance of the declared field type is built first, and its runtime type
                    // chooses the branch below. If it cannot be created, an XmlException naming
                    // the field type is thrown.
                    obj = ActivatorWrap.CreateInstance(field.FieldType);
                }
                catch (Exception ex)
                {
                    string errInfo = "解析xml节点异常！" + "字段类型:" + field.FieldType + ":" + ex.Message;
                    throw new XmlException(errInfo);
                }

                // The child gets its parent before Init or ApplyCloneValues runs, so its own
                // loading can already walk upward with GetParentNode.
                if (obj is BaseNode)
                {
                    (obj as IParentNode).SetParentNode(this);
                    if (IsClone)
                    {
                        BaseNode v = field.GetValue(oldObj) as BaseNode;
                        (obj as BaseNode).ApplyCloneValues(v);
                    }
                    else
                    {
                        (obj as BaseNode).Init(xn);
                    }
                    field.SetValue(this, obj);
                }
                else if (obj is NameList)
                {
                    // When cloning, the old NameList is enumerated item by item under the field's
                    // name. When loading, the element's child nodes are passed with the element
                    // name.
                    if (IsClone)
                    {
                        NameList v = field.GetValue(oldObj) as NameList;
                        LoadNodeListE(field.Name, v, obj as IEnumerable);
                    }
                    else
                    {
                        LoadNodeListE(xn.Name, xn.ChildNodes, obj as IEnumerable);
                    }
                    field.SetValue(this, obj);
                }
                else if (obj is System.Collections.ArrayList)
                {
                    IEnumerable ie = null;
                    if (IsClone)
                    {
                        ie = field.GetValue(oldObj) as IEnumerable;
                    }
                    else
                    {
                        ie = xn.ChildNodes;
                    }

                    if (ie != null)
                    {
                        // An item whose name equals the field name minus its last character is
                        // plain text. For a field named Names, a child <Name> 5 </Name> adds the
                        // string "5"; any other child name is treated as a type name.
                        string name = field.Name;
                        foreach (var v in ie)
                        {
                            // In clone mode the item's runtime type name and its ToString() stand
                            // in for the element name and text.
                            string typeName = IsClone ? v.GetType().FullName : (v as XmlNode).Name;
                            string value = IsClone ? v.ToString() : (v as XmlNode).InnerText;

                            if (typeName == name.Substring(0, name.Length - 1))
                            {
                                (obj as ArrayList).Add((value.Trim()));
                            }
                            else
                            {
                                // If the type cannot be created or initialised, the catch stores
                                // the trimmed text instead, so one bad item does not stop the rest
                                // of the list.
                                try
                                {
                                    object o = ActivatorWrap.CreateInstance(typeName);
                                    if (o is BaseNode)
                                    {
                                        // A BaseNode item with empty inner text is skipped. When
                                        // loading, this drops an item element that is empty or
                                        // holds only attributes.
                                        if (value.Length <= 0)
                                        {
                                            continue;
                                        }
                                        (o as IParentNode).SetParentNode(this);
                                        if (IsClone)
                                        {
                                            (o as BaseNode).ApplyCloneValues(v as BaseNode);
                                        }
                                        else
                                        {
                                            (o as BaseNode).Init(v as XmlNode);
                                        }
                                        (obj as ArrayList).Add(o);
                                        // The AfterAddedToArray hook runs only when loading, after
                                        // the item is already in the list.
                                        if (!IsClone)
                                        {
                                            (o as BaseNode).AfterAddedToArray(obj as ArrayList);
                                        }
                                    }
                                    else
                                    {
                                        (obj as ArrayList).Add((value.Trim()));
                                    }
                                }
                                catch
                                {
                                    (obj as ArrayList).Add((value.Trim()));
                                }
                            }
                        }
                        // The field is replaced only when there was a source sequence to read.
                        field.SetValue(this, obj);
                    }
                }
                else if (obj is IList)
                {
                    if (IsClone)
                    {
                        IList v = field.GetValue(oldObj) as IList;
                        LoadNodeListE(field.Name, v, obj as IList);
                    }
                    else
                    {
                        LoadNodeListE(xn.Name, xn.ChildNodes, obj as IList);
                    }
                    field.SetValue(this, obj);
                }
                    //支持hs的几何相关的类型
                else if (obj is Point)
                {
                    // Point and Size are parsed from their text form; for example, "3,4" gives a
                    // Point with X 3 and Y 4. In clone mode the text is the old value's
                    // ToString().
                    obj = Point.Parse(value_Str);
                    field.SetValue(this, obj);
                }
                else if (obj is Size)
                {
                    obj = Size.Parse(value_Str);
                    field.SetValue(this, obj);
                }
                else if (obj is PixelFormat)
                {
                    // Only the names Gray8 and Rgb24 are recognised. Any other text leaves the
                    // newly created default PixelFormat in the field.
                    switch (value_Str)
                    {
                        case "Gray8":
                            obj = PixelFormats.Gray8; break;
                        case "Rgb24":
                            obj = PixelFormats.Rgb24;
                            break;
                    }
                    field.SetValue(this, obj);
                }
                else if (obj is Thickness)
                {
                    // Thickness text goes through the shared static ThicknessConverter. For
                    // example, "1,2,3,4" gives Left 1, Top 2, Right 3 and Bottom 4.
                    field.SetValue(this, _thicknessConverter.ConvertFromString(value_Str));
                }
            }
        }

        /// <summary>
        /// 多个子节点载入方法
        /// **杜撰了两个param：oldList,theobj
        /// oldList:为xml文件的list,为父节点的子节点集合或其他实现了IList的集合；
        /// theobj：为变量的类实例，实现了IList
        /// </summary>
        /// <param name="nodeName"></param>
        /// <param name="oldList"></param>
        /// <param name="theobj"></param>
        public void LoadNodeListE(string nodeName, IEnumerable oldList, IEnumerable theobj)
        {
            // The mode comes from the source type: only an XmlNodeList means loading, and any
            // other enumerable is treated as an old collection to copy.
            bool IsClone = oldList is XmlNodeList ? false : true;

            if (oldList != null)
            {
                foreach (var oldNode in oldList)
                {
                    if (!IsClone)
                    {
                        // Text, whitespace and comment children are skipped when loading.
                        if (!(oldNode is XmlElement)) continue;
                    }

                    string className = IsClone ? oldNode.GetType().FullName : (oldNode as XmlNode).Name;
                    if (IsClone)
                    {
                        // In clone mode, primitive items get their short tags back. For example,
                        // System.String becomes s and takes the special-class path instead of a
                        // type lookup.
                        CloneSpecialClass(ref className);
                    }

                    //节点投射成类名
                    if (className.ToLower().Equals("property"))
                    {
                        // An element named property, in any letter case, always maps to
                        // Dorderix.Xml.Property, whatever defaultNameSpace holds.
                        className = "Dorderix.Xml.Property";
                    }
                    else if (!IsSpecialClassName(className))
                    {
                        if (!className.Contains("."))
                        {
                            // A name without a dot is prefixed with defaultNameSpace and has its
                            // first letter upper-cased. With defaultNameSpace Dorderix.Xml, <rect>
                            // becomes Dorderix.Xml.Rect. A name that has a dot is used as it is.
                            className = defaultNameSpace + "." + className.ToUpper().Substring(0, 1) + className.Substring(1);
                        }
                    }

                    object obj = null;

                    // For the five short tags, cloning adds the old item object itself, and
                    // loading parses the element text with ParserSpecialClassByName.
                    if (IsSpecialClassName(className))
                    {
                        if (IsClone)
                        {
                            obj = oldNode;
                        }
                        else
                        {
                            string value_Str = (oldNode as XmlElement)?.InnerText;
                            ParserSpecialClassByName(className, value_Str, ref obj);
                        }
                    }
                    else if (ActivatorWrap.TypeTable.Contains(className))
                    {
                        // Only names registered in ActivatorWrap.TypeTable are created, and the
                        // new item gets this node as parent before it is filled.
                        obj = ActivatorWrap.CreateInstance(className);
                        (obj as IParentNode).SetParentNode(this);
                    }
                    else
                    {
                        // Elements whose class is not known are dropped without an error.
                        continue;
                    }

                    //添加到新的对象中
                    try
                    {
                        // IList is tested first, so a target that is both an IList and a NameList
                        // is filled through the IList branch.
                        if (theobj is IList)
                        {
                            IList ilist = theobj as IList;
                            if (obj is BaseNode)
                            {
                                if (IsClone)
                                {
                                    ilist.Add((obj as BaseNode).ApplyCloneValues(oldNode as BaseNode));
                                }
                                else
                                {
                                    // Init returns the item itself, which is then added.
                                    // AfterAddedToArray sees the list only afterwards, when it
                                    // already contains the item.
                                    ilist.Add((obj as BaseNode).Init(oldNode as XmlNode));
                                    (obj as BaseNode).AfterAddedToArray(ilist);
                                }
                            }
                            else
                            {
                                // Items that are not BaseNode, such as the parsed short-tag
                                // values, are added as they are.
                                ilist.Add(obj);
                            }
                        }
                        else if (theobj is NameList)
                        {
                            NameList iNameList = theobj as NameList;
                            // A NameList only receives items that implement IName; other items are
                            // discarded.
                            if (obj is IName)
                            {
                                if (IsClone)
                                {
                                    iNameList.Add((IName)(obj as BaseNode).ApplyCloneValues(oldNode as BaseNode));
                                }
                                else
                                {
                                    iNameList.Add((IName)(obj as BaseNode).Init(oldNode as XmlNode));
                                }
                            }
                        }
                    }
                    catch (NullReferenceException ex)
                    {
                        // A null reference in this block, for example an IName item that is not a
                        // BaseNode, is reported as an XmlException that names the class.
                        throw new XmlException(className + " should be IdNameNode class or Init error. " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// 克隆时将类型全名转换为特殊类名
        /// </summary>
        /// <param name="className"></param>
        private void CloneSpecialClass(ref string className)
        {
            // Other full names are left unchanged, so non-primitive items keep their dotted type
            // names. The mapping is the inverse of the tags SaveSpecialClass writes.
            switch (className)
            {
                case "System.String": className = "s"; break;
                case "System.Double": className = "d"; break;
                case "System.Int32": className = "i"; break;
                case "System.Single": className = "f"; break;
                case "System.Windows.Point": className = "p"; break;
            }
        }

        /// <summary>
        /// 保存特殊类型的字段
        /// </summary>
        private void SaveSpecialClass(StringBuilder sb, object item, int depth, bool IsShort, string blank)
        {
            // Each item is written one level deeper than its list element, followed by the shared
            // blank terminator. Strings are escaped; numbers and Point use their current-culture
            // ToString(), which ParserSpecialClassByName parses back.
            if (item is string)
            {
                sb.Append(XmlUtil.GetTab(depth + 1, IsShort)).Append("<s>");
                sb.Append(XmlHelper.ChangeStringToXml(item as string));
                sb.Append("</s>").Append(blank);
            }
            else if (item is double)
            {
                var temp = (double)item;
                sb.Append(XmlUtil.GetTab(depth + 1, IsShort)).Append("<d>");
                sb.Append(temp.ToString());
                sb.Append("</d>").Append(blank);
            }
            else if (item is float)
            {
                var temp = (float)item;
                sb.Append(XmlUtil.GetTab(depth + 1, IsShort)).Append("<f>");
                sb.Append(temp.ToString());
                sb.Append("</f>").Append(blank);
            }
            else if (item is int)
            {
                var temp = (int)item;
                sb.Append(XmlUtil.GetTab(depth + 1, IsShort)).Append("<i>");
                sb.Append(temp);
                sb.Append("</i>").Append(blank);
            }
            else if (item is Point)
            {
                var temp = (Point)item;
                sb.Append(XmlUtil.GetTab(depth + 1, IsShort)).Append("<p>");
                sb.Append(temp);
                sb.Append("</p>").Append(blank);
            }
        }

        /// <summary>
        /// 获取特殊类型的值
        /// </summary>
        private void ParserSpecialClassByName(string className, string value_Str, ref object obj)
        {
            // There is no catch here, so text such as <i>x</i> throws a FormatException out
            // through LoadNodeListE and Init.
            switch (className)
            {
                case "s": obj = value_Str; break;
                case "d": obj = double.Parse(value_Str); break;
                case "f": obj = float.Parse(value_Str); break;
                case "i": obj = int.Parse(value_Str); break;
                case "p": obj = Point.Parse(value_Str); break;
            }
        }

        /// <summary>
        /// 是否为特殊类
        /// </summary>
        /// <param name="className"></param>
        /// <returns></returns>
        private bool IsSpecialClassName(string className)
        {
            // These five single-letter tags are the element names for string, double, float, int
            // and Point list items. The test is case-sensitive, so <S> is not special and is
            // qualified as defaultNameSpace plus ".S".
            return className == "s" || className == "d" ||
                    className == "f" || className == "i" ||
                    className == "p";
        }

        /// <summary>
        /// 对一个字段的各种类型进行基本操作
        /// </summary>
        /// <param name="field"></param>
        /// <param name="xn"></param>
        /// <param name="oldObj"></param>
        public void SetValueByTypeCode(System.Reflection.FieldInfo field, System.Xml.XmlNode xn, BaseNode oldObj = null)
        {
            string value_Str = null;
            bool IsClone = xn == null;
            // In clone mode the source value becomes text through ToString(). A null source field
            // leaves value_Str null, which skips every branch below except the string branch.
            if (IsClone)
            {
                Object oo = null;
                if ((oo = field.GetValue(oldObj)) != null)
                {
                    value_Str = oo.ToString();
                }
            }
            else
            {
                // For an attribute, InnerText is its value; for an element, it is the joined text
                // of all its descendants.
                value_Str = xn.InnerText;
            }

            if (field == null) return;

            // Constants cannot be assigned, so literal fields are left alone.
            if (field.IsLiteral)
            {

            }
            else
            {
                // Type.GetTypeCode gives an enum the code of its underlying type, for example
                // Int32. That is why the enum test comes before the switch; otherwise enums would
                // be parsed as plain numbers.
                var tc = Type.GetTypeCode(field.FieldType);
                if (tc == TypeCode.String)
                {
                    if (value_Str == null)
                    {
                        field.SetValue(this, null);
                    }
                    else
                    {
                        // Every "&nbsp;" is replaced with an ordinary space, on both loading and
                        // cloning.
                        field.SetValue(this, value_Str.Replace("&nbsp;", " "));
                    }
                }
                else if (value_Str != null && value_Str.Length > 0 && field.FieldType.IsEnum)
                {
                    // Enums are written by name (ToString), so they are read back by name.
                    field.SetValue(this, Enum.Parse(field.FieldType, value_Str));
                }
                else if (value_Str != null && (value_Str.Length > 0 || tc == TypeCode.Object))
                {
                    // Non-empty text reaches this switch. So does any text, even empty, for
                    // Object-coded types such as nested nodes, lists, Nullable and byte[]. Empty
                    // text for any other type leaves the field at its current value.
                    switch (tc)
                    {
                        case TypeCode.String:
                            field.SetValue(this, value_Str.Replace("&nbsp;", " ")); break;
                        case TypeCode.DateTime:
                            try
                            {
                                // Dates are read as fourteen digits, for example
                                // "20240131235959", or in the form that Save and Clone write
                                // (DateTime.ToString()). Any other form stores DateTime.MinValue
                                // instead of throwing.
                                string format = "yyyyMMddHHmmss";
                                IFormatProvider provider = System.Globalization.CultureInfo.CurrentCulture;
                                field.SetValue(this, DateTime.ParseExact(value_Str, format, provider));
                            }
                            catch
                            {
                                DateTime written;
                                field.SetValue(this, DateTime.TryParse(value_Str, out written) ? written : DateTime.MinValue);
                            }
                            break;
                        // If Int32 parsing fails, int.MinValue is stored instead of throwing.
                        // Int16 and Int64 do the same with their MinValue, while the unsigned
                        // types fall back to 0.
                        case TypeCode.Int32:
                            try
                            {
                                field.SetValue(this, StringUtil.ParseInt(value_Str));
                            }
                            catch
                            {
                                field.SetValue(this, int.MinValue);
                            }
                            break;
                        // Single first tries float.Parse in the current culture, then
                        // StringUtil.ParseUInt, and stores NaN when both fail. The Double case
                        // below follows the same steps.
                        case TypeCode.Single:
                            try
                            {
                                field.SetValue(this, float.Parse(value_Str));
                            }
                            catch
                            {
                                try
                                {
                                    field.SetValue(this, StringUtil.ParseUInt(value_Str));
                                }
                                catch
                                {
                                    field.SetValue(this, float.NaN);
                                }
                            }
                            break;
                        // Boolean has no fallback: text that bool.Parse rejects, such as "1" or
                        // "yes", throws out of the whole load.
                        case TypeCode.Boolean:
                            field.SetValue(this, bool.Parse(value_Str)); break;
                        case TypeCode.Byte:
                            field.SetValue(this, StringUtil.ParseByte(value_Str)); break;
                        case TypeCode.Int16:
                            try
                            {
                                field.SetValue(this, StringUtil.ParseShort(value_Str));
                            }
                            catch
                            {
                                field.SetValue(this, Int16.MinValue);
                            }
                            break;
                        case TypeCode.UInt16:
                            try
                            {
                                field.SetValue(this, StringUtil.ParseUShort(value_Str));
                            }
                            catch
                            {
                                field.SetValue(this, (ushort)0);
                            }
                            break;
                        case TypeCode.UInt32:
                            try
                            {
                                field.SetValue(this, StringUtil.ParseUInt(value_Str)); break;
                            }
                            catch
                            {
                                field.SetValue(this, (uint)0);
                            }
                            break;
                        case TypeCode.Int64:
                            try
                            {
                                field.SetValue(this, StringUtil.ParseLong(value_Str));
                            }
                            catch
                            {
                                field.SetValue(this, long.MinValue);
                            }
                            break;
                        case TypeCode.UInt64:
                            try
                            {
                                field.SetValue(this, StringUtil.ParseULong(value_Str)); break;
                            }
                            catch
                            {
                                field.SetValue(this, (ulong)0);
                            }
                            break;
                        case TypeCode.Double:
                            try
                            {
                                field.SetValue(this, double.Parse(value_Str)); break;
                            }
                            catch
                            {
                                try
                                {
                                    field.SetValue(this, StringUtil.ParseUInt(value_Str));
                                }
                                catch
                                {
                                    field.SetValue(this, double.NaN);
                                }
                            }
                            break;
                        // Type codes with no case here, including every Object-coded type, go to
                        // SetObjectValue. Clone mode passes the source object and value_Str; load
                        // mode passes the node.
                        default:
                            if (IsClone)
                            {
                                SetObjectValue(field, null, oldObj, value_Str);
                            }
                            else
                            {
                                SetObjectValue(field, xn);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 设置父节点
        /// </summary>
        public virtual void SetParentNode(object parentNode)
        {
            // SetObjectValue and LoadNodeListE call this through IParentNode before a child is
            // filled. It is virtual, so a subclass can react to it.
            this.parentNode = parentNode;
        }

        /// <summary>
        /// 得到父节点
        /// </summary>
        public object GetParentNode()
        {
            return parentNode;
        }

        /// <summary>
        /// 获取上某几级的父节点
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetParentNode<T>() where T : BaseNode
        {
            // The search starts at the parent, not at this node, and stops at the first ancestor
            // that is a T. It returns null when no ancestor matches or when a parent is not a
            // BaseNode.
            for (BaseNode parent = this.GetParentNode() as BaseNode; parent != null; parent = parent.GetParentNode() as BaseNode)
            {
                if (parent is T)
                {
                    return (T)parent;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取上level级的父节点
        /// </summary>
        /// <param name="level">向上父节点的层级(1表示父节点，2表示父节点的父节点)</param>
        public object GetParentNode(uint level)
        {
            #region 参数验证
            // Level 0 would mean this node itself, so it is rejected.
            if (level < 1)
            {
                throw new ArgumentException("输入参数须大于0");//切忌，不能向下父节点
            }
            #endregion

            IParentNode parentNode = (IParentNode)this;
            // Level 1 returns the parent and level 2 the grandparent. If the chain ends before
            // level steps, null is returned.
            for (int i = 0; i < level; i++)
            {
                object obj = parentNode.GetParentNode();
                if (obj == null)
                {
                    return null;
                }
                else
                {
                    parentNode = obj as IParentNode;
                }
            }

            return parentNode;
        }

        /// <summary>
        /// 给字符串增加以个字段
        /// </summary>
        /// <param name="field"></param>
        /// <param name="depth"></param>
        /// <param name="IsShort"></param>
        /// <param name="sb"></param>
        protected void AddOneField(FieldInfo field, int depth, bool IsShort, StringBuilder sb)
        {
            // A null field writes nothing, so on the next load that field keeps the value its
            // declaration gives it.
            Object value = field.GetValue(this);

            //不输出空节点
            if (value == null) return;

            BaseNode baseNode = null;
            NameList namelist = null;
            var arrayList = default(ArrayList);
            var list = default(IList);
            // The checks run from most to least specific: BaseNode, NameList, ArrayList, then any
            // IList, including arrays such as byte[]. Anything else is written as a single text
            // element.
            if ((baseNode = value as BaseNode) != null)
            {
                // Nested nodes are written under the field name, not under their own nodeName, so
                // that Init can find the field again. ToXmlString appends to sb itself and returns
                // null, so the outer Append adds nothing.
                sb.Append(baseNode.ToXmlString(depth, field.Name, IsShort, sb));
            }
            //数据相关的结构比较特殊，做这些特殊的处理
            else if ((namelist = value as NameList) != null)
            {
                sb.Append(ToXmlStringE(depth, namelist, field.Name, IsShort, sb));
            }
            else if ((arrayList = value as ArrayList) != null)
            {
                string managerName = field.Name;
                // Items that are not BaseNode are written under the field name minus its last
                // letter; for example, Names gives <Name>. That is the name SetObjectValue treats
                // as plain text when loading.
                string subName = managerName.Substring(0, managerName.Length - 1);

                // Unlike ToXmlStringE, an empty ArrayList still writes its opening and closing
                // tags.
                sb.Append(this.LeftNode(depth, IsShort, managerName, sb));
                foreach (var item in arrayList)
                {
                    BaseNode ob = null;
                    if ((ob = item as BaseNode) != null)
                    {
                        // BaseNode items are written under their own nodeName, which
                        // LoadNodeListE-style loading maps back to a class.
                        sb.Append(ob.ToXmlString(depth + 1, IsShort, sb));
                    }
                    else
                    {
                        sb.Append(this.GetCellXmlText(subName, item, depth + 1, IsShort, sb));
                    }
                }
                sb.Append(this.RightNode(depth, IsShort, managerName, sb));
            }
            else if ((list = value as IList) != null)
            {
                sb.Append(ToXmlStringE(depth, list, field.Name, IsShort, sb));
            }
            else
            {
                //一般属性
                sb.Append(this.GetCellXmlText(field.Name, value, depth, IsShort, sb));
            }
        }

        /// <summary>
        /// 打印IList和NameList相关的值
        /// </summary>
        /// <param name="depth"></param>
        /// <param name="theobj"></param>
        /// <param name="themanagerName"></param>
        /// <param name="IsShort"></param>
        /// <param name="sb"></param>
        /// <returns></returns>
        public string ToXmlStringE(int depth, ICollection theobj, string themanagerName, bool IsShort, StringBuilder sb)
        {
            // An empty collection writes nothing at all, not even its element, so the next load
            // leaves the field at its declared initial value.
            if (theobj.Count <= 0)
            {
                return "";
            }

            // A byte array is written inline as Base64 text, which SetObjectValue reads back with
            // Convert.FromBase64String.
            if (theobj.GetType() == typeof(byte[]))
            {
                this.LeftNode(depth, IsShort, themanagerName, sb);
                string thestring = Convert.ToBase64String((byte[])theobj);
                sb.Append(thestring);
                this.RightNode(depth, IsShort, themanagerName, sb);
            }
            else
            {
                this.LeftNode(depth, IsShort, themanagerName, sb);
                // Items that are neither BaseNode nor one of the five special types are left out
                // of the output.
                foreach (Object obj in theobj)
                {
                    BaseNode tn = null;
                    if ((tn = obj as BaseNode) != null)
                    {
                        sb.Append(tn.ToXmlString(depth + 1, IsShort, sb));
                    }
                    else if (obj is string || obj is Double || obj is float || obj is int || obj is Point)
                    {
                        this.SaveSpecialClass(sb, obj, depth, IsShort, blank);
                    }
                }
                this.RightNode(depth, IsShort, themanagerName, sb);
            }

            return null;
        }

        /// <summary>
        /// In short mode no indentation is written; otherwise the tab string for depth comes first.
        /// Returning null lets callers put this call inside Append chains without adding text.
        /// </summary>
        private string LeftNode(int depth, bool IsShort, string name, StringBuilder sb)
        {
            if (IsShort)
            {
                sb.Append("<").Append(name).Append(">");
            }
            else
            {
                sb.Append(XmlUtil.GetTab(depth, IsShort)).Append("<").Append(name).Append(">");
            }

            return null;
        }

        /// <summary>
        /// Only the long form adds blank after the closing tag; blank holds the line break set by
        /// ToXmlStringWithHead.
        /// </summary>
        private string RightNode(int depth, bool IsShort, string name, StringBuilder sb)
        {
            if (IsShort)
            {
                sb.Append("</").Append(name).Append(">");
            }
            else
            {
                sb.Append("</").Append(name).Append(">").Append(blank);
            }

            return null;
        }

        /// <summary>
        /// 保存前进行操作,范型的作用，执行指定类中的某个方法
        /// 什么样对象调自己，就覆盖那个里面的BeforSaveBaseNode()方法
        /// </summary>
        protected virtual void BeforSaveBaseNode()
        {
        }

        /// <summary>
        /// GetXmlText calls this after all fields of this node are written, and BeforSaveBaseNode
        /// before them. Both do nothing here.
        /// </summary>
        protected virtual void AfterSaveBaseNode()
        {
        }

        /// <summary>
        /// Builds the indented text, header included, through ToXmlStringWithHead(false) and parses
        /// it back into an XDocument.
        /// </summary>
        public XDocument ToXDocument()
        {
            #region 序列化对象为XML XDocument
            string str = this.ToXmlStringWithHead(false);
            XDocument xdoc = string.IsNullOrEmpty(str) ? null : XDocument.Parse(str);
            #endregion
            return xdoc;
        }

        /// <summary>
        /// 真正解析类中的属性专有方法
        /// </summary>
        /// <param name="depth"></param>
        /// <param name="IsShort"></param>
        /// <param name="sb"></param>
        /// <returns></returns>
        protected virtual string GetXmlText(int depth, bool IsShort, StringBuilder sb)
        {
            // GetFields returns public fields in no guaranteed order, and that order becomes the
            // element order in the output. XmlLoadOnly fields are read by Init but never written,
            // and XmlMark fields are written as attributes instead.
            IEnumerable<FieldInfo> fiList = this.GetType().GetFields()
                                                .Where(
                                                     p => !p.IsStatic &&//且不是静态属性
                                                          !p.IsNotSerialized &&//且不是不需要序列化的属性
                                                          !p.IsLiteral &&//且没有文字常量的属性
                                                          !p.IsDefined(typeof(XmlLoadOnlyAttribute), false) &&//加载类型时排除
                                                          !p.IsDefined(typeof(XmlMarkAttribute), false) // 添加属性到前面时排除
                                                    );//获得序列化的字段

            // The hooks run around the field loop, so a subclass can prepare or restore field
            // values just for the duration of the write.
            this.BeforSaveBaseNode();

            foreach (FieldInfo field in fiList)//
            {
                this.AddOneField(field, depth, IsShort, sb);
            }

            this.AfterSaveBaseNode();
            return null;
        }

        /// <summary>
        /// 获取该类型中存在的为XmlMarkAttribute特性的属性，这些特性将被添加到节点中
        /// </summary>
        /// <param name="IsShort"></param>
        /// <param name="sb"></param>
        /// <returns></returns>
        protected virtual string GetArributesText(bool IsShort, StringBuilder sb)
        {
            // Fields marked XmlMark go into the opening tag as attributes, and they are left out
            // of GetXmlText, so each field appears only once.
            IEnumerable<FieldInfo> fiList = this.GetType().GetFields()
                .Where(
                    p => !p.IsStatic &&//且不是静态属性
                         !p.IsNotSerialized &&//且不是不需要序列化的属性
                         !p.IsLiteral &&//且没有文字常量的属性
                         p.IsDefined(typeof(XmlMarkAttribute), false) // 添加属性到前面时包含
                   );

            foreach (FieldInfo field in fiList)//获得序列化的字段
            {
                // Each value is written with ToString(), strings escaped. Init's attribute loop
                // reads them back by name.
                sb.Append(this.GetAttributesXmlText(field.Name, field.GetValue(this), IsShort, sb));
            }

            return null;
        }

        /// <summary>
        /// 对XML节点进行处理
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="depth"></param>
        /// <param name="IsShort"></param>
        protected string GetCellXmlText(string name, object value, int depth, bool IsShort, StringBuilder sb)
        {
            // A null value writes no element at all.
            if (value == null) return null;

            // Strings are escaped with XmlHelper.ChangeStringToXml. Other values go through
            // StringBuilder.Append(object), which uses their current-culture ToString(), the same
            // form SetValueByTypeCode parses back.
            sb.Append(XmlUtil.GetTab(depth, IsShort)).Append(LeftNode(depth, IsShort, name, sb))
                .Append(value as string != null ? XmlHelper.ChangeStringToXml(value as string): value)
                .Append(RightNode(depth, IsShort, name, sb));

            return null;
        }

        /// <summary>
        /// 向节点中添加属性
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="IsShort"></param>
        /// <param name="sb"></param>
        protected string GetAttributesXmlText(string name, object value, bool IsShort, StringBuilder sb)
        {
            if (value == null) return null;

            // For example, a field Width holding 5 adds ` Width="5"` inside the opening tag.
            sb.Append(" ").Append(name).Append("=\"")
                .Append(value as string != null ? XmlHelper.ChangeStringToXml(value as string) : value)
                .Append("\"");

            return null;
        }

        /// <summary>
        /// 转换省文件为String
        /// </summary>
        /// <param name="IsShort"></param>
        public string ToXmlString(bool IsShort)
        {
            // Writes the root at depth 0 without a header. The line terminator is whatever blank
            // the last ToXmlStringWithHead call left, which is null before any such call.
            StringBuilder sb = new StringBuilder();
            this.ToXmlString(0, IsShort, sb);
            return sb.ToString();
        }

        /// <summary>
        /// 转换一个对象为XML格式的文件(默认节点名)
        /// </summary>
        /// <param name="depth"></param>
        /// <param name="IsShort">是否堆叠在一个文件</param>
        public string ToXmlString(int depth, bool IsShort, StringBuilder sb)
        {
            // The chain relies on left-to-right evaluation. The "<" and the tag name are appended
            // before GetArributesText runs and appends the attributes to sb. Then ">" is appended
            // before GetXmlText writes the children and RightNode closes the element.
            sb.Append(XmlUtil.GetTab(depth, IsShort)).Append("<").Append(nodeName).Append(GetArributesText(IsShort, sb))
                .Append(">").Append(GetXmlText(depth + 1, IsShort, sb)).Append(RightNode(depth, IsShort, nodeName, sb));
            return null;
        }

        /// <summary>
        /// 转换一个对象为XML格式的文件
        /// </summary>
        /// <param name="depth"></param>
        /// <param name="name"></param>
        /// <param name="IsShort"></param>
        public string ToXmlString(int depth, string name, bool IsShort, StringBuilder sb)
        {
            // Same as the overload above, but with a tag chosen by the caller; AddOneField uses it
            // to write nested nodes under their field name.
            sb.Append(XmlUtil.GetTab(depth, IsShort)).Append("<").Append(name).Append(GetArributesText(IsShort, sb))
                .Append(">").Append(GetXmlText(depth + 1, IsShort, sb)).Append(RightNode(depth, IsShort, name, sb));
            return null;
        }

        /// <summary>
        /// 转换为文本
        /// </summary>
        /// <returns></returns>
        public byte[] GetBytes()
        {
            // Produces the short form with its header and encodes it with Encoding.UTF8.GetBytes,
            // which writes no byte order mark. As a side effect, blank is left null for later
            // calls.
            return Encoding.UTF8.GetBytes(this.ToXmlStringWithHead(true));
        }

        /// <summary>
        /// 得到默认文件名
        /// </summary>
        private string GetDefaultFileName()
        {
            return defaultFileName;
        }

        protected void loadXml()
        {
            string defaultFileName = GetDefaultFileName();
            // Reloads from defaultFileName with unknown types ignored. It uses whatever the field
            // holds, which loadXml(string) sets.
            loadXml(defaultFileName, true);
        }

        /// <summary>
        /// 从文件中读取值
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="ignoreUnknown">是否忽略未知</param>
        public void loadXml(string fileName, bool ignoreUnknown = false)
        {
            // IgnoreUnknown is a static flag on ActivatorWrap, so it applies to every object
            // created during this load. It is set back to false at the end.
            ActivatorWrap.IgnoreUnknown = ignoreUnknown;
            defaultFileName = fileName;
            // syncObj is static, so all loads and saves of any BaseNode in the process run one at
            // a time.
            lock (syncObj)
            {
                // Every ".xml" in the path is replaced, so config\a.xml becomes config\a.zip. The
                // zip is read only when the xml file is missing.
                string zipFile = fileName.Replace(".xml", ".zip");
                bool bZipFile = false;
                if (!File.Exists(fileName))
                {
                    bZipFile = true;
                }

                if (!File.Exists(fileName) && !File.Exists(zipFile))
                    throw new FileNotFoundException("文件" + fileName + "不存在。");

                try
                {
                    // 清除只读时间
                    FileInfo fi = new FileInfo(fileName);
                    // The read-only flag of the xml file is cleared before reading. A zip-only
                    // file has no xml file to clear.
                    if (!bZipFile)
                        fi.Attributes = FileAttributes.Normal;

                    XmlDocument doc = new XmlDocument();
                    // CreateXmlDoc chooses between the zip and the plain file. LastChild is then
                    // treated as the root element, which skips the XML declaration in front of it.
                    doc = CreateXmlDoc(fileName);
                    // An encrypted file, xml or zip, is a single root element named
                    // xmlEncrypt.NodeNameplate. Its trimmed text is decrypted, and the result
                    // is parsed as the real document.
                    if (doc.LastChild.Name == xmlEncrypt.NodeNameplate)
                    {
                        var desText = xmlEncrypt.Decrypt(doc.LastChild.InnerText.Trim());
                        doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.LoadXml(desText);
                    }
                    //初始化
                    this.Init(doc.LastChild);
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                // The name is stored again after a successful load, so Save() without arguments
                // writes back to the same file.
                defaultFileName = fileName;
            }

            ActivatorWrap.IgnoreUnknown = false;
        }

        public void loadXmlByString(string result, bool ignoreUnknown = false)
        {
            TextReader tr = new StringReader(result);
            XmlDocument doc = new XmlDocument();
            // With XmlResolver set to null, external DTDs and entities are not fetched while
            // parsing.
            doc.XmlResolver = null;
            try
            {
                ActivatorWrap.IgnoreUnknown = ignoreUnknown;
                doc.Load(tr);
                // LastChild is the root element, after any declaration, and it fills this object
                // in place.
                this.Init(doc.LastChild);
                ActivatorWrap.IgnoreUnknown = false;
            }
            catch (Exception ex)
            {
                // Any error, whether in parsing or in field conversion, is rethrown as a plain
                // Exception carrying only the message. The original exception type and stack trace
                // are lost.
                throw new Exception(ex.Message);
            }
        }

        #region trans to / from  String

        /// <summary>
        ///  根据对象的二进制流转化为本实体
        /// </summary>
        /// <param name="Data">二进制流</param>
        /// <param name="ignoreUnknown">是否忽略未知</param>
        public void loadXml(byte[] Data, bool ignoreUnknown = false)
        {
            // The bytes are first turned into text by ByteUtil, then follow the same path as
            // loadXmlByString.
            string result = ByteUtil.GetStringFromByte(Data);
            
            loadXmlByString(result, ignoreUnknown);
        }

        public void loadUTF8Xml(byte[] Data, bool ignoreUnknown = false)
        {
            // Same as loadXml(byte[]), except that the bytes are decoded by
            // ByteUtil.GetStringFromUTF8Byte.
            string result = ByteUtil.GetStringFromUTF8Byte(Data);

            loadXmlByString(result, ignoreUnknown);
        }

        #endregion trans to / from  String

        virtual public void Save()
        {
            // Overridable entry point. The base version saves to the default file.
            Save(true);
        }

        /// <summary>
        /// 保存此对象的XML到文件
        /// </summary>
        public void Save(bool commit)
        {
            // The commit argument is not used; the object is always written to defaultFileName.
            Save(GetDefaultFileName());
        }

        /// <summary>
        /// 百变节点转换引擎
        /// </summary>
        /// <param name="IsShort"></param>
        /// <returns></returns>
        public string ToXmlStringWithHead(bool IsShort = false)
        {
            // blank is static, so setting it here changes the line terminator for every later
            // ToXmlString call on any node: a newline in the long form and nothing in the short
            // form.
            blank = IsShort ? null : Environment.NewLine;
            string main = ToXmlString(IsShort);
            // The declaration comes first, then the body built above.
            StringBuilder sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\" ?>" + blank);
            sb.Append(main);
            return sb.ToString();
        }

        /// <summary>
        /// 得到文件内容
        /// </summary>
        /// <returns></returns>
        public string GetFileText()
        {
            // Returns the raw text of defaultFileName, or an empty string if it cannot be read for
            // any reason, including a null name.
            string fileName = GetDefaultFileName();
            TextReader reader = null;
            try
            {
                reader = File.OpenText(fileName);
                return reader.ReadToEnd();
            }
            catch (Exception)
            {
                return string.Empty;
            }
            finally
            {
                if (reader != null) reader.Close();
            }
        }

        private XmlDocument CreateXmlDoc(string xmlFile)
        {
            string zipFile = xmlFile.Replace(".xml", ".zip");
            // The zip is used only when the xml file is missing and the zip exists.
            bool bZipFile = !File.Exists(xmlFile) && File.Exists(zipFile);

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            if (bZipFile)
            {
                // The zip is decompressed into a stream, and the XML document is read from that
                // stream.
                Stream stream = CompressUtil.DecompressToStream(zipFile);
                doc.Load(stream);
            }
            else
            {
                // If neither file exists, the current in-memory state is written first through
                // Save(), which uses defaultFileName, and the existence check is repeated.
                if (!File.Exists(xmlFile))
                    Save();

                if (!File.Exists(xmlFile))
                    throw new FileNotFoundException(string.Format("{0} 文件不存在。", xmlFile));

                // FileShare.Read lets other readers open the file while it is being loaded.
                using (FileStream sr = new FileStream(xmlFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    doc.Load(sr);
                }
            }
            return doc;
        }

        public void Save(string fileName)
        {
            lock (syncObj)
            {
                // The text is first written to temp.xml in the current working directory. An error
                // while building the XML therefore leaves the target file untouched.
                string newxmltext = "temp.xml";
                using (TextWriter tr = File.CreateText(newxmltext))
                {
                    tr.Write(this.ToXmlStringWithHead(false));
                    tr.Flush();
                }

                if (File.Exists(fileName))
                {
                    FileInfo fi = new FileInfo(fileName);
                    // The attribute flags' ToString() is searched, so a combination such as
                    // "ReadOnly, Archive" also matches. Setting Normal clears the read-only flag
                    // so that File.Delete can remove the file.
                    if (fi.Attributes.ToString().IndexOf("ReadOnly") != -1)
                    {
                        fi.Attributes = FileAttributes.Normal;
                    }
                    File.Delete(fileName);
                }
                // 路径不存在就创建
                string directory = Path.GetDirectoryName(fileName);
                // A bare file name has no directory part, so nothing is created for it.
                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                // The target is overwritten from the temporary file, and the temporary file is
                // removed afterwards.
                File.Copy(newxmltext, fileName, true);
                File.Delete(newxmltext);
            }
        }
        public object GetTopBaseNode()
        {
            return _GetTopBaseNode(this); ;
        }

        private object _GetTopBaseNode(IParentNode node)
        {
            // Recurses through GetParentNode until a node has no parent, and returns that node. A
            // node without a parent returns itself.
            Object obj = node.GetParentNode();
            if (obj == null)
            {
                return node;
            }
            return _GetTopBaseNode((IParentNode)obj);
        }


        /// <summary>
        /// 得到节点的描述
        /// </summary>
        /// <returns></returns>
        public virtual string GetNodeDescription()
        {
            // The base description is the short type name without its namespace.
            return this.GetType().Name;
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public virtual T Clone<T>() where T : class
        {
            // Returns null instead of throwing when the copy is not a T.
            object newObj = DeepCloneObject(this);
            return newObj as T;
        }

        /// <summary>
        /// 克隆内存对象
        /// </summary>
        /// <returns></returns>
        public virtual object Clone()
        {
            // Implements ICloneable through the same field-by-field deep copy.
            Object obj = DeepCloneObject(this);
            return obj;
        }

        /// <summary>
        /// Tag is a property backed by a protected field, so it is neither saved nor copied by
        /// Clone.
        /// </summary>
        public object Tag
        {
            get
            {
                return tag;
            }
            set
            {
                tag = value;
            }
        }

        #region IList

        /// <summary>
        /// These members return constants. Being properties, they are ignored by the field-based
        /// save and clone.
        /// </summary>
        public bool IsFixedSize
        {
            get { return false; }
        }

        /// <summary>
        /// Always 0, whatever lists the node holds.
        /// </summary>
        public int Count
        {
            get { return 0; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { return null; }
        }

        #endregion IList

        /// <summary>
        /// 边距转换器
        /// </summary>
        private static ThicknessConverter _thicknessConverter = new ThicknessConverter();

        /// <summary>
        /// 线程同步对象
        /// </summary>
        private static object syncObj = new object();
    }
}
