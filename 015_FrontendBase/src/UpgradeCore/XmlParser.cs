/*
 * Converts a legacy XML view, a tree of Object elements that each carry a type attribute and
 * Property children, into a XAML document whose control elements live in the FrontendUI.WPF
 * controls namespace. The Obsolete overloads check whether a document has an Object root.
 * UpgradeToXAML drives Upgrade, which checks the root again and hands it to UpgradeNode.
 * UpgradeNode maps the type attribute through _typeMap to an element name, copies the mapped
 * properties through UpdateProperty using the matching _propertyeMap table, and then recurses into
 * the child Objects. The source and result documents are kept in the xmlDocument and xamlDocument
 * fields, which each call overwrites, so they only ever describe the latest call.
 */
using System;
using System.IO;
using System.Collections.Generic;

using System.Xml.Linq;
using System.Text.RegularExpressions;
using System.Linq;
using System.Drawing;
using VM.Utility;

namespace Frontend.Base.UpgradeCore
{
    /// <summary>
    /// 解析Xml视图文件并升级
    /// </summary>
    public class XmlParser
    {
        /// <summary>
        /// Returns true only when the document and its root exist and the root's ElementName() is
        /// "Object". A null document or root gives false without touching any field. Otherwise the
        /// document is stored in xmlDocument whatever the answer is.
        /// </summary>
        public bool Obsolete(XDocument xDocument)
        {
            if (xDocument == null || xDocument.Root == null)
                return false;
            xmlDocument = xDocument;
            var rootElement = xmlDocument.Root;
            if (rootElement != null)
                if (rootElement.ElementName() != "Object")
                    return false;
            return true;
        }

        /// <summary>
        /// Any failure while loading, such as malformed XML or a read error, is swallowed and
        /// reported as false instead of being thrown. Loading reads the stream forward, so the same
        /// stream must be rewound before it is passed to UpgradeToXAML afterwards.
        /// </summary>
        public bool Obsolete(Stream stream)
        {
            try
            {
                return Obsolete(XDocument.Load(stream));
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// The stream is loaded outside any try block. Malformed XML therefore throws to the caller
        /// here, instead of giving null and an info message as the XDocument overload does.
        /// </summary>
        public XDocument UpgradeToXAML(Stream stream, out string info)
        {
            info = string.Empty;
            var document = XDocument.Load(stream);
            return UpgradeToXAML(document, out info);
        }
        /// <summary>
        /// Returns the new XAML document on success, with info left empty. On failure it returns
        /// null, and info holds the localized failure text followed by the exception message. Every
        /// exception from the upgrade ends up here, including an unknown type attribute, so a
        /// single bad node throws away the whole result.
        /// </summary>
        public XDocument UpgradeToXAML(XDocument document, out string info)
        {
            info = string.Empty;
            try
            {
                xmlDocument = document;
                // A fresh document is made for each call so that nodes from an earlier conversion
                // never carry over. UpgradeNode adds the root element to it.
                xamlDocument = new XDocument();
                Upgrade();
            }
            catch (Exception e)
            {
                info += $"{ResourceHelper.FindResoure("升级失败")}:{e.Message}";
                return null;
            }

            return xamlDocument;
        }
        /// <summary>
        /// Throws when the root is not an Object element. The exception carries the localized
        /// format-error text, and UpgradeToXAML turns it into info.
        /// </summary>
        private void Upgrade()
        {
            var rootElement = xmlDocument.Root;
            if (rootElement.ElementName() != "Object") throw new Exception(ResourceHelper.FindResoure("文件格式错误"));
            UpgradeNode(rootElement, null);
        }

        /// <summary>
        /// Creates the XAML element for one source Object and attaches it under xamlParent, or
        /// makes it the document root when xamlParent is null. It then fills in the element's
        /// attributes and recurses into the source's child Objects, passing the new element as
        /// their parent.
        /// </summary>
        private void UpgradeNode(XElement source, XElement xamlParent)
        {
            var key = GetTypeName(source);
            // The indexer throws KeyNotFoundException for a type string that _typeMap does not
            // list, and ArgumentNullException when GetTypeName gives null; either one aborts the
            // whole upgrade. For example, the type "FrontedUI.Controls.StatusControl, ..." gives
            // the element name WorkStatusControl.
            var xType = _typeMap[key];
            XElement xamlElement = null;//新建一个的XamlElement
            // The name is built in the _controls namespace, so the element serializes with the
            // controls prefix that is declared on the root.
            xamlElement = new XElement(_controls + xType);

            if (xamlParent == null)//第一个节点作为根节点
            {
                // Only the root declares namespaces: the controls prefix, the default WPF
                // presentation namespace, and the x, d and mc prefixes. All descendant elements
                // inherit these declarations.
                xamlElement.Add(new XAttribute(XNamespace.Xmlns + "controls", _controls));
                xamlElement.Add(new XAttribute("xmlns", "http://schemas.microsoft.com/winfx/2006/xaml/presentation"));
                xamlElement.Add(new XAttribute(XNamespace.Xmlns + "x", _x));
                xamlElement.Add(new XAttribute(XNamespace.Xmlns + "d", _d));
                xamlElement.Add(new XAttribute(XNamespace.Xmlns + "mc", _mc));
                xamlDocument.Add(xamlElement);
            }
            else
            {
                // Child controls get Left and Top alignment. The Margin written from Location has
                // zero right and bottom parts, so with this alignment it offsets the control from
                // the parent's top-left corner.
                xamlParent.Add(xamlElement);
                xamlElement.Add(new XAttribute("HorizontalAlignment", "Left"));
                xamlElement.Add(new XAttribute("VerticalAlignment", "Top"));
            }

            // Every key of _typeMap also appears in _propertyeMap, so this lookup succeeds
            // whenever the type lookup above has succeeded.
            var propertyMapInfos = _propertyeMap[GetTypeName(source)];//找到属性映射表
            var properties = GetProperties(source);
            UpdateProperty(properties, xamlElement, propertyMapInfos);
            var objects = GetObjects(source);
            // Children are visited from last to first and each one is appended, so the XAML
            // children come out in reverse source order. Source Objects A, B, C become C, B, A.
            for (int i = objects.Length - 1; i >= 0; i--)//递归更新子节点属性
            {
                var o = objects[i];
                UpgradeNode(o, xamlElement);
            }
        }

        /// <summary>
        /// Writes one attribute on targetElement for each Property element that has content, has a
        /// name found in pmap, and converts to a non-empty value. Anything else is skipped without
        /// a message. Only the first pmap entry with a matching SourceName is used. Two source
        /// properties with the same name make Add throw, because an element cannot hold two
        /// attributes with one name, and that fails the whole upgrade.
        /// </summary>
        private void UpdateProperty(XElement[] properties, XElement targetElement, List<PropertyMapInfo> pmap)
        {
            foreach (var p in properties)//根据属性映射给一个新控制的属性赋值
            {
                // IsEmpty is true only for an element with no content at all, such as a
                // self-closing Property. An element holding an empty text node passes this check
                // and is dropped later by the empty-value check.
                if (p.IsEmpty)
                {
                    continue;
                }
                // GetName reads the name attribute. A Property without that attribute, or with a
                // name the table lacks, finds no entry and is ignored.
                var m = pmap.FirstOrDefault(s => s.SourceName == GetName(p));
                if (m == null)
                {
                    continue;
                }

                string value = null;
                switch (m.Type)
                {
                    case PropertyMapInfo.ValueType.String:
                    case PropertyMapInfo.ValueType.Binary:
                        // String and Binary text is copied unchanged. For example, a PicBox's
                        // Image property goes to ImageData as is.
                        value = p.Value;
                        break;
                    case PropertyMapInfo.ValueType.Color:
                        try
                        {
                            if (string.IsNullOrEmpty(p.Value))
                            {
                                // A blank color moves on to the next property, so the attribute
                                // stays unset.
                                continue;
                            }
                            // ColorConverter parses the legacy text into a Color,
                            // ColorTranslator.ToHtml renders it back, and only a result matching
                            // HexColorPattern is kept. An unnamed color with red 255, green 128
                            // and blue 0 becomes "#FF8000". A result in name form fails the
                            // pattern and is dropped. Text the converter rejects is also dropped,
                            // because the catch swallows the error. The six-digit form carries no
                            // alpha.
                            var hexColor = ColorTranslator.ToHtml((Color)_colorConverter.ConvertFrom(p.Value));
                            if (Regex.IsMatch(hexColor, HexColorPattern)) value = hexColor;
                        }
                        catch
                        {
                        }
                        break;
                    case PropertyMapInfo.ValueType.Margin:
                        try
                        {
                            // Location "12, 34" splits into 12 and 34, since int.Parse allows the
                            // surrounding spaces, and becomes the margin "12,34,0,0". Fewer than
                            // two numbers, or any part that is not an integer, throws inside the
                            // try and leaves Margin out. Numbers after the second are ignored.
                            var ms = p.Value.Trim().Split(',').Select(int.Parse).ToArray();
                            value = $"{ms[0]},{ms[1]},0,0";
                        }
                        catch
                        {
                        }
                        break;
                    case PropertyMapInfo.ValueType.TableData:
                        try
                        {
                            // Each child of the Columns property holds Base64 text of an XML
                            // fragment. Each one is decoded, parsed and deserialized into the
                            // namespace-level DataColumnItem, and children without content are
                            // skipped.
                            var elements = p.Elements();
                            var dataColumns = new List<Frontend.Base.UpgradeCore.DataColumnItem>();
                            foreach (var item in elements)
                            {
                                if (item.IsEmpty)
                                {
                                    continue;
                                }
                                var bytes = Convert.FromBase64String(item.Value);
                                using (var mStream = new MemoryStream(bytes))
                                {
                                    dataColumns.Add(SerializationHelper.DeSerialization(typeof(Frontend.Base.UpgradeCore.DataColumnItem), XElement.Load(mStream)) as Frontend.Base.UpgradeCore.DataColumnItem);
                                }
                            }
                            // Each decoded column is copied into the nested DataColumnItem, with
                            // Name becoming ColumnName. The list is then serialized to XML and
                            // Base64-encoded to form the ColumnsData value. Any of the following
                            // is caught and drops the whole attribute: bad Base64, XML that cannot
                            // be parsed, or a result that is not a DataColumnItem, where the
                            // as-cast gives null and reading Name throws.
                            value = Base64Helper.String2Base64(SerializationHelper.ToXml(dataColumns.Select(d => new DataColumnItem { ColumnName = d.Name, BindingPath = d.BindingPath, ValueType = d.ValueType }).ToList(), true));
                        }
                        catch
                        {
                        }
                        break;
                    case PropertyMapInfo.ValueType.ImageData:
                        try
                        {
                            var elements = p.Elements();
                            var moduleRoiDatas = new List<ModuleRoiData>();
                            foreach (var item in elements)
                            {
                                if (item.IsEmpty)
                                {
                                    continue;
                                }
                                var bytes = Convert.FromBase64String(item.Value);
                                using (var mStream = new MemoryStream(bytes))
                                {
                                    moduleRoiDatas.Add(SerializationHelper.DeSerialization(typeof(ModuleRoiData), XElement.Load(mStream)) as ModuleRoiData);
                                }
                            }
                        }
                        catch
                        {
                        }
                        break;
                    case PropertyMapInfo.ValueType.OKNGData:
                        // Style properties are containers. A Property with child elements is
                        // expanded through the table keyed by its own name, and the prefixed
                        // attributes such as OKFont or NGBackColor are written straight onto the
                        // control. The lookup always finds a table, because OKStyle and NGStyle
                        // are the only entries of this type and the name already matched their
                        // SourceName. The container itself leaves value null, so no OKStyle or
                        // NGStyle attribute is written.
                        if (p.HasElements)
                        {
                            var targetName = GetName(p);
                            var childPmap = _propertyeMap[targetName];
                            var childProps = GetProperties(p);
                            UpdateProperty(childProps, targetElement, childPmap);
                        }
                        break;
                }
                // A null value comes from a skipped branch or a swallowed conversion error, and an
                // empty one from an empty text node. In either case no attribute is written.
                if (string.IsNullOrEmpty(value))
                {
                    continue;
                }
                targetElement.Add(new XAttribute(m.TargetName, value));
            }
        }

        private string GetName(XElement element)
        {
            // Returns null when GetAttribute gives null for a missing name attribute, and
            // UpdateProperty then finds no map entry.
            var nameAttibute = element.GetAttribute("name"); return nameAttibute?.Value;
        }

        private string GetTypeName(XElement element)
        {
            var nameAttibute = element.GetAttribute("type");
            return nameAttibute?.Value;
        }

        private XElement[] GetProperties(XElement element)
        {
            // Returns only direct children named Property in no namespace. Nested style properties
            // are therefore reached solely through the OKNGData recursion.
            return element.Elements("Property").ToArray();
        }

        private XElement[] GetObjects(XElement element)
        {
            // Returns only direct Object children. Deeper Objects are reached by the recursion in
            // UpgradeNode.
            return element.Elements("Object").ToArray();
        }


        /// <summary>
        /// Namespace of every generated control element. UpgradeNode declares it on the root under
        /// the controls prefix.
        /// </summary>
        private readonly XNamespace _controls = "clr-namespace:FrontendUI.WPF.Controls;assembly=FrontendUI.WPF";
        private readonly XNamespace _x = "http://schemas.microsoft.com/winfx/2006/xaml";
        private readonly XNamespace _d = "http://schemas.microsoft.com/expression/blend/2008";
        private readonly XNamespace _mc = "http://schemas.openxmlformats.org/markup-compatibility/2006";

        /// <summary>
        /// A single System.Drawing converter shared by every Color property of every node.
        /// </summary>
        private ColorConverter _colorConverter = new ColorConverter();

        /// <summary>
        /// Accepts "#" followed by exactly 3 or 6 hex digits, such as "#FF8000" or "#F80". An
        /// eight-digit form with alpha, or a color name, fails.
        /// </summary>
        private const string HexColorPattern = "^#([a-fA-F\\d]{3}|[a-fA-F\\d]{6})$";
        /// <summary>
        /// Source view, set by Obsolete and UpgradeToXAML. Upgrade reads its root.
        /// </summary>
        private XDocument xmlDocument;
        /// <summary>
        /// The result under construction. It is replaced on each UpgradeToXAML call and returned on
        /// success.
        /// </summary>
        private XDocument xamlDocument;

        /// <summary>
        /// Keys are the assembly-qualified type strings exactly as they appear in a source type
        /// attribute, compared case-sensitively. Values are the local names of the generated
        /// control elements.
        /// </summary>
        private readonly Dictionary<string, string> _typeMap = new Dictionary<string, string>()
        {
            {"FrontedUI.Controls.RootControl, FrontedUI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "Root"},
            {"FrontedUI.Controls.GroupBox, FrontedUI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "GroupBox"},
            {"FrontedUI.Controls.PicBox, FrontedUI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "PicBox"},
            {"FrontedUI.Controls.NumbericParamSetter, FrontedUI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "NumbericParamControl"},
            {"FrontedUI.Controls.BooleanParamSetter, FrontedUI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "BooleanParamControl"},
            {"FrontedUI.Controls.CommandButton, FrontedUI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "CommandButton"},
            {"FrontedUI.Controls.TableControl, FrontedUI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "TableControl"},
            {"FrontedUI.Controls.Label, FrontedUI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "Label"},
            {"FrontedUI.Controls.OKNGControl, FrontedUI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "OKNGControl"},
            {"FrontedUI.Controls.StatusControl, FrontedUI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "WorkStatusControl"},
            {"FrontedUI.Controls.ImageControlWPF, FrontedUI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "ImageControl"},
            {"FrontedUI.Controls.ControllerButtons, FrontedUI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "Controller"}
        };

        /// <summary>
        /// Besides the twelve control keys, it holds the OKStyle and NGStyle tables, which
        /// UpdateProperty reaches only by recursion for OKNGData properties. Each entry's Type
        /// chooses the conversion branch, and its TargetName becomes the attribute name.
        /// </summary>
        private readonly Dictionary<string, List<PropertyMapInfo>> _propertyeMap = new Dictionary<string, List<PropertyMapInfo>>()//id map“，key是旧的控件name，Value是属性的对应表，其中属性名对应、类型改变都得修改
        {
            {
                "FrontedUI.Controls.RootControl, FrontedUI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", new List<PropertyMapInfo>()
                {
                    new PropertyMapInfo() {SourceName = "Title", TargetName = "Title" },
                    new PropertyMapInfo() {SourceName = "HeaderBrush", TargetName = "HeaderBrush" , Type=PropertyMapInfo.ValueType.Color},
                    new PropertyMapInfo() {SourceName = "Size", TargetName = "Size" },
                    new PropertyMapInfo() {SourceName = "BackColor", TargetName = "Background", Type=PropertyMapInfo.ValueType.Color }
                }
            },
            {
                "FrontedUI.Controls.GroupBox, FrontedUI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", new List<PropertyMapInfo>()
                {
                    new PropertyMapInfo() {SourceName = "Size", TargetName = "Size" },
                    new PropertyMapInfo() {SourceName = "Location", TargetName = "Margin", Type=PropertyMapInfo.ValueType.Margin },
                    new PropertyMapInfo() {SourceName = "FitToParent", TargetName = "FitSize" },
                    new PropertyMapInfo() {SourceName = "BackColor", TargetName = "Background" , Type=PropertyMapInfo.ValueType.Color},
                    new PropertyMapInfo() {SourceName = "Text", TargetName = "Header"  },
                    new PropertyMapInfo() {SourceName = "Font", TargetName = "Font"  },
                    new PropertyMapInfo() {SourceName = "ForeColor", TargetName = "Foreground" , Type=PropertyMapInfo.ValueType.Color}
                }
            },
            {
                "FrontedUI.Controls.PicBox, FrontedUI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", new List<PropertyMapInfo>()
                {
                    new PropertyMapInfo() {SourceName = "Size", TargetName = "Size" },
                    new PropertyMapInfo() {SourceName = "Location", TargetName = "Margin", Type=PropertyMapInfo.ValueType.Margin },
                    new PropertyMapInfo() {SourceName = "FitToParent", TargetName = "FitSize" },
                    new PropertyMapInfo() {SourceName = "BackColor", TargetName = "Background" , Type=PropertyMapInfo.ValueType.Color},
                    new PropertyMapInfo() {SourceName = "BorderColor", TargetName = "BorderBrush" , Type=PropertyMapInfo.ValueType.Color},
                    new PropertyMapInfo() {SourceName = "Image", TargetName = "ImageData", Type=PropertyMapInfo.ValueType.Binary }
                }
            },
            {
                "FrontedUI.Controls.NumbericParamSetter, FrontedUI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", new List<PropertyMapInfo>()
                {
                    new PropertyMapInfo() {SourceName = "Size", TargetName = "Size" },
                    new PropertyMapInfo() {SourceName = "Location", TargetName = "Margin", Type=PropertyMapInfo.ValueType.Margin },
                    new PropertyMapInfo() {SourceName = "FitToParent", TargetName = "FitSize" },
                    new PropertyMapInfo() {SourceName = "ParamType", TargetName = "ParamType"   },
                    new PropertyMapInfo() {SourceName = "BindingPath", TargetName = "BindingPath"  },
                    new PropertyMapInfo() {SourceName = "BackColor", TargetName = "Background" , Type=PropertyMapInfo.ValueType.Color},
                    new PropertyMapInfo() {SourceName = "Font", TargetName = "Font"  },
                    new PropertyMapInfo() {SourceName = "ForeColor", TargetName = "Foreground" , Type=PropertyMapInfo.ValueType.Color}
                }
            },
            {
                "FrontedUI.Controls.BooleanParamSetter, FrontedUI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", new List<PropertyMapInfo>()
                {
                    new PropertyMapInfo() {SourceName = "Size", TargetName = "Size" },
                    new PropertyMapInfo() {SourceName = "Location", TargetName = "Margin", Type=PropertyMapInfo.ValueType.Margin },
                    new PropertyMapInfo() {SourceName = "FitToParent", TargetName = "FitSize" },
                    new PropertyMapInfo() {SourceName = "BindingPath", TargetName = "BindingPath"  }
                }
            },
            {
                "FrontedUI.Controls.CommandButton, FrontedUI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", new List<PropertyMapInfo>()
                {
                    new PropertyMapInfo() {SourceName = "Size", TargetName = "Size" },
                    new PropertyMapInfo() {SourceName = "Location", TargetName = "Margin", Type=PropertyMapInfo.ValueType.Margin },
                    new PropertyMapInfo() {SourceName = "FitToParent", TargetName = "FitSize" },
                    new PropertyMapInfo() {SourceName = "CommandType", TargetName = "CommandType" },
                    new PropertyMapInfo() {SourceName = "BindingPath", TargetName = "BindingPath"  },
                    new PropertyMapInfo() {SourceName = "BackColor", TargetName = "Background" , Type=PropertyMapInfo.ValueType.Color},
                    new PropertyMapInfo() {SourceName = "Content", TargetName = "Text"  },
                    new PropertyMapInfo() {SourceName = "CornerRadius", TargetName = "CornerRadius"  },
                    new PropertyMapInfo() {SourceName = "Font", TargetName = "Font"  },
                    new PropertyMapInfo() {SourceName = "ForeColor", TargetName = "Foreground" , Type=PropertyMapInfo.ValueType.Color}
                }
            },
            {
                "FrontedUI.Controls.TableControl, FrontedUI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", new List<PropertyMapInfo>()
                {
                    new PropertyMapInfo() {SourceName = "ColumnCout", TargetName = "ColumnCout" },
                    new PropertyMapInfo() {SourceName = "RowCount", TargetName = "RowCount"  },
                    new PropertyMapInfo() {SourceName = "Columns", TargetName = "ColumnsData",Type=PropertyMapInfo.ValueType.TableData },
                    new PropertyMapInfo() {SourceName = "Size", TargetName = "Size" },
                    new PropertyMapInfo() {SourceName = "Location", TargetName = "Margin", Type=PropertyMapInfo.ValueType.Margin },
                    new PropertyMapInfo() {SourceName = "FitToParent", TargetName = "FitSize" },
                    new PropertyMapInfo() {SourceName = "BorderColor", TargetName = "BorderBrush" , Type=PropertyMapInfo.ValueType.Color},
                    new PropertyMapInfo() {SourceName = "BackColor", TargetName = "Background" , Type=PropertyMapInfo.ValueType.Color},
                    new PropertyMapInfo() {SourceName = "Font", TargetName = "Font"  },
                    new PropertyMapInfo() {SourceName = "ForeColor", TargetName = "Foreground" , Type=PropertyMapInfo.ValueType.Color}
                }
            },
            {
                "FrontedUI.Controls.Label, FrontedUI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", new List<PropertyMapInfo>()
                {
                    new PropertyMapInfo() {SourceName = "Location", TargetName = "Margin", Type=PropertyMapInfo.ValueType.Margin },
                    new PropertyMapInfo() {SourceName = "ValueType", TargetName = "ValueType"   },
                    new PropertyMapInfo() {SourceName = "BindingPath", TargetName = "BindingPath"  },
                    new PropertyMapInfo() {SourceName = "Text", TargetName = "Text" },
                    new PropertyMapInfo() {SourceName = "Format", TargetName = "Format"  },
                    new PropertyMapInfo() {SourceName = "Font", TargetName = "Font"  },
                    new PropertyMapInfo() {SourceName = "ForeColor", TargetName = "Foreground" , Type=PropertyMapInfo.ValueType.Color}
                }
            },
            {
                "FrontedUI.Controls.OKNGControl, FrontedUI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", new List<PropertyMapInfo>()
                {
                    new PropertyMapInfo() {SourceName = "Size", TargetName = "Size" },
                    new PropertyMapInfo() {SourceName = "Location", TargetName = "Margin", Type=PropertyMapInfo.ValueType.Margin },
                    new PropertyMapInfo() {SourceName = "FitToParent", TargetName = "FitSize" },
                    new PropertyMapInfo() {SourceName = "BindingPath", TargetName = "BindingPath"  },
                    new PropertyMapInfo() {SourceName = "OKStyle", TargetName = "OKStyle"  ,Type=PropertyMapInfo.ValueType.OKNGData},
                    new PropertyMapInfo() {SourceName = "NGStyle", TargetName = "NGStyle"  ,Type=PropertyMapInfo.ValueType.OKNGData}
                }
            },
            {
                "FrontedUI.Controls.StatusControl, FrontedUI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", new List<PropertyMapInfo>()
                {
                    new PropertyMapInfo() {SourceName = "Size", TargetName = "Size" },
                    new PropertyMapInfo() {SourceName = "Location", TargetName = "Margin", Type=PropertyMapInfo.ValueType.Margin },
                    new PropertyMapInfo() {SourceName = "FitToParent", TargetName = "FitSize" },
                    new PropertyMapInfo() {SourceName = "CornerRadius", TargetName = "CornerRadius"  },
                    new PropertyMapInfo() {SourceName = "RunColor", TargetName = "BusyBackColor", Type=PropertyMapInfo.ValueType.Color },
                    new PropertyMapInfo() {SourceName = "RunForeColor", TargetName = "BusyForeColor" , Type=PropertyMapInfo.ValueType.Color},
                    new PropertyMapInfo() {SourceName = "StopColor", TargetName = "FreeBackColor", Type=PropertyMapInfo.ValueType.Color },
                    new PropertyMapInfo() {SourceName = "StopForeColor", TargetName = "FreeForeColor", Type=PropertyMapInfo.ValueType.Color }
                }
            },
            {
                "FrontedUI.Controls.ImageControlWPF, FrontedUI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", new List<PropertyMapInfo>()
                {
                    new PropertyMapInfo() {SourceName = "Size", TargetName = "Size" },
                    new PropertyMapInfo() {SourceName = "Location", TargetName = "Margin", Type=PropertyMapInfo.ValueType.Margin },
                    new PropertyMapInfo() {SourceName = "FitToParent", TargetName = "FitSize" },
                    new PropertyMapInfo() {SourceName = "BindingPath", TargetName = "BindingPath"  },
                    new PropertyMapInfo() {SourceName = "RoiBinding", TargetName = "Graphics",Type=PropertyMapInfo.ValueType.ImageData },
                    new PropertyMapInfo() {SourceName = "BackColor", TargetName = "Background" , Type=PropertyMapInfo.ValueType.Color},
                    new PropertyMapInfo() {SourceName = "BorderColor", TargetName = "BorderBrush", Type=PropertyMapInfo.ValueType.Color }
                }
            },
            {
                "FrontedUI.Controls.ControllerButtons, FrontedUI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", new List<PropertyMapInfo>()
                {
                    new PropertyMapInfo() {SourceName = "Size", TargetName = "Size" },
                    new PropertyMapInfo() {SourceName = "Location", TargetName = "Margin", Type=PropertyMapInfo.ValueType.Margin },
                    new PropertyMapInfo() {SourceName = "FitToParent", TargetName = "FitSize" },
                    new PropertyMapInfo() {SourceName = "ButtonColor", TargetName = "ButtonColor" , Type=PropertyMapInfo.ValueType.Color},
                    new PropertyMapInfo() {SourceName = "BorderColor", TargetName = "BorderBrush" , Type=PropertyMapInfo.ValueType.Color},
                    new PropertyMapInfo() {SourceName = "FillColor", TargetName = "IconColor" , Type=PropertyMapInfo.ValueType.Color}
                }
            },
            {
                "OKStyle", new List<PropertyMapInfo>()
                {
                    new PropertyMapInfo() {SourceName = "Font", TargetName = "OKFont"  },
                    new PropertyMapInfo() {SourceName = "FontColor", TargetName = "OKForeColor" , Type=PropertyMapInfo.ValueType.Color},
                    new PropertyMapInfo() {SourceName = "DisplayText", TargetName = "OKContent"  },
                    new PropertyMapInfo() {SourceName = "BorderColor", TargetName = "OKBorderColor" , Type=PropertyMapInfo.ValueType.Color},
                    new PropertyMapInfo() {SourceName = "FillBrush", TargetName = "OKBackColor" , Type=PropertyMapInfo.ValueType.Color},
                    new PropertyMapInfo() {SourceName = "Thickness", TargetName = "OKBorderThickness"  }
                }
            },
            {
                "NGStyle", new List<PropertyMapInfo>()
                {
                    new PropertyMapInfo() {SourceName = "Font", TargetName = "NGFont"  },
                    new PropertyMapInfo() {SourceName = "FontColor", TargetName = "NGForeColor" , Type=PropertyMapInfo.ValueType.Color},
                    new PropertyMapInfo() {SourceName = "DisplayText", TargetName = "NGContent"  },
                    new PropertyMapInfo() {SourceName = "BorderColor", TargetName = "NGBorderColor" , Type=PropertyMapInfo.ValueType.Color},
                    new PropertyMapInfo() {SourceName = "FillBrush", TargetName = "NGBackColor" , Type=PropertyMapInfo.ValueType.Color},
                    new PropertyMapInfo() {SourceName = "Thickness", TargetName = "NGBorderThickness"  }
                }
            }
        };

        /// <summary>
        ///  模块视图解析
        /// </summary>
        public class ModuleRoiData
        {
        }

        /// <summary>
        /// 数据源配置视图解析
        /// </summary>
        public class DataColumnItem
        {
            /// <summary>
            /// Filled from the Name of each decoded legacy column. Together with ValueType and
            /// BindingPath it forms the ColumnsData payload.
            /// </summary>
            public string ColumnName { get; set; }
            public string ValueType { get; set; }
            public string BindingPath { get; set; }
        }

    }
}
