using System;

namespace VMControls.Interface
{
    /// <summary>
    /// The undo/redo service the program registers in Ioc. Jobs register their operations here.
    /// </summary>
    public interface IUnRedoService
    {
        /// <summary>While true (lazy loading of children), nothing is recorded.</summary>
        void SetIsLaziLoading(bool isLaziLoading);

        /// <summary>Marks that content was copied in ("true") or not.</summary>
        void SetCopyStatus(string status);

        /// <summary>
        /// Records an operation as a new step described by description. A filter, when given,
        /// sees the latest step and the operation: true adds the operation to that step (a new
        /// step when there is none), false drops it.
        /// </summary>
        void Register(IUnRedoOperation operation, string description, Func<IBuilder, IUnRedoOperation, bool> filter = null);

        /// <summary>True when an operation of this type may be recorded now.</summary>
        bool ValiteType(string type);

        /// <summary>True when a snapshot must be exported so that the coming change can be undone.</summary>
        bool IsNeedExport();

        /// <summary>Sets the status text shown while a snapshot is exported; "" clears it.</summary>
        void GetExportMessage(string message);
    }
}
