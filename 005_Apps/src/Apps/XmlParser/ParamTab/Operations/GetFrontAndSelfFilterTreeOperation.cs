namespace Apps.XmlParser.ParamTab
{
    /// <summary>As GetFrontFilterTreeOperation, with the module's own outputs offered too.</summary>
    public class GetFrontAndSelfFilterTreeOperation : GetFrontFilterTreeOperation
    {
        public GetFrontAndSelfFilterTreeOperation(string TName) : base(TName)
        {
        }

        protected override bool IsIncludeSelf
        {
            get { return true; }
        }
    }
}
