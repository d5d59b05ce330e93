/*
 * Setter nodes find a named target item in the parameter tree and apply an operation and a
 * property value to it. Init must run first: it looks for the target in the nearest enclosing
 * Category, then in the whole tree, and lets the operation record its original value. Operate then
 * runs the operation with split parameters and writes Value to the target through a by-name
 * property setter. Three small interfaces declare contracts for commands, checks and dynamic
 * inputs and outputs.
 */
using System;
using System.Linq;
using Dorderix.Xml;
using System.Windows;
using Apps.Localization;

namespace Apps.XmlParser.ParamTab
{
    public class Setter : BaseNode
    {
        // Note : Add Attributes just above the class/members
        public String TargetName;
        public String TargetNameA
        {
            get { return TargetName; }
            set { TargetName = value; }
        }

        /// <summary>
        /// Stays null until Init finds a match, and Operate skips the property write while it is
        /// null.
        /// </summary>
        NameValueItem _TargetObj = null;
        /// <summary>
        /// 目标对象
        /// </summary>
        public NameValueItem TargetObj
        {
            get { return _TargetObj; }
            set { _TargetObj = value; }
        }

        public string OperationName;
        public String OperationNameA
        {
            get { return OperationName; }
            set { OperationName = value; }
        }

        public string OperationParams;
        public String OperationParamsA
        {
            get { return OperationParams; }
            set { OperationParams = value; }
        }
        public string PropertyName;
        public String PropertyNameA
        {
            get { return PropertyName; }
            set { PropertyName = value; }
        }
        public string Value;

        public IOperation Operation { get; set; }

        /// <summary>
        /// 初始化，获得目标对象
        /// </summary>
        public void Init()
        {
            GetTargetObj();
            if (Operation != null) Operation.GetOriginalValue();


        }

        public void CreatOperateInstance()
        {
            OperationManager.CreatInstanceBySetter(this);
        }

        /// <summary>
        /// 执行该操作
        /// </summary>
        /// <param name="Params">传入操作方法的参数</param>
        public void Operate(object[] Params = null, bool needThrowException=false)
        {
           
            try
            {
                // Null inputs become empty arrays. OperationParams is split on semicolons, so
                // "a;b" gives two strings and an empty string gives one empty entry.
                if (Operation != null) Operation.Operate(Params ?? new object[] { }, OperationParams==null?new string[] {}:OperationParams.Split(';'));
                if (PropertyName != null && TargetObj != null)
                {
                    // Writes to the A-suffixed property; for example, PropertyName "Value" sets
                    // ValueA. If the operation threw, this write is skipped.
                    TargetObj.SetPropertyValueByName(PropertyName + "A", Value);
                }
            }
            catch (Exception e)
            {
                // Errors are dropped unless the caller asks for them. When one is rethrown, only
                // the message survives, not the original exception type or stack trace.
                if (needThrowException)
                {
                    
                    throw new Exception(e.Message);
                }
            }
            
        }

        /// <summary>
        /// 获得操作目标属性对象
        /// </summary>
        private void GetTargetObj()
        {
            if (!string.IsNullOrEmpty(TargetName))
            {
                // Stops at the nearest Category ancestor, even when that Category has no item with
                // this name.
                for (BaseNode node = this.GetParentNode() as BaseNode; node != null; node = node.GetParentNode() as BaseNode)
                {
                    if (node is Category)
                    {
                        Category category = node as Category;
                        TargetObj = category.ItemsA
                            .OfType<NameValueItem>()
                            .FirstOrDefault(p => p.Name == TargetName);
                        break;
                    }
                }
                // Falls back to a search from the top node, which works only when that node is an
                // AlgorithmTabRoot; otherwise TargetObj stays null.
                if (TargetObj == null)
                    TargetObj = (GetTopBaseNode() as AlgorithmTabRoot)?.
                        FindBaseNodeByName(TargetName) as NameValueItem;//再向高一层感性路寻找
            }
        }

        public override string ToString()
        {
            return OperationName;
        }
    }

    public interface IBottomCommand
    {
        object ExecuteFunction(object obj = null);
    }

    public interface IChecker
    {
        void Check(object[] Params, string Value, string TargetName);
    }
   
    public interface IDynamic
    {
        void RemoveIO(object obj);
        object AddIO(string name=null,string type=null,int index=-1);
    }
}
