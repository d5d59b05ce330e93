/*
 * A minimal point shape whose location is the base center, exposed to the renderer through
 * IMicroPoint.
 */
using Dorderix.Xml;
using System.Windows;
using VMControls.RenderInterface;

namespace Apps.Data.ShapeDefine
{
    /// <summary>
    /// 微型点
    /// </summary>
    public class MicroPoint : Shape, IMicroPoint
    {
        System.Windows.Point IMicroPoint.Point => new System.Windows.Point(CenterX, CenterY);
    }
}
