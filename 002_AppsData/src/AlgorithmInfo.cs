namespace Apps.Data
{
    /// <summary>
    /// 算法信息
    /// </summary>
    public class AlgorithmInfo
    {
        /// <summary>
        /// 算法名称
        /// </summary>
        public string AlgorithmName { get; set; }

        /// <summary>
        /// 算法实例
        /// </summary>
        public object AlgorithmItem { get; set; }

        /// <summary>
        /// 构造算法信息
        /// </summary>
        /// <param name="algorithmName"></param>
        /// <param name="algorithmItem"></param>
        public AlgorithmInfo(string algorithmName, object algorithmItem)
        {
            // Both values are stored as given with no null check, so callers must handle a null
            // name or a null algorithm instance themselves.
            AlgorithmName = algorithmName;
            AlgorithmItem = algorithmItem;
        }
    }
}
