using System.Linq;
using VM.Core;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// Runs when a source selector of a module IO (ExtraParams[0], its name) changes: the IO takes
    /// its value from the output the text "ID Module.Output" names, or from none when the text is
    /// empty or names nothing.
    /// </summary>
    public class SetFilterSourceOperation : IOperation
    {
        public string TargetName = "";

        public SetFilterSourceOperation(string TName)
        {
            TargetName = TName;
        }

        public Setter Executor { get; set; }

        public bool Working { get; private set; }

        public void Operate(object[] Params, string[] ExtraParams)
        {
            NameValueItem selector = (Params.Length > 0 ? Params[0] as NameValueItem : null) ?? Executor?.GetParentNode<NameValueItem>();
            VmModule module = selector?.GetVmModule();
            if (module == null || ExtraParams.Length == 0)
                return;
            VmIO io = module.Inputs.GetAllIO().FirstOrDefault(p => p.Name == ExtraParams[0]) ?? module.GetIO(ExtraParams[0]);
            if (io == null)
                return;
            string value = Params.Length > 1 ? Params[1] as string : selector.Value;
            VmIO source = null;
            if (!string.IsNullOrEmpty(value))
            {
                source = value == VmSolution.ExternIO?.Name ? VmSolution.ExternIO : VmModuleExtern.GetIoByPathFromAround(module, value) ?? VmSolution.Instance[value] as VmIO;
            }
            Working = true;
            try
            {
                io.RelateIO = source;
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
