/*
 * A bindable vertex whose X, Y and Index setters store the value and raise PropertyChanged under
 * that name only when it differs. The polygon and polyline Clone methods copy exactly these three
 * values into new instances.
 */
using System.ComponentModel;

namespace Apps.Interface
{
    /// <summary>
    /// One vertex of a polygon or polyline region, in image pixels. x/y and X/Y name the same
    /// values.
    /// </summary>
    public class PolygonPoint : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private float _X;
        public float X
        {
            get => _X;
            set
            {
                // This is a float ==, and NaN never equals itself, so assigning NaN raises the
                // event every time.
                if (_X == value) return;
                _X = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(X)));
            }
        }

        private float _Y;
        public float Y
        {
            get => _Y;
            set
            {
                if (_Y == value) return;
                _Y = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Y)));
            }
        }

        /// <summary>
        /// These aliases forward to X and Y, so the raised name is X or Y, never lowercase.
        /// </summary>
        public float x { get => X; set => X = value; }

        public float y { get => Y; set => Y = value; }

        private uint _Index;
        public uint Index
        {
            get => _Index;
            set
            {
                if (_Index == value) return;
                _Index = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Index)));
            }
        }
    }
}
