/*
 * Declares what a procedure adds to a module set: boot and self-execute flags, calibration data,
 * its own IO sending and deleting itself.
 */
namespace VMControls.Interface
{
    /// <summary>A procedure (flow) of the solution.</summary>
    public interface IVmProcedure : IVmModuleSet
    {
        bool CanModuleSelfExecute { get; }

        bool IsBootMode { get; set; }

        object CalibrationData { get; set; }

        bool NeedGetAllModulesCallBack { get; set; }

        void SaveCalibData();

        void SetIoParams();

        void DeleteSelf();
    }
}
