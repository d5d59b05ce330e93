using System.Linq;
using VM.Core;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// Fills a selector's drop-down (its target list, e.g. "EnumEntrys") with the outputs that the
    /// module's earlier modules offer: of the value types named in ExtraParams, or, when
    /// ExtraParams names an input of the module, of that input's type.
    /// </summary>
    public class GetFrontFilterTreeOperation : IOperation
    {
        public string TargetName = "";

        public GetFrontFilterTreeOperation(string TName)
        {
            TargetName = TName;
        }

        public Setter Executor { get; set; }

        public bool Working { get; private set; }

        protected virtual bool IsIncludeSelf
        {
            get { return false; }
        }

        public void Operate(object[] Params, string[] ExtraParams)
        {
            NameValueItem target = (Params.Length > 0 ? Params[0] as NameValueItem : null) ?? Executor?.GetParentNode<NameValueItem>();
            VmModule module = target?.GetVmModule();
            if (module == null || string.IsNullOrEmpty(TargetName))
                return;
            Working = true;
            try
            {
                VmIO input = ExtraParams.Length == 1 ? module.Inputs.GetAllIO().FirstOrDefault(p => p.Name == ExtraParams[0]) : null;
                var tree = input != null
                    ? input.GetFrontFilterTree(p => true, null, IsIncludeSelf)
                    : module.GetFrontFilterTree(p => true, null, ExtraParams, IsIncludeSelf);
                target.SetPropertyValueByNameNotrigger(TargetName + "A", tree);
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
