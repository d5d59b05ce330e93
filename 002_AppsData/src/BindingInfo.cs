namespace Apps.Data
{
    /// <summary>
    /// 绑定信息
    /// </summary>
    public class BindingInfo
    {
        /// <summary>
        /// 绑定源
        /// </summary>
        public object BingSourse { get; set; }
        /// <summary>
        /// 绑定的属性
        /// </summary>
        public string PropertyName { get; set; }
        /// <summary>
        /// 构造绑定信息
        /// </summary>
        /// <param name="bingSourse"></param>
        /// <param name="propertyName"></param>
        public BindingInfo(object bingSourse, string propertyName)
        {
            // The source and property name are kept as given; nothing here checks that the
            // property exists on the source.
            BingSourse = bingSourse;
            // Tag is not set by the constructor and stays null until a caller assigns it.
            PropertyName = propertyName;
        }
        /// <summary>
        /// 其他信息
        /// </summary>
        public object Tag;
    }
}
