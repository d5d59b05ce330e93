namespace Apps.XmlParser.ParamTab
{
    /// <summary>As SetFilterSourceOperation, for a composite IO (an image, a point...).</summary>
    public class SetCombinationSourceOperation : SetFilterSourceOperation
    {
        public SetCombinationSourceOperation(string TName) : base(TName)
        {
        }
    }
}
