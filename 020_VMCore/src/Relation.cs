using System;

namespace VM.Core
{
    /// <summary> 
    /// 模块之间的关系 
    /// </summary> 
    public class Relation
    {
        /// <summary>
        /// 关系类型
        /// </summary>
        public RelationType Type;
        /// <summary>
        /// 关系发起方
        /// </summary>
        public string Source;
        /// <summary>
        /// 关系接受方
        /// </summary>
        public string Target;

        /// <summary>
        /// 关系相等
        /// </summary>
        /// <param name="relation"></param>
        /// <returns></returns>
        public bool Equals(Relation relation)
        {
            // Equal only when type, source and target all match; strings compare by content, and a
            // null argument throws NullReferenceException.
            if (relation.Type == Type && relation.Source == Source && relation.Target == Target)
            {
                return true;
            }
            else
                return false;
        }
    }
}
