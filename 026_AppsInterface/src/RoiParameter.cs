using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Apps.Interface
{
    /// <summary>
    /// Base of the region parameters that the image view draws and edits. Values are in image
    /// pixels; every property raises PropertyChanged so that two-way bindings follow it.
    /// </summary>
    public abstract class RoiParameter : INotifyPropertyChanged, ITag
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        private bool _IsSelected;
        public bool IsSelected { get => _IsSelected; set => SetProperty(ref _IsSelected, value); }

        private object _Tag;
        public object Tag { get => _Tag; set => SetProperty(ref _Tag, value); }

        private string _Lable;
        public string Lable { get => _Lable; set => SetProperty(ref _Lable, value); }

        private bool _Sign;
        public bool Sign { get => _Sign; set => SetProperty(ref _Sign, value); }

        private bool _TIsVisible = true;
        public bool TIsVisible { get => _TIsVisible; set => SetProperty(ref _TIsVisible, value); }

        /// <summary>
        /// The kind of region, shown where no editor exists for it.
        /// </summary>
        public string RoiType => GetType().Name;

        /// <summary>
        /// A copy with the same values and no subscribers.
        /// </summary>
        public virtual object Clone()
        {
            var copy = (RoiParameter)MemberwiseClone();
            copy.PropertyChanged = null;
            return copy;
        }
    }
}
