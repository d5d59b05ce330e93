using System; 
namespace Apps.Data
{
    /// <summary>
    /// 是否显示到属性集合里
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ParsePropertyVisibleAttribute : Attribute
    {
    }
}
