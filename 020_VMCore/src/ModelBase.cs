/*
 * Base for observable models; OnPropertyChanged raises PropertyChanged with the calling member's
 * name unless a name is passed explicitly.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace VM.Core
{
    public class ModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
