/*
 * Stack entry describing an operator: its symbol, how many parameters it takes, its priority, a
 * MathFun and an IsFun flag, with Type fixed to Operator.
 */
namespace App.XmlParser
{
    /// <summary>
    /// 四则运算符
    /// </summary>
    public class Operator : IOperator
    {
        /// <summary>
        /// 运算符
        /// </summary>
        public string Symbol { set; get; }

        /// <summary>
        /// 运算数量
        /// </summary>
        public int ParamCount { set; get; }

        /// <summary>
        /// 优先级
        /// </summary>
        public int Priority { set; get; }

        public MathFun MathFun
        {
            get;
            set;
        }

        public bool IsFun
        {
            set;
            get;
        }

        public StackObjectType Type
        {
            get
            {
                return StackObjectType.Operator;
            }
            // The empty setter discards assignments, so Type stays Operator.
            set
            {
            }
        }
    }
}
