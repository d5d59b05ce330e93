namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// Runs when the subscription selector of a parameter item changes: the item's binding is
    /// written to its module as the page root binds it (constant, external IO or module output),
    /// or removed when the item is no longer subscribed.
    /// </summary>
    public class SetModuleParamBindOperation : IOperation
    {
        public string TargetName = "";

        public SetModuleParamBindOperation(string TName)
        {
            TargetName = TName;
        }

        public Setter Executor { get; set; }

        public bool Working { get; private set; }

        public void Operate(object[] Params, string[] ExtraParams)
        {
            NameValueItem selector = (Params.Length > 0 ? Params[0] as NameValueItem : null) ?? Executor?.GetParentNode<NameValueItem>();
            var info = selector?.GetParentNode() as ISubInfo;
            var root = selector?.GetTopBaseNode() as AlgorithmTabRoot;
            var module = selector?.GetVmModule();
            if (info == null || root == null || module == null)
                return;
            Working = true;
            try
            {
                root.SignalBindOperation(info, module, module);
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
