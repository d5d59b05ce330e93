/*
 * Stack entry for a grouping symbol, whose Type always reports GroupOperator.
 */
namespace App.XmlParser
{
    /// <summary>
    /// 组合运算符
    /// </summary>
    public class GroupOperator : IStackObject
    {
        /// <summary>
        /// 运算符号
        ///  < ![CDATA[ 
        /// >= ]]>
        ///  <= >
        ///  > >
        /// </summary>
        public string Symbol { set; get; }

        public StackObjectType Type
        {
            get
            {
                return StackObjectType.GroupOperator;
            }
            // Assignments to Type are discarded, so the kind cannot be changed.
            set
            {
            }
        }
    }
}
