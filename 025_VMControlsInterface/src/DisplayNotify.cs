using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace VMControls.Interface
{
    /// <summary>
    /// Base of the undo records: raises PropertyChanged for the views that list them.
    /// </summary>
    public class DisplayNotify : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
