using System.Collections.Generic;

namespace VMControls.Interface
{
    /// <summary>The solution: the root of all procedures and modules.</summary>
    public interface IVmSolution : IVmModuleSet
    {
        bool IsContinuousSelfExecute { get; set; }

        /// <summary>Reports a user action on a module, such as "ReName" with the old and new names.</summary>
        void OnModuleActionChanged(string action, string oldValue, string newValue);

        void ResetAllModulesCallBackStatus();

        void CreateProcedure();

        IEnumerable<IVmModule> GetAllModule();
    }
}
