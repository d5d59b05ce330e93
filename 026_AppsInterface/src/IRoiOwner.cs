using System.Collections.ObjectModel;

namespace Apps.Interface
{
    /// <summary>
    /// A surface that holds regions: their list and whether several may be selected at once.
    /// </summary>
    public interface IRoiOwner
    {
        ObservableCollection<object> RoiList { get; }

        bool IsSelectMulRoiEnable { get; }
    }
}
