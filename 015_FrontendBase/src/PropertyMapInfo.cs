/// <summary>
/// 用来内存映射算法参数信息，要映射到算法的参数信息。
/// </summary>
public class PropertyMapInfo
{
    /// <summary>
    /// 属性枚举，用于解析算法参数
    /// </summary>
    public enum ValueType
    {
        /// <summary>
        /// string 类型
        /// </summary>
        String,
        /// <summary>
        /// 字节流
        /// </summary>
        Binary,
        /// <summary>
        /// color 类型
        /// </summary>
        Color,
        /// <summary>
        /// 位表参数
        /// </summary>
        TableData,
        /// <summary>
        /// 图像缓存
        /// </summary>
        ImageData,
        /// <summary>
        /// 缺陷缓存
        /// </summary>
        OKNGData,
        /// <summary>
        /// 范围
        /// </summary>
        Margin
    }

    /// <summary>
    /// 参数来源的属性名
    /// </summary>
    public string SourceName { get; set; }
    /// <summary>
    /// 参数映射到的算法属性名
    /// </summary>
    public string TargetName { get; set; }
    /// <summary>
    /// 参数映射到的算法属性的类型
    /// </summary>
    public ValueType Type { get; set; }
}
