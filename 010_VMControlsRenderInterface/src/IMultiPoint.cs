/*
 * A composite that groups three observable collections of shapes: outline points, micro points and
 * rectangles; it also has its own IShape styling.
 */
using System.Collections.ObjectModel;

namespace VMControls.RenderInterface
{
    public interface IMultiPoint : IShape
    {
        ObservableCollection<IOutlinePoint> OutlinePoints { get; }
        ObservableCollection<IMicroPoint> MicroPoints { get; }
        ObservableCollection<IRectangle> Rectangles { get; }
    }
}
