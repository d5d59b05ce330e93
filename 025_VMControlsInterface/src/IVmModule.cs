using System;

namespace VMControls.Interface
{
    /// <summary>A module of the solution.</summary>
    public interface IVmModule : IVmFrameBase
    {
        uint ID { get; }

        object Root { get; }

        string ModuleTypeName { get; }

        bool? IsReady { get; }

        bool IsForbidden { get; set; }

        /// <summary>Number of display subscribers of the module's results.</summary>
        int SubscribeCount { get; set; }

        /// <summary>The module's parameters (string and binary indexers, and the parameter root as Data).</summary>
        object Params { get; }

        void LoadModuleRelateIO();

        event EventHandler ModuleResultCallBackArrived;
    }
}
