using VM.Core;

namespace ProcedureModuleCs
{
    /// <summary>Test data: the procedure type a plug-in folder provides.</summary>
    public class ProcedureModuleTool : VmProcedure
    {
        public ProcedureModuleTool(object param) : base(param)
        {
        }
    }
}
