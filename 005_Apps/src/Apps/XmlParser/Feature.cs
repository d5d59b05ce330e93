using Apps.Interface;

namespace Apps.XmlParser
{
    /// <summary>A feature of a display object as the display page XML declares it.</summary>
    public class Feature : FeatureBase, IFeature
    {
    }
}
