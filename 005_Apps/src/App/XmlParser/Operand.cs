/*
 * Stack entry for a named operand that holds a double value; its Type always reports Operand.
 */
namespace App.XmlParser
{
    /// <summary>
    /// 操作数
    /// </summary>
    public class Operand : IOperand
    {
        /// <summary>
        /// 操作数名称
        /// </summary>
        public string Symbol { set; get; }

        /// <summary>
        /// 操作数值
        /// </summary>
        public double Value
        {
            set;
            get;
        }

        public StackObjectType Type
        {
            get
            {
                return StackObjectType.Operand;
            }
            // Setting Type is ignored, and the getter keeps returning Operand.
            set
            {
            }
        }
    }
}
