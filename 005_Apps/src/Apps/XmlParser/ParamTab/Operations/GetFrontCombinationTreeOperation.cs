using VM.Core;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// Fills a selector's drop-down (its target list) with the composite outputs of the style
    /// ExtraParams[0] (such as "IMAGE") that the module's earlier modules offer.
    /// </summary>
    public class GetFrontCombinationTreeOperation : IOperation
    {
        public string TargetName = "";

        public GetFrontCombinationTreeOperation(string TName)
        {
            TargetName = TName;
        }

        public Setter Executor { get; set; }

        public bool Working { get; private set; }

        public void Operate(object[] Params, string[] ExtraParams)
        {
            NameValueItem target = (Params.Length > 0 ? Params[0] as NameValueItem : null) ?? Executor?.GetParentNode<NameValueItem>();
            VmModule module = target?.GetVmModule();
            if (module == null || ExtraParams.Length == 0 || string.IsNullOrEmpty(TargetName))
                return;
            Working = true;
            try
            {
                target.SetPropertyValueByNameNotrigger(TargetName + "A", module.GetFrontCombinationTree(p => true, null, ExtraParams[0]));
            }
            finally
            {
                Working = false;
            }
        }

        public void ReOperate()
        {
        }

        public void GetOriginalValue()
        {
        }
    }
}
