using System.Linq;
using VM.Core;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// Reads which output an IO of the module (ExtraParams[0], its name) takes its value from, as
    /// the text "ID Module.Output" (an output of no module, such as the external IO: its name),
    /// into the selector's target property without running its triggers.
    /// </summary>
    public class GetSelectedFilterOperation : IOperation
    {
        public string TargetName = "";

        public GetSelectedFilterOperation(string TName)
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
            VmIO io = module.Inputs.GetAllIO().FirstOrDefault(p => p.Name == ExtraParams[0]) ?? module.GetIO(ExtraParams[0]);
            if (io == null)
                return;
            VmIO source = io.RelateIO;
            string value = source == null ? null : source.Root == null ? source.Name : source.Root.GetIdName() + "." + source.Name;
            Working = true;
            try
            {
                target.SetPropertyValueByNameNotrigger(TargetName + "A", value);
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
