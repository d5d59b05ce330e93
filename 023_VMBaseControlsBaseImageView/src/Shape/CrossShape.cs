/*
 * A container shape tied by its attribute to the ICross interface, whose static constructor points
 * WPF to its own default style.
 */
using VMControls.RenderInterface;
using System.Windows;
using System.Windows.Controls;

namespace VMBaseControls.Base.ImageView.Shape
{
    [ShapeDisplayForInterfaceType(typeof(ICross))]
    public class CrossShape : ShapeContainer
    {
        static CrossShape()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CrossShape), new FrameworkPropertyMetadata(typeof(CrossShape)));
        }
    }
}
