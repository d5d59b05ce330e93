// Stand-in for the platform's procedure module plug-in (ProcedureModuleCs.dll): the procedure
// type VmModuleSet builds every process with.
using VM.Core;

namespace ProcedureModuleCs
{
    public class ProcedureModuleTool : VmProcedure
    {
        public ProcedureModuleTool(object param) : base(param)
        {
        }
    }
}
