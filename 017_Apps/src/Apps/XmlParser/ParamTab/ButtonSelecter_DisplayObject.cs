/*
 * A read-only drop-down selector that keeps the chosen module path in CurValueA; clicks set the
 * value and Delete clears it.
 */
using Apps.Interface;
using Apps.UIHelper.Extern;
using Apps.XmlParser;
using VMControls.Interface;
using Apps.XmlParser.ParamTab;
using VM.Core;
using Dorderix.Xml;
using System.Windows.Controls;
using VMControls.BaseInterface;

namespace Apps.XmlParser.ParamTab
{
    public class ButtonSelecter_DisplayObject : ButtonSelecter, IDelete
    {
        // 模块Id号
        public int ModuleId { get; set; } = -1;

        public override bool ReadOnlyA
        {
            get
            {
                return true;
            }
        }

        public override string DisplayType
        {
            get
            {
                return "ButtonSelecter_sub";
            }
        }

        /// <summary>
        /// A parameter node gives its DisplayFullNameA. A Holder whose target prints as "null"
        /// clears the value, and a Holder holding a module gives that module's id-name. Any other
        /// non-null parameter only closes the drop-down, and a null one does nothing.
        /// </summary>
        protected override void ClickCommandExecute(ObjectEventArgs e)
        {
            if (e.Param != null)
            {
                if (e.Param is BaseParamNode)
                {
                    string tmp = (e.Param as BaseParamNode).GetPropertyValueByName("DisplayFullNameA").ToString();
                    CurValueA = tmp;
                }
                else if (e.Param is Holder && (e.Param as Holder).HolderTarget != null)
                {
                    if ((e.Param as Holder).HolderTarget.ToString() == "null")
                    {
                        CurValueA = null;
                    }
                    else if((e.Param as Holder).HolderTarget is VmModule)
                    {
                        var tmp = VmModuleExtern.GetIdName((e.Param as Holder).HolderTarget as VmModule);
                        CurValueA = tmp;
                    }
                }
                IsDropDownOpen = false;
            }
        }

        public void Delete()
        {
            CurValueA = null;
        }
    }
}
