/*
 * Rebuilds, from a stored parameter, the rows that name the modules whose drawing items a
 * save-image module keeps with its image. GetParamUnit loads the parameter into Value, and
 * ParseValue turns each module id in it either into a row through DoAdd or, when none of that
 * module's inputs are linked, into an entry of ModuleIds. Each row is a SubData holding a module
 * selector and an item selector, whose drop-downs and trigger run named operations.
 * ButtonSelecter_SaveImageDisplayObject empties ModuleIds later.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using Apps.Interface;
using Apps.Log;
using Apps.XmlParser;
using Apps.XmlParser.ParamTab;
using Dorderix.Xml;
using VM.Controls;
using VM.Core;
using VMControls.BaseInterface;
using VMControls.Interface;
using SaveImageCs;
namespace Apps.XmlParser.ParamTab
{
    // 调用保存图像处理模块后，绑定元素
    public class AddList_SaveImage : AddList
    {
        /// <summary>
        /// Ids from Value whose inputs are all unlinked. ButtonSelecter_SaveImageDisplayObject
        /// removes each of them from the save module and then clears this list.
        /// </summary>
        public List<int> ModuleIds { get; set; } = new List<int>();

        public override string DisplayType
        {
            get
            {
                return "AddList";
            }
        }

        /// <summary>
        /// If value is not null and a row's module selector already holds it, nothing is added, so
        /// a module gets at most one row. A null value always adds a row.
        /// </summary>
        public override void DoAdd(string value = null, string hashCode = null, int moduleId = -1)
        {
            if (value != null)
            {
                foreach (SubData item in EnumEntrysA)
                {
                    var collEntrys = (from p in item.EnumEntrysA.OfType<ButtonSelecter_SaveImageDisplayObject>() where p.CurValueA == value select p).FirstOrDefault();
                    if (collEntrys != null)
                    {
                        return;
                    }
                }
            }

            ButtonSelecter_SaveImageDisplayObject select1 = new ButtonSelecter_SaveImageDisplayObject();
            select1.SetPropertyValueByNameNotrigger("CurValueA", value);

            //加载绘图条目
            select1.DropOpenSetter = new Setter {TargetName = "EnumEntrys", OperationName = "GetFrontDisplayModuleOperation", OperationParams = "circle;point;line;rect;text;outlinepoint;micropoint;coordinate;group;polygon;annularsector;LineAngle"};
            // Parent links are set as each part is built, because the operations reach their
            // target and module by walking up through GetParentNode and GetTopBaseNode.
            select1.DropOpenSetter.SetParentNode(select1);

            // 设置绘图触发器
            select1.Triggers = new ObservableCollection<object>();
            // A change of the selector's value runs SetFrontDisplayOperation.
            Trigger triggerAl = new Trigger { Property = "CurValue" };
            Setter setterAl = new Setter { OperationName = "SetFrontDisplayOperation", OperationParams = "circle;point;line;rect;text;outlinepoint;micropoint;coordinate;group;polygon;annularsector;LineAngle" };
            setterAl.CreatOperateInstance();
            triggerAl.Setters = new ObservableCollection<object>();
            triggerAl.Setters.Add(setterAl);
            setterAl.SetParentNode(triggerAl);
            select1.Triggers.Add(triggerAl);
            triggerAl.SetParentNode(select1);
            if (moduleId > -1)
            {
                select1.ModuleId = moduleId;
            }

            // GetModuleDisplayList_FrontDisplayOperation lists its items from the module selector
            // in this same SubData.
            ButtonSelecter_Edit_DisplayObject select2 = new ButtonSelecter_Edit_DisplayObject();
            select2.DropOpenSetter = new Setter { TargetName = "EnumEntrys", OperationName = "GetModuleDisplayList_FrontDisplayOperation", OperationParams = "circle;point;line;rect;text;outlinepoint;micropoint;coordinate;group;polygon;annularsector;LineAngle" };
            select2.DropOpenSetter.SetParentNode(select2);

            SubData subData = new SubData();
            subData.EnumEntrysA = new ObservableCollection<object>();
            subData.EnumEntrysA.Add(select1);
            subData.EnumEntrysA.Add(select2 );
            select1.SetParentNode(subData);
            select2.SetParentNode(subData);
            subData.SetParentNode(this);
            this.EnumEntrysA.Add(subData);
        }

        /// <summary>
        /// Returns 0 on success, or -1 with the error logged when reading or parsing throws.
        /// </summary>
        public override int GetParamUnit()
        {
            try
            {
                IUserStringData moduleInfo = this.GetModuleTagInfo();
                Value = moduleInfo[ComName];
                LogHelper.objLog.Info("ComName：" + ComName + " Value--" + Value);
                ParseValue();
                return 0;
            }
            catch (Exception ex)
            {
                LogHelper.Error("获取参数：" + ComName + "失败：" + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// 解析参数(根据模块获取输出参数)
        /// </summary>
        private void ParseValue()
        {
            // An empty Value, or a tab that is not under a module-owned AlgorithmTabRoot, leaves
            // both collections empty.
            ModuleIds.Clear();
            EnumEntrysA.Clear();
            string[] moduleIndics;
            if(string.IsNullOrEmpty(Value))
            {
                return;
            }
            else if((this.GetTopBaseNode() is AlgorithmTabRoot) == false)
            {
                return;
            }
            else if(((this.GetTopBaseNode() as AlgorithmTabRoot).Owner as VmModule) == null)
            {
                return;
            }
            else
            {
                VmModule parentModule = (this.GetTopBaseNode() as AlgorithmTabRoot).Owner as VmModule;
                // For example, "3 7 x" handles ids 3 and 7; x does not parse and is skipped.
                moduleIndics = Value.Split(' ');
                StringBuilder sb = new StringBuilder();
                foreach (var indic in moduleIndics)
                {
                    int moduleId = -1;
                    if(!int.TryParse(indic, out moduleId))
                    {
                        continue;
                    }
                    VmModule module = (parentModule.Root as VmModuleSet).GetModuleByID((uint)moduleId);
                    var outputs = parentModule.Inputs.Where(p => p.Name.StartsWith("%" + moduleId + "_")).ToList();
                    // Inputs named "%7_..." belong to module 7. If all are linked, which also
                    // holds when there are none, a row is added. If none are linked, only the id
                    // is recorded. A mix adds a row and is logged as incomplete. An id not found
                    // in the module set gets no row.
                    if (outputs.All(p => p.RelateIO != null))
                    {
                        if (module == null)
                            continue;
                        DoAdd(module.GetIdName());
                    }
                    else if (outputs.All(p => p.RelateIO == null))
                    {
                        ModuleIds.Add(moduleId);
                    }
                    else
                    {
                        if (module == null)
                            continue;
                        sb.Append(module.ID + module.StrModuleName + ";");
                        DoAdd(module.GetIdName());
                    }
                }
                var tmp = sb.ToString();
                if (!string.IsNullOrEmpty(tmp))
                {
                    tmp = Localization.AppLocalizationService.GetLang("Module ID") + ":" + tmp + "数据订阅不完整，需重新订阅";
                    LogHelper.Info(tmp);                }
            }
        }
    }
}
