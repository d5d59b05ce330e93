namespace Apps.XmlParser.ParamTab
{
    /// <summary>As GetSelectedFilterOperation, for a composite IO (an image, a point...).</summary>
    public class GetSelectedCombinationOperation : GetSelectedFilterOperation
    {
        public GetSelectedCombinationOperation(string TName) : base(TName)
        {
        }
    }
}
