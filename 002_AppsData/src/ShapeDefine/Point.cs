/*
 * Measurement point shape whose position is the base center, exposed through IPoint.
 */
using Dorderix.Xml;
using VMControls.RenderInterface;
using System.Windows;

namespace Apps.Data.ShapeDefine
{
    /// <summary>
    /// 测量表征点(Point)
    /// </summary>

    public class Point : Shape,IPoint
    {
        System.Windows.Point IPoint.Point => new System.Windows.Point(CenterX, CenterY);
    }
}
