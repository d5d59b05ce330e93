using VM.Core;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// Reads the subscription of a module parameter (ExtraParams[0], the parameter name) from the
    /// module and writes it to the selector's target property without running its triggers.
    /// </summary>
    public class GetModuleParamBindOperation : IOperation
    {
        public string TargetName = "";

        public GetModuleParamBindOperation(string TName)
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
                target.SetPropertyValueByNameNotrigger(TargetName + "A", module.ParamSubManager.GetModuleParamBinding(ExtraParams[0]));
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
