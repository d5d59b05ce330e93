/*
 * A shape given by raw outline bytes and an NgColor string, with IShape styling.
 */
using System.Windows;

namespace VMControls.RenderInterface
{
    public interface IOutlinePoint : IShape
    {
        byte[] OutlineData { get; }

        string NgColor { get; }
    }
}
