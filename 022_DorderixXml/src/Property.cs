namespace Dorderix.Xml
{
    /// <summary>
    /// &lt;property&gt; 节点：名字和值
    /// </summary>
    public class Property : BaseNode, IName
    {
        [XmlMark(true)]
        public string Name;

        public string Value;

        string IName.Name
        {
            get { return Name; }
            set { Name = value; }
        }
    }
}
