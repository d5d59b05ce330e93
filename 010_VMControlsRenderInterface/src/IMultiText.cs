/*
 * A composite shape that holds a list of IText items, with its own IShape styling.
 */
using System.Collections.Generic;

namespace VMControls.RenderInterface
{
    public interface IMultiText : IShape
    {
        List<IText> Texts { get; }
    }
}
